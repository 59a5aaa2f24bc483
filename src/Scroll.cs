/*
 * Drives a snapping picker in which a scrollbar's value selects one of the thumbnail images, and
 * the choice is saved to PlayerPrefs under the key named by which_scroll_string. OnEnable reads
 * the saved index, logs it and positions the scrollbar after a coroutine yield. Update eases
 * toward the nearest thumbnail while no finger touches the screen, saves that index, enlarges and
 * fades in the selected thumbnail, and shrinks and dims the rest. Locked items are read from the
 * same "item" keys that Store writes, and they are skipped when saving.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Scroll : MonoBehaviour {

	public Scrollbar cardScrollBar;
	public List<Image> cardThumbnails;
	private float kat;
	private float ara;
	int value;
	int which_object;
	public string which_scroll_string;

	void OnEnable()
	{
		// With 5 thumbnails, kat is 0.25, the scrollbar value that centres each index, and ara is
		// 0.2, the width of the value band given to each index.
		kat = 1f / (cardThumbnails.Count - 1);
		ara = 1f/cardThumbnails.Count;

		if (which_scroll_string.CompareTo("type_of_sign") == 0)
		{
			int.TryParse(PlayerPrefs.GetString("type_of_sign", "0"), out value);
			GoogleAnalyticsV4.instance.LogEvent("Card", "Deck", value.ToString(), 1);
		}
		else if (which_scroll_string.CompareTo("bg") == 0)
		{
			int.TryParse(PlayerPrefs.GetString("bg", "0"), out value);
			GoogleAnalyticsV4.instance.LogEvent("Card", "Background", value.ToString(), 1);
		}
		else if (which_scroll_string.CompareTo("Profile") == 0)
		{
			int.TryParse (PlayerPrefs.GetString ("Profile", "0"), out value);
			// Profile indices alternate between the two groups, so a saved value of 5 logs "guy"
			// with index 2.
			if (value % 2 == 0) {
				GoogleAnalyticsV4.instance.LogEvent ("Profile", "girl", (value / 2).ToString (), 1);
			} else {

				GoogleAnalyticsV4.instance.LogEvent ("Profile", "guy", (value / 2).ToString (), 1);
			}
		}
		else if (which_scroll_string.CompareTo("type_of_card") == 0)
		{
			value = PlayerPrefs.GetInt("type_of_card", 0);
			GoogleAnalyticsV4.instance.LogEvent("Card", "Back", value.ToString(), 1);
		}

		StartCoroutine ("rutin");
	}

	IEnumerator rutin()
	{
		yield return new WaitForSeconds (0);
		// The saved index is applied one yield after OnEnable rather than inside it.
		cardScrollBar.GetComponent<Scrollbar> ().value = kat * value;
	}

	void Update()
	{
		if (Input.touchCount == 0)
		{
			for (int i = 0; i < cardThumbnails.Count; i++)
			{
				// With 5 thumbnails, a value of 0.45 falls in band 2 (0.4 to 0.6) and is eased 10%
				// per frame toward 0.5. A value exactly on a band edge matches both neighbouring
				// bands here.
				if (i * ara <= cardScrollBar.GetComponent<Scrollbar>().value && cardScrollBar.GetComponent<Scrollbar>().value <= ara + ara * i)
				{
					cardScrollBar.GetComponent<Scrollbar>().value = Mathf.Lerp(cardScrollBar.GetComponent<Scrollbar>().value, kat * i, 0.1f);

					if (which_scroll_string.CompareTo("type_of_sign") == 0)
					{
						// A thumbnail whose name starts with 'i' is a store item whose fourth
						// character is its item id. An unbought item is skipped, so its index is
						// never saved.
						if (cardThumbnails[i].name[0] == 'i') {
							if (turn_bool_value_of_item (int.Parse (cardThumbnails [i].name [3].ToString ())) == false) {
								continue;
							}
								PlayerPrefs.SetInt("deck_front", i);
						}
						else
						{
							PlayerPrefs.SetInt("deck_front", 0);
						}
						PlayerPrefs.SetInt ("sign_used", i);
						PlayerPrefs.SetString("type_of_sign", i.ToString());
					}
					else if (which_scroll_string.CompareTo("bg") == 0)
					{
						PlayerPrefs.SetString("bg", i.ToString());
					}
						else if (which_scroll_string.CompareTo("Profile") == 0)
					{
						PlayerPrefs.SetString("Profile", i.ToString());
					}
					else if (which_scroll_string.CompareTo("type_of_card") == 0)
					{
						if (cardThumbnails[i].name[0] == 'i') {
							if (turn_bool_value_of_item (int.Parse (cardThumbnails [i].name [3].ToString ())) == false) {
								continue;
							}
						}
						PlayerPrefs.SetInt ("card_type_used", i);
						PlayerPrefs.SetInt("type_of_card", i);
					}

				}
			}
		}

		for (int i = 0; i < cardThumbnails.Count; i++)
		{
			// Unlike the loop above, this one stops at the first matching band, so a value on an
			// edge highlights the lower index.
			if (i * ara <= cardScrollBar.GetComponent<Scrollbar>().value && cardScrollBar.GetComponent<Scrollbar>().value <= ara + ara * i)
			{
				which_object = i;
				break;
			}
		}

		if (which_scroll_string.CompareTo("Profile") == 0) {
			cardThumbnails [which_object].transform.localScale = Vector3.Lerp (cardThumbnails [which_object].transform.localScale, new Vector3 (1.7f, 1.7f, 1f), 0.1f);
			cardThumbnails [which_object].GetComponent<Image> ().CrossFadeAlpha (1f, 0.5f, true);
		} else {
			cardThumbnails [which_object].transform.localScale = Vector3.Lerp (cardThumbnails [which_object].transform.localScale, new Vector3 (1.4f, 1.4f, 1f), 0.1f);
			cardThumbnails [which_object].GetComponent<Image> ().CrossFadeAlpha (1f, 0.5f, true);
		}

		for (int i = 0; i < cardThumbnails.Count; i++)
		{
			if (i != which_object)
			{
				cardThumbnails[i].transform.localScale = Vector3.Lerp(cardThumbnails[i].transform.localScale, new Vector3(1f, 1f, 1f), 0.1f);
				cardThumbnails[i].GetComponent<Image>().CrossFadeAlpha(0.4f, 0.5f, true);
			}
		}
	}

	bool turn_bool_value_of_item(int id)
	{
		if (PlayerPrefs.GetInt ("item" + id, 0) == 0) {
			return false;
		} else {
			return true;
		}
	}

}
