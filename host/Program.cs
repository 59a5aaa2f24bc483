/*
 * Runs the game as a text program: Main reads the --data and --seed options, builds a Shell, then
 * passes it one input line at a time until the line is "quit", input ends or the game asks to
 * quit. The Shell constructor clears the shared runtime and plug-in state, points persistent data
 * at the chosen folder, seeds the random numbers, registers the scenes and boots "menu" with one
 * frame. Each command looks up an active object by name and acts on it. One frame then runs,
 * except after an unknown command, a wait whose argument does not parse, or once the game has
 * ended. The show command prints the active hierarchy with its texts, sprite names, scrollbar
 * values and button states.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Assets.SimpleAndroidNotifications;
using GoogleMobileAds.Api;
using GooglePlayGames;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A run of the game: loads the menu scene, then takes one command at a time and runs one frame
/// after each (see the README for the commands).
/// </summary>
public class Shell
{
	readonly TextWriter output;

	/// <summary>
	/// The shared runtime and plug-in state are cleared before anything else, so a Shell made later
	/// in the same process does not carry over the previous run's state.
	/// </summary>
	public Shell(string dataDirectory, int? seed, TextWriter output)
	{
		this.output = output;
		Runtime.Reset();
		RewardBasedVideoAd.Reset();
		PlayGamesPlatform.Reset();
		NotificationManager.CancelAll();
		Runtime.Out = output;
		// This must be set before the menu boots: PlayerPrefs reloads its values whenever this
		// path differs from the one it last read, so the scene's first reads come from this
		// folder.
		Application.persistentDataPath = Path.GetFullPath(dataDirectory);
		if (seed.HasValue) UnityEngine.Random.InitState(seed.Value);
		Scenes.Register();
		Runtime.Boot("menu");
		// One frame runs right after booting, so the menu has had a frame before the first command
		// is read.
		Runtime.Frame();
	}

	public bool Ended { get { return Runtime.QuitRequested; } }

	/// <summary>The active object of the loaded scene with this name.</summary>
	public static GameObject Find(string name)
	{
		// Inactive objects are skipped, so a button under a closed panel cannot be found. When two
		// active objects share a name, the first one in Runtime.Objects wins.
		return Runtime.Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
	}

	static IEnumerable<GameObject> Roots()
	{
		return Runtime.Objects.Where(g => g.transform.parent == null);
	}

	public void Run(string line)
	{
		// The split keeps at most three words and leaves the rest of the line in the third one, so
		// "type name hello world" sets the text to "hello world".
		var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return;
		string command = words[0], name = words.Length > 1 ? words[1] : null;
		switch (command)
		{
			case "tap":
				var target = name == null ? null : Find(name);
				var button = target == null ? null : target.GetComponent<Button>();
				if (button == null) output.WriteLine("can't tap " + name + ": no active button of that name");
				else if (!button.interactable) output.WriteLine("can't tap " + name + ": not interactable");
				else
				{
					try { button.onClick.Invoke(); }
					catch (Exception e) { Runtime.Report(e); }
				}
				break;
			case "back":
				Input.Press(KeyCode.Escape);
				break;
			case "wait":
				if (!float.TryParse(name ?? "1", NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds)) { output.WriteLine("wait takes seconds"); return; }
				// The loop starts at 1 because the frame after the switch makes up the last one.
				// For example, if a frame were 0.1 s, "wait 1" would round to 10 frames: 9 here
				// and 1 below. The loop stops early if the game quits.
				for (int i = 1; i < Math.Round(seconds / Runtime.FrameStep) && !Ended; i++) Runtime.Frame();
				break;
			case "drag":
				var bar = name == null ? null : Find(name)?.GetComponent<Scrollbar>();
				if (bar == null || words.Length < 3 || !float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float value)) output.WriteLine("can't drag " + name);
				else bar.value = value;
				break;
			case "type":
				var field = name == null ? null : Find(name)?.GetComponent<Text>();
				if (field == null) output.WriteLine("can't type into " + name);
				else field.text = words.Length > 2 ? words[2] : "";
				break;
			case "show":
				var root = name == null ? null : Find(name);
				if (name != null && root == null) output.WriteLine("no active object " + name);
				else foreach (var go in root == null ? Roots() : new[] { root }) Show(go, 0);
				break;
			default:
				output.WriteLine("unknown command: " + command + " (tap, back, wait, drag, type, show, quit)");
				return;
		}
		if (!Ended) Runtime.Frame();
	}

	void Show(GameObject go, int depth)
	{
		// An inactive object is left out together with its whole subtree, because its children are
		// not active in the hierarchy either.
		if (!go.activeInHierarchy) return;
		string line = new string(' ', depth * 2) + go.name;
		var text = go.GetComponent<Text>();
		if (text != null) line += " \"" + text.text + "\"";
		var tmp = go.GetComponent<TextMeshProUGUI>();
		if (tmp != null) line += " \"" + tmp.text + "\"";
		var image = go.GetComponent<Image>();
		if (image != null && image.sprite != null) line += " [" + image.sprite.name + "]";
		var bar = go.GetComponent<Scrollbar>();
		if (bar != null) line += " value " + bar.value.ToString("0.00", CultureInfo.InvariantCulture);
		var button = go.GetComponent<Button>();
		if (button != null) line += button.interactable ? " (button)" : " (button, not interactable)";
		output.WriteLine(line);
		for (int i = 0; i < go.transform.childCount; i++) Show(go.transform.GetChild(i).gameObject, depth + 1);
	}
}

public static class Program
{
	public static int Main(string[] args)
	{
		string data = Path.Combine(Directory.GetCurrentDirectory(), "data");
		int? seed = null;
		// The arguments are read in pairs, and a trailing argument with no value is ignored. A
		// --seed value that is not an integer makes int.Parse throw.
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--data") data = args[i + 1];
			else if (args[i] == "--seed") seed = int.Parse(args[i + 1]);
			else { Console.Error.WriteLine("usage: host [--data DIR] [--seed N]"); return 2; }
		}
		var shell = new Shell(data, seed, Console.Out);
		string line;
		// Ended is checked before each read, so a quit caused by the previous command stops the
		// loop without reading more input.
		while (!shell.Ended && (line = Console.ReadLine()) != null && line.Trim() != "quit")
			shell.Run(line);
		return 0;
	}
}
