// Stand-in for the Steamworks.NET plug-in (Steam is a platform and sign-in service): a running
// client is a live SteamManager, and user stats are kept in memory so they can be read back.
using System.Collections.Generic;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
	static int alive;
	bool counted;

	/// <summary>True while a SteamManager is alive and awake.</summary>
	public static bool Initialized { get { return alive > 0; } }

	void Awake()
	{
		counted = true;
		alive++;
	}

	void OnDestroy()
	{
		if (counted) alive--;
		counted = false;
	}
}

namespace Steamworks
{
	public static class SteamUserStats
	{
		static readonly HashSet<string> achievements = new HashSet<string>();
		static readonly Dictionary<string, int> leaderboards = new Dictionary<string, int>();

		public static bool SetAchievement(string name)
		{
			if (!SteamManager.Initialized) return false;
			achievements.Add(name);
			return true;
		}

		public static bool GetAchievement(string name, out bool achieved)
		{
			achieved = achievements.Contains(name);
			return SteamManager.Initialized;
		}

		public static bool StoreStats()
		{
			return SteamManager.Initialized;
		}

		/// <summary>Keeps the lowest score a leaderboard has been given.</summary>
		public static bool UploadLeaderboardScore(string leaderboard, int score)
		{
			if (!SteamManager.Initialized) return false;
			int old;
			if (!leaderboards.TryGetValue(leaderboard, out old) || score < old) leaderboards[leaderboard] = score;
			return true;
		}

		public static bool GetLeaderboardScore(string leaderboard, out int score)
		{
			return leaderboards.TryGetValue(leaderboard, out score);
		}

		/// <summary>Forgets what was set (a new user).</summary>
		public static void ResetAllStats()
		{
			achievements.Clear();
			leaderboards.Clear();
		}
	}
}
