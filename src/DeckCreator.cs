/*
 * Lays out a 28-card pyramid of four rows from a 52-card code list and animates the cards into
 * place. Awake records the scene positions of playcards. Start's BuildDecks then parks every card
 * off-screen, fills cards_on_table in row order and starts one move coroutine per card. Those
 * coroutines wait on the solver's winningDeal flag, and once fifteen cards have landed they ask
 * cardGame to create its back cards. Init then links each card of the top three rows to cards in
 * the row below and deals a code to each table card, leaving the rest in cardGame.remaining_cards;
 * it needs BuildDecks to have filled cards_on_table first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DeckCreator : MonoBehaviour
{
    public GameObject card;
    public float OFFSET_X;
    public float OFFSET_Y;
    public CardGame cardGame;
    private Solver solver;
    public List<Card> cards_on_table;
    public List<Card> all_cards;
    /// <summary>
    /// Each code is type times 100 plus number, e.g. 412 is type 4, number 12; Awake fills it in
    /// type and number order and AssignDecks splits the codes back.
    /// </summary>
    public List<int> shuffled_new_deck;
    /// <summary>
    /// Scene positions of playcards in the same order, captured in Awake before BuildDecks moves
    /// the cards away.
    /// </summary>
    public List<Vector3> old_positions;
    public List<GameObject> playcards;
    /// <summary>
    /// Counts finished move coroutines; it is only ever incremented, so create_back_cards fires
    /// once, on the fifteenth arrival.
    /// </summary>
    private int count_to_finish = 0;
    /// <summary>
    /// Lets only the first move coroutine that starts animating play the opening sounds.
    /// </summary>
    private bool start_flag = true;

    void Awake()
    {
        cardGame = GetComponent<CardGame>();
        solver = GetComponent<Solver>();
        
        cards_on_table = new List<Card>();
        shuffled_new_deck = new List<int>{ 101, 102, 103, 104, 105, 106, 107, 108, 109, 110, 111, 112, 113,
                                             201, 202, 203, 204, 205, 206, 207, 208, 209, 210, 211, 212, 213,
                                             301, 302, 303, 304, 305, 306, 307, 308, 309, 310, 311, 312, 313,
                                             401, 402, 403, 404, 405, 406, 407, 408, 409, 410, 411, 412, 413};
        old_positions = new List<Vector3>();
        set_card_image();
        // Must run before Start, because BuildDecks overwrites every playcard position with (0,
        // 100, 0).
        set_old_positions();
    }

    void Start()
    {
        BuildDecks();
    }
    private void set_card_image()
    {
        //set card image
        for (int i = 0; i < all_cards.Count; i++)
        {
            // Reads the playable values set in the scene, since BuildDecks has not run yet; the
            // sprite name uses the stored deck_front setting, defaulting to 0.
            if (all_cards[i].playable == 0)
                all_cards[i].GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>("deck_front_" + PlayerPrefs.GetInt("deck_front", 0).ToString());
        }
        cardGame.onGame_card.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>("deck_front_" + PlayerPrefs.GetInt("deck_front", 0).ToString());
    }

    public void Init()
    {
        SetDependentCards();
        AssignDecks();
    }

    private void CreateDecks()
    {
        shuffled_new_deck = new List<int>{ 101, 102, 103, 104, 105, 106, 107, 108, 109, 110, 111, 112, 113,
                                             201, 202, 203, 204, 205, 206, 207, 208, 209, 210, 211, 212, 213,
                                             301, 302, 303, 304, 305, 306, 307, 308, 309, 310, 311, 312, 313,
                                             401, 402, 403, 404, 405, 406, 407, 408, 409, 410, 411, 412, 413};

        // swap
        for (int i = 0; i < shuffled_new_deck.Count; i++)
        {
            int tmp = shuffled_new_deck[i];
            // Random.Range with ints excludes its max, so swap_idx lies in i..Count-1 and can
            // equal i; picking only from the not yet shuffled tail gives every ordering equal
            // odds.
            int swap_idx = UnityEngine.Random.Range(i, shuffled_new_deck.Count);
            shuffled_new_deck[i] = shuffled_new_deck[swap_idx];
            shuffled_new_deck[swap_idx] = tmp;
        }
    }

    private void set_old_positions()
    {
        for (int i = 0; i < playcards.Count; i++)
        {
            old_positions.Add(playcards[i].transform.position);
        }
    }

    private void BuildDecks()
    {
        for (int i = 0; i < playcards.Count; i++)
        {
            playcards[i].transform.position = new Vector3(0, 100, 0);
        }

        int k = 0;
        // Row i would hold (i+1)*3 cards (3, 6, 9, 12), but the return at row 3, j 10 cuts the
        // last row to 10, so k runs 0 to 27. Both playcards and old_positions therefore need at
        // least 28 entries.
        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < (i + 1) * 3; j++)
            {
                if (i == 3 && j == 10)
                {
                    return;
                }
                Vector3 v = old_positions[k];
                cards_on_table.Add(playcards[k].transform.GetChild(0).GetComponent<Card>());
                if (i == 0)
                {
                    playcards[k].transform.GetChild(0).GetComponent<Card>().pivot();
                    if (j == 0)
                    {
                        // The last argument is the move duration in seconds: 0.5, 0.8 and 1.1 for
                        // the three top cards.
                        StartCoroutine(move(playcards[k], v, 0.5f));
                    }
                    else if (j == 1)
                    {
                        StartCoroutine(move(playcards[k], v, 0.8f));
                    }
                    else
                    {
                        StartCoroutine(move(playcards[k], v, 1.1f));
                    }
                    // Sorting order grows by row, 1 to 4, so each lower row draws over the row
                    // above it.
                    playcards[k].transform.GetChild(0).GetComponent<Canvas>().sortingOrder = 1;
                }

                else if (i == 1)
                {
                    playcards[k].transform.GetChild(0).GetComponent<Card>().pivot();
                    if (j < 2)
                    {
                        // Durations in this row are 1.2 and 1.4, then 1.9 and 2.1, then 2.5 and
                        // 2.7 for j 0 to 5.
                        StartCoroutine(move(playcards[k], v, 1.2f + j * 0.2f));
                    }
                    else if (j < 4)
                    {
                        StartCoroutine(move(playcards[k], v, 1.5f + j * 0.2f));
                    }
                    else
                    {
                        StartCoroutine(move(playcards[k], v, 1.7f + j * 0.2f));
                    }
                    playcards[k].transform.GetChild(0).GetComponent<Canvas>().sortingOrder = 2;
                }
                else if (i == 2)
                {
                    playcards[k].transform.GetChild(0).GetComponent<Card>().pivot();
                    StartCoroutine(move(playcards[k], v, 1.8f + j * 0.2f));
                    playcards[k].transform.GetChild(0).GetComponent<Canvas>().sortingOrder = 3;
                }
                else if (i == 3)
                {
                    // j is always below 10 here because the loop returned at j == 10, so all ten
                    // bottom cards are set playable 0.
                    if (j < 3 * (i + 1) - 2)
                    {
                        playcards[k].transform.GetChild(0).GetComponent<Card>().playable = 0;
                        StartCoroutine(move(playcards[k], v, 2.1f + j * 0.2f));
                        playcards[k].transform.GetChild(0).GetComponent<Canvas>().sortingOrder = 4;
                    }
                }
               // index equals the card's position in cards_on_table.
               playcards[k].transform.GetChild(0).GetComponent<Card>().index = k;
                k++;
            }
        }
    }

    IEnumerator move(GameObject objecto, Vector3 pointB, float time)
    {
        // Keeps every card off-screen until the solver sets winningDeal.
        while (!solver.winningDeal)
        {
            yield return null;
        }
        yield return new WaitForFixedUpdate();
        float t = 0f;
        while (true)
        {
            if(start_flag){
                cardGame._audio.PlayOneShot(cardGame.shuffle_cards, 0.4f);
                cardGame.audio2.PlayOneShot(cardGame.enter_game, 0.4f);
                start_flag = false;
            }
            // t reaches 1 after time seconds; SmoothStep(0, 1, t) then returns 1, so the Lerp
            // lands exactly on pointB and the loop ends. Values of t past 1 still give 1.
            t += Time.deltaTime / time;

            // Lerps from the current position rather than the start, so the card closes in faster
            // than the SmoothStep curve alone.
            objecto.transform.position = Vector3.Lerp(objecto.transform.position, pointB, Mathf.SmoothStep(0f, 1f, t));

            if (V3Equal(objecto.transform.position, pointB))
            {
                break;
            }
            yield return null;
        }
        count_to_finish++;
        if(count_to_finish == 15){
            cardGame.create_back_cards();
        }
    }
    
    bool V3Equal(Vector3 a, Vector3 b)
    {
        // Squared distance below 0.00001, i.e. closer than about 0.0032 units.
        return Vector3.SqrMagnitude(a - b) < 0.00001;
    }
    
    /// <summary>
    /// Adds each card at indices 0 to 17 to the cards_affected lists of two cards in the next row.
    /// Cards 0, 1 and 2 go to pairs 3–4, 5–6 and 7–8. From index 3, card i goes to h and h+1, and h
    /// advances by one, e.g. 3 to 9 and 10, then 4 to 10 and 11. When h reaches 11, 14 or 17 it
    /// skips one more, so 5 goes to 12 and 13, and 17 ends on 26 and 27. Running it twice adds
    /// duplicates.
    /// </summary>
    private void SetDependentCards()
    {
        int h = 3;
        for (int i = 0; i < 18; i++)
        {
            if (i < 3)
            {
                cards_on_table[h++].cards_affected.Add(cards_on_table[i]);
                cards_on_table[h++].cards_affected.Add(cards_on_table[i]);
            }
            else
            {
                cards_on_table[h++].cards_affected.Add(cards_on_table[i]);
                cards_on_table[h].cards_affected.Add(cards_on_table[i]);
                if (h == 11 || h == 14 || h == 17)
                    h++;
            }
        }
    }

    private void AssignDecks()
    {
        for (int i = 0; i < cards_on_table.Count; i++)
        {
            // E.g. code 312 gives number 12 and type 3.
            int number = shuffled_new_deck[i] % 100;
            int type = shuffled_new_deck[i] / 100;
            cards_on_table[i].create_card(number, type);
        }

        // The 24 codes after the 28 dealt ones go to cardGame.remaining_cards in list order.
        for (int i = cards_on_table.Count; i < shuffled_new_deck.Count; i++)
        {
            cardGame.remaining_cards.Add(shuffled_new_deck[i]);
        }
    }
}
