using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A persistent singleton. It signs in to GameCircle, caches achievements, and stores backend ranks
/// and scores in LeaderboardRanks.
/// </summary>
public class GameCenterManager : MonoBehaviour {
	/// <summary>
	/// Suffixes for a PB leaderboard ID in LeaderboardRanks. The bare ID holds the rank, ScoreKey
	/// the backend score, and LocalScore the local best.
	/// </summary>
	public const string ScoreKey = ".Score";
	public const string GlobalKey = ".PBGlobal";
	public const string LocalScore = ".Local";
	
	private List<AGSAchievement> loadedAchievements;
	private static GameCenterManager instance;
	
	public static bool isSignedIn = false;
	
	public static Dictionary<string, long> LeaderboardRanks;
	public static bool LeaderboardRanksUpdated = false;
	
	private static GameObject gameCenterManagerGlobal;
	
	/// <summary>
	/// Only the first call builds anything. instance must be set before the rank fetch and
	/// InitializeAchievements, which both use it.
	/// </summary>
	public static void CreateGameCenterManager() {
		if (gameCenterManagerGlobal == null && instance == null) {
			Debug.Log ("Creating GameCenter object!");
			gameCenterManagerGlobal = new GameObject("_GameObjectGameCenter");
			instance = gameCenterManagerGlobal.AddComponent<GameCenterManager>();
			
			LeaderboardRanks = new Dictionary<string, long>();
			
			GetAllLeaderboardRankings(1.5f);
			
			GameObject gameCircleManagerGlobal = new GameObject("GameCircleManager");
			gameCircleManagerGlobal.AddComponent<GameCircleManager>();
			
			InitializeAchievements();
		}
		DontDestroyOnLoad(gameCenterManagerGlobal);
	}
	
	/// <summary>
	/// Handlers are subscribed before Init so a ready event raised during Init still reaches them.
	/// </summary>
	void Start () {
		// Assume the service isn't ready. The ready event will come when it is
		isSignedIn = false;
		// Set up the notification that the service is ready
		AGSClient.ServiceReadyEvent += serviceReadyHandler;
		
		// Set up the notification that the service is not ready
		AGSClient.ServiceNotReadyEvent += serviceNotReadyHandler;
		
		bool hasLeaderboard = GameGlobal.LeaderboardIDs != null && GameGlobal.LeaderboardIDs.Length > 0;
		bool hasAchievements = GameGlobal.AchievementIDs != null && GameGlobal.AchievementIDs.Length > 0;
		
		// Initialize Android components
		AGSClient.Init(hasLeaderboard, hasAchievements, false);
	}
	
	IEnumerator delayAuthenticate (float delay) {
		if (delay > 0) {
			yield return new WaitForSeconds(delay);
		}
		AuthenticateUser();
	}
	
	void requestAchievementsSuccedded (List<AGSAchievement> achievements) {
		Debug.Log ("Loaded " + achievements.Count + " achievements!");
		foreach (AGSAchievement achievement in achievements) {
			Debug.Log ("Achievement: " + achievement.id + " => " + achievement.progress);
		}
		
		// One-shot: unsubscribes after the first successful load.
		AGSAchievementsClient.RequestAchievementsSucceededEvent -= requestAchievementsSuccedded;
		loadedAchievements = achievements;
	}
	
	void serviceReadyHandler() {
		Debug.Log ("Service ready!");
		AGSClient.SetPopUpLocation (GameCirclePopupLocation.TOP_CENTER);
		AGSAchievementsClient.RequestAchievements();
		AGSAchievementsClient.RequestAchievementsSucceededEvent += requestAchievementsSuccedded;
		isSignedIn = true;
	}
	
	void serviceNotReadyHandler(string error) {
		Debug.Log ("Service NOT ready: " + error);
		isSignedIn = false;
	}
	
	public static void submitScoreSucceeded(string result) {
		Debug.Log ("Score submitted: " + result);
	}
	
	void submitScoreFailed(string s1, string reason) {
		Debug.Log ("Score submit failed: " + s1 + "\n" + reason);
	}
	
	private static void InitializeAchievements() {
		instance.loadedAchievements = new List<AGSAchievement>();
		
		AuthenticateUser();
	}
	
	static bool isGameCenterAvailable() {
		if( Application.platform == RuntimePlatform.Android) {
			return AGSClient.IsServiceReady();
		}
		
		return false;
	}
	
	/// <summary>
	/// Shows the achievement UI
	/// </summary>
	public static void ShowAchievementUI() {
		if (Application.platform == RuntimePlatform.Android && IsUserAuthenticated()) {
			// For AmazonGames
			AGSClient.ShowGameCircleOverlay();
		}
	}
	
	/// <summary>
	/// Shows the leaderboard UI
	/// </summary>
	public static void ShowLeaderboardUI() {
		if (Application.platform == RuntimePlatform.Android && IsUserAuthenticated()) {
			AGSClient.ShowGameCircleOverlay();
		}
	}
	
