/*
 * Stand-in for the parts of the Google Play Games plug-in that the repository lacks: the platform
 * that Activate makes Social.Active (the local player signs in, each board keeps its best
 * reported score, the board prints), and the types that the plug-in's own files name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform, ILocalUser
	{
		static PlayGamesPlatform instance;
		readonly Dictionary<string, long> boards = new Dictionary<string, long>();
		bool signedIn;

		public static PlayGamesPlatform Activate()
		{
			if (instance == null) instance = new PlayGamesPlatform();
			Social.Active = instance;
			return instance;
		}

		public ILocalUser localUser { get { return this; } }

		public bool authenticated { get { return signedIn; } }

		public void Authenticate(Action<bool> callback)
		{
			signedIn = true;
			Debug.Log("[games] local player signed in");
			callback(true);
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			boards.TryGetValue(board, out long best);
			boards[board] = Math.Max(best, score);
			Debug.Log("[games] score " + score + " reported to " + board);
			callback(true);
		}

		public void ShowLeaderboardUI()
		{
			foreach (var b in boards) Debug.Log("[games] leaderboard " + b.Key + ": best " + b.Value);
		}
	}
}

namespace GooglePlayGames.BasicApi
{
	/// <summary>The app-state client type; its calls take the plug-in's listener, declared in src/.</summary>
	public interface AppStateClient { }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
	public class Invitation { }
}

namespace GooglePlayGames.OurUtils
{
	public static class Misc
	{
		public static T CheckNotNull<T>(T value)
		{
			if (value == null) throw new ArgumentNullException();
			return value;
		}
	}
}
