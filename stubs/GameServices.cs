// Stands in for the game-services SDK (sign-in, leaderboards, achievements, quests, friends)
// that DataNode talks to. Plain in-process code: each device is signed in with its own name until
// it signs out; reported scores and unlocked achievements are kept for the run; showing a board
// prints what it holds.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GameServices {
	public static class Games {
		// Names of the devices signed out this run.
		static readonly HashSet<string> signedOut = new HashSet<string> ();
		// Leaderboard id -> player -> best score reported.
		static readonly Dictionary<string, Dictionary<string, int>> boards = new Dictionary<string, Dictionary<string, int>> ();
		// Player -> achievement ids unlocked.
		static readonly Dictionary<string, List<string>> unlocked = new Dictionary<string, List<string>> ();

		static Games () {
			Device.Resetting += () => { signedOut.Clear (); boards.Clear (); unlocked.Clear (); };
		}

		// The signed-in account's name, "" when signed out.
		public static string UserName {
			get { return signedOut.Contains (Device.Current.Name) ? "" : Device.Current.Name; }
		}

		public static void SignOut () {
			signedOut.Add (Device.Current.Name);
			Device.Log ("signed out");
		}

		// A leaderboard keeps each player's best score.
		public static void ReportScore (string board, int score) {
			if (!SignedIn ()) return;
			if (!boards.ContainsKey (board)) boards[board] = new Dictionary<string, int> ();
			int best;
			if (!boards[board].TryGetValue (UserName, out best) || score > best) boards[board][UserName] = score;
			Device.Log ("score " + score + " sent to leaderboard " + board);
		}

		public static void UnlockAchievement (string id) {
			if (!SignedIn ()) return;
			if (!unlocked.ContainsKey (UserName)) unlocked[UserName] = new List<string> ();
			if (unlocked[UserName].Contains (id)) return;
			unlocked[UserName].Add (id);
			Device.Log ("achievement " + id + " unlocked");
		}

		public static void ShowLeaderboard (string board) {
			if (!SignedIn ()) return;
			Dictionary<string, int> scores;
			if (!boards.TryGetValue (board, out scores) || scores.Count == 0) {
				Device.Log ("leaderboard " + board + ": no scores");
				return;
			}
			int rank = 0;
			Device.Log ("leaderboard " + board + ": " + string.Join (", ", scores.OrderByDescending (s => s.Value).ThenBy (s => s.Key)
				.Select (s => ++rank + ". " + s.Key + " " + s.Value)));
		}

		public static void ShowAchievements () {
			if (!SignedIn ()) return;
			List<string> ids;
			Device.Log ("achievements: " + (unlocked.TryGetValue (UserName, out ids) ? string.Join (", ", ids) : "none"));
		}

		public static void ShowQuests () {
			if (SignedIn ()) Device.Log ("quests: none");
		}

		public static void ShowFriends () {
			if (SignedIn ()) Device.Log ("friends: none");
		}

		// Signed-out players get the sign-in prompt instead.
		static bool SignedIn () {
			if (UserName != "") return true;
			Device.Log ("not signed in");
			return false;
		}
	}
}
