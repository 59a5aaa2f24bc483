/*
 * Eases two fill images toward target fractions: set_all maps Value and Value_add from 0..MaxValue
 * onto 0..1 targets, and Update moves each image toward its target every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class BarScript : MonoBehaviour
{
	private float fillAmount;
	private float fillAmount_add;
	public Image content;
	public Image add_content;
	private float lerpSpeed = 0.8f;
	public float Value;
	public float Value_add;

	public float MaxValue = 100;

	/// <summary>
	/// Call after changing Value or Value_add, because the bars only move toward targets set here.
	/// </summary>
	public void set_all()
	{
		set_Value();
		set_Value_add();
	}

	private void set_Value()
	{
		fillAmount = Map(Value, 0, MaxValue, 0, 1);
	}

	private void set_Value_add()
	{
		fillAmount_add = Map(Value_add, 0, MaxValue, 0, 1);
	}

	private void Awake()
    {
		MaxValue = 100;
		Value = 0;
		Value_add = 0;
    }

    private void Update()
    {
		HandleBar();
		HandleBar_add();
    }

	private void HandleBar()
	{
		if(fillAmount != content.fillAmount)
        {
			// Each frame covers deltaTime*0.8 of the remaining gap, e.g. about 1.3% at 60 fps, so
			// the bar slows as it nears the target.
			content.fillAmount = Mathf.Lerp(content.fillAmount, fillAmount, Time.deltaTime * lerpSpeed);

        }
	}
	private void HandleBar_add()
    {
		if (fillAmount_add != add_content.fillAmount)
		{
			add_content.fillAmount = Mathf.Lerp(add_content.fillAmount, fillAmount_add, Time.deltaTime * lerpSpeed);

		}
	}

	private float Map(float value, float inMin, float inMax, float outMin, float outMax)
	{
		// With the 0..100 to 0..1 arguments used here, Value 50 gives (50-0)*(1/100)-0 = 0.5.
		return (value - inMin) * ((outMax - outMin) / (inMax - inMin)) - outMin;
	}
}
