/*
 * Runs an in-game shop of four cosmetic items paid for from the "coins" PlayerPrefs balance.
 * OnEnable rebuilds ownership from the "item" keys, switches owned items to a USE state and
 * disables the button of whichever item is equipped. Tapping an item equips it if it is owned.
 * Otherwise the tap opens a buy panel that remembers the item's id for buy, which charges the
 * price, records ownership and updates the item's visuals.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Store : MonoBehaviour {

	public List<bool> bought_items;
	public List<GameObject> items;
	public List<Button> item_buttons;
	public GameObject buy_panel;
	public GameObject not_enough_panel;

	int current_id;

	public AudioClip buttonClick;
	public AudioSource _audio;

	void OnEnable()
	{
		_audio = GetComponent<AudioSource>();
		if (PlayerPrefs.GetInt ("Sound", 1) == 1) {
			_audio.mute = false;
		} else {
			_audio.mute = true;
		}

		bought_items = new List<bool> ();
		for (int i = 0; i < items.Count; i++)
		{
			bought_items.Add (turn_bool_value_of_item (i));
		}
		set_avails ();
		button_check ();
	}

	void set_avails()
	{
		//if skin bought, deactivate it
		for (int i = 0; i < items.Count; i++)
		{
			if (bought_items [i] == true)
			{
				deactivate (items [i]);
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

	/// <summary>
	/// Equipping writes the same keys that Scroll reads. Items 0 and 1 set card back 5 or 6, items
	/// 2 and 3 set sign and deck front 3 or 4, and any other id changes nothing.
	/// </summary>
	void get_item_string(int id)
	{
		if (id == 0) {
			PlayerPrefs.SetInt ("type_of_card", 5);
			PlayerPrefs.SetInt ("card_type_used", 5);
		}
		if (id == 1) {
			PlayerPrefs.SetInt ("type_of_card", 6);
			PlayerPrefs.SetInt ("card_type_used", 6);
		}
		if (id == 2) {
			PlayerPrefs.SetString ("type_of_sign", 3.ToString ());
			PlayerPrefs.SetInt ("sign_used", 3);
			PlayerPrefs.SetInt ("deck_front", 3);
		}
		if (id == 3) {
			PlayerPrefs.SetString ("type_of_sign", 4.ToString ());
			PlayerPrefs.SetInt ("sign_used", 4);
			PlayerPrefs.SetInt ("deck_front", 4);
		}
	}

	public void button_check()
	{
		for (int i = 0; i < item_buttons.Count; i++)
		{
			if (which_one_used (i) != -1) {
				item_buttons [i].interactable = false;
			} else {
				item_buttons [i].interactable = true;
			}
		}
	}

	/// <summary>
	/// Returns the id only when that item is the one currently equipped, otherwise -1, and ids
	/// above 3 always give -1.
	/// </summary>
	int which_one_used(int id)
	{
		if (id == 0) {
			if (PlayerPrefs.GetInt ("card_type_used", -1) == 5) {
				return 0;
			}
		}
		if (id == 1) {
			if (PlayerPrefs.GetInt ("card_type_used", -1) == 6) {
				return 1;
			}
		}
		if (id == 2) {
			if (PlayerPrefs.GetInt ("sign_used", -1) == 3) {
				return 2;
			}
		}
		if (id == 3) {
			if (PlayerPrefs.GetInt ("sign_used", -1) == 4) {
				return 3;
			}
		}

		return -1;
	}

	public void open_popup_buy(int id)
	{
		_audio.PlayOneShot(buttonClick, 0.7f);
		if (bought_items [id])
		{
			get_item_string (id);
			button_check ();
		}
		else
		{
			buy_panel.SetActive (true);
			current_id = id;
		}
	}

	public void close_popup_buy()
	{
		_audio.PlayOneShot (buttonClick, 0.7f);
		buy_panel.SetActive (false);
	}

	public void buy()
	{
		int price = 0;
		// Item 2 costs 10000, and every id above 2 costs 25000.
		if (current_id == 0 || current_id == 1) {
			price = 5000;
		}
		else if (current_id == 2)
		{
			price = 10000;
		} else {
			price = 25000;
		}

		if (PlayerPrefs.GetInt ("coins", 0) >= price) {
			GoogleAnalyticsV4.instance.LogEvent("Market", "Purchased", "BOUGHT ITEM " + current_id, 1);
			bought_items [current_id] = true;
			PlayerPrefs.SetInt ("item" + current_id, 1);
			int coin = PlayerPrefs.GetInt ("coins", 900);
			PlayerPrefs.SetInt ("coins", coin - price);
			deactivate (items [current_id]);

		} else {
			buy_panel.SetActive (false);
			not_enough_panel.SetActive (true);
		}

		// This runs on both outcomes, so the buy panel is always hidden and a click sounds.
		close_popup_buy ();
	}

	public void close_not_enough_panel()
	{
		_audio.PlayOneShot(buttonClick, 0.7f);
		not_enough_panel.SetActive (false);
	}

	public void deactivate(GameObject obj)
	{
		if (obj) {
			// Child 1 is the action button, which becomes a USE button, and child 0 is hidden.
			if (obj.transform.GetChild (1)) {
				obj.transform.GetChild (1).GetComponent<Image> ().sprite = Resources.Load<Sprite> ("btn_use");
				if (obj.transform.GetChild (1).GetChild (0)) {
					obj.transform.GetChild (1).GetChild (0).GetComponent<Text> ().text = "USE";
				}
			}
			if (obj.transform.GetChild (0)) {
				obj.transform.GetChild (0).gameObject.SetActive (false);
			}
		}
	}

}
