// Stand-ins for the Java side of the Android build, reached from C# through AndroidJavaClass by their Java
// names: Unity's player (the current activity and UnitySendMessage) and the two ad plug-ins. A banner
// request is answered on a later frame with OnReceiveAd (or OnFailedToReceiveAd when there is no fill) to
// the registered callback object; showing and hiding print; an interstitial, once loaded, prints when shown.
using UnityEngine;
using com.unity3d.player;

namespace com.unity3d.player
{
	public static class UnityPlayer
	{
		public static AndroidJavaObject currentActivity = new AndroidJavaObject("android.app.Activity");

		/// <summary>Delivered on the next frame to every script of the named active object.</summary>
		public static void UnitySendMessage(string gameObjectName, string methodName, string message)
		{
			Engine.Post(() =>
			{
				GameObject go = GameObject.Find(gameObjectName);
				if (go != null)
				{
					go.SendMessage(methodName, message);
				}
				else
				{
					Debug.LogError("UnitySendMessage: object " + gameObjectName + " not found");
				}
			});
		}
	}
}

namespace com.google.unity
{
	public static class GPAdMobPluginPB
	{
		static string callbackHandlerName;
		static bool interstitialLoaded;

		/// <summary>Whether the ad network has no ad to give; only test code sets it.</summary>
		public static bool noFill;

		public static bool DidShowInterstitial;

		/// <summary>A smart banner is 50 dp high on a phone.</summary>
		public static int AdHeight { get { return (int)(50 * Screen.dpi / 160); } }

		public static void createBannerView(AndroidJavaObject activity, string publisherId, string adSize, bool positionAtTop) { }

		public static void setCallbackHandlerName(string name) { callbackHandlerName = name; }

		public static void requestBannerAd(bool isTesting, string extras)
		{
			UnityPlayer.UnitySendMessage(callbackHandlerName, noFill ? "OnFailedToReceiveAd" : "OnReceiveAd", noFill ? "No fill" : string.Empty);
		}

		public static void showBannerView() { Engine.Print("ads: AdMob banner shown at the top"); }

		public static void hideBannerView() { Engine.Print("ads: AdMob banner hidden"); }

		public static void requestInterstitialView(bool isTesting, string adUnitId) { interstitialLoaded = !noFill; }

		public static bool interstitialReady() { return interstitialLoaded; }

		public static void showInterstitial(bool isTesting)
		{
			if (interstitialLoaded)
			{
				interstitialLoaded = false;
				DidShowInterstitial = true;
				Engine.Print("ads: AdMob interstitial shown");
			}
		}
	}
}

namespace com.valranix.unity
{
	public static class AmazonAdPlugin
	{
		static string callbackHandlerName;
		static bool interstitialLoaded;

		/// <summary>Whether the ad network has no ad to give; only test code sets it.</summary>
		public static bool noFill;

		public static bool DidShowInterstitial;

		public static void createBannerView(AndroidJavaObject activity, string publisherId, bool positionAtTop) { }

		public static void createInterstitialAd(AndroidJavaObject activity) { interstitialLoaded = !noFill; }

		/// <summary>A 320x50 dp banner, in pixels.</summary>
		public static string getAdSize() { return "SIZE: " + (int)(320 * Screen.dpi / 160) + "," + (int)(50 * Screen.dpi / 160); }

		public static void setCallbackHandlerName(string name) { callbackHandlerName = name; }

		public static void requestBannerAd(bool isTesting)
		{
			UnityPlayer.UnitySendMessage(callbackHandlerName, noFill ? "OnFailedToReceiveAd" : "OnReceiveAd", noFill ? "No fill" : string.Empty);
		}

		public static void showBannerView() { Engine.Print("ads: Amazon banner shown at the top"); }

		public static void hideBannerView() { Engine.Print("ads: Amazon banner hidden"); }

		public static bool isInterstitialReady() { return interstitialLoaded; }

		public static void showInterstitialAd()
		{
			if (interstitialLoaded)
			{
				interstitialLoaded = false;
				DidShowInterstitial = true;
				Engine.Print("ads: Amazon interstitial shown");
			}
		}
	}
}
