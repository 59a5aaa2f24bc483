using System.Collections.Generic;
using UnityEngine;
using System;


/// <summary>
/// This is the mampulator class of the game and also is in charge of selecting cards.
/// </summary>

public class Solver : MonoBehaviour
{
    //This class connects both classes and calls methods from DeckCreator
	private DeckCreator deckCreator;

	public List<int> shuffled_new_deck;
	public bool winningDeal;

	private void Awake()
	{
        deckCreator = GetComponent<DeckCreator>();
	}


	// Use this for initialization
	private void Start () {

		TextAsset filedata;

		// The upper bound is exclusive, so i is 0 or 1 and picks one of two files for each level.
		int i = UnityEngine.Random.Range (0, 2);

		// Level 1 is easy and 2 is medium. Anything else, including a missing key read as 0, loads
		// hard.
		if (PlayerPrefs.GetInt ("level") == 1) {
			if (i == 0) {
				filedata = Resources.Load<TextAsset> ("game_easy");
			} else {
				filedata = Resources.Load<TextAsset> ("game_easy_2");
			}
		}
		else if (PlayerPrefs.GetInt("level") == 2)
		{
			if (i == 0) {
				filedata = Resources.Load<TextAsset> ("game_med");
			} else {
				filedata = Resources.Load<TextAsset> ("game_med_2");
			}
		}
		else
		{
			if (i == 0) {
				filedata = Resources.Load<TextAsset> ("game_hard");
			} else {
				filedata = Resources.Load<TextAsset> ("game_hard_2");
			}
		}
			
		var ids = TextAssetToList(filedata);
		int count = ids.Count;
		// Each line of the file is one deal, picked uniformly.
		int index = UnityEngine.Random.Range(0, count);

		shuffled_new_deck = string_to_int (ids [index]);
		deckCreator.shuffled_new_deck.Clear ();
		deckCreator.shuffled_new_deck = shuffled_new_deck;

		deckCreator.Init();

		winningDeal = true;
	}
	
	/// <summary>
	/// Method which reads text file one line by one line and ads into list array 
	/// </summary>
	/// <returns>The to list.</returns>
	/// <param name="ta">Ta.</param>
	private List<string> TextAssetToList(TextAsset ta)
	{
		return new List<string>(ta.text.Split(new char[] { '\n' }));
	}

	List<int> string_to_int(string arr)
	{
		string[] stringArr = arr.Split(' ');
		// Each line ends with a space, so the last Split element is empty and is dropped. For
		// example, "3 7 12 " gives 3, 7, 12.
		Array.Resize(ref stringArr, stringArr.Length -1);
		int[] numbers = Array.ConvertAll(stringArr, int.Parse);
		List<int> x = new List<int>();
		x.AddRange(numbers);
		return x;
	}

	string print_decks()
	{
		string x = string.Empty;
		for (int i = 0; i < shuffled_new_deck.Count; i++)
		{
			x += shuffled_new_deck [i].ToString () + " ";
		}
		x += "\n";
		return x;
	}

}
