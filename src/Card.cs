/*
 * A face-up or face-down table card in a UI card game, laid out from the player's PlayerPrefs
 * choices and played by clicking. create_card draws the face and back, and which_card accepts a
 * click only when the card's rank is one above or below the game's current rank, with 13 and 1
 * counting as neighbours. An accepted play records the old current card for undo, uncovers the
 * cards this one was lying on, scores and starts the move coroutine. All shared state lives on the
 * CardGame found in Awake. Its onMove_card_count keeps the undo button disabled until every
 * running move has finished.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using TMPro;



public class Card : MonoBehaviour
{

    /// <summary>
    /// playable counts the cards still lying on top of this one, so 0 means face up and clickable.
    /// index selects this card's slot in deckCreator.old_positions for back_move.
    /// </summary>
    public int number, sign, index, playable = 2;
    public Image card_sign;
    /// <summary>
    /// These are the cards this one covers. Each loses one from its playable count when this card
    /// is played.
    /// </summary>
    public List<Card> cards_affected = new List<Card>();
    private Vector3 cardPosition;
    public CardGame cardGame;
    public bool isUsed;
    public Animator animator;
    public string backCard_image, sign_image;

    /// <summary>
    /// GameObject.FindGameObjectWithTag returns null when nothing has the "cardGame" tag, and
    /// GetComponent on that null then throws. sign_image is a sprite-name prefix that also selects
    /// the text colour in create_card.
    /// </summary>
    private void Awake()
    {
        cardGame = GameObject.FindGameObjectWithTag("cardGame").GetComponent<CardGame>();
        animator = GetComponent<Animator>();
        int type_of_card = PlayerPrefs.GetInt("type_of_card", 0);
        backCard_image = "card_back_" + type_of_card.ToString();
        sign_image = PlayerPrefs.GetString("type_of_sign", "0");
    }
    public int get_number()
    {
        return number;
    }
    public int get_sign()
    {
        return sign;
    }
    /// <summary>
    /// Face sprites load from Resources by concatenating sign_image with the sign number. For
    /// example, prefix "0" and sign 3 load "03". Only a card with playable 0 keeps its current
    /// sprite instead of getting the back image.
    /// </summary>
    public void create_card(int num, int s)
    {
        if (playable != 0)
        {
            GetComponent<Image>().sprite = Resources.Load<Sprite>(backCard_image);
        }
        number = num;
        sign = s;
        GameObject temp = transform.Find("sign").gameObject;
        if(PlayerPrefs.GetInt("CardStyle",0) == 1)
        {
            // With CardStyle 1, the large sign is shown only on face-up cards, excluding the
            // object named "flip_new_card".
            if (playable == 0 && name != "flip_new_card")
            {
                temp.SetActive(true);

            }
        }
        
        temp.GetComponent<Image>().sprite = Resources.Load<Sprite>(sign_image + sign.ToString());


        
        temp = transform.Find("little_sign").gameObject;
        temp.GetComponent<Image>().sprite = Resources.Load<Sprite>(sign_image + sign.ToString());
        if (PlayerPrefs.GetInt("CardStyle", 0) == 1)
        {
            Vector3 temp2 = temp.transform.localPosition;
            temp.transform.localPosition = new Vector3(4.0f, temp2.y, temp2.z);
        }
        temp = transform.Find("Text").gameObject;
        if (PlayerPrefs.GetInt("CardStyle", 0) == 1)
        {
            Vector3 temp2 = temp.transform.localPosition;
            temp.transform.localPosition = new Vector3(-2.7f, 7.74f, temp2.z);
            temp.GetComponent<TextMeshProUGUI>().alignment = TextAlignmentOptions.Left;
            temp.transform.localScale = new Vector3(0.45f, 0.45f, 0.45f);
        }
        // Signs 1 and 2 take a colour chosen by sign_image. A sign_image outside "0" to "4" leaves
        // the text colour unchanged, and every other sign is black.
        if (sign == 1 || sign == 2)
        {
            if(sign_image == "0")
            {
                temp.GetComponent<TextMeshProUGUI>().color = new Color(0.6823529f, 0.007843138f, 0.0f, 1);
            }
            else if (sign_image == "1")
            {
                temp.GetComponent<TextMeshProUGUI>().color = new Color(0.6039216f, 0.2666667f, 0.04705882f, 1);
            }
            else if (sign_image == "2")
            {
                temp.GetComponent<TextMeshProUGUI>().color = new Color(0.7294118f, 0.172549f, 0.3333333f, 1);
            }
            else if (sign_image == "3")
            {
                temp.GetComponent<TextMeshProUGUI>().color = new Color(0.5176471f, 0.01960784f, 0.1058824f, 1);
            }
            else if (sign_image == "4")
            {
                temp.GetComponent<TextMeshProUGUI>().color = new Color(0.4705882f, 0.0f, 0.04705882f, 1);
            }
            
        }
        else
        {
            temp.GetComponent<TextMeshProUGUI>().color = Color.black;
        }
        // Numbers 2 to 10 show as digits, and 1, 11, 12 and 13 show as A, J, Q and K. Values 0 or
        // below also print as digits, while values above 13 leave the text unchanged.
        if (number < 11 && number != 1)
        {
            temp.GetComponent<TextMeshProUGUI>().text = number.ToString();
        }
        else if (number == 11)
        {
            temp.GetComponent<TextMeshProUGUI>().text = "J";
        }
        else if (number == 12)
        {
            temp.GetComponent<TextMeshProUGUI>().text = "Q";
        }
        else if (number == 13)
        {
            temp.GetComponent<TextMeshProUGUI>().text = "K";
        }
        else if (number == 1)
        {
            temp.GetComponent<TextMeshProUGUI>().text = "A";
        }





    }
    /// <summary>
    /// number and sign here are read from the Card on the clicked button and shadow the fields of
    /// the same name. The rank test wraps: with current_number 13, a 1 or a 12 is accepted, and
    /// with 5, a 4 or a 6.
    /// </summary>
    public void which_card(Button button)
    {
        if (playable == 0)
        {
            GameObject game_object = button.gameObject;
            int number = game_object.GetComponent<Card>().get_number();
            int sign = game_object.GetComponent<Card>().get_sign();
            if (number + 1 == cardGame.current_number || number - 1 == cardGame.current_number || (number == 13 && cardGame.current_number == 1) || (number == 1 && cardGame.current_number == 13))
            {
                button.interactable = false;

                int move = Random.Range(0, 2);
                if (move == 0)
                {
                    cardGame._audio.PlayOneShot(cardGame.move_1, 0.7f);
                }
                else
                {
                    cardGame._audio.PlayOneShot(cardGame.move_2, 0.7f);
                }
                // The raycaster stays off while the card flies and is turned back on when move
                // ends, which blocks repeated clicks.
                GetComponent<GraphicRaycaster>().enabled = false;

                cardGame.cards_on_table_count--;
                cardGame.isNewCard = false;
                // When a covered card's count reaches 0 here, its "pivot" trigger is fired to turn
                // it.
                for (int i = 0; i < cards_affected.Count; i++)
                {
                    cards_affected[i].playable--;
                    if (cards_affected[i].playable == 0)
                    {
                        cards_affected[i].rotation();
                    }
                }

                // The previous current rank and sign go onto on_game_stack while this card goes
                // onto stack, so the two stacks grow together one entry per play.
                onGame onG;
                onG.number = cardGame.current_number;
                onG.sign = cardGame.current_sign;
                cardGame.on_game_stack.Push(onG);
                cardGame.current_number = number;
                cardGame.current_sign = sign;
                cardGame.stack.Push(this);

                // A card scores only while isUsed is false. point_times is raised before
                // multiplying, so with card_value 10 and point_times going from 2 to 3 the card
                // adds 30.
                if (!isUsed)
                {
                    cardGame.point_times++;
                    int point = cardGame.card_value * cardGame.point_times;
                    cardGame.score += point;
                    cardGame.point_text.transform.position = transform.position;
                    cardGame.point_text.text = "+" + point.ToString();
                    cardGame.point_text.color = new Color(0.05490196f, 0.9333333f, 0.3137255f);
                    cardGame.point_text.fontMaterial.SetColor(ShaderUtilities.ID_OutlineColor, new Color(0.1019608f, 0.5137255f, 0.172549f));
                    cardGame.stop_coroutine();
                    if (index < 3)
                    {
                        cardGame.start_text_move(false);
                    }
                    else
                    {
                        cardGame.start_text_move(true);
                    }
                    cardGame.score_text.text = cardGame.score.ToString();
                    isUsed = true;
                }
                start_move();

            }
            else
            {

                cardGame._audio.PlayOneShot(cardGame.denied, 0.5f);
            }
            // The combo flag and 2.5 timer are set on any click of a face-up card, including a
            // rejected rank.
            cardGame.isCombo = true;
            cardGame.combo_time = 2.5f;
        }
        else
        {

            cardGame._audio.PlayOneShot(cardGame.denied, 0.5f);
        }


    }
    public void rotation()
    {

        animator.SetTrigger("pivot");
    }
    /// <summary>
    /// With playable 0, pivot shows the face (text, small sign and deck_front sprite). Otherwise it
    /// hides them and shows the back. The large sign is toggled only under CardStyle 1.
    /// </summary>
    public void pivot()
    {

        if (playable == 0)
        {
            gameObject.SetActive(true);
            GameObject temp;
            if (PlayerPrefs.GetInt("CardStyle",0) == 1)
            {
                temp = transform.Find("sign").gameObject;
                temp.SetActive(true);
            }
            
            temp = transform.Find("little_sign").gameObject;
            temp.SetActive(true);
            temp = transform.Find("Text").gameObject;
            temp.SetActive(true);
            gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("deck_front_" + PlayerPrefs.GetInt("deck_front", 0).ToString());
        }
        else
        {
            gameObject.SetActive(true);
            GameObject temp;
            if (PlayerPrefs.GetInt("CardStyle", 0) == 1)
            {
                temp = transform.Find("sign").gameObject;
                temp.SetActive(false);
            }
            temp = transform.Find("little_sign").gameObject;
            temp.SetActive(false);
            temp = transform.Find("Text").gameObject;
            temp.SetActive(false);
            gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>(backCard_image);
        }
    }

    private void start_move()
    {
        // onMove_card_count counts running move coroutines. Undo is disabled here and re-enabled
        // by whichever move finishes last.
        cardGame.onMove_card_count++;
        Vector3 pointB = cardGame.onGame_card.transform.position;
        cardGame.undo_button.GetComponent<Button>().interactable = false;
        StartCoroutine(move(transform.parent.transform.position, pointB, 1.9f, false));
    }

    public void back_move()
    {
        cardGame.onMove_card_count++;
        // Returns the card's parent to its stored table slot over 0.5 seconds, and isBack skips
        // the lift, hide and score steps.
        Vector3 pointB = cardGame.deckCreator.old_positions[index];
        cardGame.undo_button.GetComponent<Button>().interactable = false;
        StartCoroutine(move(transform.parent.transform.position, pointB, 0.5f, true));
    }

    /// <summary>
    /// The parent transform is what moves, not this object. sortingOrder is raised to 5 during the
    /// flight and restored afterwards. Animation 0 forces 0.5 seconds, and replay forces 0.3
    /// seconds and clears isUsed so the card can score again.
    /// </summary>
    IEnumerator move(Vector3 pointA, Vector3 pointB, float time, bool isBack)
    {
        int temp_order = GetComponent<Canvas>().sortingOrder;
        GetComponent<Canvas>().sortingOrder = 5;
        int i = 0;
        float t = 0;
        if (!isBack && PlayerPrefs.GetInt("Animation") == 1)
        {
            animator.SetTrigger("rotate");
        }
        if (PlayerPrefs.GetInt("Animation") == 0)
        {
            time = 0.5f;
        }
        if (cardGame.isReplay == 1)
        {
            isUsed = false;
            time = 0.3f;
        }

        while (true)
        {
            // Each frame lerps from the current position toward pointB by SmoothStep(t). Once t
            // reaches 1 the lerp lands exactly on pointB and the loop ends.
            t += Time.deltaTime / time;
            // When animated, forward moves spend the first 37 frames also pulling toward a point
            // 70 units above, which lifts the card. After that, t is multiplied by 1.4 every
            // frame, so it quickly reaches 1.
            if (i < 37 && !isBack && PlayerPrefs.GetInt("Animation") == 1)
            {
                i++;
                Vector3 midPoint = new Vector3(transform.parent.transform.position.x, transform.parent.transform.position.y + 70f, transform.parent.transform.position.z);
                transform.parent.transform.position = Vector3.Lerp(transform.parent.transform.position, midPoint, Mathf.SmoothStep(0f, 1f, t));
            }
            else if (!isBack && PlayerPrefs.GetInt("Animation") == 1)
            {
                t *= 1.4f;
                time = 0.7f;
            }

            transform.parent.transform.position = Vector3.Lerp(transform.parent.transform.position, pointB, Mathf.SmoothStep(0f, 1f, t));

            if (V3Equal(transform.parent.transform.position, pointB))
                break;

            yield return null;
        }
        GetComponent<Canvas>().sortingOrder = temp_order;
        if (!isBack && PlayerPrefs.GetInt("Animation") == 1)
        {
            cardGame.animate_boom(sign_image + sign.ToString());
        }
        // A finished forward move hides the card and resets its rotation. Play ends when every
        // remaining card is used and check_playables_bool reports nothing playable. Unless a new
        // card was drawn, the pile card takes this card's rank and sign.
        if (!isBack)
        {
            gameObject.SetActive(false);
            GetComponent<RectTransform>().localRotation = Quaternion.identity;
            if (cardGame.used_card_number == cardGame.remaining_cards.Count && !cardGame.check_playables_bool())
            {
                cardGame.ends_start = true;
            }
            if (!cardGame.isNewCard)
            {
                cardGame.onGame_card.GetComponent<Card>().create_card(number, sign);
            }

        }
        cardGame.onMove_card_count--;
        if (cardGame.onMove_card_count == 0)
        {
            cardGame.undo_button.GetComponent<Button>().interactable = true;
        }
        GetComponent<GraphicRaycaster>().enabled = true;
        // last_card is cleared before fireworks so the celebration fires once.
        if (cardGame.cards_on_table_count == 0 && cardGame.last_card == true)
        {
            cardGame.last_card = false;
            cardGame.fireworks();
        }
    }
    /// <summary>
    /// A squared distance below 0.0001 means the points are within 0.01 units.
    /// </summary>
    private bool V3Equal(Vector3 a, Vector3 b)
    {
        return Vector3.SqrMagnitude(a - b) < 0.0001;
    }
    public void animate()
    {

        animator.SetTrigger("salla");
    }
}
