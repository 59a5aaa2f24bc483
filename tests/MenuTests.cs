/*
 * Tests that drive the menu through the Play helper. Each test builds a Play, which starts on a
 * fresh data folder and is disposed by the using declaration. The test then sets PlayerPrefs,
 * issues typed commands and asserts on UI text, on whether buttons can be tapped and on stored
 * prefs. Restart starts the program again on the same data folder, so prefs carry over from one
 * start to the next.
 */
using System;
using System.Linq;
using Assets.SimpleAndroidNotifications;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static Play;

public class MenuTests
{
	/// <summary>
	/// Stores the moment `ago` before now as separate year, month, day, hour and minute prefs, with
	/// millisecond set to zero and no seconds kept. A restart then finds a gift unlock time that
	/// has already passed.
	/// </summary>
	static void UnlockGiftAgo(TimeSpan ago)
	{
		var t = DateTime.Now - ago;
		PlayerPrefs.SetInt("year", t.Year); PlayerPrefs.SetInt("month", t.Month); PlayerPrefs.SetInt("day", t.Day);
		PlayerPrefs.SetInt("hour", t.Hour); PlayerPrefs.SetInt("minute", t.Minute); PlayerPrefs.SetInt("millisecond", 0);
	}

	[Fact]
	public void Job01_MenuStart_ShowsBalanceLevelNameAvatar_ThenEnablesTablesItPays()
	{
		using var play = new Play();
		Assert.Equal("1100", Text("coins_text"));
		Assert.Equal("1", Text("user_level_text"));
		Assert.Equal("Your Name", Text("avatar_text"));
		Assert.Equal("avatar/avatar_0", Find("open_profile_panel").GetComponent<Image>().sprite.name);
		// The table buttons are still disabled right after start and become tappable only after
		// the short wait.
		Assert.False(Tappable("Button1"));
		play.Do("wait 0.1");
		Assert.True(Tappable("Button1"));
		Assert.True(Tappable("Button2"));
		Assert.False(Tappable("Button3"));
	}

	[Fact]
	public void Rule_TablesEnabledByBalance()
	{
		using var play = new Play();
		// Each pair is a balance and how many tables it enables: 99 enables none, 100 enables one,
		// 9999 enables two and 10000 enables all three.
		foreach (var (coins, enabled) in new[] { (99, 0), (100, 1), (9999, 2), (10000, 3) })
		{
			PlayerPrefs.SetInt("coins", coins);
			play.Do("tap open_store", "tap close_store", "wait 0.1");
			Assert.Equal(enabled, new[] { "Button1", "Button2", "Button3" }.Count(Tappable));
			// The crown buttons must follow the same balance boundaries as the table buttons.
			Assert.Equal(enabled, new[] { "crown_easy_button", "crown_med_button", "crown_hard_button" }.Count(Tappable));
		}
	}

	[Fact]
	public void Job02_DailyGift_FirstStartAndEachUnlockPayTheStreakStep()
	{
		using var play = new Play();
		Assert.Equal(1100, Pref("coins"));
		Assert.True(Active("gift_panel"));
		Assert.Equal(2, Pref("gift"));
		// 86401 seconds is one day plus one second, so exactly one reminder is set for just after
		// the next unlock.
		Assert.Equal(86401, NotificationManager.Scheduled.Single().Delay.TotalSeconds);
		Assert.StartsWith("23h", Text("gift_date"));
		Assert.Equal(DateTime.Now.AddDays(1).Day, Pref("day"));

		UnlockGiftAgo(TimeSpan.FromMinutes(1));
		play.Do("tap close_gift", "wait 0.1");
		// The gift pays 300: 1100 plus 300 gives 1400, and the streak step moves from 2 to 3 with
		// still only one reminder scheduled.
		Assert.Equal(1400, Pref("coins"));
		Assert.Equal("300", Text("today_gift_text"));
		Assert.Equal(3, Pref("gift"));
		Assert.Single(NotificationManager.Scheduled);
	}

