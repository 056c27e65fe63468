using UnityEngine;
using System;

public class AmazonAdPlugin : PBAdPlugin
{
	
	public const string pluginName = "com.valranix.unity.AmazonAdPlugin";
	// create the plugin game object and add it to the parent
	public static void CreatePlugin( GameObject adManagerObject  )
	{
		GameObject go = new GameObject();
		AmazonAdPlugin amp = (AmazonAdPlugin)go.AddComponent (typeof(AmazonAdPlugin));

		// add the new game object to the parent
		if( adManagerObject != null )
			go.transform.parent = adManagerObject.transform;

		// store the app ids
		amp.providerName = "PB_AmazonAds";
		amp.bannerAppID = PBProjectProperties.AmazonAppID;
		amp.interstitialAppID = PBProjectProperties.AmazonAppID;
		
		// tell the AdManager there is a new plugin available
		AdManager.AddPluginToList( amp );
	}
	
	
	void Awake ()
	{
		PBInfo.Log("Awake called on AmazonAdPlugin");
		// set our object name so the AdManager singleton can find it
		gameObject.name = "_" + GetType().ToString();
		SetCallbackHandlerName( gameObject.name );
		DontDestroyOnLoad( this );
		
		lastTime = Time.realtimeSinceStartup;
		
		//Amazon default refresh rate
		refreshRate = 60;
	}

	void Update ()
	{
		if (bannerEnabled)
		{
			if (refreshRate != 0)
			{
				float time = Time.realtimeSinceStartup - lastTime;
				if(time > refreshRate)
				{
					RequestBannerAd (false);
				}
			}
		}
	}
	
	
	/// <summary>
	/// test devices are not used by the Amazon SDK
	/// </summary>
	public override void SetTestDeviceIDs( string[] deviceIDs )
	{
		//Nothing to do
	}

	/// <summary>
	/// creates the banner view and the interstitial ad on the native side
	/// </summary>
	public override void CreateBannerView( string publisherId, string adSize, bool positionAtTop )
	{
		bannerEnabled = false;
		if( Application.platform == RuntimePlatform.Android )
		{
			
			AndroidJavaClass javaClass = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" );
			AndroidJavaObject activity = javaClass.GetStatic<AndroidJavaObject>( "currentActivity" );
			AndroidJavaClass plugin = new AndroidJavaClass( pluginName );

			plugin.CallStatic( "createBannerView", activity, publisherId, positionAtTop);
			bannerEnabled = true;
			adVisible = false;
			
			plugin.CallStatic( "createInterstitialAd", activity);
		}
		
	}