	/// <summary>
	/// Determines whether the user is authenticated with his service or not
	/// </summary>
	/// <returns>
	/// <c>true</c> if the user is authenticated; otherwise, <c>false</c>
	/// </returns>
	public static bool IsUserAuthenticated() {
		return isGameCenterAvailable();
	}
	
	/// <summary>
	/// (Re)Authenticates the user.
	/// </summary>
	public static void AuthenticateUser() {
		// Do nothing for AmazonGames
	}
	
	private static void GetAllLeaderboardRankings(float delay = 0) {
		if (GameGlobal.LeaderboardIDs == null || GameGlobal.LeaderboardIDs.Length == 0) { return; }

		instance.StartCoroutine(instance.getAllLeaderboardRankings(delay));
	}
	
	private IEnumerator getAllLeaderboardRankings (float delay) {
		if (delay > 0) {
			yield return new WaitForSeconds(delay);
		}
		GetAllLeaderBoardRankingsStartingWith(0);
	}
	
	/// <summary>
	/// Walks the leaderboards one at a time, starting the next request from the previous callback.
	/// Boards with no local best are skipped. The index is used for both PBLeaderboardIDs and
	/// LeaderboardIDs.
	/// </summary>
	private static void GetAllLeaderBoardRankingsStartingWith (int leaderboardIndex) {
		
		string key = leaderboardIndex.ToString();
		// AscLeaderboardIDs holds indexes as strings, e.g. "2".
		string url = PBInfo.LeaderboardFetchRankURL(GameGlobal.PBLeaderboardIDs[leaderboardIndex], GameGlobal.AscLeaderboardIDs.Contains(key));
		if (LeaderboardRanks.ContainsKey(GameGlobal.PBLeaderboardIDs[leaderboardIndex] + GameCenterManager.LocalScore)) {
			PBInfo.GetStringFromURL(url,
				delegate(string result) {
					parseGlobalResult (result, leaderboardIndex);
				
					leaderboardIndex++;
					if (leaderboardIndex < GameGlobal.LeaderboardIDs.Length) {
						GetAllLeaderBoardRankingsStartingWith(leaderboardIndex);
					}
				}, string.Empty);
		}  else {	
			leaderboardIndex++;
			if (leaderboardIndex < GameGlobal.LeaderboardIDs.Length) {
				GetAllLeaderBoardRankingsStartingWith(leaderboardIndex);
			}
		}
	}
	
	/// <summary>
	/// Expects "rank,highscore,total". "12,3400,900" stores rank 12 and score 3400 under the PB ID.
	/// Fewer than three fields, rank 0, or unparsable numbers are ignored. total is only checked
	/// for parsing.
	/// </summary>
	private static void parseGlobalResult (string result, int leaderboardIndex) {
		string[] split = result.Split (','); // Returns [rank], [highscore], [total players]
		
		// If the player hasn't played, it's rank will return 0.
		if (split.Length > 2 && split[0] != "0") {
			long rank;
			PBInfo.ConvertStringToLong(split[0], out rank);
			
			if (rank == 0) {
				return;
			}
			
			long highscore;
			if (!PBInfo.ConvertStringToLong(split[1], out highscore)) {
				return;
			}
			
			long totalPlayers;
			if (!PBInfo.ConvertStringToLong(split[2], out totalPlayers)) {
				return;
			}
			
			instance.gotRanking(GameGlobal.PBLeaderboardIDs[leaderboardIndex], (int)rank, highscore);
		}
	}
	
	private void gotRanking (string key, int rank, long score) {
		if (key != null && key.Length > 0) {
			// zero could mean that the call didn't work, or there is 
			// something wrong on the pb side. Either way, it shouldn't
			// be reported.
			if (rank != 0) {
				// The rank and score are always written together, which the lookup in
				// ReportHighscore relies on.
				LeaderboardRanks[key] = rank;
				LeaderboardRanks[key + GameCenterManager.ScoreKey] = score;
				LeaderboardRanksUpdated = true;
			}
		}
	}
	
	/// <summary>
	/// Only boards with this entry are queried in the rank fetch.
	/// </summary>
	public static void SetBestLocal (long highScore, int leaderboardIndex) {
		LeaderboardRanks[GameGlobal.PBLeaderboardIDs[leaderboardIndex] + LocalScore] = highScore;
	}
	
	/// <summary>
	/// Determines if achievement has been completed/unlocked.
	/// </summary>
	/// <returns>
	/// <c>true</c> if the achievement is complete.
	/// </returns>
	/// <param name='achievement'>
	/// Achievement.
	/// </param>
	public static bool IsAchievementComplete (int achievement) {
		
		// Check if the achievement is in range
		if (achievement >= GameGlobal.AchievementIDs.Length) {
			return false;
		}
		
		// Do the android stuff on android devices
		if (Application.platform == RuntimePlatform.Android) {
			// Uses only the list cached when the service became ready, plus local progress
			// updates.
			if (IsUserAuthenticated() && instance.loadedAchievements.Count > 0) {
				foreach (AGSAchievement a in instance.loadedAchievements) {
					if (a.id == GameGlobal.AchievementIDs[achievement]) {
						if (a.isUnlocked) {
							return true;
						}
					}
				}
			}
			
			return false;
		}
		
		// No other platform is known, return false
		return false;
	}
	
