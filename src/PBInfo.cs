using UnityEngine;
using System;
using System.Collections;
using System.Globalization;

/// <summary>
/// Shared helpers on the global object: the player's id for the rank service and its URLs, screen change
/// notifications, camera fitting under the ad band, file times and list parsing.
/// </summary>
public class PBInfo : MonoBehaviour
{
	public delegate void OrientationChanged();
	
	const string kPBID = "kPBID";
	
	/// <summary>
	/// Raised when the screen size or orientation changes. A plain delegate field, so callers may invoke it.
	/// </summary>
	public static OrientationChanged onOrientationChanged;
	
	public static string PBID { get; private set; }
	
	/// <summary>
	/// This is the Amazon build.
	/// </summary>
	public static bool UseGooglePlay { get { return false; } }
	
	private static PBInfo instance;
	private static Camera mainUICamera;
	
	private int lastWidth;
	private int lastHeight;
	private ScreenOrientation lastOrientation;
	
	/// <summary>
	/// The camera of NGUI's UICamera, found once it exists.
	/// </summary>
	public static Camera MainUICamera
	{
		get
		{
			if (mainUICamera == null)
			{
				mainUICamera = UICamera.mainCamera;
			}
			return mainUICamera;
		}
	}
	
	public void Initialize()
	{
		instance = this;
		
		PBID = PlayerPrefs.GetString(kPBID, string.Empty);
		if (PBID.Length == 0)
		{
			PBID = Guid.NewGuid().ToString("N");
			PlayerPrefs.SetString(kPBID, PBID);
			PlayerPrefs.Save();
		}
		
		lastWidth = Screen.width;
		lastHeight = Screen.height;
		lastOrientation = Screen.orientation;
	}
	
	void Update()
	{
		if (lastWidth != Screen.width || lastHeight != Screen.height || lastOrientation != Screen.orientation)
		{
			lastWidth = Screen.width;
			lastHeight = Screen.height;
			lastOrientation = Screen.orientation;
			
			if (onOrientationChanged != null)
			{
				onOrientationChanged();
			}
		}
	}
	
	public static void Log(string message)
	{
		if (Debug.isDebugBuild)
		{
			Debug.Log(message);
		}
	}
	
	/// <summary>
	/// Now plus the offset, as a Windows file time in a string.
	/// </summary>
	public static string CurrentFileTimeUTC(int offsetSeconds)
	{
		return DateTime.UtcNow.AddSeconds(offsetSeconds).ToFileTimeUtc().ToString(CultureInfo.InvariantCulture);
	}
	
	/// <summary>
	/// Seconds since a time from CurrentFileTimeUTC; "0" is long ago.
	/// </summary>
	public static double secondsSinceFileTimeUTC(string fileTime)
	{
		long then;
		ConvertStringToLong(fileTime, out then);
		return (DateTime.UtcNow.ToFileTimeUtc() - then) / (double)TimeSpan.TicksPerSecond;
	}
	
	/// <summary>
	/// Shrinks a camera's viewport so the ad band at the top (or bottom) of the screen stays free. Cameras that
	/// render the ad layer are left alone.
	/// </summary>
	public static void adjustCameraForAdSpace(Camera cam, bool adAtTop, int adLayer)
	{
		if ((cam.cullingMask & (1 << adLayer)) != 0)
		{
			return;
		}
		
		float adScale = AdManager.adHeight / Screen.height;
		Rect r = cam.rect;
		r.y = adAtTop ? 0f : adScale;
		r.height = 1f - adScale;
		cam.rect = r;
	}
	
	public static int IndexOfChild(Transform parent, Transform child)
	{
		for (int i = 0; i < parent.childCount; i++)
		{
			if (parent.GetChild(i) == child)
			{
				return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Parses a list such as "3;0;12"; an empty string gives an empty array.
	/// </summary>
	public static T[] ArrayFromString<T>(string s, char separator)
	{
		string[] parts = s.Split(new char[] { separator }, StringSplitOptions.RemoveEmptyEntries);
		T[] values = new T[parts.Length];
		for (int i = 0; i < parts.Length; i++)
		{
			values[i] = (T)Convert.ChangeType(parts[i], typeof(T), CultureInfo.InvariantCulture);
		}
		return values;
	}
	
	public static string StringFromArray<T>(T[] values, char separator)
	{
		string[] parts = new string[values.Length];
		for (int i = 0; i < values.Length; i++)
		{
			parts[i] = Convert.ToString(values[i], CultureInfo.InvariantCulture);
		}
		return string.Join(separator.ToString(), parts);
	}
	
	/// <summary>
	/// The rank service answers "rank,highscore,total" for this player on the board.
	/// </summary>
	public static string LeaderboardFetchRankURL(string pbLeaderboardId, bool ascending)
	{
		return LeaderboardURL("rank", pbLeaderboardId, ascending);
	}
	
	public static string LeaderboardReportURL(string pbLeaderboardId, long score, bool ascending)
	{
		return LeaderboardURL("report", pbLeaderboardId, ascending) + "&score=" + score;
	}
	
	static string LeaderboardURL(string action, string pbLeaderboardId, bool ascending)
	{
		return PBProjectProperties.LeaderboardServerURL + "/" + action + "?board=" + Uri.EscapeDataString(pbLeaderboardId) +
			"&player=" + PBID + "&asc=" + (ascending ? 1 : 0);
	}
	
	/// <summary>
	/// Fetches the URL and calls back with its body, or with defaultResult when the request fails.
	/// </summary>
	public static void GetStringFromURL(string url, Action<string> onResult, string defaultResult)
	{
		instance.StartCoroutine(instance.getStringFromURL(url, onResult, defaultResult));
	}
	
	IEnumerator getStringFromURL(string url, Action<string> onResult, string defaultResult)
	{
		WWW www = new WWW(url);
		yield return www;
		onResult(string.IsNullOrEmpty(www.error) && www.text != null ? www.text : defaultResult);
	}
	
	public static bool ConvertStringToLong(string s, out long value)
	{
		return long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
	}
}
