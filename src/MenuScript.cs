/*
 * Runs the main menu: it reads the coin balance, player level, name and avatar from PlayerPrefs,
 * shows them, and unlocks the three difficulty tiers only when the balance can pay for them. Start
 * begins loading the "game" scene in the background with activation held, and level() spends a
 * tier's cost and then lets that load finish. A daily gift streak keeps its next unlock moment in
 * the "year" to "millisecond" keys; save_date writes them after each claim, and Update counts down
 * to them every frame, reopening the gift once the moment passes. The panels for settings, sound
 * and animation toggles, card style, profile and store all write their choices straight to
 * PlayerPrefs, which is the saved state every method rereads rather than trusting the cached
 * fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Assets.SimpleAndroidNotifications;

public class MenuScript : MonoBehaviour
{

    GPGDemo play_games;
    Notifications notify;

    public GameObject settings_panel;
    public GameObject gift_panel;
    public GameObject profile_panel;
    public GameObject easy_gold_panel;
    public GameObject store_panel;
    public GameObject bar;

    public GameObject new_items_object;

    public Button stat_button;
    public Text new_item_text;

    public GameObject sound_object;
    public Text sound_text;
    /// <summary>
    /// Starts false; toggles() flips it to true through sound_on_off only when the saved "Sound" is
    /// 1, so from Awake on it matches the saved setting.
    /// </summary>
    private bool isSoundOn;

    public GameObject animation_object;
    public Text animation_text;
    private bool isAnimationOn;

    public Button card_style_1;
    public Image little_sign_1;
    public TMPro.TextMeshProUGUI text_1;

    public Button card_style_2;
    public Image sign_2;
    public Image little_sign_2;
    public TMPro.TextMeshProUGUI text_2;


    /// <summary>
    /// Cached balance; most methods reread "coins" from PlayerPrefs before using it, so the saved
    /// value is the real one and this field can lag behind it.
    /// </summary>
    public int coins;
    public Text coins_text;
    /// <summary>
    /// Entry costs for the three tiers: control_coins unlocks a tier once the balance reaches its
    /// cost, and level() deducts the same amount.
    /// </summary>
    private int easy_coins = 100;
    private int med_coins = 1000;
    private int hard_coins = 10000;
    public int user_level;


    public Button easy_button;
    public Button med_button;
    public Button hard_button;

    public Button crown_easy_button;
    public Button crown_med_button;
    public Button crown_hard_button;


    public Text gift_date;
    public Text today_gift_text;
    public List<GameObject> circles;
    public List<GameObject> lines;

    public Image easy_image;
    public Image med_image;
    public Image hard_image;
    public Image easy_icon_image;
    public Image med_icon_image;
    public Image hard_icon_image;

    public Text easy_text;
    public Text med_text;
    public Text hard_text;
    public Text easy_text_2;
    public Text med_text_2;
    public Text hard_text_2;

    public List<GameObject> particles_gift;
    public List<GameObject> particles_gold;
    public Image profile_photo;

    public Text avatar_text;
    public Text chosen_name_text;
    public Text user_level_text;

    public Text easy_gold_text;

    public AudioClip buttonClick;
    public AudioSource _audio;

    /// <summary>
    /// Background load of "game", created in Load with activation held back until go_game_scene
    /// releases it.
    /// </summary>
    AsyncOperation async;

    public List<GameObject> items_in_settings;
    public GameObject buy_panel;
    public GameObject not_enough_panel;
    /// <summary>
    /// Set by open_popup_buy and read by buy; it picks the price, the "item" key and the entry in
    /// price_tags.
    /// </summary>
    private int current_id;
    /// <summary>
    /// Compared with the saved "new_items" count in Start to work out how many store items to badge
    /// as new.
    /// </summary>
    private int number_of_all_items = 4;

    /// <summary>
    /// Indexed in parallel with items_in_settings, so it needs at least as many entries.
    /// </summary>
    public List<GameObject> price_tags;

    // Use this for initialization
    void Awake()
    {        
        // Sets the shared analytics instance before anything logs, since toggles() below already
        // sends events.
        GoogleAnalyticsV4.instance = GameObject.FindGameObjectWithTag("google_anal").GetComponent<GoogleAnalyticsV4>();
        play_games = GetComponent<GPGDemo>();
        _audio = GetComponent<AudioSource>();
        notify = GetComponent<Notifications>();
        // Audio starts muted; toggles() unmutes it only when the saved "Sound" is 1, so a saved 0
        // leaves it silent.
        _audio.mute = true;
        // All tiers start dimmed and locked until control_coins checks the balance once the scene
        // load is ready.
        disable_buttons();
        load_data();
        toggles();
    }

    private void Start()
    {

        // Must come before control_coins, whose wait loop checks async; with async still null that
        // loop would end at once.
        Load();
        
        StartCoroutine("control_coins");
        

        user_level_text.text = PlayerPrefs.GetInt("user_level", 1).ToString();
        user_level = PlayerPrefs.GetInt("user_level", 1);
        avatar_text.text = PlayerPrefs.GetString("name", "Your Name");
        coins = PlayerPrefs.GetInt("coins", 900);
        profile_photo.GetComponent<Image>().sprite = Resources.Load<Sprite>("avatar/avatar_" + PlayerPrefs.GetString("Profile", "0"));

        // On the first launch the "Session" key is absent and reads 0, so the gift opens straight
        // away; on later launches update_time opens it when the countdown runs out.
        if (PlayerPrefs.GetInt("Session", 0) == 0)
            open_gift();

        // Incremented after the gift check, so during the first launch save_date still sees the
        // key as absent, and the toggles treat "Session" equal to 1 as the first session.
        PlayerPrefs.SetInt("Session", PlayerPrefs.GetInt("Session", 0) + 1);


        // Coin buckets for analytics. Every balance matches one range, so the final branch, which
        // logs the displayed text, is not reached.
        if (coins < 1000) {
            GoogleAnalyticsV4.instance.LogEvent("Coins", "<1.000", "inMenu", 1);
        }
        else if (coins >= 1000 && coins < 5000) {
            GoogleAnalyticsV4.instance.LogEvent("Coins", "1.000-5.000", "inMenu", 1);
        }
        else if (coins >= 5000 && coins < 10000)  {
            GoogleAnalyticsV4.instance.LogEvent("Coins", "5000-10.000", "inMenu", 1);
        }
        else if (coins >= 10000 && coins < 25000) {
            GoogleAnalyticsV4.instance.LogEvent("Coins", "10.000-25.000", "inMenu", 1);
        }
        else if (coins >= 25000 && coins < 50000) {
            GoogleAnalyticsV4.instance.LogEvent("Coins", "25.000-50.000", "inMenu", 1);
        }
        else if (coins >= 50000 && coins < 75000) {
            GoogleAnalyticsV4.instance.LogEvent("Coins", "50.000-75.000", "inMenu", 1);
        }
        else if (coins >= 75000 && coins < 100000) {
            GoogleAnalyticsV4.instance.LogEvent("Coins", "75.000-100.000", "inMenu", 1);
        }
        else if (coins >= 100000 && coins < 500000) {
            GoogleAnalyticsV4.instance.LogEvent("Coins", "100.000-500.000", "inMenu", 1);
        }
        else if (coins >= 500000)  {
            GoogleAnalyticsV4.instance.LogEvent("Coins", "500.000>", "inMenu", 1);
        }
        else {
            GoogleAnalyticsV4.instance.LogEvent("Coins", coins_text.text, "inMenu", 1);
        }


        GoogleAnalyticsV4.instance.LogScreen("Menu");

        DateTime time = DateTime.Now;
        time = time.AddDays(1);
        bar.GetComponent<BarScript>().Value = 0;
        // One day in seconds; DateTime.Now is read twice and the cast truncates, so this is 86400
        // or one less.
        bar.GetComponent<BarScript>().MaxValue = (int)(time - DateTime.Now).TotalSeconds;

        // With nothing saved this is 4 - 0 = 4, shown as the badge; the count is then saved as 4,
        // so later launches get 0 and hide the badge.
        int x = number_of_all_items - PlayerPrefs.GetInt("new_items", 0);
        if (x > 0)
        {
            new_item_text.text = x.ToString();
            PlayerPrefs.SetInt("new_items", number_of_all_items);
        }
        else
        {
            new_items_object.SetActive(false);
        }
    
    }

    private void Load()
    {
        async = SceneManager.LoadSceneAsync("game");
        // With activation held, the load stops at progress 0.9 and waits for go_game_scene to
        // release it.
        async.allowSceneActivation = false;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // The Escape key also matches the Android back button, so back quits from the menu.
            Application.Quit();
        }
        // Runs every frame to refresh the countdown and progress bar, and can open the gift from
        // here.
        update_time();

        

    }

    private void load_data() {
        coins = PlayerPrefs.GetInt("coins", 900);
        coins_to_k();
    }

    public void coins_to_k() {
        // Rereads the saved balance so callers that have just written "coins" show the new value.
        coins = PlayerPrefs.GetInt("coins", 900);

        if (coins >= 10000)
        {
            // Integer division drops the remainder: 12345 shows "12K", while 9999 stays "9999".
            coins_text.text = (coins/1000).ToString() + "K";
        }
        else
        {
            coins_text.text = coins.ToString();
        }
    }

    public IEnumerator control_coins()
    {
        // Waits until the held load reaches 0.9, so the tiers stay locked while the scene is still
        // loading.
        while (async != null && async.progress < 0.9f)
        {
            yield return null;
        }
        coins = PlayerPrefs.GetInt("coins", 900);
        coins_to_k();

        // Tiers unlock by balance: below 100 all locked, 100 to 999 easy only, 1000 to 9999 easy
        // and medium, 10000 or more all three; for example 1500 coins brighten easy and medium.
        if (coins < easy_coins) {
            //dark;
            easy_text.CrossFadeAlpha(0.5f, 0.1f, false);
            med_text.CrossFadeAlpha(0.5f, 0.1f, false);
            hard_text.CrossFadeAlpha(0.5f, 0.1f, false);

            easy_text_2.CrossFadeAlpha(0.5f, 0.1f, false);
            med_text_2.CrossFadeAlpha(0.5f, 0.1f, false);
            hard_text_2.CrossFadeAlpha(0.5f, 0.1f, false);

            easy_image.CrossFadeAlpha(0.5f, 0.1f, false);
            med_image.CrossFadeAlpha(0.5f, 0.1f, false);
            hard_image.CrossFadeAlpha(0.5f, 0.1f, false);

            easy_icon_image.CrossFadeAlpha(0.5f, 0.1f, false);
            med_icon_image.CrossFadeAlpha(0.5f, 0.1f, false);
            hard_icon_image.CrossFadeAlpha(0.5f, 0.1f, false);

            easy_button.interactable = false;
            med_button.interactable = false;
            hard_button.interactable = false;

            crown_easy_button.interactable = false;
            crown_med_button.interactable = false;
            crown_hard_button.interactable = false;
        }
        else if (coins < med_coins)
        {
            //light easy, dark med, high
            easy_text.CrossFadeAlpha(1f, 0.1f, false);
            med_text.CrossFadeAlpha(0.5f, 0.1f, false);
            hard_text.CrossFadeAlpha(0.5f, 0.1f, false);

            easy_text_2.CrossFadeAlpha(1f, 0.1f, false);
            med_text_2.CrossFadeAlpha(0.5f, 0.1f, false);
            hard_text_2.CrossFadeAlpha(0.5f, 0.1f, false);

            easy_image.CrossFadeAlpha(1f, 0.1f, false);
            med_image.CrossFadeAlpha(0.5f, 0.1f, false);
            hard_image.CrossFadeAlpha(0.5f, 0.1f, false);

            easy_icon_image.CrossFadeAlpha(1f, 0.1f, false);
            med_icon_image.CrossFadeAlpha(0.5f, 0.1f, false);
            hard_icon_image.CrossFadeAlpha(0.5f, 0.1f, false);

            easy_button.interactable = true;
            med_button.interactable = false;
            hard_button.interactable = false;

            crown_easy_button.interactable = true;
            crown_med_button.interactable = false;
            crown_hard_button.interactable = false;
        }
        else if (coins < hard_coins)
        {
            //light easy, med, dark high
            easy_text.CrossFadeAlpha(1f, 0.1f, false);
            med_text.CrossFadeAlpha(1f, 0.1f, false);
            hard_text.CrossFadeAlpha(0.5f, 0.1f, false);

            easy_text_2.CrossFadeAlpha(1f, 0.1f, false);
            med_text_2.CrossFadeAlpha(1f, 0.1f, false);
            hard_text_2.CrossFadeAlpha(0.5f, 0.1f, false);

            easy_image.CrossFadeAlpha(1f, 0.1f, false);
            med_image.CrossFadeAlpha(1f, 0.1f, false);
            hard_image.CrossFadeAlpha(0.5f, 0.1f, false);

            easy_icon_image.CrossFadeAlpha(1f, 0.1f, false);
            med_icon_image.CrossFadeAlpha(1f, 0.1f, false);
            hard_icon_image.CrossFadeAlpha(0.5f, 0.1f, false);

            easy_button.interactable = true;
            med_button.interactable = true;
            hard_button.interactable = false;

            crown_easy_button.interactable = true;
            crown_med_button.interactable = true;
            crown_hard_button.interactable = false;
        }
        else
        {
            easy_text.CrossFadeAlpha(1f, 0.1f, false);
            med_text.CrossFadeAlpha(1f, 0.1f, false);
            hard_text.CrossFadeAlpha(1f, 0.1f, false);

            easy_text_2.CrossFadeAlpha(1f, 0.1f, false);
            med_text_2.CrossFadeAlpha(1f, 0.1f, false);
            hard_text_2.CrossFadeAlpha(1f, 0.1f, false);

            easy_image.CrossFadeAlpha(1f, 0.1f, false);
            med_image.CrossFadeAlpha(1f, 0.1f, false);
            hard_image.CrossFadeAlpha(1f, 0.1f, false);

            easy_icon_image.CrossFadeAlpha(1f, 0.1f, false);
            med_icon_image.CrossFadeAlpha(1f, 0.1f, false);
            hard_icon_image.CrossFadeAlpha(1f, 0.1f, false);

            easy_button.interactable = true;
            med_button.interactable = true;
            hard_button.interactable = true;

            crown_easy_button.interactable = true;
            crown_med_button.interactable = true;
            crown_hard_button.interactable = true;
        }
    }

    private void toggles() {
        // sound_on_off flips the flag from false to true, so it is called only when the saved
        // value is on; it rewrites the same value and logs an event on the way.
        if (PlayerPrefs.GetInt("Sound", 1) == 1)
        {
            sound_on_off();
        }

        if (PlayerPrefs.GetInt("Animation", 1) == 1)
        {
            animation_on_off();
        }
    }

    private void disable_buttons() {
        // Matches the below-100 branch of control_coins: everything at half alpha and not
        // clickable.
        easy_text.CrossFadeAlpha(0.5f, 0.1f, false);
        med_text.CrossFadeAlpha(0.5f, 0.1f, false);
        hard_text.CrossFadeAlpha(0.5f, 0.1f, false);

        easy_text_2.CrossFadeAlpha(0.5f, 0.1f, false);
        med_text_2.CrossFadeAlpha(0.5f, 0.1f, false);
        hard_text_2.CrossFadeAlpha(0.5f, 0.1f, false);

        easy_image.CrossFadeAlpha(0.5f, 0.1f, false);
        med_image.CrossFadeAlpha(0.5f, 0.1f, false);
        hard_image.CrossFadeAlpha(0.5f, 0.1f, false);

        easy_icon_image.CrossFadeAlpha(0.5f, 0.1f, false);
        med_icon_image.CrossFadeAlpha(0.5f, 0.1f, false);
        hard_icon_image.CrossFadeAlpha(0.5f, 0.1f, false);

        easy_button.interactable = false;
        med_button.interactable = false;
        hard_button.interactable = false;

        crown_easy_button.interactable = false;
        crown_med_button.interactable = false;
        crown_hard_button.interactable = false;
    }

    public void level(Button button)
    {
        // Locks every tier at once; nothing in this method unlocks them again, since the scene is
        // about to change.
        disable_buttons();
        _audio.PlayOneShot(buttonClick, 0.7f);

        //Update coins and level
        if (button.name == "Button1")
        {
            if (coins >= easy_coins) {
                // Deducts from the cached balance and saves the tier number, 1 to 3, under
                // "level".
                PlayerPrefs.SetInt("coins", coins - easy_coins);
                PlayerPrefs.SetInt("level", 1);
                GoogleAnalyticsV4.instance.LogEvent("Level", "level_1", "inMenu", 1);
            }
        }
        else if (button.name == "Button2")
        {
            if (coins >= med_coins)
            {
                PlayerPrefs.SetInt("coins", coins - med_coins);
                PlayerPrefs.SetInt("level", 2);
                GoogleAnalyticsV4.instance.LogEvent("Level", "level_2", "inMenu", 1);
            }
        }
        else if (button.name == "Button3")
        {
            if (coins >= hard_coins)
            {
                PlayerPrefs.SetInt("coins", coins - hard_coins);
                PlayerPrefs.SetInt("level", 3);
                GoogleAnalyticsV4.instance.LogEvent("Level", "level_3", "inMenu", 1);
            }
        }

        // Progress above 0 means the background load from Load has started, so it is finished
        // through activation; at 0 a blocking load is used.
        if (async.progress != 0)
        {
            StartCoroutine("go_game_scene");
        }
        else
        {
            SceneManager.LoadScene("game");
        }
    }

    public IEnumerator go_game_scene()
    {
        while (!async.isDone)
        {
            // The held load stops at exactly 0.9, so this equality matches; once activation is
            // allowed, isDone turns true and the loop ends.
            if (async.progress == 0.9f)
            {
                async.allowSceneActivation = true;

            }
            // Two yields per pass, so the check runs every second frame.
            yield return null;
            yield return null;
        }
    }

    public void open_settings()
    {
        GoogleAnalyticsV4.instance.LogScreen("Settings");
        // Passing false only shows the saved style without changing it.
        card_style_on_off(false);
        _audio.PlayOneShot(buttonClick, 0.7f);
        settings_panel.SetActive(true);
        // Marks the items already bought as owned.
        set_avails();
    }

    public void close_settings()
    {
        _audio.PlayOneShot(buttonClick, 0.7f);
        settings_panel.SetActive(false);
        // Reruns the tier check so any coins spent in the settings store show in the tier buttons.
        StartCoroutine("control_coins");
    }


    public void exit()
    {
        Application.Quit();
    }

    public void sound_on_off()
    {
        Vector3 posB = new Vector3();
        // isSoundOn holds the state before the flip: on becomes off, which saves 0, shows "OFF",
        // moves the knob to x = -68 and mutes; off becomes on with the opposite values.
        if (isSoundOn)
        {
            if (PlayerPrefs.GetInt("Session") == 1)
            {
                GoogleAnalyticsV4.instance.LogEvent("Sound_firstSession", "Off", "inMenu", 1);
            }
            else
            {
                GoogleAnalyticsV4.instance.LogEvent("Sound", "Off", "inMenu", 1);
            }

            PlayerPrefs.SetInt("Sound", 0);
            sound_text.transform.localPosition = new Vector3(50, sound_text.transform.localPosition.y, sound_text.transform.localPosition.z);
            sound_text.text = "OFF";
            // Only x changes; the knob keeps its current y and z.
            posB = new Vector3(-68, sound_object.transform.localPosition.y, sound_object.transform.localPosition.z);
            _audio.mute = true;
        }
        else
        {
            if (PlayerPrefs.GetInt("Session") == 1)
            {
                GoogleAnalyticsV4.instance.LogEvent("Sound_firstSession", "On", "inMenu", 1);
            }
            else
            {
                GoogleAnalyticsV4.instance.LogEvent("Sound", "On", "inMenu", 1);
            }

            PlayerPrefs.SetInt("Sound", 1);
            sound_text.transform.localPosition = new Vector3(-50, sound_text.transform.localPosition.y, sound_text.transform.localPosition.z);
            sound_text.text = "ON";
            posB = new Vector3(65, sound_object.transform.localPosition.y, sound_object.transform.localPosition.z);
            _audio.mute = false;
        }
        isSoundOn = !isSoundOn;
        StartCoroutine(move(sound_object, posB));
    }

    public void card_style_on_off(bool isButton)
    {

        // true flips "CardStyle" between 0 and 1 and logs it; false only shows the saved value.
        // The button of the current style is locked and bright, and the other style is dimmed.
        if (isButton)
        {
            //toggle and save
            if (PlayerPrefs.GetInt("CardStyle", 0) == 1)
            {
                // The saved value is 1 here, so this switches to style 0, which is logged as
                // "big_number"; style 1 is logged as "big_sign".
                GoogleAnalyticsV4.instance.LogEvent("CardStyle", "big_number", "inMenu", 1);

                PlayerPrefs.SetInt("CardStyle", 0);

                card_style_1.interactable = false;
                card_style_2.interactable = true;
                little_sign_1.CrossFadeAlpha(1f, 0.1f, false);
                text_1.CrossFadeAlpha(1f, 0.1f, false);

                sign_2.CrossFadeAlpha(0.5f, 0.1f, false);
                little_sign_2.CrossFadeAlpha(0.5f, 0.1f, false);
                text_2.CrossFadeAlpha(0.2f, 0.1f, false);
            }
            else
            {
                GoogleAnalyticsV4.instance.LogEvent("CardStyle", "big_sign", "inMenu", 1);

                PlayerPrefs.SetInt("CardStyle", 1);

                card_style_1.interactable = true;
                card_style_2.interactable = false;
                little_sign_2.CrossFadeAlpha(1f, 0.1f, false);
                text_2.CrossFadeAlpha(1f, 0.1f, false);
                sign_2.CrossFadeAlpha(1f, 0.1f, false);

                little_sign_1.CrossFadeAlpha(0.5f, 0.1f, false);
                text_1.CrossFadeAlpha(0.2f, 0.1f, false);
            }            
        }
        else
        {
            //no toggle
            if (PlayerPrefs.GetInt("CardStyle", 0) == 0)
            {
                card_style_1.interactable = false;
                card_style_2.interactable = true;
                little_sign_1.CrossFadeAlpha(1f, 0.1f, false);
                text_1.CrossFadeAlpha(1f, 0.1f, false);

                sign_2.CrossFadeAlpha(0.5f, 0.1f, false);
                little_sign_2.CrossFadeAlpha(0.5f, 0.1f, false);
                text_2.CrossFadeAlpha(0.2f, 0.1f, false);
            }
            else
            {
                card_style_1.interactable = true;
                card_style_2.interactable = false;
                little_sign_2.CrossFadeAlpha(1f, 0.1f, false);
                text_2.CrossFadeAlpha(1f, 0.1f, false);
                sign_2.CrossFadeAlpha(1f, 0.1f, false);

                little_sign_1.CrossFadeAlpha(0.5f, 0.1f, false);
                text_1.CrossFadeAlpha(0.2f, 0.1f, false);
            }
        }
        
    }

    public void animation_on_off()
    {
        Vector3 posB = new Vector3();
        // Mirrors sound_on_off with the "Animation" key and the same knob positions, but touches
        // no audio.
        if (isAnimationOn)
        {
            if (PlayerPrefs.GetInt("Session") == 1)
            {
                GoogleAnalyticsV4.instance.LogEvent("Animation_firstSession", "Off", "inMenu", 1);
            }
            else
            {
                GoogleAnalyticsV4.instance.LogEvent("Animation", "Off", "inMenu", 1);
            }

            PlayerPrefs.SetInt("Animation", 0);
            animation_text.transform.localPosition = new Vector3(50, animation_text.transform.localPosition.y, animation_text.transform.localPosition.z);
            animation_text.text = "OFF";
            posB = new Vector3(-68, animation_object.transform.localPosition.y, animation_object.transform.localPosition.z);
        }
        else
        {
            if (PlayerPrefs.GetInt("Session") == 1)
            {
                GoogleAnalyticsV4.instance.LogEvent("Animation_firstSession", "On", "inMenu", 1);
            }
            else
            {
                GoogleAnalyticsV4.instance.LogEvent("Animation", "On", "inMenu", 1);
            }

            PlayerPrefs.SetInt("Animation", 1);
            animation_text.transform.localPosition = new Vector3(-50, animation_text.transform.localPosition.y, animation_text.transform.localPosition.z);
            animation_text.text = "ON";
            posB = new Vector3(65, animation_object.transform.localPosition.y, animation_object.transform.localPosition.z);
        }
        isAnimationOn = !isAnimationOn;
        StartCoroutine(move(animation_object, posB));
    }

    IEnumerator move(GameObject obje, Vector3 pointB)
    {
        float time = 0.2f;
        float t = 0;

        // t goes from 0 to 1 over 0.2 s. SmoothStep(0, 3, t) passes 1 near t = 0.39, about 0.08 s
        // in, and Lerp clamps its factor, so from then on each frame puts the object at pointB.
        while (t < 1)
        {
            t += Time.deltaTime / time;
            obje.transform.localPosition = Vector3.Lerp(obje.transform.localPosition, pointB, Mathf.SmoothStep(0, 3, t));

            yield return null;
        }

    }

    //################# GIFTS ####################

    public void open_gift()
    {
        _audio.PlayOneShot(buttonClick, 0.7f);
        gift_panel.SetActive(true);
        // Restarts the gift particles one after another.
        StartCoroutine(light_animate(particles_gift));

        // "year", "month" and "day" hold the date on which the next claim unlocks, as written by
        // save_date. A later date, in any month, resets the streak to step 1.
        if (today_past_unlock() > 0)
        {
           PlayerPrefs.SetInt("gift", 1);
        }

        // The step from 1 to 5 pays 200, 300, 400, 600 or 900 coins; save_date moves the step on
        // after this claim.
        int curr_gift = PlayerPrefs.GetInt("gift", 1);

        // Rereads the balance before adding, then coins_to_k shows the new total.
        coins = PlayerPrefs.GetInt("coins", 900);
        if (curr_gift == 1)
        {
            today_gift_text.text = "200";
            PlayerPrefs.SetInt("coins", coins + 200);
            GoogleAnalyticsV4.instance.LogEvent("Gift", "gift_level_1", "inMenu", 1);
        }
        else if (curr_gift == 2)
        {
            today_gift_text.text = "300";
            PlayerPrefs.SetInt("coins", coins + 300);
            GoogleAnalyticsV4.instance.LogEvent("Gift", "gift_level_2", "inMenu", 1);
        }
        else if (curr_gift == 3)
        {
            today_gift_text.text = "400";
            PlayerPrefs.SetInt("coins", coins + 400);
            GoogleAnalyticsV4.instance.LogEvent("Gift", "gift_level_3", "inMenu", 1);
        }
        else if (curr_gift == 4)
        {
            today_gift_text.text = "600";
            PlayerPrefs.SetInt("coins", coins + 600);
            GoogleAnalyticsV4.instance.LogEvent("Gift", "gift_level_4", "inMenu", 1);
        }
        else if (curr_gift == 5)
        {
            today_gift_text.text = "900";
            PlayerPrefs.SetInt("coins", coins + 900);
            GoogleAnalyticsV4.instance.LogEvent("Gift", "gift_level_5", "inMenu", 1);
        }

        coins_to_k();

        // Step n fills circles 0 to n-1 and the lines between them, 0 to n-2; step 3 fills three
        // circles and two lines, so the lists need 5 and 4 entries.
        for (int i = 0; i < curr_gift; i++)
        {
            circles[i].GetComponent<Image>().sprite = Resources.Load<Sprite>("day_collected");
        }
        for (int i = 1; i < curr_gift; i++)
        {
            lines[i-1].GetComponent<Image>().sprite = Resources.Load<Sprite>("day_line_collected");
        }

        // Must come after the payout: it moves the step on and pushes the unlock a day ahead,
        // which keeps update_time from reopening the gift on the next frame.
        save_date();
        notify.notif_SendCustom();
        // Reruns the tier check because the balance has grown.
        StartCoroutine("control_coins");

    }

    public void close_gift()
    {
        gift_panel.SetActive(false);
    }

    /// <summary>
    /// Today less the stored unlock date, both read as yyyymmdd: 0 on the unlock day, above 0 once it
    /// has passed, in any month.
    /// </summary>
    private int today_past_unlock()
    {
        DateTime now = DateTime.Now;
        // With no date saved the stored part is 0, so the result is large and positive, and the
        // first claim resets to step 1.
        return now.Year * 10000 + now.Month * 100 + now.Day - (PlayerPrefs.GetInt("year", 0) * 10000 + PlayerPrefs.GetInt("month", 0) * 100 + PlayerPrefs.GetInt("day", 0));
    }

    public void save_date()
    {
        DateTime time = DateTime.Now;
        int curr_gift = 1;
        // A result of 0 means the claim fell on the unlock day, so the streak moves on by one and
        // stays at 5 once it gets there.
        if (today_past_unlock() == 0)
        {
            //collected today
            if (PlayerPrefs.GetInt("gift", 1) == 5)
            {
                curr_gift = 5;
            }
            else {
                curr_gift = PlayerPrefs.GetInt("gift", 1);
                PlayerPrefs.SetInt("gift", curr_gift + 1);
            }
        }
        else
        {
            //next day
            if (PlayerPrefs.GetInt("Session", 1) == 1)
            {
                //first session
                if (PlayerPrefs.GetInt("gift", 1) == 5)
                {
                    curr_gift = 5;
                }
                else
                {
                    curr_gift = PlayerPrefs.GetInt("gift", 1);
                    PlayerPrefs.SetInt("gift", curr_gift + 1);
                }
            }
            else {
                PlayerPrefs.SetInt("gift", 2);
            }
            
        }

        // Saves tomorrow at the current time of day: update_time rebuilds it as the countdown
        // target, 24 hours after this claim, and today_past_unlock uses its date part.
        time = time.AddDays(1);

        PlayerPrefs.SetInt("year", time.Year);
        PlayerPrefs.SetInt("month", time.Month);
        PlayerPrefs.SetInt("day", time.Day);
        PlayerPrefs.SetInt("hour", time.Hour);
        PlayerPrefs.SetInt("minute", time.Minute);
        // Seconds are not saved, so the rebuilt target falls at the start of the saved minute plus
        // the stored milliseconds.
        PlayerPrefs.SetInt("millisecond", time.Millisecond);

    }

    private void update_time()
    {
        // Rebuilds the saved moment from tick 0, which is 1 January of year 1, hence the "- 1" on
        // year, month and day; it relies on the keys being saved, which the first-launch gift in
        // Start does before the first Update.
        DateTime target = new DateTime(0);
        target = target.AddYears(PlayerPrefs.GetInt("year") - 1);
        target = target.AddMonths(PlayerPrefs.GetInt("month") - 1);
        target = target.AddDays(PlayerPrefs.GetInt("day") - 1);
        target = target.AddHours(PlayerPrefs.GetInt("hour"));
        target = target.AddMinutes(PlayerPrefs.GetInt("minute"));
        target = target.AddMilliseconds(PlayerPrefs.GetInt("millisecond"));

        // Hours and the leftover minutes until the target; 5.5 hours left gives "5h 30min", and
        // under an hour shows only the minutes.
        int nhours = (int)(target - DateTime.Now).TotalHours;
        int nmins = (int)(target - DateTime.Now).TotalMinutes % 60;
        int nsecs = (int)(target - DateTime.Now).TotalSeconds % 60;

        gift_date.text = (nhours > 0 ? nhours + "h " : string.Empty) + nmins + "min";
        // The single & evaluates all three tests; once all of them are 0 or below the target has
        // passed, and open_gift then moves it a day ahead.
        if (nhours <= 0 & nmins <= 0 & nsecs <= 0)
        {
            gift_date.text = string.Empty;
            open_gift();
        }

        //================================ STAT BAR

        DateTime curr_time = DateTime.Now;
        curr_time = curr_time.AddDays(1);
        int target_sec = (int)(curr_time - DateTime.Now).TotalSeconds;
        // Seconds in a day minus seconds left gives the seconds since the last claim; with 6 hours
        // left, 86400 - 21600 = 64800 fills the bar towards its one-day maximum from Start.
        target_sec -= (int)(target - DateTime.Now).TotalSeconds;

        bar.GetComponent<BarScript>().Value_add = target_sec;
        bar.GetComponent<BarScript>().set_all();
    }

    public void show_leaderboards() {
        _audio.PlayOneShot(buttonClick, 0.7f);
        // The button stays locked; nothing in this class turns it back on.
        stat_button.interactable = false;
        play_games.OnShowLeaderBoard();
    }


    //###################### REWARD

    public void video_coins() {
        _audio.PlayOneShot(buttonClick, 0.7f);
        AdManager.instance.ShowRewardedVideo();
        // control_coins starts right away and reads the balance as it is saved at that moment.
        StartCoroutine("control_coins");
    }

    // Just some funny animation to the gifts
    public IEnumerator light_animate(List<GameObject> lights){
        // All animators are turned off first so the sequence restarts, then turned back on one
        // every 0.4 s to stagger them.
        for (int i = 0; i < lights.Count; i++) {
            lights[i].GetComponent<Animator>().enabled = false;
        }
        for (int i = 0; i < lights.Count; i++)
        {
            lights[i].GetComponent<Animator>().enabled = true;
            yield return new WaitForSeconds(0.4f);
        }
    }

    public void open_profile_panel()
    {
        _audio.PlayOneShot(buttonClick, 0.7f);
        profile_panel.SetActive(true);
        // A single space clears the shown name; save_close_profile_panel trims it, so this counts
        // as blank.
        chosen_name_text.text = " ";
    }

    public void save_close_profile_panel()
    {
        _audio.PlayOneShot(buttonClick, 0.7f);
        // A blank entry keeps the old name; the two listed spellings are saved as the fixed text
        // "#lovewins" instead.
        if (chosen_name_text.text.Trim().Length != 0) {
            if (chosen_name_text.text == "LGBT" || chosen_name_text.text == "lgbt")
            {
                PlayerPrefs.SetString("name", "#lovewins");
                avatar_text.text = "#lovewins";
            }
            else {
                PlayerPrefs.SetString("name", chosen_name_text.text);
                avatar_text.text = chosen_name_text.text;
            }
        }
        // Reloads the avatar from the "Profile" key, as Start does.
        profile_photo.GetComponent<Image>().sprite = Resources.Load<Sprite>("avatar/avatar_" + PlayerPrefs.GetString("Profile", "0"));

        profile_panel.SetActive(false);
    }

    public void close_profile_panel()
    {
        _audio.PlayOneShot(buttonClick, 0.7f);
        profile_panel.SetActive(false);
    }

    public void open_easy_gold_panel()
    {
        easy_gold_panel.SetActive(true);
        // Display only, 200 plus 25 per level: level 4 shows 300. No coins are added here.
        easy_gold_text.text = (200 + user_level * 25).ToString();

        StartCoroutine(light_animate(particles_gold));

    }

    public void close_easy_gold_panel()
    {
        _audio.PlayOneShot(buttonClick, 0.7f);
        coins_to_k();
        StartCoroutine("control_coins");
        easy_gold_panel.SetActive(false);
    }

    //################## STORE ##################################
    public void open_store()
    {
        // Hides the new-items badge once the store opens; Start has already saved the count.
        if (new_items_object.activeSelf)
        {
            new_items_object.SetActive(false);
        }
        _audio.PlayOneShot(buttonClick, 0.7f);
        store_panel.SetActive(true);

    }

    public void close_store()
    {
        _audio.PlayOneShot(buttonClick, 0.7f);
        StartCoroutine("control_coins");
        store_panel.SetActive(false);
    }


    //##############################################

    private void set_avails()
    {
        // Owned items are shown at full colour, locked as the current choice, and lose their price
        // tag; items not owned are left as they are.
        for (int i = 0; i < items_in_settings.Count; i++)
        {
            if (turn_bool_value_of_item(i))
            {
                items_in_settings[i].GetComponent<Image>().color = new Color(1, 1, 1, 1);
                activate_in_set(items_in_settings[i]);
                price_tags[i].SetActive(false);
            }
        }
    }

    private bool turn_bool_value_of_item(int id)
    {
        // Any nonzero saved value counts as owned.
        return PlayerPrefs.GetInt("item" + id.ToString(), 0) == 0 ? false : true;
    }

    public void deactivate_in_set(GameObject obj)
    {
        // Makes the item button clickable again, the reverse of activate_in_set.
        obj.GetComponent<Button>().interactable = true;
    }

    public void activate_in_set(GameObject obj)
    {
        obj.GetComponent<Button>().interactable = false;
    }


    public void open_popup_buy(int id) {
        _audio.PlayOneShot(buttonClick, 0.7f);
        buy_panel.SetActive(true);
        current_id = id;
    }

    public void close_popup_buy()
    {
        _audio.PlayOneShot(buttonClick, 0.7f);
        buy_panel.SetActive(false);
    }

    public void buy() {
        _audio.PlayOneShot(buttonClick, 0.7f);
        int price = 0;
        // Items 0 and 1 cost 5000, item 2 costs 10000, and any other id costs 25000.
        if (current_id == 0 || current_id == 1)
        {
            price = 5000;
        }
        else if (current_id == 2)
        {
            price = 10000;
        }
        else
        {
            price = 25000;
        }

        // A purchase saves the item flag, deducts the price and hides its tag; otherwise the
        // not-enough panel replaces the buy panel. In both cases close_popup_buy then plays the
        // click and hides the buy panel.
        if (PlayerPrefs.GetInt("coins", 0) >= price)
        {
            GoogleAnalyticsV4.instance.LogEvent("Market", "Purchased", "BOUGHT ITEM " + current_id.ToString(), 1);
            PlayerPrefs.SetInt("item" + current_id.ToString(), 1);
            // This local shadows the field, so the cached balance stays old until coins_to_k or
            // control_coins rereads it.
            int coins = PlayerPrefs.GetInt("coins", 900);
            PlayerPrefs.SetInt("coins", coins - price);
            price_tags[current_id].SetActive(false);
        }
        else {
            buy_panel.SetActive(false);
            not_enough_panel.SetActive(true);
        }
        close_popup_buy();
    }


    public void close_not_enough_panel()
    {
        _audio.PlayOneShot(buttonClick, 0.7f);
        not_enough_panel.SetActive(false);
    }

    public void close_sets_open_store()
    {
        _audio.PlayOneShot(buttonClick, 0.7f);
        // Closes the settings panel as well, so the store opens on its own.
        not_enough_panel.SetActive(false);
        settings_panel.SetActive(false);
        store_panel.SetActive(true);
    }

}
