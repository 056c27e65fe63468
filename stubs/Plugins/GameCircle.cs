// Stand-in for the Amazon GameCircle Unity plug-in (AGSClient, AGSAchievementsClient, AGSLeaderboardsClient,
// AGSAchievement, GameCirclePopupLocation, GameCircleManager). The sign-in is local and always succeeds;
// as from the device, its events arrive on a later frame through GameCircleManager. Achievement progress
// and submitted scores are kept in gamecircle.json under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;
using com.unity3d.player;

/// <summary>
/// Calls reach GameCircleManager by object name through UnitySendMessage, and its handlers call
/// back into the static clients. Awake renames its object to the type name so that lookup finds it.
/// Init ignores all three flags, and progress of 100 or more counts as unlocked.
/// </summary>
public enum GameCirclePopupLocation { TOP_CENTER }

public class AGSAchievement
{
	public string id;
	public float progress;
	public bool isUnlocked;
}

public static class AGSClient
{
	static bool ready;

	public static event Action ServiceReadyEvent;
	public static event Action<string> ServiceNotReadyEvent;

	public static void Init(bool supportsLeaderboards, bool supportsAchievements, bool supportsWhispersync)
	{
		UnityPlayer.UnitySendMessage("GameCircleManager", "serviceReady", string.Empty);
	}

	public static void ServiceReady(string empty)
	{
		ready = true;
		if (ServiceReadyEvent != null)
		{
			ServiceReadyEvent();
		}
	}

	public static bool IsServiceReady() { return ready; }

	/// <summary>
	/// The location argument is ignored here. The real plug-in moves its pop-ups there.
	/// </summary>
	public static void SetPopUpLocation(GameCirclePopupLocation location) { }

	public static void ShowGameCircleOverlay()
	{
		Engine.Print("gamecircle overlay:");
		foreach (KeyValuePair<string, float> a in GameCircleData.Current.achievements)
		{
			Engine.Print("  achievement " + a.Key + ": " + a.Value + "%" + (a.Value >= 100 ? " unlocked" : string.Empty));
		}
		foreach (KeyValuePair<string, long> s in GameCircleData.Current.scores)
		{
			Engine.Print("  leaderboard " + s.Key + ": " + s.Value);
		}
	}
}

public static class AGSAchievementsClient
{
	public static event Action<List<AGSAchievement>> RequestAchievementsSucceededEvent;

	public static void RequestAchievements()
	{
		UnityPlayer.UnitySendMessage("GameCircleManager", "requestAchievementsSucceeded", string.Empty);
	}

	public static void RequestAchievementsSucceeded(string unused)
	{
		List<AGSAchievement> achievements = new List<AGSAchievement>();
		foreach (KeyValuePair<string, float> a in GameCircleData.Current.achievements)
		{
			achievements.Add(new AGSAchievement { id = a.Key, progress = a.Value, isUnlocked = a.Value >= 100 });
		}
		if (RequestAchievementsSucceededEvent != null)
		{
			RequestAchievementsSucceededEvent(achievements);
		}
	}

	public static void UpdateAchievementProgress(string achievementId, float progress)
	{
		GameCircleData.Current.achievements[achievementId] = progress;
		GameCircleData.Save();
		Engine.Print("gamecircle: achievement " + achievementId + " " + progress + "%");
	}
}

public static class AGSLeaderboardsClient
{
	public static void SubmitScore(string leaderboardId, long score)
	{
		GameCircleData.Current.scores[leaderboardId] = score;
		GameCircleData.Save();
		Engine.Print("gamecircle: score " + score + " on " + leaderboardId);
	}
}

/// <summary>Receives the plug-in's native messages and hands them to the clients.</summary>
public class GameCircleManager : MonoBehaviour
{
	void Awake()
	{
		gameObject.name = GetType().ToString();
		DontDestroyOnLoad(this);
	}

	public void serviceReady(string empty) { AGSClient.ServiceReady(empty); }

	public void requestAchievementsSucceeded(string json) { AGSAchievementsClient.RequestAchievementsSucceeded(json); }
}

class GameCircleData
{
	static GameCircleData current;

	public Dictionary<string, float> achievements { get; set; } = new Dictionary<string, float>();
	public Dictionary<string, long> scores { get; set; } = new Dictionary<string, long>();

	static string FilePath { get { return Path.Combine(Application.persistentDataPath, "gamecircle.json"); } }

	public static GameCircleData Current
	{
		get
		{
			if (current == null)
			{
				current = File.Exists(FilePath) ? JsonSerializer.Deserialize<GameCircleData>(File.ReadAllText(FilePath)) : new GameCircleData();
			}
			return current;
		}
	}

	public static void Save()
	{
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(FilePath, JsonSerializer.Serialize(Current));
	}
}