	/// <summary>
	/// Returns -1 when the index is out of range, the user is not signed in, or the achievement is
	/// not cached.
	/// </summary>
	public static float GetAchievementProgress (int achievement) {
		if (achievement >= GameGlobal.AchievementIDs.Length) {
			return -1f;
		}
		
		if (IsUserAuthenticated()) {
			if (instance.loadedAchievements.Count > 0) {
				AGSAchievement a = instance.GetAchievement(GameGlobal.AchievementIDs[achievement]);
				if (a != null) {
					return a.progress;
				}
			}
		}
		return -1f;
	}
	
	/// <summary>
	/// Reports the highscore to a given leaderboard.
	/// </summary>
	/// <param name='highscore'>
	/// Highscore.
	/// </param>
	/// <param name='leaderboard'>
	/// Leaderboard.
	/// </param>
	public static void ReportHighscore (long highscore, int leaderboard) {

		// Zero or negative scores are never reported anywhere.
		if (highscore <= 0) {
			return;
		}
		
		if (leaderboard < 0 || leaderboard >= GameGlobal.LeaderboardIDs.Length) {
			Debug.Log ("Out of range!");
			return;
		}
		
		if (PBInfo.PBID.Length > 1) {
			// check to see if the online version already has a better score.
			if (LeaderboardRanks.ContainsKey(GameGlobal.PBLeaderboardIDs[leaderboard])) {
				// get the score.
				long onlineScore = LeaderboardRanks[GameGlobal.PBLeaderboardIDs[leaderboard] + ScoreKey];

				// On ascending boards lower is better. A score worse than the stored online one
				// returns before both the backend and the GameCircle submission, but an equal
				// score is still sent.
				if (GameGlobal.AscLeaderboardIDs.Contains (leaderboard.ToString ())) {
					if (highscore > onlineScore) {
						return;
					}
				}
				else if (highscore < onlineScore) {
					return;
				}
			}
			
			string url = PBInfo.LeaderboardReportURL(GameGlobal.PBLeaderboardIDs[leaderboard], highscore, GameGlobal.AscLeaderboardIDs.Contains(leaderboard.ToString()));
			
			PBInfo.GetStringFromURL(url,
				delegate(string result) {
					// The report response has the same format and updates the stored rank.
					parseGlobalResult (result, leaderboard);
				}, string.Empty);
		}
		
		// Amazon Stuff
		if (Application.platform != RuntimePlatform.Android) {
			return;
		}
		
		if (AGSClient.IsServiceReady()) {
			try {
				AGSLeaderboardsClient.SubmitScore(GameGlobal.LeaderboardIDs[leaderboard], highscore);
			}
			catch (System.SystemException e) {
				Debug.Log ("Error submitting score! -- " + e.Message);
			}
		}
		else {
			Debug.Log ("AGSClient not ready!");
		}
	}
	
	/// <summary>
	/// Reports Achievements progress.
	/// </summary>
	/// <param name='achievement'>
	/// Achievement.
	/// </param>
	/// <param name='progress'>
	/// Progress between 0 and 100, if asSteps is not true
	/// </param>
	public static void ReportAchievementsProgress (int achievement, float progress, bool asSteps = false) {
		// Check if the indicated achievement exists
		if (achievement >= GameGlobal.AchievementIDs.Length) {
			Debug.Log ("achievement value is too large!");
			return;
		}
		
		string aid = GameGlobal.AchievementIDs[achievement];
		if (!AGSClient.IsServiceReady()) {
			return;
		}
		
		if (!asSteps) {
			// Clamped to 0..100 unless asSteps, so 130 becomes 100.
			progress = Mathf.Max (Mathf.Min (progress, 100), 0);
		}
		AGSAchievement a = instance.GetAchievement(aid);
		if (a != null) {
			// Skips achievements that are unlocked or already at this progress. The cached entry
			// is updated below, so repeating a value does not resend it.
			if (a.isUnlocked || a.progress >= progress) {
				Debug.Log ("No need to report " + aid);
				return;
			}
		}
		
		Debug.Log ("Want to report " + aid + " is " + progress.ToString("N0") + "% complete");
		AGSAchievementsClient.UpdateAchievementProgress(aid, progress);
		foreach (AGSAchievement achieve in instance.loadedAchievements) {
			if (achieve.id == aid) {
				achieve.progress = progress;
				break;
			}
		}
	}
	
	/// <summary>
	/// Linear search by id. Returns null when the achievement is not cached.
	/// </summary>
	private AGSAchievement GetAchievement (string achievementID) {
		if (instance.loadedAchievements.Count > 0) {
			foreach (var a in instance.loadedAchievements) {
				if (a.id.Equals (achievementID)) {
					return a;
				}
			}
		}
		return null;
	}
	
	void OnApplicationPause (bool paused) {
		if (!paused) {
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
}
