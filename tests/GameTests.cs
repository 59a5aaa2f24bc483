/*
 * xUnit tests that play the game through a Play session and check the result. Each test opens a
 * Play with `using`, starts a game with StartGame (level first, then an optional second number),
 * and runs scripted steps with Do such as "tap name", "wait seconds" and "back", where the waits
 * let frames run. Several tests write card numbers or Game fields directly before tapping, to
 * force one exact situation. Assertions read scene objects, Game fields, UI texts and saved
 * preferences. FaceUp, DealtFrom, Playable and PlayOne are read-only helpers over that state;
 * PlayOne also taps.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

public class GameTests
{
	/// <summary>
	/// A card counts as face up when its child named "Text" is active; the sprite is not consulted
	/// here.
	/// </summary>
	static bool FaceUp(int k) { return Find("card" + k).transform.Find("Text").gameObject.activeSelf; }

	/// <summary>Whether the dealt deck is a line of the deal file of this name or of its "_2" twin.</summary>
	static bool DealtFrom(string name)
	{
		// Each deck number is followed by a space, so the built line ends in a space and must
		// equal a whole file line exactly.
		string line = string.Join("", Find("game").GetComponent<Solver>().shuffled_new_deck.Select(c => c + " "));
		// Reads name.txt and name_2.txt from Resources under the test's base directory, and is
		// true if either file has the line.
		return new[] { name, name + "_2" }.Any(f => File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", f + ".txt")).Split('\n').Contains(line));
	}

	/// <summary>The first table card that plays on the open card, or -1.</summary>
	static int Playable()
	{
		var table = Table;
		// Slots 0 to 27 are the table. playable is 0 for an uncovered card (the cover test sees it
		// drop from 1 to 0), and activeSelf leaves out cards already played.
		for (int k = 0; k < 28; k++)
		{
			if (table[k].playable == 0 && table[k].gameObject.activeSelf && PlaysOn(table[k].number, Game.current_number)) return k;
		}
		return -1;
	}

	/// <summary>Plays the first playable table card, drawing until there is one.</summary>
	static int PlayOne(Play play)
	{
		int k;
		while ((k = Playable()) < 0) play.Do("tap newCard_button", "wait 0.5");
		// The 1.5 s wait gives the card's move time to finish before the caller asserts.
		play.Do("tap card" + k, "wait 1.5");
		return k;
	}

	[Fact]
	public void Job13_Deal_TableFromTheLevelsFileStockOpenClockRunning()
	{
		using var play = new Play(3);
		play.StartGame(1);
		var deck = Find("game").GetComponent<Solver>().shuffled_new_deck;
		Assert.True(DealtFrom("game_easy"));
		for (int k = 0; k < 28; k++)
		{
			// Deck entries hold sign * 100 + rank, as the draw test's % 100 and / 100 show: for
			// example, 312 is rank 12 of sign 3.
			Assert.Equal(deck[k] % 100, Table[k].number);
			// The last ten slots, 18 to 27, start face up; slots 0 to 17 start face down.
			Assert.Equal(k >= 18, FaceUp(k));
			Assert.Equal(k >= 18 ? "deck_front_0" : "card_back_0", Find("card" + k).GetComponent<Image>().sprite.name);
		}
		// The stock is 52 − 28 table cards − 1 open card = 23.
		Assert.Equal(23, Enumerable.Range(0, 23).Count(i => Active("back" + i)));
		Assert.Equal("23", Text("remaining_cards_number_text"));
		// deck[28], the first card after the table, is the open card.
		Assert.Equal(deck[28] % 100, Game.current_number);
		Assert.True(Active("onGame_card"));
		string clock = Text("timer_text");
		play.Do("wait 2");
		Assert.NotEqual(clock, Text("timer_text"));
	}

	[Fact]
	public void Rule_EachLevelDealsFromItsOwnFiles()
	{
		// Level 2 deals from game_med and level 3 from game_hard; each pass makes and disposes its
		// own Play.
		foreach (var (level, names) in new[] { (2, "game_med"), (3, "game_hard") })
		{
			using var play = new Play(level);
			play.StartGame(level);
			Assert.True(DealtFrom(names));
		}
	}

	[Fact]
	public void Job14_PlayTableCard_MovesItToTheOpenCardAndScores()
	{
		using var play = new Play(3);
		play.StartGame(1);
		int k = PlayOne(play);
		Assert.False(Active("card" + k));
		Assert.Equal(Table[k].number, Game.current_number);
		Assert.Equal(Table[k].number, Find("onGame_card").GetComponent<Card>().number);
		// The first play of a game scores 10.
		Assert.Equal("10", Text("score_text"));
	}

	[Fact]
	public void Rule_LegalPlayIsOneRankEitherWayWithKingAndAceAdjacent()
	{
		using var play = new Play(3);
		play.StartGame(1);
		// Each case is (slot, rank forced, open card, whether it is legal): a rank plays on one
		// either side, and 13 and 1 count as neighbours. So 5 on 9 and 2 on 13 are refused. The
		// slots are face-up ones, so no cover decides the result.
		foreach (var (k, rank, open, legal) in new[] { (18, 5, 9, false), (19, 13, 1, true), (20, 1, 13, true), (21, 13, 12, true), (22, 2, 13, false) })
		{
			Table[k].number = rank;
			Game.current_number = open;
			play.Do("tap card" + k, "wait 0.1");
			Assert.Equal(legal, Game.current_number == rank);
			// A legal play also pushes the card onto Game.stack.
			Assert.Equal(legal, Game.stack.Contains(Table[k]));
		}
	}

	[Fact]
	public void Rule_CardTurnsUpOnlyWhenBothCoversAreGone()
	{
		using var play = new Play(3);
		play.StartGame(1);
		// Card 9 lies under cards 18 and 19.
		Table[18].number = 5; Table[19].number = 6; Game.current_number = 4;
		// With the open card at 4, the 5 plays, and then the 6 plays on the 5.
		play.Do("tap card18", "wait 1.5");
		Assert.Equal(1, Table[9].playable);
		Assert.False(FaceUp(9));
		play.Do("tap card19", "wait 1.5");
		Assert.Equal(0, Table[9].playable);
		Assert.True(FaceUp(9));
		Assert.Equal("deck_front_0", Find("card9").GetComponent<Image>().sprite.name);
	}

	[Fact]
	public void Rule_ComboScores10_20_30AndResets()
	{
		using var play = new Play(3);
		play.StartGame(1);
		Game.current_number = 1;
		// With the open card at 1, slots 18 to 21 get ranks 2 to 5, so every tap is legal.
		for (int i = 0; i < 4; i++) Table[18 + i].number = 2 + i;
		play.Do("tap card18", "tap card19", "tap card20");
		// Three quick plays score 10 + 20 + 30 = 60.
		Assert.Equal(60, Game.score);
		play.Do("wait 3", "tap card21", "wait 1.5");
		// After the 3 s pause the combo restarts, so the fourth play adds 10 and the score is 70.
		Assert.Equal(70, Game.score);
		play.Do("tap newCard_button");
		// A draw sets the combo counter back to 0.
		Assert.Equal(0, Game.point_times);
	}

	[Fact]
	public void Job15_DrawFromStock_OpensTheNextCard()
	{
		using var play = new Play(3);
		play.StartGame(1);
		// Index 1, not 0, holds the card the next draw opens.
		int next = Game.remaining_cards[1];
		play.Do("tap newCard_button", "wait 1");
		Assert.Equal(next % 100, Game.current_number);
		Assert.Equal(next / 100, Game.current_sign);
		Assert.Equal("22", Text("remaining_cards_number_text"));
		Assert.Equal(22, Enumerable.Range(0, 23).Count(i => Active("back" + i)));
	}

	[Fact]
	public void Job16_Undo_RestoresCardCoversAndOpenCardForPoints()
	{
		using var play = new Play(3);
		play.StartGame(1);
		Table[18].number = 5; Table[19].number = 6; Game.current_number = 4;
		play.Do("tap card18", "wait 1.5", "tap card19", "wait 1.5");
		Assert.True(FaceUp(9));
		int score = Game.score;
		Vector3 slot = Find("game").GetComponent<DeckCreator>().old_positions[19];
		play.Do("tap undo_button", "wait 1.5");
		// Undoing the 6 takes back 5 of the points.
		Assert.Equal(score - 5, Game.score);
		Assert.True(Active("card19"));
		// The squared distance to the slot is compared to 0, rounded to two decimal places.
		Assert.Equal(0, Vector3.SqrMagnitude(Find("playcard19").transform.position - slot), 2);
		// The open card goes back to the 5 played from card 18.
		Assert.Equal(5, Game.current_number);
		Assert.Equal(1, Table[9].playable);
		Assert.False(FaceUp(9));
		Assert.Equal("card_back_0", Find("card9").GetComponent<Image>().sprite.name);
	}

	[Fact]
	public void Rule_UndoLevel2StopsAfterThreeThenSellsMore_Level3HasNone()
	{
		using var play = new Play(2);
		play.StartGame(2);
		// Four plays, so there is a move left after three undos.
		for (int i = 0; i < 4; i++) PlayOne(play);
		for (int i = 0; i < 3; i++) play.Do("tap undo_button", "wait 1.5");
		Assert.Equal("0", Text("undo_times_text"));
		Assert.False(Active("undo_button"));
		Assert.True(Active("extra_undo_button"));
		// Three undos use up level 2's allowance, so the undo button gives way to the extra-undo
		// one.
		Assert.True(Tappable("extra_undo_coins_button"));
		int coins = Pref("coins");
		play.Do("tap extra_undo_coins_button");
		// The extra undos cost 200 coins.
		Assert.Equal(coins - 200, Pref("coins"));
		Assert.Equal((3, true), (Game.undo_times, Active("undo_button")));

		// Do returns the play, so the same session goes back to the menu and then starts a level 3
		// game.
		play.Do("back", "tap yes_button", "wait 0.1").StartGame(3);
		Assert.False(Active("undo_button"));
	}

	[Fact]
	public void Job17_Hint_ShakesPlayableCardsForItsCost()
	{
		using var play = new Play(3);
		play.StartGame(1);
		// With the open card at 6, cards of rank 5 and 7 play, and the 6 on card 19 does not.
		Table[18].number = 5; Table[19].number = 6; Table[20].number = 7; Game.current_number = 6;
		Game.score = 10;
		play.Do("tap hint_button");
		// A hint costs 3 points (10 → 7) and triggers "salla" on each playable card.
		Assert.Equal(7, Game.score);
		Assert.Contains("salla", Find("card18").GetComponent<Animator>().triggers);
		Assert.Contains("salla", Find("card20").GetComponent<Animator>().triggers);
		Assert.DoesNotContain("salla", Find("card19").GetComponent<Animator>().triggers);
		Game.score = 4;
		play.Do("tap hint_button");
		// At a score of 4 the hint takes nothing.
		Assert.Equal(4, Game.score);
	}

	[Fact]
	public void Job18_ExtraCards_ThreeMoreForCoinsOrVideo()
	{
		using var play = new Play(11);
		play.StartGame(1, 1000);
		// Twenty-three draws empty the stock.
		for (int i = 0; i < 23; i++) play.Do("tap newCard_button", "wait 0.6");
		Assert.True(Active("extra_button_video"));
		play.Do("tap extra_button_video", "wait 1");
		// remaining_cards keeps drawn cards: 24 at the deal, and each purchase of three adds to it
		// (27, then 30). The counter text shows only the undrawn ones.
		Assert.Equal(27, Game.remaining_cards.Count);
		Assert.Equal("3", Text("remaining_cards_number_text"));
		// The end countdown has not started, since there are cards to draw again.
		Assert.False(Game.ends_start);
		for (int i = 0; i < 3; i++) play.Do("tap newCard_button", "wait 0.6");
		Game.score = 30;
		play.Do("wait 0.1", "tap extra_button_coins", "wait 1");
		Assert.Equal(30, Game.remaining_cards.Count);
		// Taken from 1000: the 100 fee, then 25 for the coin purchase; the video purchase took no
		// coins.
		Assert.Equal(900 - 25, Pref("coins"));
		Assert.Equal(0, Game.score);
	}

	[Fact]
	public void Job19_Win_PaysTwiceTheFeeRecordsBestsAndLevelsUp()
	{
		using var play = new Play(1);
		play.StartGame(1, 1000);
		play.Moves(Winning()).Do("wait 8");
		int score = Game.score;
		Assert.True(Active("win_lost_screen"));
		Assert.True(Active("crown"));
		// From 1000, the 100 fee leaves 900, and the win pays 200, twice the fee; the text shows
		// the net + 100.
		Assert.Equal(900 + 200, Pref("coins"));
		Assert.Equal("+ 100", Text("earned_coins_text"));
		Assert.Equal(score, Pref("high_score"));
		Assert.InRange(Pref("best_time"), 1000, 600000);
		// 200 experience makes level 2, the rest carries over towards 2 * 2 * 200.
		Assert.True(score >= 200);
		// For example, a score of 260 gives level 2, val 60 and a bar of "60/800".
		Assert.Equal((2, score - 200, 800), (Pref("user_level"), Pref("val"), Pref("max_val")));
		Assert.Equal($"{score - 200}/800", Text("bar_text"));
	}

	[Fact]
	public void Job20_Loss_NoMoveLeftCountsDownToTheLossScreen()
	{
		using var play = new Play(11);
		play.StartGame(1, 1000);
		// Card 22 is played first, so the later undo has a move to take back.
		play.Do("tap card22", "wait 1.5");
		for (int i = 0; i < 23; i++) play.Do("tap newCard_button", "wait 0.6");
		play.Do("wait 2");
		Assert.StartsWith("Game Ends in:", Text("finished_text"));
		// An undo stops the countdown; running out again counts down from the start.
		play.Do("wait 6", "tap undo_button", "wait 1", "tap newCard_button", "wait 3");
		// After the undo the countdown stopped; once the stock runs out again, it shows anew.
		Assert.StartsWith("Game Ends in:", Text("finished_text"));
		play.Do("wait 10");
		Assert.True(Active("win_lost_screen"));
		Assert.False(Active("crown"));
		Assert.Equal("- 100", Text("earned_coins_text"));
		Assert.True(Active("winlost_replay_button"));
		// A loss pays nothing back: the balance stays at 1000 minus the fee, and the text shows -
		// 100.
		Assert.Equal(900, Pref("coins"));
		// Each closed interstitial requests the next, so every later show finds one loaded.
		int shown = Shown(play);
		for (int i = 0; i < 3; i++) { AdManager.instance.ShowInterstitial(); play.Do("wait 0.1"); }
		Assert.Equal(shown + 3, Shown(play));
	}

	/// <summary>
	/// Counts occurrences: n matches split the log into n + 1 pieces.
	/// </summary>
	static int Shown(Play play) { return play.Log.ToString().Split("[ads] interstitial shown").Length - 1; }

	[Fact]
	public void Job21_Replay_HalfTheFeeRewindsEveryMoveSameDeal()
	{
		using var play = new Play(3);
		play.StartGame(1, 1000);
		var numbers = Table.Select(c => c.number).ToList();
		int k = PlayOne(play);
		play.Do("tap newCard_button", "wait 1", "tap replay_button", "tap yes_button", "wait 5");
		// A replay costs half the fee: 900 − 50 = 850.
		Assert.Equal(900 - 50, Pref("coins"));
		Assert.Empty(Game.stack);
		Assert.True(Active("card" + k));
		// Every move is rewound: one card used, a full stock of 23 and a score of 0.
		Assert.Equal((1, "23", 0), (Game.used_card_number, Text("remaining_cards_number_text"), Game.score));
		Assert.Equal(numbers, Table.Select(c => c.number).ToList());
		// The replay button is hidden after use.
		Assert.False(Active("replay_button"));
	}

	[Fact]
	public void Job22_NewGame_FullFeeAndANewDeal()
	{
		using var play = new Play(3);
		play.StartGame(1, 1000);
		var first = Game;
		play.Do("tap new_game_button", "tap yes_button", "wait 8");
		// A fee for the first game and another for the new one: 1000 − 100 − 100 = 800.
		Assert.Equal(800, Pref("coins"));
		// The new game's Game object is a different instance.
		Assert.NotSame(first, Game);
		Assert.Equal(28, Table.Count(c => c.number > 0));
		Assert.Equal("800", Text("coins_text"));
	}

	[Fact]
	public void Job23_ExitToMenu_ByPopUpOrBackKey_ShowsNewBalance()
	{
		using var play = new Play(3);
		play.StartGame(1, 1000);
		play.Do("tap exit_button", "tap no_button");
		// "no" only closes the pop-up and the game stays open.
		Assert.False(Active("pop_up"));
		play.Do("back", "tap yes_button", "wait 0.1");
		Assert.Equal("menu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		// The menu shows the balance after the game's fee.
		Assert.Equal("900", Text("coins_text"));
	}

	[Fact]
	public void Job24_RatingPrompt_YesOpensStoreNeverAndLaterClose()
	{
		using var play = new Play(3);
		play.StartGame(1, 5000);
		play.Moves(Winning()).Do("wait 8");
		Assert.True(Active("rate_panel"));
		// "later" closes the panel without saving rate.
		play.Do("tap rate_later");
		Assert.False(Active("rate_panel"));
		Assert.Equal(0, Pref("rate"));
		// The panel is reopened directly for each case, and rate is set back to 0 before the "yes"
		// case.
		Game.rate_panel.SetActive(true);
		play.Do("tap rate_never");
		Assert.Equal((1, false), (Pref("rate"), Active("rate_panel")));
		PlayerPrefs.SetInt("rate", 0);
		Game.rate_panel.SetActive(true);
		play.Do("tap rate_yes");
		// "yes" opens the store page and saves rate as 1.
		Assert.Contains("Application.OpenURL market://details?id=", play.Log.ToString());
		Assert.Equal(1, Pref("rate"));
		Assert.False(Active("rate_panel"));
	}
}
