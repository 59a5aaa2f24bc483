/*
 * Keeps one scene object that loads and shows Google Mobile Ads interstitial and rewarded-video
 * ads and reacts to their events. Awake keeps the first instance and starts loading both ad kinds.
 * Each close handler loads the next ad, so callers only need ShowInterstitial or
 * ShowRewardedVideo. Rewarded-video events are logged to analytics with a label for the scene and
 * saved level. The load event enables the gold button, and the reward event either credits coins
 * in the menu scene or grants extra cards or undos to the card game.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class AdManager : MonoBehaviour
{
	/// <summary>
	/// Set by the first AdManager to wake; the close handlers go through it to request the next ad.
	/// </summary>
	public static AdManager instance;
	private InterstitialAd interstitial;
	public RewardBasedVideoAd rewardBasedVideo;
	public Button gold;
	/// <summary>
	/// Becomes true once the first request has attached handlers to the shared rewarded-video
	/// object, so later requests only reload.
	/// </summary>
	bool rewarded_flag = false;

	private void Awake()
	{
		// A second AdManager destroys its whole GameObject, so only the first one requests ads.
		if (instance != null && instance != this)
		{
			Destroy(this.gameObject);
		}
		else
		{
			instance = this;
			RequestInterstitial();
			RequestRewardBasedVideo();

		}
	}

	private void RequestInterstitial()
	{
		string adUnitId = "ca-app-pub-0000000000000000/0000000000";

		interstitial = new InterstitialAd(adUnitId);

		// Each reload builds a new interstitial, so its handlers are attached every time; its closed
		// handler requests the next one.
		interstitial.OnAdLoaded += HandleInterstitialLoaded;
		interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
		interstitial.OnAdOpening += HandleInterstitialOpened;
		interstitial.OnAdClosed += HandleInterstitialClosed;
		interstitial.OnAdLeavingApplication += HandleInterstitialLeftApplication;


		interstitial.LoadAd(createAdRequest());
	}

	public void RequestRewardBasedVideo()
	{
		string adUnitId = "ca-app-pub-0000000000000000/1111111111";

		rewardBasedVideo = RewardBasedVideoAd.Instance;

		// RewardBasedVideoAd.Instance is one shared object, so attaching handlers on every reload
		// would fire each handler once per earlier request; the flag limits it to one set.
		if (rewarded_flag == false)
		{

			rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
			rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
			rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
			rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
			rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
			rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
			rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;

			rewarded_flag = true;
		}

		AdRequest request = new AdRequest.Builder().Build();
		rewardBasedVideo.LoadAd(request, adUnitId);
	}

	private AdRequest createAdRequest()
	{
		return new AdRequest.Builder().Build();
	}

	public void ShowRewardedVideo()
	{

		// When no video is ready nothing is shown; the miss is only logged, with the same scene
		// label as the handlers below.
		if (rewardBasedVideo.IsLoaded())
		{
			rewardBasedVideo.Show();
		}
		else
		{
			if (SceneManager.GetActiveScene().name == "menu")
			{
				GoogleAnalyticsV4.instance.LogEvent("RewardedVideo", "notReady", "inMenu", 1);
			}
			else
			{
				// The label joins the saved level, e.g. level 3 gives "inGame 3";
				// PlayerPrefs.GetInt returns 0 when the key was never set.
				GoogleAnalyticsV4.instance.LogEvent("RewardedVideo", "notReady",
					"inGame " + PlayerPrefs.GetInt("level").ToString(), 1);
			}

			print("RewardBasedVideo is not ready yet.");
		}
	}


	public void ShowInterstitial()
	{
		if (interstitial.IsLoaded())
		{
			interstitial.Show();
		}
		else
		{
			print("Interstitial is not ready yet.");
		}
	}

	public void HandleInterstitialLoaded(object sender, System.EventArgs args)
	{
		print("HandleInterstitialLoaded event received.");
	}

	public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		print(
			"HandleInterstitialFailedToLoad event received with message: " + args.Message);
	}

	public void HandleInterstitialOpened(object sender, System.EventArgs args)
	{
		print("HandleInterstitialOpened event received");
	}

	void HandleInterstitialClosing(object sender, System.EventArgs args)
	{
		print("HandleInterstitialClosing event received");
	}

	public void HandleInterstitialClosed(object sender, System.EventArgs args)
	{
		instance.RequestInterstitial();
		print("HandleInterstitialClosed event received");
	}

	public void HandleInterstitialLeftApplication(object sender, System.EventArgs args)
	{
		print("HandleInterstitialLeftApplication event received");
	}



	#region video

	public void HandleRewardBasedVideoLoaded(object sender, System.EventArgs args)
	{
		if (SceneManager.GetActiveScene().name == "menu")
		{
			GoogleAnalyticsV4.instance.LogEvent("RewardedVideo", "Loaded", "inMenu", 1);

			// The gold button becomes usable in either scene once a video has loaded; the menu
			// reward handler turns it off again.
			gold.interactable = true;
		}
		else
		{
			GoogleAnalyticsV4.instance.LogEvent("RewardedVideo", "Loaded",
				"inGame " + PlayerPrefs.GetInt("level").ToString(), 1);
			gold.interactable = true;
		}

		print("HandleRewardBasedVideoLoaded event received");

	}

	public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		if (SceneManager.GetActiveScene().name == "menu")
		{
			GoogleAnalyticsV4.instance.LogEvent("RewardedVideo", "FailedToLoad", "inMenu", 1);
		}
		else
		{
			GoogleAnalyticsV4.instance.LogEvent("RewardedVideo", "FailedToLoad",
				"inGame " + PlayerPrefs.GetInt("level").ToString(), 1);
		}

		print("HandleRewardBasedVideoFailedToLoad event received with message: " + args.Message);


	}

	public void HandleRewardBasedVideoOpened(object sender, System.EventArgs args)
	{
		if (SceneManager.GetActiveScene().name == "menu")
		{
			GoogleAnalyticsV4.instance.LogEvent("RewardedVideo", "VideoOpened", "inMenu", 1);
		}
		else
		{
			GoogleAnalyticsV4.instance.LogEvent("RewardedVideo", "VideoOpened",
				"inGame " + PlayerPrefs.GetInt("level").ToString(), 1);
		}

		print("HandleRewardBasedVideoOpened event received");

	}

	public void HandleRewardBasedVideoStarted(object sender, System.EventArgs args)
	{
		print("HandleRewardBasedVideoStarted event received");
	}

	public void HandleRewardBasedVideoClosed(object sender, System.EventArgs args)
	{
		if (SceneManager.GetActiveScene().name == "menu")
		{
			GoogleAnalyticsV4.instance.LogEvent("RewardedVideo", "VideoClosed", "inMenu", 1);
		}
		else
		{
			GoogleAnalyticsV4.instance.LogEvent("RewardedVideo", "VideoClosed",
				"inGame " + PlayerPrefs.GetInt("level").ToString(), 1);
		}

		// Loading the next video here means the gold button is enabled again when that load
		// finishes.
		instance.RequestRewardBasedVideo();
		print("HandleRewardBasedVideoClosed event received");
	}

	public void HandleRewardBasedVideoRewarded(object sender, Reward args)
	{
		if (SceneManager.GetActiveScene().name == "menu")
		{
			GoogleAnalyticsV4.instance.LogEvent("RewardedVideo", "VideoRewarded", "inMenu", 1);

			MenuScript menu = GameObject.FindGameObjectWithTag("menu").GetComponent<MenuScript>();
			// Saves the menu's coin count plus 200 plus 25 per user level, e.g. 100 coins at level
			// 4 saves 400; only PlayerPrefs is written here.
			PlayerPrefs.SetInt("coins", menu.coins + 200 + menu.user_level * 25);
			menu.open_easy_gold_panel();
			gold.interactable = false;
		}
		else
		{
			GoogleAnalyticsV4.instance.LogEvent("RewardedVideo", "VideoRewarded",
				"inGame " + PlayerPrefs.GetInt("level").ToString(), 1);
			CardGame game = GameObject.FindGameObjectWithTag("cardGame").GetComponent<CardGame>();

			// card_or_undo says which reward the game asked for: 1 grants extra cards, 2 an extra
			// undo, and any other value nothing; it is reset to 0 so the choice is not used again.
			if (game.card_or_undo == 1)
			{
				game.extra_cards();

			}
			else if (game.card_or_undo == 2)
			{
				game.extra_undo();
			}
			game.card_or_undo = 0;
		}

		// The reward type and amount sent by the ad are only printed; the grants above follow
		// fixed rules.
		string type = args.Type;
		double amount = args.Amount;
		print("HandleRewardBasedVideoRewarded event received for " + amount.ToString() + " " + type);
	}

	public void HandleRewardBasedVideoLeftApplication(object sender, System.EventArgs args)
	{
		if (SceneManager.GetActiveScene().name == "menu")
		{
			GoogleAnalyticsV4.instance.LogEvent("RewardedVideo", "LeftApplication", "inMenu", 1);
		}
		else
		{
			GoogleAnalyticsV4.instance.LogEvent("RewardedVideo", "LeftApplication",
				"inGame " + PlayerPrefs.GetInt("level").ToString(), 1);
		}

		print("HandleRewardBasedVideoLeftApplication event received");
	}

	#endregion
}
