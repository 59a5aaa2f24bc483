/*
 * Builds the two scenes registered with Runtime, "menu" and "game", in code. Each builder creates
 * the scene's objects, adds the game scripts to them, fills their fields with child objects and
 * wires each button's onClick to a script method. Small helpers create a named object under an
 * optional parent at a local position, then add an Image, Text, TextMeshProUGUI, Button, a list of
 * Animators, a scroll picker or a bar. Panels and pop-ups are created inactive, so Shell's Find
 * and show skip them and their buttons until a script turns them on. The object names given here
 * are the names the tap, drag, type and show commands accept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.SimpleAndroidNotifications;
using CompleteProject;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scenes "menu" and "game", built from code as the editor's scene files would hold them: the
/// objects the scripts look up or bind, each inspector field filled, each button wired.
/// </summary>
public static class Scenes
{
	public static void Register()
	{
		// Only the builders are handed over here. Runtime calls BuildMenu or BuildGame when it
		// loads that scene.
		Runtime.RegisterScene("menu", BuildMenu);
		Runtime.RegisterScene("game", BuildGame);
	}

	/// <summary>
	/// The parent is set before the position, so x and y are offsets from the parent. An object
	/// made inactive here stays out of Shell's lookups until something activates it or its parent.
	/// </summary>
	static GameObject Go(string name, GameObject parent = null, bool active = true, float x = 0, float y = 0)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent.transform);
		go.transform.localPosition = new Vector3(x, y, 0);
		go.SetActive(active);
		return go;
	}

	/// <summary>
	/// Tags are only ever set on root objects, through this helper.
	/// </summary>
	static GameObject Tagged(string name, string tag)
	{
		var go = Go(name);
		go.tag = tag;
		return go;
	}

	static Image Img(string name, GameObject parent = null, bool active = true, float x = 0, float y = 0)
	{
		return Go(name, parent, active, x, y).AddComponent<Image>();
	}

	static Text Txt(string name, GameObject parent = null, string text = "")
	{
		var t = Go(name, parent).AddComponent<Text>();
		t.text = text;
		return t;
	}

	static TextMeshProUGUI Tmp(string name, GameObject parent)
	{
		return Go(name, parent).AddComponent<TextMeshProUGUI>();
	}

	/// <summary>
	/// Each button also gets an Image, as an editor-made button has. With click null the button is
	/// left unwired, so the caller can add a listener that needs the Button itself.
	/// </summary>
	static Button Btn(string name, GameObject parent, Action click, bool active = true, float x = 0, float y = 0)
	{
		var go = Go(name, parent, active, x, y);
		go.AddComponent<Image>();
		var b = go.AddComponent<Button>();
		if (click != null) b.onClick.AddListener(() => click());
		return b;
	}

	/// <summary>
	/// The objects are named prefix plus index from 0, so Animated("gift_particle", 5, ...) makes
	/// gift_particle0 to gift_particle4.
	/// </summary>
	static List<GameObject> Animated(string prefix, int count, GameObject parent)
	{
		var list = new List<GameObject>();
		for (int i = 0; i < count; i++)
		{
			var go = Go(prefix + i, parent);
			go.AddComponent<Animator>();
			list.Add(go);
		}
		return list;
	}

	/// <summary>
	/// The scrollbar is named after the picker kind, so "drag Profile_scrollbar 0.5" moves the
	/// profile picker. The thumbnails become children of the picker in the order given.
	/// </summary>
	static void Picker(string kind, GameObject parent, params string[] thumbnails)
	{
		var go = Go(kind, parent);
		var scroll = go.AddComponent<Scroll>();
		scroll.which_scroll_string = kind;
		scroll.cardScrollBar = Go(kind + "_scrollbar", go).AddComponent<Scrollbar>();
		scroll.cardThumbnails = thumbnails.Select(n => Img(n, go)).ToList();
	}

	/// <summary>
	/// The two fill images are children of the bar and take its name as a prefix, for example
	/// bar_content and bar_add_content.
	/// </summary>
	static GameObject Bar(string name, GameObject parent)
	{
		var go = Go(name, parent);
		var bar = go.AddComponent<BarScript>();
		bar.content = Img(name + "_content", go);
		bar.add_content = Img(name + "_add_content", go);
		return go;
	}

	/// <summary>
	/// Every panel of the menu starts inactive; only the top-level texts and buttons can be tapped
	/// or typed into when the scene loads.
	/// </summary>
	static void BuildMenu()
	{
		Tagged("google_anal", "google_anal").AddComponent<GoogleAnalyticsV4>();

		var menuObject = Tagged("menu", "menu");
		var menu = menuObject.AddComponent<MenuScript>();
		var games = menuObject.AddComponent<GPGDemo>();
		menuObject.AddComponent<Notifications>();
		menuObject.AddComponent<AudioSource>();
		var ads = Go("ad_manager").AddComponent<AdManager>();

		menu.coins_text = Txt("coins_text");
		menu.avatar_text = Txt("avatar_text");
		menu.user_level_text = Txt("user_level_text");
		// The profile photo is the Image of the button that opens the profile panel, so setting
		// the photo changes what that button shows.
		menu.profile_photo = Btn("open_profile_panel", null, menu.open_profile_panel).GetComponent<Image>();
		menu.bar = Bar("bar", null);
		menu.gift_date = Txt("gift_date");
		menu.new_items_object = Go("new_items_object");
		menu.new_item_text = Txt("new_item_text", menu.new_items_object);

		var buttons = new Button[3];
		for (int i = 0; i < 3; i++)
		{
			// The three level buttons sit at x -300, 0 and 300. Each listener passes its own
			// Button to menu.level, and because table is declared inside the loop, each lambda
			// keeps its own button.
			var table = buttons[i] = Btn("Button" + (i + 1), null, null, true, (i - 1) * 300, 0);
			table.onClick.AddListener(() => menu.level(table));
		}
		GameObject easy = buttons[0].gameObject, med = buttons[1].gameObject, hard = buttons[2].gameObject;
		menu.easy_button = buttons[0]; menu.med_button = buttons[1]; menu.hard_button = buttons[2];
		menu.easy_image = Img("easy_image", easy); menu.med_image = Img("med_image", med); menu.hard_image = Img("hard_image", hard);
		menu.easy_icon_image = Img("easy_icon_image", easy); menu.med_icon_image = Img("med_icon_image", med); menu.hard_icon_image = Img("hard_icon_image", hard);
		// The three texts start as 100, 1000 and 10000, for easy, medium and hard in that order.
		menu.easy_text = Txt("easy_text", easy, "100"); menu.med_text = Txt("med_text", med, "1000"); menu.hard_text = Txt("hard_text", hard, "10000");
		menu.easy_text_2 = Txt("easy_text_2", easy); menu.med_text_2 = Txt("med_text_2", med); menu.hard_text_2 = Txt("hard_text_2", hard);
		// Each crown button calls level with the matching table button, so tapping
		// crown_med_button acts as if Button2 were tapped.
		menu.crown_easy_button = Btn("crown_easy_button", null, () => menu.level(buttons[0]));
		menu.crown_med_button = Btn("crown_med_button", null, () => menu.level(buttons[1]));
		menu.crown_hard_button = Btn("crown_hard_button", null, () => menu.level(buttons[2]));

		// MenuScript and GPGDemo share this one Button, so whatever one of them does to it the
		// other sees.
		menu.stat_button = games.stat_button = Btn("stat_button", null, menu.show_leaderboards);
		Btn("LogIn", null, games.LogIn);
		Btn("OnLogOut", null, games.OnLogOut);
		ads.gold = Btn("gold", null, menu.video_coins);
		// The button starts not interactable, so tapping "gold" reports that until some script
		// turns it on.
		ads.gold.interactable = false;
		Btn("open_settings", null, menu.open_settings);
		Btn("open_store", null, menu.open_store);
		Btn("exit", null, menu.exit);

		menu.gift_panel = Go("gift_panel", null, false);
		menu.today_gift_text = Txt("today_gift_text", menu.gift_panel);
		// The gift panel gets five circles, four lines and five animated particles, named circle0
		// to circle4, line0 to line3 and gift_particle0 to gift_particle4.
		menu.circles = Enumerable.Range(0, 5).Select(i => Img("circle" + i, menu.gift_panel).gameObject).ToList();
		menu.lines = Enumerable.Range(0, 4).Select(i => Img("line" + i, menu.gift_panel).gameObject).ToList();
		menu.particles_gift = Animated("gift_particle", 5, menu.gift_panel);
		Btn("close_gift", menu.gift_panel, menu.close_gift);

		menu.easy_gold_panel = Go("easy_gold_panel", null, false);
		menu.easy_gold_text = Txt("easy_gold_text", menu.easy_gold_panel);
		menu.particles_gold = Animated("gold_particle", 5, menu.easy_gold_panel);
		Btn("close_easy_gold_panel", menu.easy_gold_panel, menu.close_easy_gold_panel);

		menu.profile_panel = Go("profile_panel", null, false);
		menu.chosen_name_text = Txt("chosen_name_text", menu.profile_panel);
		Picker("Profile", menu.profile_panel, "avatar0", "avatar1", "avatar2", "avatar3", "avatar4", "avatar5");
		Btn("save_close_profile_panel", menu.profile_panel, menu.save_close_profile_panel);
		Btn("close_profile_panel", menu.profile_panel, menu.close_profile_panel);

		var settings = menu.settings_panel = Go("settings_panel", null, false);
		menu.sound_object = Btn("sound_object", settings, menu.sound_on_off).gameObject;
		// Both toggle labels start as "OFF" until a script writes them.
		menu.sound_text = Txt("sound_text", settings, "OFF");
		menu.animation_object = Btn("animation_object", settings, menu.animation_on_off).gameObject;
		menu.animation_text = Txt("animation_text", settings, "OFF");
		menu.card_style_1 = Btn("card_style_1", settings, () => menu.card_style_on_off(true));
		menu.little_sign_1 = Img("little_sign_1", menu.card_style_1.gameObject);
		menu.text_1 = Tmp("text_1", menu.card_style_1.gameObject);
		menu.card_style_2 = Btn("card_style_2", settings, () => menu.card_style_on_off(true));
		menu.sign_2 = Img("sign_2", menu.card_style_2.gameObject);
		menu.little_sign_2 = Img("little_sign_2", menu.card_style_2.gameObject);
		menu.text_2 = Tmp("text_2", menu.card_style_2.gameObject);
		// A locked thumbnail's name starts with 'i' and holds its store item id at index 3.
		Picker("type_of_card", settings, "back0", "back1", "back2", "back3", "back4", "itm0", "itm1");
		Picker("type_of_sign", settings, "sign0", "sign1", "sign2", "itm2", "itm3");
		Picker("bg", settings, "bg0", "bg1", "bg2", "bg3");
		menu.items_in_settings = new List<GameObject>();
		menu.price_tags = new List<GameObject>();
		for (int i = 0; i < 4; i++)
		{
			// The index is copied so that each item's lambda opens its own popup; capturing i
			// would give 4 to every listener.
			int id = i;
			var item = Btn("settings_item" + i, settings, () => menu.open_popup_buy(id)).gameObject;
			menu.items_in_settings.Add(item);
			menu.price_tags.Add(Go("price_tag" + i, item));
		}
		Btn("close_settings", settings, menu.close_settings);
		menu.buy_panel = Go("buy_panel", null, false);
		Btn("buy", menu.buy_panel, menu.buy);
		Btn("close_popup_buy", menu.buy_panel, menu.close_popup_buy);
		menu.not_enough_panel = Go("not_enough_panel", null, false);
		Btn("close_not_enough_panel", menu.not_enough_panel, menu.close_not_enough_panel);
		Btn("close_sets_open_store", menu.not_enough_panel, menu.close_sets_open_store);

		// The store panel carries its own AudioSource, the Store script and the purchaser. Its
		// item buttons, buy popup and not-enough popup are bound to Store, not to MenuScript.
		var storePanel = menu.store_panel = Go("store_panel", null, false);
		storePanel.AddComponent<AudioSource>();
		var store = storePanel.AddComponent<Store>();
		var purchaser = storePanel.AddComponent<PurchaserInGame>();
		store.items = new List<GameObject>();
		store.item_buttons = new List<Button>();
		for (int i = 0; i < 4; i++)
		{
			int id = i;
			var item = Go("store_item" + i, storePanel);
			Go("store_item" + i + "_price", item);
			// Each store item holds a price object and a button labelled "BUY", and the button
			// calls store.open_popup_buy with the item's index.
			var use = Btn("store_item" + i + "_button", item, () => store.open_popup_buy(id));
			Txt("store_item" + i + "_label", use.gameObject, "BUY");
			store.items.Add(item);
			store.item_buttons.Add(use);
		}
		store.buy_panel = Go("store_buy_panel", null, false);
		Btn("store_buy", store.buy_panel, store.buy);
		Btn("store_close_popup_buy", store.buy_panel, store.close_popup_buy);
		store.not_enough_panel = Go("store_not_enough_panel", null, false);
		Btn("store_close_not_enough_panel", store.not_enough_panel, store.close_not_enough_panel);
		// Each coinsN text is a child of its buyN button and is bound to PurchaserInGame, whose
		// buyN method that button calls.
		purchaser.coins10 = Txt("coins10", Btn("buy10", storePanel, purchaser.buy10).gameObject);
		purchaser.coins20 = Txt("coins20", Btn("buy20", storePanel, purchaser.buy20).gameObject);
		purchaser.coins30 = Txt("coins30", Btn("buy30", storePanel, purchaser.buy30).gameObject);
		purchaser.coins40 = Txt("coins40", Btn("buy40", storePanel, purchaser.buy40).gameObject);
		// Closing the store is wired to MenuScript, not to Store.
		Btn("close_store", storePanel, menu.close_store);
	}

	/// <summary>A card as the prefab and the table hold it: children Text, sign and little_sign in
	/// that order; its Animator's "pivot" clip calls Card.pivot at its event.</summary>
	static Card MakeCard(string name, GameObject parent, float x = 0, float y = 0)
	{
		// A card is its own Canvas with a GraphicRaycaster, so it can take clicks on its own
		// layer.
		var go = Go(name, parent, true, x, y);
		go.AddComponent<Image>();
		go.AddComponent<Canvas>();
		go.AddComponent<GraphicRaycaster>();
		// When a script sets the "pivot" trigger, Card.pivot runs on the following frame, and only
		// if the card still exists and is active then.
		go.AddComponent<Animator>().TieClipEvent("pivot", a => a.GetComponent<Card>().pivot());
		var card = go.AddComponent<Card>();
		var button = go.AddComponent<Button>();
		// The card's click handler receives its own Button.
		button.onClick.AddListener(() => card.which_card(button));
		Tmp("Text", go);
		Img("sign", go, false);
		Img("little_sign", go);
		return card;
	}

	static void BuildGame()
	{
		Tagged("google_anal", "google_anal").AddComponent<GoogleAnalyticsV4>();

		// The template card is built like the table cards and passed to Runtime.KeepOutOfScene.
		// CardGame and DeckCreator are both given this same object as their card.
		var prefab = MakeCard("card", null).gameObject;
		Runtime.KeepOutOfScene(prefab);

		var gameObject = Tagged("game", "cardGame");
		var game = gameObject.AddComponent<CardGame>();
		var deck = gameObject.AddComponent<DeckCreator>();
		gameObject.AddComponent<Solver>();
		gameObject.AddComponent<AudioSource>();
		// The scene object carries two AudioSources: the first is added unassigned and the second
		// becomes game.audio2.
		game.audio2 = gameObject.AddComponent<AudioSource>();
		game.card = deck.card = prefab;

		Tagged("point_text", "point_text").AddComponent<TextMeshProUGUI>();
		var boom = Tagged("boom", "boom");
		boom.AddComponent<Animation>();
		// Three boom images are children of the "boom" object, which carries the Animation.
		game.boom_objects = Enumerable.Range(0, 3).Select(i => Img("boom" + i, boom).gameObject).ToList();

		game.bg_image = Img("bg_image");
		game.coins_text = Txt("coins_text");
		game.score_text = Txt("score_text");
		game.timer_text = Txt("timer_text");
		game.finished_text = Txt("finished_text");
		game.bar = Bar("bar", null);
		game.bar_text = Txt("bar_text");
		game.user_level_text = Txt("user_level_text");

		// The three peaks: tops 0-2, then 3-8, 9-17 and the face-up bottom row 18-27.
		var table = Go("table");
		deck.playcards = new List<GameObject>();
		deck.all_cards = new List<Card>();
		// The rows hold 3 + 6 + 9 + 10 = 28 cards, and k numbers them 0 to 27 across all rows.
		int[] rows = { 3, 6, 9, 10 };
		for (int row = 0, k = 0; row < 4; row++)
			for (int j = 0; j < rows[row]; j++, k++)
			{
				// x = -450 + 100 j + 50 (3 - row) and y = 300 - 50 row. For example, playcard0
				// sits at (-300, 300) and playcard27 at (450, 150).
				var holder = Go("playcard" + k, table, true, -450 + j * 100 + (3 - row) * 50, 300 - row * 50);
				var card = MakeCard("card" + k, holder);
				// Only the bottom row is set to playable 0 here; the other table cards keep Card's
				// default.
				if (row == 3) card.playable = 0;
				// playcards holds the holders and all_cards holds the Card components, both in
				// index order, so entry k of one matches entry k of the other.
				deck.playcards.Add(holder);
				deck.all_cards.Add(card);
			}

		// The face-up card is built by hand rather than with MakeCard. It has no Button or
		// Animator, and its children are front, Text, sign, little_sign and backcard, so Text is
		// at index 1 here, not 0.
		game.onGame_card = Go("onGame_card", null, true, 100, -300);
		game.onGame_card.AddComponent<Image>();
		game.onGame_card.AddComponent<Canvas>();
		game.onGame_card.AddComponent<Card>().playable = 0;
		Img("front", game.onGame_card);
		Tmp("Text", game.onGame_card);
		Img("sign", game.onGame_card, false);
		Img("little_sign", game.onGame_card);
		Img("backcard", game.onGame_card).GetComponent<RectTransform>().sizeDelta = new Vector2(90, 130);

		// The flip card is a full MakeCard card with an Animation that starts inactive. Added
		// last, it becomes index 28 of all_cards, after the 28 table cards.
		var flip = game.flip_new_card = MakeCard("flip_new_card", null, 0, -300).gameObject;
		flip.AddComponent<Animation>();
		flip.SetActive(false);
		deck.all_cards.Add(flip.GetComponent<Card>());

		game.backcards_parent = Go("backcards_parent");
		// 23 inactive backs run from x -450 to -230 in steps of 10. With the 28 table cards and
		// onGame_card they add up to 52.
		game.remaining_backCards = Enumerable.Range(0, 23).Select(i => Img("back" + i, game.backcards_parent, false, -450 + 10 * i, -300).gameObject).ToList();
		game.newCard_button = Btn("newCard_button", null, game.new_card, true, -200, -300).gameObject;
		game.remaining_cards_object = Go("remaining_cards_object", null, false);
		game.remaining_cards_number_text = Txt("remaining_cards_number_text", game.remaining_cards_object);
		game.backcard_light = Img("backcard_light");
		game.backcard_light.gameObject.AddComponent<Animation>();

		game.undo_button = Btn("undo_button", null, game.undo, true, 300, -300).gameObject;
		game.undo_times_object = Go("undo_times_object", null, false);
		game.undo_times_text = Txt("undo_times_text", game.undo_times_object);
		// The hint button always passes true.
		game.hint_button = Btn("hint_button", null, () => game.hint(true), true, 400, -300).gameObject;
		// The pop-up kinds are 2 for replay, 1 for a new game and 0 for exit, and the win/lost
		// screen buttons below use the same numbers.
		game.replay_button = Btn("replay_button", null, () => game.open_pop_up(2)).gameObject;
		game.new_game_button = Btn("new_game_button", null, () => game.open_pop_up(1)).gameObject;
		game.exit_button = Btn("exit_button", null, () => game.open_pop_up(0)).gameObject;
		// All four extra-card and extra-undo buttons start inactive, like the blocker panel, until
		// the game shows them.
		game.extra_button_coins = Btn("extra_button_coins", null, game.extra_cards_coins, false).gameObject;
		game.extra_cards_value_text = Txt("extra_cards_value_text", game.extra_button_coins);
		game.extra_button_video = Btn("extra_button_video", null, game.extra_cards_video, false).gameObject;
		game.extra_undo_button = Btn("extra_undo_button", null, game.extra_undo_video, false).gameObject;
		game.extra_undo_coins_button = Btn("extra_undo_coins_button", null, game.extra_undo_coins, false).gameObject;
		game.undo_coins_value_text = Txt("undo_coins_value_text", game.extra_undo_coins_button);
		game.blocker_panel = Go("blocker_panel", null, false);

		game.pop_up = Go("pop_up", null, false);
		game.pop_up_quest_text = Txt("pop_up_quest_text", game.pop_up);
		game.yes_button = Btn("yes_button", game.pop_up, game.yes);
		game.pop_up_yes_text = Txt("pop_up_yes_text", game.yes_button.gameObject);
		// The no button only closes the pop-up, while yes calls game.yes.
		game.no_button = Btn("no_button", game.pop_up, game.close_pop_up);
		game.pop_up_no_text = Txt("pop_up_no_text", game.no_button.gameObject);
		game.pop_up_coins = Go("pop_up_coins", game.pop_up);
		game.pop_up_coins_text = Txt("pop_up_coins_text", game.pop_up_coins);

		var screen = game.win_lost_screen = Go("win_lost_screen", null, false);
		game.profile_photo = Img("profile_photo", screen);
		game.earned_exp_text = Txt("earned_exp_text", screen);
		game.earned_coins_text = Txt("earned_coins_text", screen);
		game.crown = Img("crown", screen);
		game.oks = Go("oks", screen);
		// The win/lost screen holds three animated oks (ok0 to ok2) and five lights (light0 to
		// light4).
		game.oks_list = Animated("ok", 3, game.oks);
		game.lights_object = Go("lights_object", screen);
		game.lights = Animated("light", 5, game.lights_object);
		game.winlost_new_game_button = Btn("winlost_new_game_button", screen, () => game.open_pop_up(1));
		game.new_game_cost_text = Txt("new_game_cost_text", game.winlost_new_game_button.gameObject);
		game.winlost_replay_button = Btn("winlost_replay_button", screen, () => game.open_pop_up(2));
		game.replay_cost_text = Txt("replay_cost_text", game.winlost_replay_button.gameObject);
		game.winlost_exit_button = Btn("winlost_exit_button", screen, () => game.open_pop_up(0));
		game.bg_image_front = Img("bg_image_front", null, false);

		game.rate_panel = Go("rate_panel", null, false);
		Btn("rate_yes", game.rate_panel, game.rate_yes);
		Btn("rate_never", game.rate_panel, game.rate_never);
		Btn("rate_later", game.rate_panel, game.rate_later);
	}
}