	[Fact]
	public void Rule_GiftStreakStepsStopAtFiveAndResetAfterAMissedDay()
	{
		using var play = new Play();
		// Each pair is what the due gift pays and the step stored after it. Step 2 pays 300, step
		// 3 pays 400 and step 4 pays 600; step 5 pays 900 and stays at 5.
		foreach (var (pay, next) in new[] { (300, 3), (400, 4), (600, 5), (900, 5), (900, 5) })
		{
			int before = Pref("coins");
			UnlockGiftAgo(TimeSpan.FromSeconds(1));
			// A restart alone collects the due gift, with no tap on the gift panel.
			play.Restart().Do("wait 0.1");
			Assert.Equal(before + pay, Pref("coins"));
			Assert.Equal(next, Pref("gift"));
		}
		// An unlock day before today (day 0 is the previous month's last day) starts the streak over.
		int coins = Pref("coins");
		UnlockGiftAgo(TimeSpan.Zero);
		PlayerPrefs.SetInt("day", 0);
		play.Restart();
		// After the reset the gift pays 200 and the step goes back to 2.
		Assert.Equal(coins + 200, Pref("coins"));
		Assert.Equal(2, Pref("gift"));
		// So does one late in the previous month, though its day number may be above today's.
		coins = Pref("coins");
		UnlockGiftAgo(TimeSpan.FromDays(DateTime.Now.Day));
		PlayerPrefs.SetInt("day", 28);
		play.Restart();
		Assert.Equal(coins + 200, Pref("coins"));
	}

