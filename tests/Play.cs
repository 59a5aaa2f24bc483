using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A run of the start on a fresh data folder, driven by typed commands.</summary>
public sealed class Play : IDisposable
{
	public readonly StringWriter Log = new StringWriter();
	public readonly string Data = Path.Combine(Path.GetTempPath(), "tripeaks-test-" + Guid.NewGuid().ToString("N"));
	readonly int seed;
	public Shell Shell;

	public Play(int seed = 1)
	{
		this.seed = seed;
		Restart();
	}

	/// <summary>The next start of the program on the same data folder.</summary>
	public Play Restart()
	{
		foreach (var f in typeof(CompleteProject.PurchaserInGame).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
			f.SetValue(null, null);
		Shell = new Shell(Data, seed, Log);
		return this;
	}

	public Play Do(params string[] commands)
	{
		foreach (var c in commands) Shell.Run(c);
		return this;
	}

	public static GameObject Find(string name) { return Shell.Find(name); }
	public static bool Active(string name) { return Find(name) != null; }
	public static string Text(string name) { return Find(name).GetComponent<Text>().text; }
	public static bool Tappable(string name) { return Find(name).GetComponent<Button>().interactable; }
	public static int Pref(string key) { return PlayerPrefs.GetInt(key); }
	public static CardGame Game { get { return Find("game").GetComponent<CardGame>(); } }
	public static List<Card> Table { get { return Find("game").GetComponent<DeckCreator>().cards_on_table; } }

	/// <summary>Whether a card of this rank plays on the open card: one rank either way, king and ace adjacent.</summary>
	public static bool PlaysOn(int rank, int open) { return Math.Abs(rank - open) == 1 || rank + open == 14 && rank * open == 13; }

	/// <summary>From the menu into a dealt table of this level, with coins enough for it.</summary>
	public Play StartGame(int level, int coins = 20000)
	{
		PlayerPrefs.SetInt("coins", coins);
		return Do("wait 0.1", "tap Button" + level, "wait 8");
	}

	/// <summary>Taps that win the dealt table without undo or extra cards, found by a search over the
	/// game's own covering links and the stock.</summary>
	public static List<string> Winning()
	{
		var table = Table;
		var covers = table.Select(c => table.Select((o, j) => o.cards_affected.Contains(c) ? 1 << j : 0).Sum()).ToArray();
		var stock = Game.remaining_cards.Select(code => code % 100).ToList();
		var seen = new HashSet<(int, int, int)>();
		var path = new List<string>();
		bool Search(int removed, int drawn, int open)
		{
			if (removed == (1 << 28) - 1) return true;
			if (!seen.Add((removed, drawn, open))) return false;
			for (int i = 0; i < 28; i++)
			{
				int n = table[i].number;
				if ((removed >> i & 1) == 0 && (covers[i] & ~removed) == 0 && PlaysOn(n, open))
				{
					path.Add("tap card" + i);
					if (Search(removed | 1 << i, drawn, n)) return true;
					path.RemoveAt(path.Count - 1);
				}
			}
			if (drawn == stock.Count) return false;
			path.Add("tap newCard_button");
			if (Search(removed, drawn + 1, stock[drawn])) return true;
			path.RemoveAt(path.Count - 1);
			return false;
		}
		Assert.True(Search(0, Game.used_card_number, Game.current_number), "the dealt table can be won");
		return path;
	}

	/// <summary>Plays the moves one by one, letting each card land.</summary>
	public Play Moves(IEnumerable<string> moves)
	{
		foreach (var move in moves) Do(move, "wait 1.5");
		return this;
	}

	public void Dispose()
	{
		UnityEngine.Purchasing.UnityPurchasing.PayNextPurchases(false);
		if (Directory.Exists(Data)) Directory.Delete(Data, true);
	}
}
