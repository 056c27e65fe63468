using UnityEngine;

/// <summary>
/// Google AdMob ad plugin 
/// </summary>
public class AdMobPlugin : PBAdPlugin
{
	private const string pluginName = "com.google.unity.GPAdMobPluginPB";
	
	// create the plugin game object and add it to the parent
	public static void CreatePlugin( GameObject adManagerObject  )
	{
		GameObject go = new GameObject();
		AdMobPlugin amp = (AdMobPlugin)go.AddComponent (typeof(AdMobPlugin));
		
		// add the new game object to the parent
		if( adManagerObject != null )
			go.transform.parent = adManagerObject.transform;
		
		// store the app ids
		amp.providerName = "PB_AdMob";
		amp.bannerAppID = PBProjectProperties.AdMobBannerID;
		amp.interstitialAppID = PBProjectProperties.AdMobInterstitialID;

		if(Screen.dpi == 0){
			amp.adHeight = 50; 
		} else {
			amp.adHeight = (int)(0.9f + 50 * Screen.dpi / 160);
		}

		// tell the AdManager there is a new plugin available
		AdManager.AddPluginToList( amp );
	}
	
	
	void Awake ()
	{
		// set our object name so the AdManager singleton can find it
		gameObject.name = GetType().ToString();
		callbackname = gameObject.name;
		
		SetCallbackHandlerName( gameObject.name );
		DontDestroyOnLoad( this );
		
		didRequestAd = false;
		lastTime = Time.realtimeSinceStartup;
	}
	
	
	// Public Methods
	#region Public Methods

	/// <summary>
	/// initializes the AdMob plugin and creates the ADBanner on the Native code side.
	/// </summary>
	public override void CreateBannerView( string publisherId, string adSize, bool positionAtTop )
	{

		if( Application.platform == RuntimePlatform.Android )
		{
			adSize = "SMART_BANNER";
			// make sure our callback is set in case something changed it for another plugin
			SetCallbackHandlerName( callbackname );
			
			AndroidJavaClass javaClass = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" );
			AndroidJavaObject activity = javaClass.GetStatic<AndroidJavaObject>( "currentActivity" );
			AndroidJavaClass plugin = new AndroidJavaClass( pluginName );
	
			// call the plugin to create the native AdView
			plugin.CallStatic( "createBannerView", activity, publisherId, adSize, positionAtTop );
			bannerEnabled = true;
		}
		
		adVisible = false;
	}


	/// <summary>
	/// sets one or more test device to publish test ads part of the received/failed callbacks.
	/// the device ID hash can be found in the ADB logs or by checking the received failed message
	/// </summary>
	public override void SetTestDeviceIDs( string[] deviceIDs )
	{
		if( Application.platform == RuntimePlatform.Android )
		{
			AndroidJavaClass plugin = new AndroidJavaClass( pluginName );
			plugin.CallStatic( "setTestDeviceIDs", deviceIDs );
		}
	}
		
	
	/// <summary>
	/// Returns the ad's height as reported by the native plugin.
	/// </summary>
	public override int GetAdHeight()
	{
		var height = 50;
		if( Application.platform == RuntimePlatform.Android )
		{
			AndroidJavaClass plugin = new AndroidJavaClass( pluginName );
			height = plugin.GetStatic<int>( "AdHeight" );
		}
		
		return height;
	}
	
	
	/// <summary>
	/// requests a new banner ad from the native AdMob plugin
	/// extras need to be a json formatted string.
	/// </summary>
	public override void RequestBannerAd( bool isTesting, string extras = null )
	{
		if( Application.platform != RuntimePlatform.Android )
			return;
		
		didRequestAd = true;
		lastTime = Time.realtimeSinceStartup;
		lastBannerRequestFailed = false;
		adLoaded = false;
		bannerEnabled = true;

		
		AndroidJavaClass plugin = new AndroidJavaClass( pluginName );
		plugin.CallStatic( "requestBannerAd", isTesting, extras );
		PBInfo.Log( "Ad Requested: " + lastTime);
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
		if( Application.platform != RuntimePlatform.Android )
			return;
		
		if( !adVisible )
		{
			PBInfo.Log( "Ad already hidden, no need to hide again" );
			return;
		}
				
		AndroidJavaClass plugin = new AndroidJavaClass( pluginName );
		plugin.CallStatic( "hideBannerView" );
		
		adVisible = false;
		PBInfo.Log( "AdMob view hidden" );
				
	}
	
	
	public override void ShowBannerView()
	{
		if( Application.platform != RuntimePlatform.Android )
			return;
		
		AndroidJavaClass plugin = new AndroidJavaClass( pluginName );
		plugin.CallStatic( "showBannerView" );
		adVisible = true;
		PBInfo.Log( "AdMob view displayed" );
	}
        
	#endregion
	
	
	
	// Messages from the Native AdView Plugin
	#region Native AdView Plugin callbacks
	
	public void OnReceiveAd( string unusedMessage )
	{
		didRequestAd = false;       
		adLoaded = true;
		adHeight = 0;
		
		onRecieveAd();
	}


	public void OnFailedToReceiveAd( string message )
	{
		didRequestAd = false;
		adLoaded = false;
		HideBannerView();

		onFailedToReceiveAd( message );
	}


	public void OnPresentScreen( string unusedMessage )
	{
		onShowingOverlay();
	}


	public void OnDismissScreen( string unusedMessage )
	{
		onDismissedOverlay();
	}


	public void OnLeaveApplication( string unusedMessage )
	{
		onLeavingApplication();
	}
	
	#endregion

	
	//---------------- Interstitial ads -----------------
	#region Public methods -- Interstitial Ads

	public override void RequestInterstitialAd( bool isTesting, string AdMobID )
	{
		if( Application.platform != RuntimePlatform.Android )
			return;
		
		interstitialEnabled = true;

		AndroidJavaClass plugin = new AndroidJavaClass( pluginName );
		plugin.CallStatic( "requestInterstitialView", isTesting, AdMobID );
		
		didRequestInterstitial = true;
		lastInterstitialRequestTime = Time.realtimeSinceStartup;
	}
	
	public override bool isInterstitialReady()
	{
		
		if( Application.platform != RuntimePlatform.Android || !interstitialEnabled )
			return false;
		
		AndroidJavaClass plugin = new AndroidJavaClass( pluginName );
		return plugin.CallStatic<bool>( "interstitialReady" );
	}
	
	public override bool showInterstitial(bool isTesting )
	{
		if( Application.platform != RuntimePlatform.Android || !interstitialEnabled  )
			return false;
		
		AndroidJavaClass plugin = new AndroidJavaClass( pluginName );
		plugin.CallStatic( "showInterstitial" , isTesting);
		return true;
	}

	public override bool didShowInterstitial()
	{
		if( Application.platform != RuntimePlatform.Android  )
			return false;
		
		AndroidJavaClass plugin = new AndroidJavaClass( pluginName );
		return plugin.GetStatic<bool>( "DidShowInterstitial" );
	}

	#endregion
	
}
