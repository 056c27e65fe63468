/*
 * Keeps the game's global settings and ad state on a single object that survives scene loads.
 * CreateGlobalGameObject either builds that object or adopts an existing one. It attaches this
 * component and PBInfo, derives leaderboard IDs, expands "[id]" placeholders with the app bundle
 * ID, decides from saved prefs and project properties whether ads show, and then starts the ad and
 * game center managers. The static hasAds flag drives the orientation handler, which either
 * reserves ad space on cameras or resets them. A successful or already-entitled remove-ads
 * purchase calls removeAds, which hides the buttons, refreshes the cameras and saves the flag.
 * Sound and music toggles are written to PlayerPrefs and restored in Start.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameGlobal : MonoBehaviour 
{
	public const string				LAST_PROMOTE_DATE = "ggLastPromoteDate";
	public const string				LAST_LOG_DATE = "ggLastLogDate";
	public const string				kMUSIC_DISABLED = "kMusicDisable";
	public const string				kFX_DISABLED = "kFXDisable";
	/// <summary>
	/// PlayerPrefs key where a stored 1 means ads were removed, so hasAds is turned off at startup.
	/// </summary>
	public const string				kHAS_ADS = "kRVS_768";
	public const string				gameCircleIconName = "gamecircle_icon";
	
	public UIButton					removeAdButton;
	public UIButton					restorePurchaseButton;
	public UIToggle					audioToggleButton;
	public UIToggle					musicToggleButton;
	
	
	public string					removeAdToken;
	
	public string					PBLeaderboardPrefix;
	public string[]					leaderboardIDs;
	public string[]					achievementIDs;
	/// <summary>
	/// Appended after removeAdToken when AllPurchaseTokens is first built.
	/// </summary>
	public string[]					additionalPurchaseTokens = null;
	public string					ascLeaderboardIDs;

	public string[]					gplayLeaderboards;
	public string[]					gplayAchievements;
	
	
	/// <summary>
	/// Filled by CreateGlobalGameObject with one more slot than leaderboardIDs; only the first
	/// leaderboardIDs.Length slots are assigned here.
	/// </summary>
	public static string[] 			PBLeaderboardIDs;
	public static List<string>		AscLeaderboardIDs;

	public static string[]			LeaderboardIDs{ get{ return instance != null ? instance.leaderboardIDs : null; } }
	public static string[]			AchievementIDs{ get{ return instance != null ? instance.achievementIDs : null; } }
	public static string[]			GPlayLeaderboards{ get{ return instance != null ? instance.gplayLeaderboards : null; } }
	public static string[]			GPlayAchievements{ get{ return instance != null ? instance.gplayAchievements : null; } }
	
	public static bool 				hasAds = true;
	public static bool				didPurchaseRemoveAds = false;
	public static string 			lastPromoteDate = string.Empty;
	public static bool				firstRun = false;
	
	public static bool				appReviewURLUpdated = false;
	public static bool				isPlaying = false;

	private string[]				allPurchaseTokens = null;
	/// <summary>
	/// Built once and cached, so later edits to the token fields are not seen; with removeAdToken
	/// "a" and additional {"b","c"}, count is 3 and the result is {"a","b","c"}.
	/// </summary>
	public static string[]			AllPurchaseTokens
	{
		get
		{
			if (instance.allPurchaseTokens != null)
			{
				return instance.allPurchaseTokens;
			}
			
			int count = 1;
			if (instance.additionalPurchaseTokens != null && instance.additionalPurchaseTokens.Length > 0)
			{
				count += instance.additionalPurchaseTokens.Length;
			}
			
			string[] values = new string[count];
			values[0] = instance.removeAdToken;
			if (count > 1)
			{
				instance.additionalPurchaseTokens.CopyTo(values, 1);
			}
			
			instance.allPurchaseTokens = values;
			
			return values;
		}
	}
	
	public static string RemoveAdToken
	{
		get
		{
			return instance != null ? instance.removeAdToken : null;
		}
	}
	
	private static GameObject			gameObjectGlobal = null;
	private static GameGlobal			instance = null;
	
	/// <summary>
	/// Only the first call builds anything. A later call with a different object logs and returns,
	/// while one with no object or the same object just marks the existing one DontDestroyOnLoad
	/// again. leaderboardIDs, achievementIDs and ascLeaderboardIDs are read directly, so they must
	/// already be set on the component.
	/// </summary>
	public static void CreateGlobalGameObject(GameObject useObject = null)
	{
		if (gameObjectGlobal != null && useObject != null && gameObjectGlobal != useObject)
		{
			Debug.Log("Already have a global object!");
			return;
		}
		
		if (gameObjectGlobal == null)
		{
			Input.multiTouchEnabled = false;
			if (useObject != null)
			{
				gameObjectGlobal = useObject;
			}
			else
			{
				gameObjectGlobal = new GameObject("GameObjectGlobal");
			}
			
			if (gameObjectGlobal.GetComponent<GameGlobal>() == null)
			{
				gameObjectGlobal.AddComponent<GameGlobal>();
			}
			
			instance = gameObjectGlobal.GetComponent<GameGlobal>();
			
			gameObjectGlobal.AddComponent<PBInfo>().Initialize();
			// Static handler; OnDestroy unsubscribes it only for the live instance.
			PBInfo.onOrientationChanged += onOrientationChanged;
			
			
			PBLeaderboardIDs = new string[instance.leaderboardIDs.Length + 1];
			for (int i = 0; i < instance.leaderboardIDs.Length; i++)
			{
				string lbName = instance.leaderboardIDs[i];
				// Works on the raw ID before replaceID runs below: "[ID]com.game.Best" becomes
				// "com.game.best", then "best" after the last dot, giving prefix + ".best" +
				// GlobalKey.
				lbName = lbName.ToLower().Replace("[id]", string.Empty);
				
				if (lbName.Contains("."))
				{
					int index = lbName.LastIndexOf('.');
					if (index != -1)
					{
						lbName = lbName.Substring(index + 1);
					}
				}
				
				PBLeaderboardIDs[i] = instance.PBLeaderboardPrefix + "." + lbName + GameCenterManager.GlobalKey;
			}
			
			// Split always returns at least one element, so an empty string yields a list holding
			// one empty entry.
			string[] ascLbs = instance.ascLeaderboardIDs.Split(',');
			if (ascLbs.Length > 0)
			{
				AscLeaderboardIDs = new List<string>();
				for (int i = 0; i < ascLbs.Length; i++)
				{
					AscLeaderboardIDs.Add(ascLbs[i]);
				}
			}
			
			// Must come after the PB names are derived, which expect the unexpanded "[id]" form.
			for (int i = 0; i < instance.leaderboardIDs.Length; i++)
			{
				instance.leaderboardIDs[i] = replaceID(instance.leaderboardIDs[i]);
			}
			for (int i = 0; i < instance.achievementIDs.Length; i++)
			{
				instance.achievementIDs[i] = replaceID(instance.achievementIDs[i]);
			}
			
			// removeAds needs instance, assigned above; it skips saving when the project itself
			// has no ads, and the AdManager is created only when ads will show.
			if (PlayerPrefs.GetInt(kHAS_ADS, 0) == 1 || !PBProjectProperties.HasAds)
			{
				hasAds = false;
				removeAds(!PBProjectProperties.HasAds);
			}
			else
			{
				hasAds = PBProjectProperties.HasAds;
				
				if (hasAds)
				{
					AdManager.CreateAdManager();
				}
			}
			
			GameCenterManager.CreateGameCenterManager();
		}
		
		// Runs on every call that is not rejected above.
		DontDestroyOnLoad(gameObjectGlobal);
	}
	
	/// <summary>
	/// A scene-placed component adopts its own object when no global exists yet.
	/// </summary>
	void Awake()
	{
		if (gameObjectGlobal == null)
		{
			CreateGlobalGameObject(gameObject);
		}
		removeAdToken = replaceID(removeAdToken);
		
		if (restorePurchaseButton != null)
		{
			restorePurchaseButton.gameObject.SetActive(false);
		}
		
		if (PlayerPrefs.GetInt(kHAS_ADS, 0) != 1 && PBProjectProperties.HasAds)
		{
			hasAds = true;
		}
	}
	
	/// <summary>
	/// Null or empty input comes back unchanged, and "[id]" wins over "[ID]" so only one casing is
	/// expanded; with bundle "com.x.game", "[id]noads" becomes "com.x.game.noads".
	/// </summary>
	public static string replaceID(string source)
	{
		string result = source;
		
		if (source == null || source.Length == 0)
		{
			return result;
		}

		if (source.Contains("[id]"))
		{
			result = source.Replace("[id]", PBProjectProperties.AppBundleID + ".");
		}
		else if (source.Contains("[ID]"))
		{
			result = source.Replace("[ID]", PBProjectProperties.AppBundleID + ".");
		}
		
		return result;
	}
	
	/// <summary>
	/// With ads, every camera is adjusted for ad space using the "AdLayer" layer; without them,
	/// each camera's viewport is restored to full height.
	/// </summary>
	public static void onOrientationChanged()
	{
		if (hasAds)
		{
			Camera[] cameras = FindObjectsOfType(typeof(Camera)) as Camera[];
			foreach (Camera cam in cameras)
			{
				PBInfo.adjustCameraForAdSpace(cam, true, LayerMask.NameToLayer("AdLayer"));
			}
		}
		else
		{
			Debug.Log("Reseting cameras!");
			Camera[] cameras = FindObjectsOfType(typeof(Camera)) as Camera[];
			foreach (Camera cam in cameras)
			{
				Rect temp = cam.rect;
				temp.y = 0;
				temp.height = 1;
				cam.rect = temp;
			}
		}
	}
	
	/// <summary>
	/// Re-applies the camera layout to cameras in the newly loaded scene.
	/// </summary>
	void OnLevelWasLoaded(int level)
	{
		if (PBInfo.onOrientationChanged != null)
		{
			PBInfo.onOrientationChanged();
		}
	}
	
	void OnDestroy()
	{
		if (instance == this)
		{
			PBInfo.onOrientationChanged -= onOrientationChanged;
		}
	}
	
	/// <summary>
	/// A checked toggle stores 1 and unmutes; the ding plays only while the toggle is being
	/// pressed, not when Start sets its value.
	/// </summary>
	public void OnAudioChange()
	{
		bool n_value = audioToggleButton.value;
		
		PlayerPrefs.SetInt(GameGlobal.kFX_DISABLED, n_value == true ? 1 : 0);
		AudioManager.MuteAudio = !n_value;
		
		if (UICamera.IsPressed(audioToggleButton.gameObject))
		{
			AudioManager.PlaySFX(TunnelMainPanel.FX_DING, 0.25f, 0f);
		}
		
		PlayerPrefs.Save();
	}
	
	public void OnMusicChange()
	{
		bool n_value = musicToggleButton.value;
		
		PlayerPrefs.SetInt(GameGlobal.kMUSIC_DISABLED, n_value == true ? 1 : 0);
		MusicManager.MuteAudio = !n_value;
		
		PlayerPrefs.Save();
	}
	
	// Use this for initialization
	void Start()
	{
		GameObject[] debugObjects = GameObject.FindGameObjectsWithTag("Debug");
		foreach (GameObject obj in debugObjects)
		{
			if (obj != null)
			{
				obj.SetActive(false);
			}
		}
		
		NGUITools.soundVolume = 0.5f;
		NGUITools.soundVolume = 1.0f;
		
		bool enabled;
		
		// Default 1 means sound and music start enabled when nothing is saved.
		enabled = PlayerPrefs.GetInt(GameGlobal.kFX_DISABLED, 1) == 1;
		if (audioToggleButton != null)
		{
			audioToggleButton.value = enabled;
		}
		
		AudioManager.MuteAudio = !enabled;
		
		enabled = PlayerPrefs.GetInt(GameGlobal.kMUSIC_DISABLED, 1) == 1;
		if (musicToggleButton != null)
		{
			musicToggleButton.value = enabled;			
		}
		
		MusicManager.MuteAudio = !enabled;
		
		// The remove-ad button is hidden when the project has no ads or when Google Play is in
		// use.
		if (removeAdButton != null && !PBProjectProperties.HasAds)
		{
			removeAdButton.gameObject.SetActive(false);
		}
		if (PBInfo.UseGooglePlay && removeAdButton != null)
		{
			removeAdButton.gameObject.SetActive(false);
		}
		
		string lastLogDate = PlayerPrefs.GetString(GameGlobal.LAST_LOG_DATE, string.Empty);
		string todaysDate = GetTodaysDate();
		if (todaysDate != lastLogDate)
		{
			PlayerPrefs.Save();
		}
	}
	
	public static void IncrementEvent(string eventName, string keyName)
	{
	}
	
	public static void LogEvent(string eventName, string description = "")
	{
	}
	
	void Update()
	{
		// The flag is consumed only while ads are still showing, so removeAds runs once per
		// purchase.
		if (hasAds && didPurchaseRemoveAds)
		{
			GameGlobal.removeAds(false);
			GameGlobal.didPurchaseRemoveAds = false;
		}
	}
	
	/// <summary>
	/// Static entry point that needs the instance created by CreateGlobalGameObject.
	/// </summary>
	public static void RemoveAdTapped()
	{
		instance.removeAdTapped();
	}
	public void removeAdTapped()
	{
		PurchaseManager.PurchaseItem(removeAdToken, 1, new PurchaseCompleteHandler(this.purchaseComplete));
	}
	
	public void restorePurchaseTapped()
	{
		Debug.LogWarning ("Restore not supported");
	}

	public void clearAdPurchaseTapped()
	{
	}

	void purchaseComplete(string token, int quantity, object receipt, bool success)
	{
		//	if we failed because already entitled
		if (success == false && receipt != null && receipt.ToString() == "Already Entitled")
		{
			success = true;
			token = removeAdToken;
		}
		
		if (success == true)
		{
			removeAds(false);
		}
		else
		{
			AlertBoxDialog.ShowAlertBox(null, "Transaction Error", "Unable to complete purchase at this time, please try again later", "OK", null);
		}
	}
	
	public void showFacebookPage()
	{
		Application.OpenURL(PBProjectProperties.FacebookPageURL);
	}
	
	public void shareOnFacebookTapped()
	{
		SocialManager.ShareURL("Check out this fun game I've been playing.", PBProjectProperties.AppURL, true);
	}
	
	/// <summary>
	/// hasAds is cleared before the orientation handler runs so cameras take the no-ads branch;
	/// dontSave leaves the pref untouched.
	/// </summary>
	private static void removeAds(bool dontSave = false)
	{
		hasAds = false;
		if (GameGlobal.instance.removeAdButton != null)
		{
			NGUITools.SetActive(instance.removeAdButton.gameObject, false);
		}
		
		if (GameGlobal.instance.restorePurchaseButton != null)
		{
			instance.restorePurchaseButton.gameObject.SetActive(false);
		}
		
		PBInfo.onOrientationChanged();
		
		if (dontSave == false)
		{
			PlayerPrefs.SetInt(kHAS_ADS, 1);
			PlayerPrefs.Save();
		}
	}
	
	public void ShowAllAppsTapped()
	{
		Application.OpenURL(PBProjectProperties.AllAppsLink);
	}
	
	public void GameCenterTapped()
	{
		GameCenterManager.ShowLeaderboardUI();
	}
	
	public void ShowAchievementsTapped()
	{
		GameCenterManager.ShowAchievementUI();
	}
	
	public void getAchievementTapped()
	{	
	}
	
	public static string GetTodaysDate()
	{
		// Local time, zero-padded, so equal days give equal strings.
		return DateTime.Now.ToString("yyyy-MM-dd");
	}
	
	/// <summary>
	/// Returns true once ads are removed; otherwise it shows the upgrade dialog and returns false,
	/// and the choice arrives later in performUpgrade.
	/// </summary>
	public static bool CheckForUpgrade()
	{
		if (hasAds == false)
		{
			return true;
		}
		
		GUIAlertDialog.ShowAlertDialog("Upgrade App?", "This option is only available in the full version of this App.", "Maybe Later", "Upgrade Now", new System.Action<int>(performUpgrade));
		return false;
	}

	public static void performUpgrade(int result)
	{
		// Only result 1 starts the remove-ads purchase; any other value does nothing.
		if(result == 1)
		{
			RemoveAdTapped();
		}
	}
}
