using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Purchasing;


/// <summary>
/// A single MonoBehaviour that holds all round state; Awake fetches DeckCreator and AudioSource
/// from this same GameObject, so both components must sit beside it.
/// </summary>
[Serializable]
public class CardGame : MonoBehaviour {

    #region Game Logic

    #region Integers
    /// <summary>
    /// Points deducted, multiplied by three, when extra cards are bought, and the score needed to
    /// buy them; Start raises it to 20 on level 2 and 50 on level 3.
    /// </summary>
    public int card_value = 10; //changes
    /// <summary>
    /// Score that a player undo requires and then deducts; the clicked-hint path in hint and
    /// check_playables also compares the score against this value.
    /// </summary>
    private int undo_value = 5; //changes
    /// <summary>
    /// Points deducted through red_points each time a hint is charged.
    /// </summary>
    private int hint_value = 3; //changes
    /// <summary>
    /// Nothing in this class reads or writes this flag.
    /// </summary>
    public bool last_card = true;
    /// <summary>
    /// Rank (1 to 13) of the face-up card; check_playables compares table cards against it, and
    /// undo restores it from on_game_stack.
    /// </summary>
    public int current_number = 0;
    /// <summary>
    /// Suit code of the face-up card, kept beside current_number so undo and create_card can
    /// rebuild the same card.
    /// </summary>
    public int current_sign = 0;
    /// <summary>
    /// Price of a new game; replay costs cost_coins / 2 with integer division (100 gives 50), and a
    /// win pays cost_coins * 2.
    /// </summary>
    private int cost_coins = 100; //changes

    /// <summary>
    /// Only level 2 ever decrements this, inside undo; when it reaches 0 the undo button is swapped
    /// for the paid and video refill buttons, and extra_undo sets it back to 3.
    /// </summary>
    public int undo_times = 3; //only second level
    /// <summary>
    /// Extra-card purchases left; both purchase methods stop at 0, and the end countdown and
    /// new_card offer the buttons only while it is above 1 and not equal to 1 respectively. replay
    /// sets it to 3.
    /// </summary>
    private int extra_card_times = 4;

    /// <summary>
    /// Cached copy of the stored coin count, refreshed by coins_to_k; the rate prompt in
    /// open_win_lost_screen reads this copy rather than PlayerPrefs.
    /// </summary>
    private int coins = 0;
    #endregion

    #region GameObjects

    public GameObject onGame_card;
    public GameObject flip_new_card;
    public GameObject newCard_button;
    public GameObject undo_button;
    public GameObject remaining_cards_object;
    public GameObject replay_button;
    public GameObject hint_button;
    public GameObject blocker_panel;
    public GameObject pop_up;
    public GameObject undo_times_object;
    public GameObject card;
    public GameObject extra_button_coins;
    public GameObject extra_button_video;
    public GameObject extra_undo_button;
    public GameObject extra_undo_coins_button;
    public GameObject win_lost_screen;
    public GameObject new_game_button;
    public GameObject exit_button;
    public GameObject bar;
    public GameObject pop_up_coins;
    public GameObject backcards_parent;
    /// <summary>
    /// Hidden instance whose Card component becomes empty_playcard, the marker pushed on stack for
    /// a draw.
    /// </summary>
    private GameObject emptyCard;

    public Button yes_button;
    public Button no_button;
    public Image bg_image;
    public Image bg_image_front;
    public Image backcard_light;

    #endregion

    #region Cards

    public bool isNewCard = true;
    /// <summary>
    /// Draw pile in draw order; each entry is number + sign * 100 (412 is rank 12, suit 4), and
    /// used_card_number indexes the next one to draw.
    /// </summary>
    public List<int> remaining_cards = new List<int>();
    /// <summary>
    /// Count of cards drawn so far and the index of the next draw; 0 also tells check_playables
    /// that no face-up card exists yet.
    /// </summary>
    public int used_card_number = 0;
    /// <summary>
    /// Counts down as cards are drawn and up on undo or extra cards; slide_coordinates uses it as
    /// the index into remaining_backCards of the back card to hide or show.
    /// </summary>
    public int remaining_card_number = 23;
    public DeckCreator deckCreator;
    /// <summary>
    /// Moves in play order, popped by undo, replay_start and the win animation; a popped card whose
    /// get_number is 0 is read as a draw rather than a table card.
    /// </summary>
    public Stack<Card> stack = new Stack<Card>();
    /// <summary>
    /// Face-up number and sign from before each move, kept in step with stack so both pop together.
    /// </summary>
    public Stack<onGame> on_game_stack = new Stack<onGame>();
    private Card empty_playcard;
    /// <summary>
    /// Incremented by undo each time a table card is put back.
    /// </summary>
    public int cards_on_table_count = 28;
    public Text remaining_cards_number_text;

    #endregion

    #region Animations & Back_cards

    /// <summary>
    /// Scene positions of the back cards, captured once in Awake; the gap between entries 0 and 1
    /// is the slot width used for every slide, and entries 20 and 22 anchor the extra cards and the
    /// pile counter.
    /// </summary>
    public List<Vector3> old_positions = new List<Vector3>();
    
    /// <summary>
    /// Back-card images for the draw pile; extra_cards inserts new ones at the front.
    /// </summary>
    public List<GameObject> remaining_backCards = new List<GameObject>();

    /// <summary>
    /// Timer minutes and seconds, advanced only while pause is false and read by set_high_scores
    /// for the best time.
    /// </summary>
    private float passed_time_m;
    private float passed_time_s;

    public Text timer_text;

    /// <summary>
    /// Set once the first deal has finished so the arrival of later move coroutines does not draw
    /// again.
    /// </summary>
    private bool flag;
    /// <summary>
    /// Counts finished move coroutines; reaching 23 before flag is set triggers the first draw.
    /// </summary>
    private int remaining_backs;
    /// <summary>
    /// Starting position of backcards_parent, recorded after dealing; forward slides are measured
    /// from it.
    /// </summary>
    private Vector3 first_pos_back_cards;
    #endregion

    #region Scoring Cards

    public int score = 0;
    public Text score_text;
    public Text undo_times_text;

    #endregion

    #region Level

    public int level = 0;
    #endregion

    #region Combo
    /// <summary>
    /// Seconds left on the end countdown; the round is lost when it drops to 1 or below, so about
    /// ten whole seconds are shown.
    /// </summary>
    private float time_left_to_end = 11f;

    /// <summary>
    /// Starts true so the timer and combo window stay still until the first deal finishes; pop-ups
    /// set it true again while open.
    /// </summary>
    private bool pause = true;
    /// <summary>
    /// Seconds left in the current combo window; Update resets it to 2.5 and clears point_times
    /// when it runs out.
    /// </summary>
    public float combo_time = 2.5f; 
    public int point_times = 0;

    public TextMeshProUGUI point_text;
    /// <summary>
    /// Handle of the newest move_text coroutine, so stop_coroutine can halt it.
    /// </summary>
    Coroutine lastRoutine = null;
    public Text finished_text;
    private bool isFinished = false;
    
    public GameObject boom_object;
    public List<GameObject> boom_objects;

    /// <summary>
    /// undo checks for 1 to skip both its cost and its undo count while replay_start rewinds the
    /// board.
    /// </summary>
    public int isReplay = 0; //[0=>not,1=>started,2=>ended]
    #endregion

    public bool ends_start = false;
    public int onMove_card_count = 0;
    public bool hint_flag = true;
    private bool check_playables_flag;
    
    public Text pop_up_quest_text;
    public Text pop_up_yes_text;
    public Text pop_up_no_text;
    public Text pop_up_coins_text;
    public Text coins_text;

    /// <summary>
    /// Set to 1 before a rewarded video for extra cards and to 2 before one for undo refills.
    /// </summary>
    public int card_or_undo;
    public List<GameObject> lights;
    public List<GameObject> oks_list;
    /// <summary>
    /// 1 while no slide_backCards is running; each slide decrements it on start and increments it
    /// on arrival, and replay_start undoes only when it is 1 so slides do not overlap.
    /// </summary>
    public int wait_k = 1;

    /// <summary>
    /// Ranks given to the first two extra cards, kept so the three cards of one purchase all
    /// differ.
    /// </summary>
    private int t1;
    private int t2;
    /// <summary>
    /// Counts calls to extra_cards; the first call skips the search for a playable rank.
    /// </summary>
    private int chance;
    /// <summary>
    /// Choice made by open_pop_up and carried out by yes: 0 exit, 1 new game, 2 replay.
    /// </summary>
    private int yes_action;
    public GameObject rate_panel;
    #endregion

    #region END_GAME

    /// <summary>
    /// Update counts combo_time down only while this is true.
    /// </summary>
    public bool isCombo = false;
    private bool isWin = false;

    public Image profile_photo;
    public Text earned_exp_text;
    public Text earned_coins_text;

    public GameObject oks;
    public GameObject lights_object;
    public Image crown;
    public Button winlost_new_game_button;
    public Button winlost_replay_button;
    public Button winlost_exit_button;
    public Text replay_cost_text;
    public Text new_game_cost_text;

    public Text bar_text;
    public Text user_level_text;

    #endregion

    #region extra_values

    /// <summary>
    /// Coin prices for extra cards and an undo refill; both stay 0 unless Start matches level 1, 2
    /// or 3.
    /// </summary>
    private int extra_cards_value = 0;
    private int undo_coins_value = 0;
    public Text extra_cards_value_text;
    public Text undo_coins_value_text;

    #endregion

