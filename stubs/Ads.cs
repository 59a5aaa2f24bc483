// Stand-in for the GoogleMobileAds plug-in (ads): an ad loads and says so on a later frame; Show
// opens it, a rewarded video starts and pays its reward, then it closes. Each call prints a line.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message;
	}

	public class Reward : EventArgs
	{
		public string Type;
		public double Amount;
	}

	/// <summary>An ad that loads, says so on a later frame, and shows once per load.</summary>
	public abstract class LoadedAd
	{
		bool loaded;
		protected string adUnitId;
		public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

		protected void Load(string kind)
		{
			Debug.Log("[ads] " + kind + " requested " + adUnitId);
			Runtime.Later(() => { loaded = true; OnAdLoaded?.Invoke(this, EventArgs.Empty); });
		}

		public bool IsLoaded() { return loaded; }

		protected bool Open(string kind)
		{
			if (!loaded) return false;
			loaded = false;
			Debug.Log("[ads] " + kind + " shown " + adUnitId);
			OnAdOpening?.Invoke(this, EventArgs.Empty);
			return true;
		}

		protected void Close() { OnAdClosed?.Invoke(this, EventArgs.Empty); }
	}

	public class InterstitialAd : LoadedAd
	{
		public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }
		public void LoadAd(AdRequest request) { Load("interstitial"); }
		public void Show() { if (Open("interstitial")) Close(); }
	}

	public class RewardBasedVideoAd : LoadedAd
	{
		static RewardBasedVideoAd instance;
		public static RewardBasedVideoAd Instance { get { return instance ?? (instance = new RewardBasedVideoAd()); } }
		/// <summary>A new run of the program: the shared video and its subscribers start over.</summary>
		public static void Reset() { instance = null; }

		public event EventHandler<EventArgs> OnAdStarted;
		public event EventHandler<Reward> OnAdRewarded;

		public void LoadAd(AdRequest request, string adUnitId)
		{
			this.adUnitId = adUnitId;
			Load("rewarded video");
		}

		public void Show()
		{
			if (!Open("rewarded video")) return;
			OnAdStarted?.Invoke(this, EventArgs.Empty);
			OnAdRewarded?.Invoke(this, new Reward { Type = "coins", Amount = 1 });
			Close();
		}
	}
}
