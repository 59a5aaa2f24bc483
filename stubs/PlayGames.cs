// Stand-in for Google Play Games sign-in and leaderboards (GooglePlayGames with UnityEngine.Social):
// sign-in succeeds, each board keeps its best score, the board UI prints them, sign-out signs out.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportScore(long score, string board, Action<bool> callback);
	}
}

namespace UnityEngine
{
	public static class Social
	{
		public static ISocialPlatform Active { get; set; }
		public static ILocalUser localUser { get { return Active.localUser; } }
		public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
	}
}

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		class LocalUser : ILocalUser
		{
			public bool authenticated { get; set; }
			public void Authenticate(Action<bool> callback)
			{
				// Sign-in always succeeds at once here, with no account, network or dialog. On a
				// phone it can fail, and the callback comes later.
				authenticated = true;
				Debug.Log("[play games] signed in");
				callback(true);
			}
		}

		static PlayGamesPlatform instance;
		public static bool DebugLogEnabled;
		public static PlayGamesPlatform Instance { get { return instance ?? (instance = new PlayGamesPlatform()); } }
		/// <summary>A new run of the program: signed out, no boards.</summary>
		public static void Reset() { instance = null; Social.Active = null; }

		readonly LocalUser user = new LocalUser();
		public readonly Dictionary<string, long> Boards = new Dictionary<string, long>();

		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		public ILocalUser localUser { get { return user; } }

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			bool ok = user.authenticated;
			if (ok && (!Boards.TryGetValue(board, out var best) || score > best)) Boards[board] = score;
			Debug.Log("[play games] report " + board + " " + score + (ok ? "" : " refused: signed out"));
			callback(ok);
		}

		public void ShowLeaderboardUI()
		{
			// Only logs the boards; the real call opens the leaderboard screen.
			Debug.Log("[play games] leaderboards: " + (Boards.Count == 0 ? "none" : string.Join(", ", Boards.Select(b => b.Key + " " + b.Value))));
		}

		public void SignOut()
		{
			user.authenticated = false;
			Debug.Log("[play games] signed out");
		}
	}
}