    #region SOUND_VALUES
    public AudioClip denied;
    public AudioClip enter_game;
    public AudioClip level_up;
    public AudioClip lose_effect;
    public AudioClip move_1;
    public AudioClip move_2;
    public AudioClip open_1;
    public AudioClip open_2;
    public AudioClip shuffle_cards;
    public AudioClip win_effect;
    public AudioClip buttonClick;
    public AudioClip swish;
    public AudioClip swish2;
    public AudioSource _audio;
    public AudioSource audio2;
    #endregion

    /// <summary>
    /// Set only by Load; back_to_menu unloads the game scene when it is set.
    /// </summary>
    private AsyncOperation async;

    /// <summary>
    /// set_old_positions must run here, while the back cards still sit at their scene positions,
    /// because create_back_cards stacks them all on the first card and then animates each back to
    /// these stored slots.
    /// </summary>
    private void Awake()
    {
        // Binds the shared analytics instance to the component on the object tagged "google_anal";
        // every LogScreen and LogEvent below goes through it.
        GoogleAnalyticsV4.instance = GameObject.FindGameObjectWithTag("google_anal").GetComponent<GoogleAnalyticsV4>();

        deckCreator = GetComponent<DeckCreator>();
        _audio = GetComponent<AudioSource>();

        remaining_cards = new List<int>();
        stack = new Stack<Card>();
        on_game_stack = new Stack<onGame>();
        boom_object = GameObject.FindGameObjectWithTag("boom");

        old_positions = new List<Vector3>();
        set_old_positions();

        // A disabled clone of the card prefab holds the rank-0 marker card; undo and fire_anims
        // use that 0 to tell draws from table cards.
        emptyCard = Instantiate(card);
        empty_playcard = emptyCard.GetComponent<Card>();
        empty_playcard.create_card(0, 0);
        emptyCard.SetActive(false);

        // The card-back sprite follows the stored type_of_card choice, default 0.
        flip_new_card.GetComponent<Image>().sprite = Resources.Load<Sprite>("card_back_" + PlayerPrefs.GetInt("type_of_card", 0).ToString());

        // Replaces any inspector value with the tagged TextMeshPro object used for all floating
        // point popups.
        point_text = GameObject.FindGameObjectWithTag("point_text").GetComponent<TextMeshProUGUI>();
    }
    /// <summary>
    /// Reads the chosen level and sets prices and penalties; a level outside 1 to 3 keeps the field
    /// defaults, with both extra prices left at 0.
    /// </summary>
    private void Start()
    {
        coins_to_k();
        newCard_button.GetComponent<Button>().interactable = false;

        level = PlayerPrefs.GetInt("level");
        if (level == 1)
        {
            extra_cards_value = 25;
            undo_coins_value = 20;
            undo_value = 5;
            hint_value = 3;
            cost_coins = 100;
            GoogleAnalyticsV4.instance.LogScreen("level_1");
        }
        else if (level == 2)
        {
            extra_cards_value = 250;
            undo_coins_value = 200;
            card_value = 20;
            undo_value = 20;
            hint_value = 6;
            cost_coins = 1000;
            GoogleAnalyticsV4.instance.LogScreen("level_2");
            // Only level 2 shows the undo counter, matching undo, which decrements undo_times only
            // on level 2.
            undo_times_object.SetActive(true);
            undo_times_text.text = "3";
        }
        else if (level == 3)
        {
            extra_cards_value = 2500;
            undo_coins_value = 2000;
            card_value = 50;
            undo_value = 100;
            hint_value = 15;
            cost_coins = 10000;
            GoogleAnalyticsV4.instance.LogScreen("level_3");
            // Level 3 hides undo entirely; replay also leaves it hidden there.
            undo_button.SetActive(false);
        }
        extra_cards_value_text.text = extra_cards_value.ToString();
        bg_image.sprite = Resources.Load<Sprite>("background_" + PlayerPrefs.GetString("bg", "0"));

        // Any background other than the default gets a zero sizeDelta on its RectTransform.
        if (PlayerPrefs.GetString("bg", "0") != "0")
        {
            bg_image.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 0);
        }
        
        remaining_card_number = 23;
        score_text.text = score.ToString();