	/// <summary>
	/// Returns the ad's height in portrait orientation.
	/// </summary>
	public override int GetAdHeight()
	{
		var height = 90;
		if( Application.platform != RuntimePlatform.Android )
			return height;

		AndroidJavaClass plugin = new AndroidJavaClass( pluginName );
		string sizeString = plugin.CallStatic<string>( "getAdSize" );
		
		Vector2 adBannerSize = Vector2.zero;
		if (sizeString.StartsWith("SIZE: ") && sizeString.Length > 9) {
			sizeString = sizeString.Substring(6);
			string [] words = sizeString.Split(',');
			if (words.Length == 2) {
				try {
					adBannerSize.x = Convert.ToInt32(words[0]);
					adBannerSize.y = Convert.ToInt32(words[1]);
				} catch {
					Debug.Log("Error with conversion:" + sizeString);
				}
				
				PBInfo.Log("Reported AdSize = " + sizeString);
				PBInfo.Log("AdSize: " + adBannerSize);
				height = (int)adBannerSize.y;
			}
		}	
		
		return height;
	}
	
	 
	/// <summary>
	/// requests a new banner ad from the Amazon SDK
	/// extras are not used
	/// </summary>
	public override void RequestBannerAd( bool isTesting, string extras = null )
	{
		if( Application.platform == RuntimePlatform.Android && bannerEnabled)
		{
			didRequestAd = true;
			lastTime = Time.realtimeSinceStartup;
			lastBannerRequestFailed = false;
			adLoaded = false;
			
			AndroidJavaClass plugin = new AndroidJavaClass( pluginName );
			plugin.CallStatic( "requestBannerAd", isTesting );
		}
	}

	
	public override void SetCallbackHandlerName( string callbackHandlerName )
	{
		if( Application.platform == RuntimePlatform.Android )
		{
			AndroidJavaClass plugin = new AndroidJavaClass( pluginName );
			plugin.CallStatic( "setCallbackHandlerName", callbackHandlerName );
		}
		
	}
	
	
	public override void HideBannerView()
	{
		if( Application.platform == RuntimePlatform.Android )
		{
			AndroidJavaClass plugin = new AndroidJavaClass( pluginName );
			plugin.CallStatic( "hideBannerView" );
			adVisible = false;
			PBInfo.Log( "AmazonAd view hidden" );
		}
		
		
	}
	
	
	public override void ShowBannerView()
	{
		if( bannerEnabled && Application.platform == RuntimePlatform.Android )
		{
			if(adVisible){
					PBInfo.Log( "AmazonAd already visible" );
					return;
			}
				
			AndroidJavaClass plugin = new AndroidJavaClass( pluginName );
			plugin.CallStatic( "showBannerView" );
			PBInfo.Log( "Trying to show AMZN ad" );
			adVisible = true;     
			lastTime = Time.realtimeSinceStartup;
		}
	}
	
	
	
	#region Native AdView Plugin callbacks
	// These methods are all called from the Native AdPlugin
	
	public void OnReceiveAd(string unusedMessage)
	{
		if(!bannerEnabled)
			return;
		didRequestAd = false;
		//Make sure height is updated
		adHeight = 0;
		adLoaded = true;
		onRecieveAd();
	}
	
	public void OnFailedToReceiveAd(string message)
	{
		if(!bannerEnabled)
			return;
		PBInfo.Log("Got failed to recieve ad - AMZN: " + message);
		didRequestAd = false;
		adLoaded = false;
		HideBannerView();
		onFailedToReceiveAd( message );
	}


	public void OnPresentScreen(string unusedMessage)
	{
		onShowingOverlay();
	}

	public void OnDismissScreen(string unusedMessage)
	{
		onDismissedOverlay();
	}

	public void OnLeaveApplication(string unusedMessage)
	{
		onLeavingApplication();
	}
	
	#endregion

	
	//---------------- Interstitial ads -----------------
	#region Public methods -- Interstitial Ads
	
	public override void RequestInterstitialAd( bool isTesting, string AdID )
	{
		interstitialEnabled = true;

		//No need to actually request the ad, it's already handled by the SDK.
		isInterstitialReady();

		didRequestInterstitial = true;
		lastInterstitialRequestTime = Time.realtimeSinceStartup;
	}
	
	public override bool isInterstitialReady()
	{
		
		if( Application.platform != RuntimePlatform.Android || !interstitialEnabled )
			return false;
		
		AndroidJavaClass plugin = new AndroidJavaClass( pluginName );
		return plugin.CallStatic<bool>( "isInterstitialReady" );
	}
	
	public override bool showInterstitial(bool isTesting )
	{
		if( Application.platform != RuntimePlatform.Android || !interstitialEnabled )
			return false;		
		
		AndroidJavaClass plugin = new AndroidJavaClass( pluginName );
		plugin.CallStatic( "showInterstitialAd" );
		return true;
	}

	public override bool didShowInterstitial()
	{
		if( Application.platform != RuntimePlatform.Android || !interstitialEnabled )
			return false;
		
		AndroidJavaClass plugin = new AndroidJavaClass( pluginName );
		return plugin.GetStatic<bool>( "DidShowInterstitial" );
	}
	
	#endregion
	
}