	[Fact]
	public void Job03_ChooseTable_ChargesTheFeeStoresLevelOpensGame()
	{
		using var play = new Play();
		play.Do("wait 0.1", "tap Button2", "wait 0.1");
		// Button2 costs 1000: the starting 1100 drops to 100. Its number is stored as the level
		// before the game scene opens.
		Assert.Equal(100, Pref("coins"));
		Assert.Equal(2, Pref("level"));
		Assert.Equal("game", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Assert.Equal("100", Text("coins_text"));
	}

	[Fact]
	public void Job04_Settings_SwitchAndStaySwitched()
	{
		using var play = new Play();
		play.Do("tap open_settings", "tap sound_object", "tap animation_object", "tap card_style_2");
		Assert.Equal("OFF", Text("sound_text"));
		// Turning a switch off stores 0, and choosing the second card style stores 1.
		Assert.Equal((0, 0, 1), (Pref("Sound"), Pref("Animation"), Pref("CardStyle")));
		play.Restart().Do("tap open_settings");
		Assert.Equal("OFF", Text("sound_text"));
		Assert.Equal("OFF", Text("animation_text"));
		// After a restart the saved style's button is disabled and the other one can be tapped.
		Assert.False(Tappable("card_style_2"));
		Assert.True(Tappable("card_style_1"));
		play.Do("tap sound_object");
		Assert.Equal(("ON", 1), (Text("sound_text"), Pref("Sound")));
	}

	[Fact]
	public void Job05_SettingsShop_BuysAtItsPriceOrOpensNotEnough()
	{
		using var play = new Play();
		PlayerPrefs.SetInt("coins", 15000);
		play.Do("tap open_settings", "tap settings_item1", "tap buy");
		// Item1 costs 5000 and item2 costs 10000, which leaves 0 coins, so item3 cannot be bought
		// and opens the not-enough panel.
		Assert.Equal((1, 10000), (Pref("item1"), Pref("coins")));
		Assert.False(Active("price_tag1"));
		play.Do("tap settings_item2", "tap buy");
		Assert.Equal((1, 0), (Pref("item2"), Pref("coins")));
		play.Do("tap settings_item3", "tap buy");
		Assert.Equal(0, Pref("item3"));
		Assert.True(Active("not_enough_panel"));
		play.Do("tap close_sets_open_store");
		Assert.False(Active("settings_panel"));
		Assert.True(Active("store_panel"));
	}

	[Fact]
	public void Job06_StorePanel_BuyThenUse()
	{
		using var play = new Play();
		PlayerPrefs.SetInt("coins", 30000);
		play.Do("tap open_store", "tap store_item1_button", "tap store_buy");
		// The first tap on a store item buys it for 5000, and a second tap applies it. After that
		// the item's button stays disabled while it is in use.
		Assert.Equal((1, 25000), (Pref("item1"), Pref("coins")));
		Assert.Equal("USE", Text("store_item1_label"));
		play.Do("tap store_item1_button");
		Assert.Equal((6, 6), (Pref("type_of_card"), Pref("card_type_used")));
		Assert.False(Tappable("store_item1_button"));
		play.Do("tap store_item2_button", "tap store_buy", "tap store_item2_button");
		Assert.Equal(("3", 3), (PlayerPrefs.GetString("type_of_sign"), Pref("deck_front")));
		play.Do("tap store_item3_button", "tap store_buy");
		Assert.True(Active("store_not_enough_panel"));
		Assert.Equal(0, Pref("item3"));
	}

	[Fact]
	public void Job07_Pickers_ChooseAndSkipLockedUntilBought()
	{
		using var play = new Play();
		play.Do("tap open_settings", "drag type_of_card_scrollbar 0.5", "drag type_of_sign_scrollbar 0.5", "drag bg_scrollbar 1", "wait 0.5");
		// Half way along the card scrollbar selects card type 3. Dragging to the end keeps 3 while
		// item1 is not owned.
		Assert.Equal(3, Pref("type_of_card"));
		Assert.Equal("2", PlayerPrefs.GetString("type_of_sign"));
		Assert.Equal("3", PlayerPrefs.GetString("bg"));
		play.Do("drag type_of_card_scrollbar 1", "wait 0.5");
		Assert.Equal(3, Pref("type_of_card"));
		PlayerPrefs.SetInt("item1", 1);
		play.Do("wait 0.1");
		// Once item1 is owned, the same scrollbar position reaches card type 6 after a short wait.
		Assert.Equal(6, Pref("type_of_card"));
	}

	[Fact]
	public void Job08_Profile_NameAndAvatarSavedAndShown()
	{
		using var play = new Play();
		play.Do("tap open_profile_panel", "type chosen_name_text Ada", "drag Profile_scrollbar 0.6", "wait 0.2", "tap save_close_profile_panel");
		Assert.Equal("Ada", PlayerPrefs.GetString("name"));
		// Dragging the profile scrollbar to 0.6 selects avatar_3, and both the name and the avatar
		// survive a restart.
		Assert.Equal("avatar/avatar_3", Find("open_profile_panel").GetComponent<Image>().sprite.name);
		play.Restart();
		Assert.Equal("Ada", Text("avatar_text"));
		Assert.Equal("avatar/avatar_3", Find("open_profile_panel").GetComponent<Image>().sprite.name);
	}

	[Fact]
	public void Job09_CoinPacks_UnpaidUnlessTheTestPays()
	{
		using var play = new Play();
		play.Do("tap open_store");
		Assert.Contains("[billing] initialised with 5_000_coins, 20_000_coins, 50_000_coins, 200_000_coins", play.Log.ToString());
		play.Do("tap buy10");
		Assert.Equal(1100, Pref("coins"));
		// Until purchases are paid, a pack purchase fails and leaves the balance unchanged.
		Assert.Contains("OnPurchaseFailed: FAIL. Product: '5_000_coins'", play.Log.ToString());
		UnityPurchasing.PayNextPurchases(true);
		// Each pack adds to the running total: 1100 + 5000 = 6100, then +20000, +50000 and
		// +200000. Dispose turns paying back off.
		foreach (var (pack, coins) in new[] { ("buy10", 6100), ("buy20", 26100), ("buy30", 76100), ("buy40", 276100) })
		{
			play.Do("tap " + pack);
			Assert.Equal(coins, Pref("coins"));
		}
	}

	[Fact]
	public void Job10_RewardedVideo_PaysByUserLevelAndShowsGoldPanel()
	{
		using var play = new Play();
		PlayerPrefs.SetInt("user_level", 4);
		play.Restart().Do("wait 0.1", "tap gold");
		// At user level 4 the rewarded video pays 300, so 1100 becomes 1400.
		Assert.Equal(1400, Pref("coins"));
		Assert.True(Active("easy_gold_panel"));
		Assert.Equal("300", Text("easy_gold_text"));
		play.Do("tap close_easy_gold_panel");
		Assert.Equal("1400", Text("coins_text"));
	}

	[Fact]
	public void Job11_Leaderboards_SignInReportsBestsShowsAndSignsOut()
	{
		using var play = new Play();
		PlayerPrefs.SetInt("high_score", 890);
		PlayerPrefs.SetInt("best_time", 94000);
		play.Do("tap stat_button");
		var boards = PlayGamesPlatform.Instance.Boards;
		// The stored high score and best time are both reported to their leaderboards when the
		// stat button signs in.
		Assert.Equal(890, boards["LEADERBOARD_HIGH_SCORE_ID"]);
		Assert.Equal(94000, boards["LEADERBOARD_BEST_TIME_ID"]);
		Assert.Contains("[play games] leaderboards: LEADERBOARD_HIGH_SCORE_ID 890", play.Log.ToString());
		Assert.True(Tappable("stat_button"));
		play.Do("tap OnLogOut");
		Assert.False(Social.localUser.authenticated);
	}

	[Fact]
	public void Job12_BackKeyInMenuQuits()
	{
		using var play = new Play();
		play.Do("back");
		// The back key in the menu ends the shell.
		Assert.True(play.Shell.Ended);
	}
}