        // Sound defaults to on (1) when no setting is stored; both audio sources follow it.
        if (PlayerPrefs.GetInt("Sound", 1) == 0)
        {
            _audio.mute = true;
            audio2.mute = true;
        }
        else
        {
            _audio.mute = false;
            audio2.mute = false;
        }
    }
    /// <summary>
    /// Starts loading the game scene but holds activation, so the load cannot finish until
    /// allowSceneActivation is set; back_to_menu checks async to unload it.
    /// </summary>
    private void Load()
    {
        async = SceneManager.LoadSceneAsync("game");
        async.allowSceneActivation = false;
    }
    private void set_old_positions()
    {
        for(int i=0; i<remaining_backCards.Count; i++)
        {
            old_positions.Add(remaining_backCards[i].transform.position);
        }
    }
    #region UPDATE
    /// <summary>
    /// Escape always opens the exit pop-up; once the round is finished, open_pop_up calls yes at
    /// once, so Escape then leaves straight for the menu.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            open_pop_up(0);
        }
        if (isFinished)
        {
            return;
        }
        if (!pause)
        {
            // Minutes roll over to 0 after 99 so the display stays at two digits.
            if (passed_time_m > 99)
            {
                passed_time_m = 0;
                passed_time_s = 0;
            }
            // Carries whole minutes and drops the fractional part: 60.02 seconds becomes minute +
            // 1 and 0 seconds.
            if (passed_time_s >= 60)
            {
                passed_time_m++;
                passed_time_s = 0;
            }
            // Pads single-digit seconds, so 3 minutes and 7.4 seconds shows as "3:07".
            if (passed_time_s < 10)
            {
                timer_text.text = ((int)passed_time_m).ToString() + ":" + "0" + ((int)passed_time_s).ToString();
            }
            else
            {
                timer_text.text = ((int)passed_time_m).ToString() + ":" + ((int)passed_time_s).ToString();
            }
            // Time is added after the text is drawn, so the display lags by one frame.
            passed_time_s += Time.deltaTime;

            if (isCombo)
            {
                combo_time -= Time.deltaTime;
            }
            if (combo_time <= 0)
            {
                isCombo = false;
                point_times = 0;
                combo_time = 2.5f;
            }
        }
        // The end countdown runs outside the pause check; open_pop_up stops it by clearing
        // ends_start, and close_pop_up restarts it while its text is still showing.
        if (ends_start == true)
        {
            time_left_to_end -= Time.deltaTime;
            finished_text.text = "Game Ends in:   " + ((int)time_left_to_end).ToString() + " sec.";
            // At 1 second or less the round is lost; open_win_lost_screen sets isFinished before
            // its first yield, so the next Update returns early and the loss is not started twice.
            if (time_left_to_end <= 1f)
            {
                isWin = false;
                _audio.PlayOneShot(lose_effect, 0.7f);

                finished_text.text = string.Empty;
                extra_button_coins.SetActive(false);
                extra_button_video.SetActive(false);
                StartCoroutine("open_win_lost_screen");
            }
            else
            {
                // While counting down, the extra buttons are refreshed every frame so they follow
                // coin changes and whether the video ad has loaded.
                if(extra_card_times > 1)
                {
                    check_coins_for_extras();
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Shows both extra-card buttons, enabling the coin one only when the stored coins cover
    /// extra_cards_value and the video one only when a rewarded video is loaded; it also starts the
    /// end countdown when no table card is playable.
    /// </summary>
    private void check_coins_for_extras()
    {
        extra_button_coins.SetActive(true);
        if (PlayerPrefs.GetInt("coins") >= extra_cards_value)
        {
            extra_button_coins.GetComponent<Button>().interactable = true;
        }
        else
        {
            extra_button_coins.GetComponent<Button>().interactable = false;
        }
        extra_button_video.SetActive(true);
        if (AdManager.instance.rewardBasedVideo.IsLoaded())
        {
            extra_button_video.GetComponent<Button>().interactable = true;
        }
        else
        {
            extra_button_video.GetComponent<Button>().interactable = false;
        }
        if (!check_playables_bool())
        {
            ends_start = true;
        }
    }
    /// <summary>
    /// Reloads coins (default 900 when none are stored) and shows them in thousands from 10,000 up
    /// with integer division: 12,345 shows "12K", 9,999 shows in full.
    /// </summary>
    public void coins_to_k()
    {
        coins = PlayerPrefs.GetInt("coins", 900);
        if (coins >= 10000)
        {
            coins_text.text = (coins / 1000).ToString() + "K";
        }
        else
        {
            coins_text.text = coins.ToString();
        }
    }

    #region button_functions
    /// <summary>
    /// Charges the full cost_coins and reloads the game scene; with too few coins it shows the
    /// not-enough-coins pop-up. The buttons are disabled first so they cannot be pressed again
    /// while the scene loads.
    /// </summary>
    public void new_game()
    {
        _audio.PlayOneShot(buttonClick, 0.7f);
        if(PlayerPrefs.GetInt("coins") >= cost_coins)
        {
            PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins") - cost_coins);
            GoogleAnalyticsV4.instance.LogEvent("Level", "level_"+level.ToString(), "inGame " + level.ToString(),1);
            new_game_button.GetComponent<Button>().interactable = false;
            exit_button.GetComponent<Button>().interactable = false;
            replay_button.GetComponent<Button>().interactable = false;
            SceneManager.LoadScene("game");
        }
        else
        {
            open_pop_up(3);
        }
    }

    public void back_to_menu()
    {
        if (async != null)
        {
            SceneManager.UnloadSceneAsync("game");
        }
        _audio.PlayOneShot(buttonClick, 0.7f);
        SceneManager.LoadScene("menu");
    }

    /// <summary>
    /// Coroutine started by yes: charges half the cost (level 2: 1000 / 2 = 500) or shows the
    /// not-enough-coins pop-up and stops; on level 2 it refills undos, then hands over to
    /// replay_start, which rewinds every move.
    /// </summary>
    public IEnumerator replay()
    {
        _audio.PlayOneShot(buttonClick, 0.7f);
        if (PlayerPrefs.GetInt("coins") >= cost_coins / 2)
        {
            PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins") - cost_coins / 2);
        }
        else
        {
            open_pop_up(3);
            yield break;
        }
        coins_to_k();
        GoogleAnalyticsV4.instance.LogEvent("Replay", "level_" + level.ToString(), "inGame " + level.ToString(), 1);
        time_left_to_end = 11f;
        ends_start = false;

        if (level == 2)
        {
            extra_undo();
        }
        // Coming from the win/lose screen, the game controls are restored and all table cards fade
        // back in before the rewind.
        if (win_lost_screen.activeSelf)
        {
            win_lost_screen.SetActive(false);

            onGame_card.SetActive(true);
            newCard_button.SetActive(true);
            new_game_button.SetActive(true);
            exit_button.SetActive(true);
            if(level != 3)
            {
                undo_button.SetActive(true);
            }
            extra_card_times = 3;
            hint_button.SetActive(true);
            remaining_cards_object.SetActive(true);
            backcards_parent.SetActive(true);
            blocker_panel.SetActive(false);
            isFinished = false;

            // CrossFadeAlpha with duration 0 hides each card at once, so the fade-in loop below
            // starts from fully transparent.
            for (int i = 0; i < deckCreator.cards_on_table.Count; i++)
            {
                deckCreator.cards_on_table[i].gameObject.SetActive(true);
                deckCreator.cards_on_table[i].GetComponent<Button>().interactable = true;
                deckCreator.cards_on_table[i].GetComponent<Image>().CrossFadeAlpha(0,0,false);
                // playable 0 means no card still covers it, so it is face up and its rank text and
                // two images are faded along with the card image.
                if (deckCreator.cards_on_table[i].playable == 0)
                {
                    deckCreator.cards_on_table[i].transform.GetChild(0).GetComponent<TextMeshProUGUI>().CrossFadeAlpha(0, 0, false);
                    deckCreator.cards_on_table[i].transform.GetChild(1).GetComponent<Image>().CrossFadeAlpha(0, 0, false);
                    deckCreator.cards_on_table[i].transform.GetChild(2).GetComponent<Image>().CrossFadeAlpha(0, 0, false);
                }
            }
            for (int i = 0; i < deckCreator.cards_on_table.Count; i++)
            {
                deckCreator.cards_on_table[i].gameObject.SetActive(true);
                deckCreator.cards_on_table[i].GetComponent<Button>().interactable = true;
                deckCreator.cards_on_table[i].GetComponent<Image>().CrossFadeAlpha(1, 0.7f, true);
                if (deckCreator.cards_on_table[i].playable == 0)
                {
                    deckCreator.cards_on_table[i].transform.GetChild(0).GetComponent<TextMeshProUGUI>().CrossFadeAlpha(1, 0.7f, true);
                    deckCreator.cards_on_table[i].transform.GetChild(1).GetComponent<Image>().CrossFadeAlpha(1, 0.7f, true);
                    deckCreator.cards_on_table[i].transform.GetChild(2).GetComponent<Image>().CrossFadeAlpha(1, 0.7f, true);
                }
                // Pausing after indices 3, 9 and 19 makes the cards reappear in four groups.
                if (i == 3)
                {
                    yield return new WaitForSeconds(0.2f);
                }
                else if (i == 9)
                {
                    yield return new WaitForSeconds(0.2f);
                }
                else if (i == 19)
                {
                    yield return new WaitForSeconds(0.2f);
                }
            }
        }
        StartCoroutine("replay_start");
    }

    /// <summary>
    /// Rewinds the whole round by calling undo once per frame with isReplay set to 1, which waives
    /// the score check, the cost and the undo count; blocker_panel stops input meanwhile.
    /// Afterwards score and timer are zeroed and the replay button is hidden.
    /// </summary>
    private IEnumerator replay_start()
    {
        blocker_panel.SetActive(true);
        isReplay = 1;

        _audio.PlayOneShot(enter_game, 0.5f);
        while (stack.Count != 0)
        {
            // An undo of a draw starts a pile slide; waiting for wait_k to return to 1 keeps
            // slides from overlapping.
            if (wait_k == 1)
            {
                undo();
            }
            yield return null;
        }
        blocker_panel.SetActive(false);
        replay_button.SetActive(false);
        isReplay = 2;

        score = 0;
        passed_time_m = 0;
        passed_time_s = 0;
        score_text.text = score.ToString();
    }

    /// <summary>
    /// Draws the next pile card onto the face-up spot; returns at once when the pile is used up.
    /// </summary>
    public void new_card()
    {
        if(used_card_number == remaining_cards.Count)
        {
            return;
        }
        int openit = UnityEngine.Random.Range(0, 2);

        if (openit == 0)
        {
            _audio.PlayOneShot(open_1, 0.7f);
        }
        else
        {
            _audio.PlayOneShot(open_2, 0.7f);
        }
        isNewCard = true;
        // A draw ends the combo count, and hint_flag is cleared so the check_playables call below
        // charges nothing.
        point_times = 0;
        hint_flag = false;
        // Shakes any table card that could have been played on the current card before it is
        // replaced.
        check_playables(false,true);
        // Decodes the entry: 412 gives number 12 and sign 4.
        int number = remaining_cards[used_card_number] % 100;
        int sign = remaining_cards[used_card_number] / 100;
        // The first draw has no earlier face-up card, so it pushes the drawn card itself on
        // on_game_stack and nothing on stack; undo needs stack to be non-empty, so this first draw
        // cannot be undone.
        if (used_card_number == 0)
        {
            onGame empty_onplay;
            empty_onplay.number = number;
            empty_onplay.sign = sign;

            on_game_stack.Push(empty_onplay);

        }
        else
        {
            onGame temp_onplay;
            temp_onplay.number = current_number;
            temp_onplay.sign = current_sign;

            on_game_stack.Push(temp_onplay);
            // Later draws push the previous face-up card and the empty marker so undo can return
            // the card to the pile.
            stack.Push(empty_playcard);

            // Runs before the counters change, so slide_coordinates hides the back card at the old
            // remaining_card_number and aims the pile at the old used_card_number.
            slide_coordinates(true);
        }
        used_card_number++;
        remaining_card_number--;
        remaining_cards_number_text.text = (remaining_cards.Count - used_card_number).ToString();
        current_number = number;
        current_sign = sign;

        flip_new_card.SetActive(true);
        flip_new_card.GetComponent<Card>().playable = 0;

        // If the previous flip is still playing, it is finished at once and the static card is
        // shown with the new values, so rapid taps skip the animation.
        if (flip_new_card.GetComponent<Animation>().isPlaying )
        {
            flip_new_card.GetComponent<Card>().playable = 1;
            flip_new_card.GetComponent<Card>().pivot();
            flip_new_card.GetComponent<Card>().playable = 0;
            onGame_card.SetActive(true);
            onGame_card.GetComponent<Card>().create_card(current_number, current_sign);
        }
        flip_new_card.GetComponent<Animation>().Rewind();
        flip_new_card.GetComponent<Animation>().Play();
        flip_new_card.GetComponent<Card>().create_card(current_number, current_sign);

        StartCoroutine("set_false_flip");

        // Once the pile is used up, the extra buttons are offered unless only one purchase
        // remains, and the end countdown starts if nothing on the table is playable.
        if (used_card_number == remaining_cards.Count)
        {     
            if (extra_card_times != 1)
            {
                check_coins_for_extras();
            }
            if (!check_playables_bool())
            {
                ends_start = true;
            }
            remaining_cards_object.SetActive(false);
        }
    }
    /// <summary>
    /// Waits for the flip animation to end, then hides the animated card and shows the static
    /// onGame_card with the current rank and suit. playable is set to 1 around pivot here as in
    /// new_card's early-finish path.
    /// </summary>
    private IEnumerator set_false_flip()
    {
        while (flip_new_card.GetComponent<Animation>().isPlaying)
        {
            yield return null;
        }
        flip_new_card.GetComponent<Card>().playable = 1;
        flip_new_card.GetComponent<Card>().pivot();

        flip_new_card.SetActive(false);
        onGame_card.SetActive(true);
        onGame_card.GetComponent<Card>().create_card(current_number, current_sign);
    }

    /// <summary>
    /// Deals the pile: stacks every back card on the first one, then animates the first
    /// remaining_cards.Count - 1 of them to their stored slots. Each arrival increments
    /// remaining_backs, and the 23rd triggers the first draw, so a 24-card pile moves exactly 23
    /// cards.
    /// </summary>
    public void create_back_cards()
    {
        for(int i=0; i< remaining_backCards.Count; i++)
        {
            remaining_backCards[i].transform.position = remaining_backCards[0].transform.position;
            remaining_backCards[i].SetActive(true);
        }
        for(int i=0; i<remaining_cards.Count - 1; i++)
        {
            remaining_backCards[i].GetComponent<Image>().sprite = Resources.Load<Sprite>(empty_playcard.backCard_image);    
            StartCoroutine(move(remaining_backCards[i], old_positions[i], 0.5f));
            remaining_backCards[i].transform.SetParent(backcards_parent.transform);
        }

        RectTransform temp = remaining_backCards[0].transform.GetComponent<RectTransform>();

        // The hint light takes the back-card size and sits over the flip card, where hint flashes
        // it.
        backcard_light.GetComponent<RectTransform>().sizeDelta = temp.sizeDelta;
        backcard_light.transform.position = flip_new_card.transform.position;
        // Recorded as the baseline for forward pile slides in slide_coordinates.
        first_pos_back_cards = backcards_parent.transform.position;
    }
    /// <summary>
    /// Moves an object by lerping from its current position each frame, so it speeds up as t grows;
    /// the new-card button stays disabled while any move runs.
    /// </summary>
    IEnumerator move(GameObject objecto, Vector3 pointB, float time)
    {
        newCard_button.GetComponent<Button>().interactable = false;
        float t = 0f;

        while (true)
        {
            // SmoothStep clamps t to 0..1, so once t reaches 1 the lerp lands exactly on pointB
            // and the loop ends after at most `time` seconds.
            t += Time.deltaTime / time;
            objecto.transform.position = Vector3.Lerp(objecto.transform.position, pointB, Mathf.SmoothStep(0f, 1f, t));
            if (V3Equal(objecto.transform.position, pointB))
            {
                break;
            }
            yield return null;
        }

        // Every finished move counts, including the extra-card and win moves, but only the first
        // time the count hits 23 starts play.
        remaining_backs++;
        if (flag == false)
        {
            if (remaining_backs == 23)
            {
                flag = true;
                remaining_cards_object.SetActive(true);
                remaining_cards_object.transform.position = old_positions[22];
                remaining_cards_number_text.text = (remaining_cards.Count - used_card_number).ToString();

                
                // A short wait lets the counter appear before the first draw.
                yield return new  WaitForSeconds(0.01f);

                new_card();

                newCard_button.GetComponent<Button>().interactable = true;

                // Unpausing here starts the timer and combo clock only after the deal.
                pause = false;

                StartCoroutine("check_new_replay_interactables");
            }
        }
        // After any later move the new-card button comes back once at least one card has been
        // drawn.
        if (used_card_number != 0)
        {
            newCard_button.GetComponent<Button>().interactable = true;
        }
    }

    /// <summary>
    /// Waits one frame, then enables the next-step buttons for the current state: the in-game set
    /// while playing, the win/lose set after the end. New game needs cost_coins and replay needs
    /// half, so on level 1 coins of 50 to 99 allow replay only.
    /// </summary>
    private IEnumerator check_new_replay_interactables()
    {
        yield return null;
        if (isFinished == false)
        {
            exit_button.GetComponent<Button>().interactable = true;

            if (PlayerPrefs.GetInt("coins") >= cost_coins)
            {
                new_game_button.GetComponent<Button>().interactable = true;
            }
            else
            {
                new_game_button.GetComponent<Button>().interactable = false;
            }
            if (PlayerPrefs.GetInt("coins")>= (cost_coins/2f))
            {
                replay_button.GetComponent<Button>().interactable = true;
            }
            else
            {
                replay_button.GetComponent<Button>().interactable = false;
            }
        }
        else
        {
            winlost_exit_button.interactable = true;
            if (PlayerPrefs.GetInt("coins") >= cost_coins)
            {
                winlost_new_game_button.interactable = true;
            }
            else
            {
                winlost_new_game_button.interactable = false;
            }
            if (PlayerPrefs.GetInt("coins") >= (cost_coins/2f))
            {
                winlost_replay_button.interactable = true;
            }
            else
            {
                winlost_replay_button.interactable = false;
            }
        }
    }

    /// <summary>
    /// When no table card is playable, the hint is charged here and the back-card light flashes
    /// towards the draw pile; when one is playable, check_playables charges for it and shakes the
    /// playable cards instead.
    /// </summary>
    public void hint(bool onClick)
    {
        _audio.PlayOneShot(buttonClick, 0.7f);
        check_playables_flag = false;
        check_playables(onClick,true);

        // check_playables sets the flag only when it finds a playable card, so false here means
        // only drawing can help.
        if (check_playables_flag == false)
        {
            if(onClick == true)
            {
                if(score < undo_value)
                {
                    return;
                }
            }
            red_points(hint_value, hint_button.transform.position);
            if(remaining_card_number >= 0)
            {
                backcard_light.GetComponent<Animation>().Rewind();
                backcard_light.GetComponent<Animation>().Play();
            }           
        }
    }

    /// <summary>
    /// Shows a floating "-value" at the given position and subtracts value from score; it does not
    /// check the score, so callers test it first. Clearing hint_flag means at most one hint charge
    /// per check_playables scan.
    /// </summary>
    public void red_points(int value, Vector3 position)
    {
        point_times = 0;
        point_text.transform.position = position;

        point_text.text = "-" + value.ToString();
        point_text.color = new Color(0.93333334f, 0.05490196f, 0.21960784f);
        point_text.fontMaterial.SetColor(ShaderUtilities.ID_OutlineColor, new Color(0.50980395f, 0.105882354f, 0.105882354f));

        start_text_move(true);

        score -= value;
        score_text.text = score.ToString();
        
        hint_flag = false;
    }

    /// <summary>
    /// Marks and optionally shakes every uncovered, active table card one rank away from the
    /// face-up card, with 13 and 1 treated as adjacent: on a 1, a 2 or a 13 is playable.
    /// check_playables_flag is only ever set here, never cleared, so callers clear it first.
    /// </summary>
    public void check_playables(bool onClick, bool isShake)
    {
        if (onClick)
        {
            if (score < undo_value)
            {
                return;
            }
        }

        for (int i = 0; i < deckCreator.cards_on_table.Count; i++)
        {
            if (used_card_number != 0 && deckCreator.cards_on_table[i].playable == 0 && deckCreator.cards_on_table[i].gameObject.activeSelf)
            {
                Card current = deckCreator.cards_on_table[i];
                int temp_num = current.get_number();
                if (temp_num + 1 == current_number || temp_num - 1 == current_number
                    || (temp_num == 13 && current_number == 1) || (temp_num == 1 && current_number == 13))
                {
                    check_playables_flag = true;
                    // Charging and shaking happen only while the pile still has cards; after that
                    // the scan just reports playability.
                    if (used_card_number != remaining_cards.Count)
                    {
                        if (hint_flag && onClick)
                        {
                            GoogleAnalyticsV4.instance.LogEvent("Hint", "Done", "inGame " + level.ToString(), 1);
                            red_points(hint_value, hint_button.transform.position);
                        }
                        if (isShake)
                        {
                            current.animate();
                        }
                    }
                }
            }
        }
        // Re-arms hint charging for the next scan.
        hint_flag = true;
    }
    /// <summary>
    /// Reports whether any table card is playable, without charging or shaking.
    /// </summary>
    public bool check_playables_bool()
    {
        check_playables_flag = false;
        check_playables(false,false);
        return check_playables_flag;
    }
    /// <summary>
    /// Buys three extra cards when the stored coins cover extra_cards_value and the score covers 3
    /// * card_value; on level 2 that is 250 coins and 60 points, both deducted before extra_cards
    /// runs.
    /// </summary>
    public void extra_cards_coins()
    {
        _audio.PlayOneShot(buttonClick, 0.7f);
        if (extra_card_times == 0)
        {
            GoogleAnalyticsV4.instance.LogEvent("Extra_Card", "with_coins_last", "inGame " + level.ToString(), 1);
            extra_button_coins.SetActive(false);
            extra_button_video.SetActive(false);
            return;
        }
        if (PlayerPrefs.GetInt("coins") >= extra_cards_value && score >= (3 * card_value))
        {
            GoogleAnalyticsV4.instance.LogEvent("Extra_Card", "with_coins_" + extra_card_times.ToString(), "inGame " + level.ToString(), 1);
            PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins") - extra_cards_value);
            red_points(card_value * 3, extra_button_coins.transform.position);
            coins_to_k();
            extra_card_times--;
            extra_cards();
        }
    }
    /// <summary>
    /// Requests a rewarded video for extra cards; the purchase count is decremented and the ad
    /// requested either way, while the 3 * card_value points are taken only when a video is loaded
    /// and the score covers them.
    /// </summary>
    public void extra_cards_video()
    {
        _audio.PlayOneShot(buttonClick, 0.7f);
        if (extra_card_times == 0)
        {
            GoogleAnalyticsV4.instance.LogEvent("Extra_Card", "with_video_last", "inGame " + level.ToString(), 1);
            extra_button_coins.SetActive(false);
            extra_button_video.SetActive(false);
            return;
        }
        GoogleAnalyticsV4.instance.LogEvent("Extra_Card", "with_video_" + extra_card_times.ToString(), "inGame " + level.ToString(), 1);
        card_or_undo = 1;
        if (AdManager.instance.rewardBasedVideo.IsLoaded() && score >= (3 * card_value))
        {
            red_points(card_value * 3, extra_button_video.transform.position);
        }
        extra_card_times--;
        AdManager.instance.ShowRewardedVideo();
    }
    /// <summary>
    /// Adds three random cards to the end of the pile and three back cards to the front of the pile
    /// images, after cancelling the end countdown. One card is often steered to a rank that plays
    /// onto an uncovered table card.
    /// </summary>
    public void extra_cards()
    {
        if (PlayerPrefs.GetInt("Session") == 1)
        {
            GoogleAnalyticsV4.instance.LogEvent("Extra_Card_firstSession", "extra_cards_given", "inGame " + level.ToString(), 1);
        }
        else
        {
            GoogleAnalyticsV4.instance.LogEvent("Extra_Card", "extra_cards_given", "inGame " + level.ToString(), 1);
        }
        newCard_button.GetComponent<Button>().interactable = false;
        time_left_to_end = 11f;
        finished_text.text = string.Empty;
        ends_start = false;

        remaining_cards_object.SetActive(true);

        int playable_number = -1;
        // From the second call on, scans for uncovered, unused table cards; each one found
        // replaces playable_number and ends the scan with chance 5 in 9 (Random.Range(1, 10) gives
        // 1 to 9).
        if (chance != 0)
        {
            for (int i = 0; i < deckCreator.cards_on_table.Count; i++)
            {
                if (deckCreator.cards_on_table[i].playable == 0 && !deckCreator.cards_on_table[i].isUsed)
                {
                    playable_number = deckCreator.cards_on_table[i].get_number();
                    int chance_break = UnityEngine.Random.Range(1, 10);
                    if (chance_break >= 5)
                    {
                        break;
                    }
                }
            }
        }
        chance++;

        for (int i = 0; i < 3; i++)
        {
            GameObject back_card = new GameObject("backcard");
            back_card.AddComponent<Image>();
            back_card.GetComponent<Image>().raycastTarget = false;
            RectTransform temp = onGame_card.transform.Find("backcard").GetComponent<RectTransform>();
            back_card.GetComponent<RectTransform>().sizeDelta = temp.sizeDelta;
            back_card.GetComponent<RectTransform>().localScale = temp.lossyScale;
            back_card.GetComponent<Image>().preserveAspect = true;
            back_card.GetComponent<Image>().sprite = Resources.Load<Sprite>(empty_playcard.backCard_image);
            back_card.transform.position = old_positions[20];
            // Each new back card slides from slot 20 to slot 20 + i, one slot width apart.
            float slot_step = old_positions[1].x-old_positions[0].x;

            Vector3 currentVector3 = new Vector3(old_positions[20].x + (slot_step * i), old_positions[20].y, old_positions[20].z);

            StartCoroutine(move(back_card, currentVector3, 0.6f));
   

            // Random.Range's upper bound is exclusive for ints: ranks 1 to 13, suits 1 to 4.
            int number = UnityEngine.Random.Range(1,14);
            int sign = UnityEngine.Random.Range(1,5);

            int chanced = UnityEngine.Random.Range(1, 10);
            // The target rank goes to one card: with chance 4 in 9 (6 to 9) on cards 0 and 1, or
            // always on card 2 if not used yet. A 13 maps to 1 or 12, a 1 to 13 or 2, a 7 to 8 or
            // 6.
            if (chanced > 5 || i == 2)
            {
                if (playable_number != -1)
                {
                    if (playable_number == 13)
                    {
                        int chance_nt = UnityEngine.Random.Range(1, 10);
                        if (chance_nt > 5)
                        {
                            number = 1;
                        }
                        else
                        {
                            number = 12;
                        }
                    }
                    else if (playable_number == 1)
                    {
                        int chance_nt = UnityEngine.Random.Range(1, 10);
                        if (chance_nt > 5)
                        {
                            number = 13;
                        }
                        else
                        {
                            number = 2;
                        }
                    }
                    else
                    {
                        int chance_nt = UnityEngine.Random.Range(1, 10);
                        if (chance_nt > 5)
                        {
                            number = playable_number + 1;
                        }
                        else
                        {
                            number = playable_number - 1;
                        }
                    }
                    playable_number = -1;

                }

            }

            // Rerolls keep the three ranks different; a reroll replaces any target rank chosen
            // above.
            if (i == 0)
            {
                t1 = number;
            }
            else if (i == 1)
            {

                t2 = number;
                while (t1 == t2)
                {
                    number = UnityEngine.Random.Range(1, 14);
                    t2 = number;
                    sign = UnityEngine.Random.Range(1, 5);
                }
            }
            else
            {
                while (t1 == number || t2 == number)
                {
                    number = UnityEngine.Random.Range(1, 14);
                    sign = UnityEngine.Random.Range(1, 5);
                }
            }


            // Appended after the cards already drawn, so used_card_number now points at them and
            // new_card draws them next.
            remaining_cards.Add(number + (sign * 100));
            remaining_card_number++;

            // Inserting at index i keeps remaining_backCards in the same front-first order as the
            // sibling order set below.
            remaining_backCards.Insert(i, back_card);

            back_card.transform.SetParent(backcards_parent.transform);
            back_card.transform.SetSiblingIndex(i);
        }

        remaining_cards_number_text.text = (remaining_card_number + 1).ToString();
        extra_button_coins.SetActive(false);
        extra_button_video.SetActive(false);
    }

    /// <summary>
    /// Slides the whole pile one slot: forward on a draw to first_pos_back_cards plus slot_step *
    /// used_card_number, backward on undo one slot_step left of where it is now; the back card at
    /// remaining_card_number is hidden or shown to match.
    /// </summary>
    private void slide_coordinates(bool isForward)
    {
        float slot_step = old_positions[1].x - old_positions[0].x;

        Vector3 target;
        if (isForward)
        {
            remaining_backCards[remaining_card_number].SetActive(false);
            target = new Vector3(first_pos_back_cards.x + (slot_step * used_card_number), first_pos_back_cards.y, first_pos_back_cards.z);
        }
        else
        {
            remaining_backCards[remaining_card_number].SetActive(true);
            target = new Vector3(backcards_parent.transform.position.x - slot_step, backcards_parent.transform.position.y, backcards_parent.transform.position.z);
        }

        StartCoroutine(slide_backCards(backcards_parent.transform.position, target, 0.3f));
    }
    /// <summary>
    /// True when the points are closer than about 0.0032 units (squared distance under 0.00001).
    /// </summary>
    private bool V3Equal(Vector3 a, Vector3 b)
    {
        return Vector3.SqrMagnitude(a - b) < 0.00001f;
    }
    /// <summary>
    /// SmoothStep runs from 0 to 3 while Lerp clamps its factor at 1, so the parent arrives when
    /// the eased value reaches one third: at about t = 0.39, or roughly 0.12 s of a 0.3 s slide.
    /// </summary>
    IEnumerator slide_backCards(Vector3 pointA, Vector3 pointB, float time)
    {
        wait_k--;
        float t = 0f;

        while (true)
        {
            t += Time.deltaTime / time;
            backcards_parent.transform.position = Vector3.Lerp(pointA, pointB, Mathf.SmoothStep(0f, 3f, t));
            if (V3Equal(backcards_parent.transform.position, pointB))
            {
                wait_k++;
                break;
            }
            yield return null;
        }
    }
    /// <summary>
    /// Reverses the last move when the score covers undo_value or a replay is rewinding, and both
    /// stacks and undo_times are non-zero. A table card goes back and re-covers the cards it had
    /// freed; a draw marker returns the card to the pile; either way the previous face-up card
    /// comes back from on_game_stack.
    /// </summary>
    public void undo()
    {
        if (isReplay == 0)
        {
            _audio.PlayOneShot(buttonClick, 0.7f);
        }
        if (score >= undo_value || isReplay == 1)
        {
            if (on_game_stack.Count != 0 && stack.Count != 0 && undo_times != 0)
            {
                GoogleAnalyticsV4.instance.LogEvent("Undo", "Done", "inGame " + level.ToString(), 1);
                time_left_to_end = 11f;
                ends_start = false;
                finished_text.text = string.Empty;
                // Only player undos on level 2 use up the undo count; on levels 1 and 3 undo_times
                // stays at 3.
                if (isReplay != 1)
                {
                    if (level == 2)
                    {
                        ends_start = false;
                        finished_text.text = string.Empty;
                        undo_times--;
                        undo_times_text.text = undo_times.ToString();
                    }
                }
                Card temp_card = stack.Pop();
                temp_card.GetComponent<Button>().interactable = true;

                // A non-zero rank means a table card; 0 is the draw marker.
                if (temp_card.get_number() != 0)
                {
                    cards_on_table_count++;
                    for (int i = 0; i < temp_card.cards_affected.Count; i++)
                    {
                        // A card at 0 was face up, so it turns back over before its cover count
                        // goes up again.
                        if (temp_card.cards_affected[i].playable == 0)
                        {
                            temp_card.cards_affected[i].rotation();
                        }
                        temp_card.cards_affected[i].playable++;
                    }
                    temp_card.gameObject.SetActive(true);
                    temp_card.back_move();
                }
                else
                {
                    remaining_cards_object.SetActive(true);
                    // Gives the card back to the pile: counters move back one and the pile slides
                    // one slot.
                    used_card_number--;
                    remaining_card_number++;
                    remaining_cards_number_text.text = (remaining_cards.Count - used_card_number).ToString();
                    slide_coordinates(false);
                }

                onGame temp_on_game = on_game_stack.Pop();
                current_number = temp_on_game.number;
                current_sign = temp_on_game.sign;

                onGame_card.GetComponent<Card>().create_card(current_number, current_sign);

                // Cost is shown and deducted only outside replay, with the same popup as
                // red_points.
                if (isReplay != 1)
                {
                    point_text.transform.position = undo_button.transform.position;
                    point_text.text = "-" + undo_value.ToString();
                    point_text.color = new Color(0.93333334f, 0.05490196f, 0.21960784f);
                    point_text.fontMaterial.SetColor(ShaderUtilities.ID_OutlineColor, new Color(0.50980395f, 0.105882354f, 0.105882354f));
                    start_text_move(true);

                    score -= undo_value;
                }
                score_text.text = score.ToString();

                extra_button_coins.SetActive(false);
                extra_button_video.SetActive(false);
            }
        }

        // Runs after every undo attempt; once the count is spent, undo is swapped for the paid and
        // video refill buttons, the paid one enabled only if coins cover undo_coins_value.
        if (undo_times == 0)
        {
            undo_button.SetActive(false);
            extra_undo_button.SetActive(true);
            extra_undo_coins_button.SetActive(true);
            undo_coins_value_text.text = undo_coins_value.ToString();
            if (PlayerPrefs.GetInt("coins") >= undo_coins_value)
            {
                extra_undo_coins_button.GetComponent<Button>().interactable = true;
            }
            else
            {
                extra_undo_coins_button.GetComponent<Button>().interactable = false;
            }
        }
    }
    /// <summary>
    /// Marks the pending reward as an undo refill (2) and requests the rewarded video; no refill
    /// happens here.
    /// </summary>
    public void extra_undo_video()
    {
        _audio.PlayOneShot(buttonClick, 0.7f);
        GoogleAnalyticsV4.instance.LogEvent("Undo", "with_video", "inGame " + level.ToString(), 1);
        card_or_undo = 2;
        AdManager.instance.ShowRewardedVideo();
    }
    /// <summary>
    /// Pays undo_coins_value from stored coins and refills undos; with too few coins nothing
    /// happens beyond the click sound.
    /// </summary>
    public void extra_undo_coins()
    {
        _audio.PlayOneShot(buttonClick, 0.7f);
        if (PlayerPrefs.GetInt("coins") >= undo_coins_value)
        {
            GoogleAnalyticsV4.instance.LogEvent("Undo", "with_coins", "inGame " + level.ToString(), 1);
            PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins") - undo_coins_value);
            coins_to_k();
            extra_undo();
        }
    }
    /// <summary>
    /// Refills to 3 undos and puts the normal undo button back in place of the refill buttons.
    /// </summary>
    public void extra_undo()
    {
        undo_times = 3;
        undo_times_text.text = undo_times.ToString();
        extra_undo_button.SetActive(false);
        extra_undo_coins_button.SetActive(false);
        undo_button.SetActive(true);
    }
    /// <summary>
    /// Floats the point text 26 units up or down from where it is and remembers the coroutine for
    /// stop_coroutine.
    /// </summary>
    public void start_text_move(bool isUp)
    {
        Vector3 temp;
        if (isUp)
        {
            temp = new Vector3(point_text.transform.position.x, point_text.transform.position.y + 26, point_text.transform.position.z);
        }
        else
        {
            temp = new Vector3(point_text.transform.position.x, point_text.transform.position.y - 26, point_text.transform.position.z);
        }
        lastRoutine = StartCoroutine(move_text(point_text.transform.position, temp, isUp));
    }
    /// <summary>
    /// Each frame the text moves 10% of the remaining distance and grows towards 150 by 150; it
    /// stops within 3.5 units, so a 26-unit rise takes 20 frames (26 * 0.9^20 is about 3.2), then
    /// it clears and shrinks back to 70 by 70.
    /// </summary>
    IEnumerator move_text(Vector3 pointA, Vector3 pointB, bool isUp)
    {
        float time = 1.9f;
        float t = 0f;

        while (true)
        {
            t += Time.deltaTime / time;

            if (isUp)
            {
                if ((point_text.transform.position.y - pointB.y) >= -3.5f)
                {
                    break;
                }
            }
            if (!isUp)
            {
                if ((point_text.transform.position.y - pointB.y) <= 3.5f)
                {
                    break;
                }
            }
            point_text.GetComponent<RectTransform>().sizeDelta = Vector2.Lerp(point_text.GetComponent<RectTransform>().sizeDelta, new Vector2(150f, 150f), 0.1f);
            point_text.transform.position = Vector3.Lerp(point_text.transform.position, pointB, 0.1f);
            yield return null;
        }

        yield return new WaitForSeconds(0.1f);

        point_text.text = " ";
        point_text.GetComponent<RectTransform>().sizeDelta = new Vector2(70f, 70f);
    }

    /// <summary>
    /// Stops only the newest text movement; earlier ones keep running.
    /// </summary>
    public void stop_coroutine()
    {
        if (lastRoutine != null)
        {
            StopCoroutine(lastRoutine);
        }
    }
    #endregion

    #region BOOM

    /// <summary>
    /// End-of-round board animation, awaited by open_win_lost_screen. On a win the face-up card
    /// slides to x = 0 and all table cards, including played ones, reappear and are fired off in
    /// reverse play order; on a loss the remaining table cards fade out.
    /// </summary>
    private IEnumerator fire_anims()
    {
        if (isWin)
        {
            Vector3 temp_pos = onGame_card.transform.position;
            // Reuses move, which also disables the new-card button and bumps remaining_backs; flag
            // is already set, so no draw follows.
            yield return StartCoroutine(move(onGame_card, new Vector3(0, temp_pos.y, temp_pos.z), 1.3f));

            temp_pos = onGame_card.transform.position;
            for (int i = 0; i < deckCreator.cards_on_table.Count; i++)
            {
                deckCreator.cards_on_table[i].transform.parent.position = new Vector3(0, temp_pos.y, temp_pos.z);
            }

            for (int i = 0; i < deckCreator.cards_on_table.Count; i++)
            {
                deckCreator.cards_on_table[i].gameObject.SetActive(true);
            }
            int temp_count = 1;
            // Draw markers are popped and skipped without delay; each table card waits 0.09 s.
            while (stack.Count != 0)
            {
                Card temp_card = stack.Pop();
                if(temp_card.get_number() != 0)
                {
                    if (temp_count == 1 || temp_count == 5 || temp_count == 11)
                    {
                        _audio.PlayOneShot(shuffle_cards, 0.7f);
                    }
                    // The order is set after the pop, so the most recently played card gets the
                    // highest sortingOrder and draws on top.
                    deckCreator.cards_on_table[temp_card.index].GetComponent<Canvas>().sortingOrder = stack.Count + 10;
                    // Cycles the animator value 1 to 11: after 11 it increments to 12, which is
                    // reset to 1, with the shuffle sound on values 1, 5 and 11.
                    temp_count = temp_count == 12 ? 1 : temp_count;
                    deckCreator.cards_on_table[temp_card.index].animator.SetInteger("fire", temp_count++);
                    yield return new WaitForSeconds(0.09f);
                }
            }
            
            onGame_card.SetActive(false);
        }
        else
        {
            onGame_card.SetActive(false);

            // Fades in reverse index order with pauses after indices 19, 9 and 3.
            for (int i = deckCreator.cards_on_table.Count - 1; i >= 0; i--)
            {
                if (deckCreator.cards_on_table[i].gameObject.activeSelf)
                {
                    deckCreator.cards_on_table[i].GetComponent<Button>().interactable = false;
                    deckCreator.cards_on_table[i].GetComponent<Image>().CrossFadeAlpha(0, 0.7f, true);
                    if (deckCreator.cards_on_table[i].playable == 0)
                    {
                        deckCreator.cards_on_table[i].transform.GetChild(0).GetComponent<TextMeshProUGUI>().CrossFadeAlpha(0, 0.7f, true);
                        deckCreator.cards_on_table[i].transform.GetChild(1).GetComponent<Image>().CrossFadeAlpha(0, 0.7f, true);
                        deckCreator.cards_on_table[i].transform.GetChild(2).GetComponent<Image>().CrossFadeAlpha(0, 0.7f, true);
                    }
                    if (i == 3)
                    {
                        yield return new WaitForSeconds(0.2f);
                    }
                    else if (i == 9)
                    {
                        yield return new WaitForSeconds(0.2f);
                    }
                    else if (i == 19)
                    {
                        yield return new WaitForSeconds(0.2f);
                    }
                }
            }
            yield return new WaitForSeconds(0.2f);
        }
        blocker_panel.SetActive(false);
    }
    /// <summary>
    /// Win entry point: marks the round as won, records high score and best time, then opens the
    /// result screen.
    /// </summary>
    public void fireworks()
    {
        isWin = true;
        _audio.PlayOneShot(win_effect, 0.4f);
        set_high_scores();
        StartCoroutine("open_win_lost_screen");
    }
    /// <summary>
    /// Hides the game controls, sets isFinished to stop the timer and countdown, fills the result
    /// panel, updates experience, waits for fire_anims, then may show the rate prompt or an
    /// interstitial ad before animating the win lights.
    /// </summary>
    public IEnumerator open_win_lost_screen()
    {
        newCard_button.SetActive(false);
        new_game_button.SetActive(false);
        exit_button.SetActive(false);

        extra_undo_button.SetActive(false);
        extra_undo_coins_button.SetActive(false);

        extra_button_coins.SetActive(false);
        extra_button_video.SetActive(false);


        undo_button.SetActive(false);
        replay_button.SetActive(false);
        hint_button.SetActive(false);
        undo_times_text.gameObject.SetActive(false);

        remaining_cards_object.SetActive(false);
        backcards_parent.SetActive(false);

        blocker_panel.SetActive(true);
        isFinished = true;
        finished_text.text = string.Empty;

        profile_photo.GetComponent<Image>().sprite = Resources.Load<Sprite>("avatar/avatar_" + PlayerPrefs.GetString("Profile", "0"));

        if (!isWin)
        {
            if (PlayerPrefs.GetInt("Session") == 1)
            {
                GoogleAnalyticsV4.instance.LogEvent("Game_firstSession", "Lost_Level", "inGame " + level.ToString(), 1);
            }
            else
            {
                GoogleAnalyticsV4.instance.LogEvent("Game", "Lost_Level", "inGame " + level.ToString(), 1);
            }
            crown.gameObject.SetActive(false);
            lights_object.SetActive(false);
            oks.SetActive(false);

            // A loss shows half the score, rounded by Mathf.RoundToInt to the even value on .5: 75
            // gives 38, 45 gives 22. The coin text shows the cost, but no coins are taken here.
            earned_exp_text.text = "+ " + Mathf.RoundToInt(score/2f).ToString();
            earned_coins_text.text = "- " + cost_coins.ToString();

            // Replay is offered only if this round was not already a replay; the buttons spread to
            // ±450 around three choices or close to ±250 around two.
            if (isReplay == 0)
            {
                winlost_replay_button.gameObject.SetActive(true);
                new_game_cost_text.text = cost_coins.ToString();
                replay_cost_text.text = (cost_coins/2).ToString();

                winlost_new_game_button.gameObject.transform.localPosition = new Vector3(450, winlost_new_game_button.gameObject.transform.localPosition.y, winlost_new_game_button.gameObject.transform.localPosition.z);
                winlost_exit_button.gameObject.transform.localPosition = new Vector3(-450, winlost_replay_button.gameObject.transform.localPosition.y, winlost_replay_button.gameObject.transform.localPosition.z);
            }
            else
            {
                winlost_replay_button.gameObject.SetActive(false);
                new_game_cost_text.text = cost_coins.ToString();
                winlost_new_game_button.gameObject.transform.localPosition = new Vector3(250, winlost_new_game_button.gameObject.transform.localPosition.y, winlost_new_game_button.gameObject.transform.localPosition.z);
                winlost_exit_button.gameObject.transform.localPosition = new Vector3(-250, winlost_replay_button.gameObject.transform.localPosition.y, winlost_replay_button.gameObject.transform.localPosition.z);
            }
            coins_to_k();
            onGame_card.SetActive(false);
        }
        else
        {
            if (PlayerPrefs.GetInt("Session") == 1)
            {
                GoogleAnalyticsV4.instance.LogEvent("Game_firstSession", "Win_Level", "inGame " + level.ToString(), 1);
            }
            else
            {
                GoogleAnalyticsV4.instance.LogEvent("Game", "Win_Level", "inGame " + level.ToString(), 1);
            }
            oks.SetActive(false);
            crown.gameObject.SetActive(true);

            
            crown.GetComponent<Image>().sprite = Resources.Load<Sprite>("play_level_" + level.ToString());


            lights_object.SetActive(true);
            earned_exp_text.text = "+ " + score.ToString();
            earned_coins_text.text = "+ " + cost_coins.ToString();
            new_game_cost_text.text = cost_coins.ToString();

            winlost_replay_button.gameObject.SetActive(false);
            winlost_new_game_button.gameObject.transform.localPosition = new Vector3(250, winlost_new_game_button.gameObject.transform.localPosition.y, winlost_new_game_button.gameObject.transform.localPosition.z);
            winlost_exit_button.gameObject.transform.localPosition = new Vector3(-250, winlost_replay_button.gameObject.transform.localPosition.y, winlost_replay_button.gameObject.transform.localPosition.z);

            // A win pays twice the level cost: 200 coins on level 1.
            PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins") + (cost_coins * 2));
            coins_to_k();
        }
        winlost_values();
        yield return StartCoroutine("fire_anims");

        bool isRateOpen = false;

        // The rate prompt needs a win, at least 3500 cached coins and no stored answer, then
        // passes with chance 5 in 9 (5 to 9 out of 1 to 9).
        if (isWin && coins >= 3500 && PlayerPrefs.GetInt("rate",0) == 0)
        {
            int random = UnityEngine.Random.Range(1,10);
            if (random > 4)
            {
                isRateOpen = true;

                rate_us_pop_up();
            }
        }

        if (isWin == false)
        {
            for (int i = 0; i < deckCreator.cards_on_table.Count; i++)
            {
                deckCreator.cards_on_table[i].gameObject.SetActive(false);
            }
            // After a loss an interstitial is shown with chance 51 in 100 (0 to 50 out of 0 to
            // 99).
            int random = UnityEngine.Random.Range(0, 100);
            if (random <= 50)
            {
                StartCoroutine("show_interstitial");
                StartCoroutine("check_new_replay_interactables");
            }
            else
            {
                StartCoroutine("check_new_replay_interactables");
            }
        }
        bg_image_front.gameObject.SetActive(true);
        win_lost_screen.SetActive(true);
        bg_image_front.GetComponent<Image>().CrossFadeAlpha(0, 0.2f, true);

        if (isWin)
        {
            // All light animators are switched off first and then on one by one, with 0.2 s and
            // 0.4 s delays, so they start in sequence.
            for(int i=0; i<lights.Count; i++)
            {
                if(i<3 && oks_list[i].activeSelf)
                {
                    oks_list[i].GetComponent<Animator>().enabled = false;
                }
                lights[i].GetComponent<Animator>().enabled = false;
            }

            int random = UnityEngine.Random.Range(0, 100);

            for (int i = 0; i < lights.Count; i++)
            {
                if (i < 3)
                {
                    if (oks_list[i].activeSelf)
                    {
                        oks_list[i].GetComponent<Animator>().enabled = true;
                        yield return new WaitForSeconds(0.2f);
                    }
                }

                lights[i].GetComponent<Animator>().enabled = true;
                yield return new WaitForSeconds(0.4f);
                // A win shows an interstitial only when the rate prompt opened and the roll is 35
                // or lower; this check is reached only when lights has at least three entries.
                if (i == 2 && random <= 35 && isRateOpen)
                {
                    StartCoroutine("show_interstitial");
                    StartCoroutine("check_new_replay_interactables");

                }
                // The result buttons are enabled after the first light instead of at the end.
                if (i == 0)
                {
                    StartCoroutine("check_new_replay_interactables");
                }

            }
        }
    }
    /// <summary>
    /// If either audio source is playing it waits a single frame, then shows the interstitial and
    /// refreshes the result buttons.
    /// </summary>
    IEnumerator show_interstitial()
    {
        if (_audio.isPlaying || audio2.isPlaying)
        {
            yield return null;
        }
        AdManager.instance.ShowInterstitial();
        yield return StartCoroutine("check_new_replay_interactables");
    }

    /// <summary>
    /// Adds the round's experience (the full score on a win, half rounded on a loss) to the stored
    /// value and levels up while it reaches the threshold, each new threshold being level² * 200.
    /// Example: level 1, max 200, val 150, win with 300 gives 450, then level 2 with 250 of 800.
    /// </summary>
    private void winlost_values()
    {
        int current_user_level = PlayerPrefs.GetInt("user_level", 1);

        int current_val = 0;
        if (!isWin)
        {
            current_val = PlayerPrefs.GetInt("val",0) + Mathf.RoundToInt(score / 2f);
        }
        else
        {
            current_val = PlayerPrefs.GetInt("val", 0) + score;
        }
        int current_max_val = PlayerPrefs.GetInt("max_val",200);

        int temp_old_val = PlayerPrefs.GetInt("val", 0);

        int temp_user = current_user_level;

        while (current_val >= current_max_val)
        {
            oks.SetActive(true);
            audio2.PlayOneShot(level_up, 0.4f);
            current_user_level++;
            current_val -= current_max_val;
            current_max_val = current_user_level * current_user_level * 200;
        }

        // Without a level-up the bar starts from the old value; the BarScript then receives the
        // new maximum and value.
        if (temp_user == current_user_level)
        {
            bar.GetComponent<BarScript>().Value = temp_old_val;
        }

        user_level_text.text = current_user_level.ToString();
        bar_text.text = current_val.ToString() + "/" + current_max_val.ToString();
        bar.GetComponent<BarScript>().MaxValue = current_max_val;
        bar.GetComponent<BarScript>().Value_add = current_val;
        bar.GetComponent<BarScript>().set_all();

        PlayerPrefs.SetInt("val",current_val);
        PlayerPrefs.SetInt("max_val",current_max_val);
        PlayerPrefs.SetInt("user_level", current_user_level);
    }

    /// <summary>
    /// Loads the sprite at the given resource path onto every boom image and restarts the boom
    /// animation.
    /// </summary>
    public void animate_boom(string sign)
    {
        for(int i=0; i<boom_objects.Count; i++)
        {
            boom_objects[i].GetComponent<Image>().sprite = Resources.Load<Sprite>(sign);
        }
        boom_object.GetComponent<Animation>().Rewind();
        boom_object.GetComponent<Animation>().Play();
    }
    #endregion

    #region Pop_up
    /// <summary>
    /// Sets the pop-up text for code 0 (exit), 1 (new game), 2 (replay) or 3 (not enough coins,
    /// whose yes also exits). While playing it pauses the timer and countdown; after the round ends
    /// it skips the dialog and acts at once through yes.
    /// </summary>
    public void open_pop_up(int which_button)
    {
        _audio.PlayOneShot(buttonClick, 0.7f);
        yes_action = which_button;

        if (which_button == 0)
        {
            pop_up_coins.SetActive(false);

            pop_up_quest_text.text = "Are you sure you want to exit?";
            pop_up_no_text.text = "NO";
            pop_up_yes_text.text = "YES";

            yes_action = 0;
        }
        else if (which_button == 1)
        {
            pop_up_coins.SetActive(true);

            pop_up_quest_text.text = "Are you sure you want to start NEW GAME?";
            pop_up_no_text.text = "NO, CONTINUE";
            pop_up_yes_text.text = "YES, START";
            pop_up_coins_text.text = cost_coins.ToString();

            yes_action = 1;
        }
        else if (which_button == 2)
        {
            pop_up_coins.SetActive(true);

            pop_up_quest_text.text = "Are you sure you want to REPLAY this game?";
            pop_up_no_text.text = "NO, CONTINUE";
            pop_up_yes_text.text = "YES, START";
            pop_up_coins_text.text = (cost_coins/2).ToString();

            yes_action = 2;
        }
        else if (which_button == 3)
        {
            pop_up_coins.SetActive(false);
            pop_up_coins_text.text = " ";

            pop_up_quest_text.text = "You have not enough coin to play!";
            pop_up_no_text.text = "CLOSE";
            pop_up_yes_text.text = "EXIT";

            yes_action = 0;
        }

        if (isFinished == false)
        {
            ends_start = false;
            pause = true;
            pop_up.SetActive(true);
        }
        else
        {
            yes();
        }
    }
    /// <summary>
    /// Carries out yes_action: 0 goes to the menu, 1 starts a paid new game, 2 starts the replay
    /// coroutine, each logging whether the round had finished. The dialog buttons are disabled
    /// first so the action cannot run twice.
    /// </summary>
    public void yes()
    {
        pause = false;
        if (yes_action == 0)
        {
            if (isFinished == true)
            {
                if (PlayerPrefs.GetInt("Session") == 1)
                {
                    GoogleAnalyticsV4.instance.LogEvent("Game_firstSession", "Finished_Exit", "inGame " + level.ToString(), 1);
                }
                else
                {
                    GoogleAnalyticsV4.instance.LogEvent("Game", "Finished_Exit", "inGame " + level.ToString(), 1);
                }
            }
            else
            {
                if (PlayerPrefs.GetInt("Session") == 1)
                {
                    GoogleAnalyticsV4.instance.LogEvent("Game_firstSession", "Exit", "inGame " + level.ToString(), 1);
                }
                else
                {
                    GoogleAnalyticsV4.instance.LogEvent("Game", "Exit", "inGame " + level.ToString(), 1);
                }
            }
            yes_button.interactable = false;
            no_button.interactable = false;
            winlost_new_game_button.interactable = false;
            winlost_exit_button.interactable = false;
            back_to_menu();
        }
        else if (yes_action == 1)
        {
            _audio.PlayOneShot(buttonClick, 0.7f);
            if (isFinished == true)
            {
                if (PlayerPrefs.GetInt("Session") == 1)
                {
                    GoogleAnalyticsV4.instance.LogEvent("Game_firstSession", "Finished_New_Game", "inGame " + level.ToString(), 1);
                }
                else
                {
                    GoogleAnalyticsV4.instance.LogEvent("Game", "Finished_New_Game", "inGame " + level.ToString(), 1);
                }
            }
            else
            {
                if (PlayerPrefs.GetInt("Session") == 1)
                {
                    GoogleAnalyticsV4.instance.LogEvent("Game_firstSession", "New_Game", "inGame " + level.ToString(), 1);
                }
                else
                {
                    GoogleAnalyticsV4.instance.LogEvent("Game", "New_Game", "inGame " + level.ToString(), 1);
                }
            }

            yes_button.interactable = false;
            no_button.interactable = false;
            winlost_new_game_button.interactable = false;
            winlost_exit_button.interactable = false;
            new_game();
        }
        else if (yes_action == 2)
        {
            _audio.PlayOneShot(buttonClick, 0.7f);
            if (isFinished == true)
            {
                if (PlayerPrefs.GetInt("Session") == 1)
                {
                    GoogleAnalyticsV4.instance.LogEvent("Game_firstSession", "Finished_Replay", "inGame " + level.ToString(), 1);
                }
                else
                {
                    GoogleAnalyticsV4.instance.LogEvent("Game", "Finished_Replay", "inGame " + level.ToString(), 1);
                }
            }
            else
            {
                if (PlayerPrefs.GetInt("Session") == 1)
                {
                    GoogleAnalyticsV4.instance.LogEvent("Game_firstSession", "Replay", "inGame " + level.ToString(), 1);
                }
                else
                {
                    GoogleAnalyticsV4.instance.LogEvent("Game", "Replay", "inGame " + level.ToString(), 1);
                }
            }
            StartCoroutine("replay");
            close_pop_up();
        }
    }
    /// <summary>
    /// Resumes the timer, and restarts the end countdown only if its text is still showing, which
    /// means it was running when the pop-up opened.
    /// </summary>
    public void close_pop_up()
    {
        _audio.PlayOneShot(buttonClick, 0.7f);
        pause = false;
        if (finished_text.text.Length != 0)
        {
            ends_start = true;
        }
        pop_up.SetActive(false);
    }
    #endregion

    #region high_scores
    /// <summary>
    /// Stores a new high score and logs it in score buckets per level, then stores a best time in
    /// milliseconds: 2 minutes 15.7 seconds is 135000. Both keys are shared by all levels, and the
    /// int.MaxValue default makes the first win always set a best time.
    /// </summary>
    public void set_high_scores()
    {
        if (PlayerPrefs.GetInt("high_score", 0) < score)
        {
            PlayerPrefs.SetInt("high_score", score);

            if (PlayerPrefs.GetInt("Session") == 1)
            {
                if (level == 1)
                {
                    if (score <= 500)
                    {
                        GoogleAnalyticsV4.instance.LogEvent("Game_firstSession", "Score_level_1", "score<=500", 1);
                    }
                    else if (score >= 1000)
                    {
                        GoogleAnalyticsV4.instance.LogEvent("Game_firstSession", "Score_level_1", "score>=1000", 1);
                    }
                    else
                    {
                        GoogleAnalyticsV4.instance.LogEvent("Game_firstSession", "Score_level_1", "500<score<1000", 1);
                    }
                }
                else if (level == 2)
                {
                    if (score <= 1000)
                    {
                        GoogleAnalyticsV4.instance.LogEvent("Game_firstSession", "Score_level_2", "score<=1000", 1);
                    }
                    else if (score >= 1500)
                    {
                        GoogleAnalyticsV4.instance.LogEvent("Game_firstSession", "Score_level_2", "score>=1500", 1);
                    }
                    else
                    {
                        GoogleAnalyticsV4.instance.LogEvent("Game_firstSession", "Score_level_2", "1000<score<1500", 1);
                    }
                }
                else if (level == 3)
                {
                    if (score <= 2500)
                    {
                        GoogleAnalyticsV4.instance.LogEvent("Game_firstSession", "Score_level_3", "score<=2500", 1);
                    }
                    else if (score >= 3500)
                    {
                        GoogleAnalyticsV4.instance.LogEvent("Game_firstSession", "Score_level_3", "score>=3500", 1);
                    }
                    else
                    {
                        GoogleAnalyticsV4.instance.LogEvent("Game_firstSession", "Score_level_3", "2500<score<3500", 1);
                    }
                }
            }
            else
            {
                if (level == 1)
                {
                    if (score <= 500)
                    {
                        GoogleAnalyticsV4.instance.LogEvent("Game", "Score_level_1", "score<=500", 1);
                    }
                    else if (score >= 1000)
                    {
                        GoogleAnalyticsV4.instance.LogEvent("Game", "Score_level_1", "score>=1000", 1);
                    }
                    else
                    {
                        GoogleAnalyticsV4.instance.LogEvent("Game", "Score_level_1", "500<score<1000", 1);
                    }
                }
                else if (level == 2)
                {
                    if (score <= 1000)
                    {
                        GoogleAnalyticsV4.instance.LogEvent("Game", "Score_level_2", "score<=1000", 1);
                    }
                    else if (score >= 1500)
                    {
                        GoogleAnalyticsV4.instance.LogEvent("Game", "Score_level_2", "score>=1500", 1);
                    }
                    else
                    {
                        GoogleAnalyticsV4.instance.LogEvent("Game", "Score_level_2", "1000<score<1500", 1);
                    }
                }
                else if (level == 3)
                {
                    if (score <= 2500)
                    {
                        GoogleAnalyticsV4.instance.LogEvent("Game", "Score_level_3", "score<=2500", 1);
                    }
                    else if (score >= 3500)
                    {
                        GoogleAnalyticsV4.instance.LogEvent("Game", "Score_level_3", "score>=3500", 1);
                    }
                    else
                    {
                        GoogleAnalyticsV4.instance.LogEvent("Game", "Score_level_3", "2500<score<3500", 1);
                    }
                }
            }
        }

        int temp_time = ((int)passed_time_m) * 60000 + ((int)passed_time_s) * 1000;

        if (PlayerPrefs.GetInt("best_time", int.MaxValue) > temp_time)
        {
            PlayerPrefs.SetInt("best_time", temp_time);

            if (PlayerPrefs.GetInt("Session") == 1)
            {
                if (level == 1)
                {
                    GoogleAnalyticsV4.instance.LogEvent("Game_firstSession", "Time_level_1", passed_time_m.ToString() + ":" + passed_time_s.ToString(), 1);
                }
                else if (level == 2)
                {
                    GoogleAnalyticsV4.instance.LogEvent("Game_firstSession", "Time_level_2", passed_time_m.ToString() + ":" + passed_time_s.ToString(), 1);
                }
                else if (level == 3)
                {
                    GoogleAnalyticsV4.instance.LogEvent("Game_firstSession", "Time_level_3", passed_time_m.ToString() + ":" + passed_time_s.ToString(), 1);
                }
            }
        }
    }
    #endregion

    #region rate_us
    /// <summary>
    /// Shows the rate panel; rate_yes and rate_never store rate = 1 so it never appears again,
    /// while rate_later only hides it.
    /// </summary>
    private void rate_us_pop_up()
    {
        rate_panel.SetActive(true);
    }
    /// <summary>
    /// Opens the app's store page and records that the player has rated.
    /// </summary>
    public void rate_yes()
    {
        Application.OpenURL("market://details?id=com.draravan.tripeaks");
        PlayerPrefs.SetInt("rate", 1);
        rate_panel.SetActive(false);
    }

    public void rate_never()
    {
        PlayerPrefs.SetInt("rate", 1);
        rate_panel.SetActive(false);
    }

    public void rate_later()
    {
        rate_panel.SetActive(false);
    }

    #endregion
}

/// <summary>
/// Snapshot of the face-up card pushed on on_game_stack before each move; as a struct it is stored
/// by value.
/// </summary>
public struct onGame
{
    public int number;
    public int sign;
}
