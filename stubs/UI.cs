// Stand-in for UnityEngine.UI and TextMeshPro (TMPro): the widgets the scripts read and set.
// Nothing is drawn; a button's click is wired by the start and run by a tap.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void Invoke() { foreach (var call in listeners.ToArray()) call(); }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
		public bool raycastTarget = true;
		/// <summary>
		/// Does nothing here; in Unity it fades the graphic's alpha to the given value over the
		/// duration.
		/// </summary>
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { }
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount;
		public bool preserveAspect;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Button : Behaviour
	{
		public bool interactable = true;
		public UnityEvent onClick = new UnityEvent();
	}

	public class Scrollbar : Behaviour
	{
		float current;
		public float value { get { return current; } set { current = Mathf.Clamp01(value); } }
	}

	public class GraphicRaycaster : Behaviour { }
}

namespace TMPro
{
	using UnityEngine;

	public enum TextAlignmentOptions { Left, Center, Right }

	public static class ShaderUtilities
	{
		public static int ID_OutlineColor = 1;
	}

	public class TextMeshProUGUI : UnityEngine.UI.Graphic
	{
		public string text = "";
		public TextAlignmentOptions alignment = TextAlignmentOptions.Center;
		public Material fontMaterial = new Material();
	}
}
