/*
 * Keeps one persistent ad object that owns a list of ad-provider plugins, treated in list order as
 * a priority chain for banners and interstitials. CreateAdManager builds the object. Its Awake
 * creates the plugins and adds a camera that draws only the ad layer in a strip at the top of the
 * screen, then shrinks the other cameras to make room. Start hooks each plugin's ad events and
 * asks the first plugin for a banner. Update then makes further banner and interstitial requests,
 * each on its own timer. showInterstitial is gated by a stored file-time string, and while an
 * interstitial shows, a cover camera hides the scene for 1.75 seconds with NGUI input masked. If
 * GameGlobal.hasAds turns false at runtime, the plugins are disabled and dropped.
 */
using UnityEngine;
using System.Collections.Generic;

public class AdManager : MonoBehaviour 
{
	/// <summary>
	/// Seconds that must pass since the last shown interstitial before showInterstitial shows
	/// another; InterstitialDelayAdjust is added to it.
	/// </summary>
	public const int InterstitialDelay = 90;
	public const int REQUEST_TIME_OUT = 20; // wait for 20 seconds before requesting another banner ad
	/// <summary>
	/// Seconds a plugin whose last banner request failed must wait before fetchBannerAd asks it
	/// again.
	/// </summary>
	public const int MIN_REREQUEST_TIME = 10;
	public const bool TESTMODE = false;
	
	public Color hideAllCameraBackgroundColor = Color.black;
	
	/// <summary>
	/// Object made by CreateAdManager; the plugins and the ad camera live on it, and getTransform
	/// dereferences it without a check.
	/// </summary>
	private static GameObject m_gameObject;
	
	/// <summary>
	/// Index 0 gets the first request and the orientation-driven requests, and plugins after a
	/// shown one are hidden. Set to null once ads are switched off at runtime.
	/// </summary>
	List<PBAdPlugin> pbAdPlugins = new List<PBAdPlugin>();
	
	
	bool adsEnabled;
	
	/// <summary>
	/// Time of the last shown interstitial as a string from PBInfo.CurrentFileTimeUTC, measured by
	/// PBInfo.secondsSinceFileTimeUTC.
	/// </summary>
	static string lastInterstitialTime;
	public static float InterstitialDelayAdjust; // can be set before the first interstitial check to force a longer delay
	
	/// <summary>
	/// Banner strip height in pixels; onOrientationChanged divides it by Screen.height to size the
	/// ad camera's viewport.
	/// </summary>
	public static float adHeight = 0f;
	/// <summary>
	/// Seconds left before Update turns the interstitial cover camera off again.
	/// </summary>
	public static float reenableCameraDelay = 0f;
	
	private static Camera hideAllCamera;
	private LayerMask NGUICameraMask;
	
	private float fetchBannerAdLastTime;
	private float interstitialLastCheckTime;
	/// <summary>
	/// Seconds until Update repeats the first plugin's banner request once; Start sets it to 5.
	/// </summary>
	private float initialRequestDelay;
	
	// static member for instance
	private static AdManager m_instance = null;
	
	public static Transform getTransform()
	{
		return m_gameObject.transform;
	}
	
	
	// call this to create the ad manager in the scene
	public static void CreateAdManager()
	{
		// m_instance is set only in Awake and only when ads are enabled, so with ads off each call
		// builds a new object.
		if( m_instance != null )
		{
			Debug.Log("AdManager exists!");
			return;
		}
		
		
		m_gameObject = new GameObject( "_AdManager" );
		// The layer must be set before AddComponent, because Awake runs inside that call and
		// derives the ad camera's culling mask from this layer.
		NGUITools.SetLayer(m_gameObject,LayerMask.NameToLayer("AdLayer"));
		
		m_gameObject.AddComponent<AdManager>();
		
		lastInterstitialTime = PBInfo.CurrentFileTimeUTC(-30); // 30 second delay before we show first interstitial ad
		
		Debug.Log("AdManager created");
	}
	
	/// <summary>
	/// Append order sets a plugin's priority. Calls made before Awake has set the instance are
	/// dropped with an error.
	/// </summary>
	public static void AddPluginToList(PBAdPlugin plugin)
	{
		if( m_instance == null )
		{
			Debug.LogError("AdManager not available yet!");
			return;
		}
		
		m_instance.pbAdPlugins.Add(plugin);
		
		PBInfo.Log("Added "+plugin.providerName+" to list");
	}
	
	// Use this for initialization
	void Awake () 
	{
		// A duplicate component destroys its whole GameObject, not just itself.
		if( m_instance )
		{
			Debug.Log ("Already have instance - destroying "+gameObject.name);
			Destroy(gameObject);
			return;
		}
		
		adsEnabled = GameGlobal.hasAds;
		// With ads off the component never becomes the instance, so showInterstitial does nothing
		// and AddPluginToList only logs an error.
		if( !adsEnabled )
		{
			this.enabled = false;
			return;
		}
		
		
		m_instance = this;
		DontDestroyOnLoad (gameObject);
		
		// The plugin list is read right after these calls, so only plugins added during them
		// affect adHeight here.
		AdMobPlugin.CreatePlugin(m_gameObject);
		AmazonAdPlugin.CreatePlugin(m_gameObject);
		
		// The first plugin's height wins. With no plugins the height is 50, and a height of 0
		// means derive it from DPI.
		if( pbAdPlugins.Count > 0 )
		{
			adHeight = pbAdPlugins[0].adHeight;
		}
		else
		{	adHeight = 50f; }
		
		// Need to compute adHeight if the value given was 0
		if( adHeight == 0f )
		{
			// smart banner size = 50px, for consistency of scaling we need to account for DPI as well
			// 160dpi => 50px, so we can adjust by the same scale, round to the nearest pixel, this should be
			// consistent with how Google calculates it.
			if( Screen.dpi > 0 )
			{
				// The 0.9 rounds any fraction above 0.1 up. At 250 dpi, 50*250/160 = 78.125, plus
				// 0.9 gives 79.025, which truncates to 79. At 320 dpi the result is exactly 100.
				adHeight = (int)(0.9f + 50f * Screen.dpi/160f);
			}
			else
			{
				adHeight = 50f; // default
			}
		}
		
		
		// The camera shortcut below resolves to this new Camera on the same object. Depth -2 draws
		// it before cameras with higher depth. Its viewport rect is set by the
		// onOrientationChanged call below.
		m_gameObject.AddComponent<Camera>();
		camera.cullingMask = 1<<m_gameObject.layer;
		camera.backgroundColor = Color.black;
		camera.clearFlags = CameraClearFlags.SolidColor;
		camera.depth = -2;
		camera.isOrthoGraphic = true;
		camera.orthographicSize = 33f;
		
		
		PBInfo.onOrientationChanged += onOrientationChanged;
		// Applied once at once so the strip and the other cameras are sized before the first
		// frame.
		onOrientationChanged();
	}
	
	// Start is called just before any of the Update methods is called the first time.
	void Start () {
		
		if( GameGlobal.hasAds  )
		{
			foreach( PBAdPlugin plugin in pbAdPlugins )
			{
				plugin.CreateBannerView(plugin.bannerAppID,"SMART_BANNER",true);
				if( plugin.GetType() == typeof(AmazonAdPlugin) )
				{
					Debug.Log("Found Amazon Plugin");
					// An Amazon banner is switched off whenever landscape is current or allowed by
					// autorotation.
					if( Screen.autorotateToLandscapeLeft || Screen.autorotateToLandscapeRight || Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeRight )
					{
						plugin.bannerEnabled = false;
					}
				}
					
				// Both handlers read PBAdPlugin.currentAdPlugin to tell which provider answered.
				plugin.ReceivedAd += didRecieveAd;
				plugin.FailedToReceiveAd += didFailToRecieveAd;
			}
			
			// Indexing [0] needs at least one plugin in the list.
			pbAdPlugins[0].RequestBannerAd(TESTMODE,null);
			// Invoking the event runs every subscriber, including this class's
			// onOrientationChanged.
			PBInfo.onOrientationChanged();
			
			initialRequestDelay = 5f;
			
		}
		else if( camera != null  )
		{
			camera.enabled = false;
			enabled = false;
			Destroy(camera);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
		
		if( GameGlobal.hasAds  )
		{
			if( reenableCameraDelay > 0f )
			{
				reenableCameraDelay -= Time.deltaTime;
				if( reenableCameraDelay <= 0f && hideAllCamera != null  )
				{
					// The cover camera turns off when the countdown crosses zero, and the NGUI
					// event mask saved by HideCamerasForInterstitial is restored.
					hideAllCamera.enabled = false;
					UICamera ngui = PBInfo.MainUICamera.GetComponent<UICamera>();
					if( ngui != null ) { ngui.eventReceiverMask = m_instance.NGUICameraMask; }	
				}	
			}
			
			// One repeat of the first request, 5 seconds after Start.
			if( initialRequestDelay > 0f && pbAdPlugins.Count > 0 )
			{  
				initialRequestDelay -= Time.deltaTime;
				if( initialRequestDelay <= 0 )
				{
					pbAdPlugins[0].RequestBannerAd(TESTMODE,null);
				}
			}
			
			foreach( PBAdPlugin plugin in pbAdPlugins )
			{
				if( plugin.bannerEnabled && plugin.adVisible && plugin.adLoaded )
				{
					plugin.checkAdHeight();
				}
			}
			
			// Both calls are rate-limited internally, to 1 second and 5 seconds of real time.
			fetchBannerAd();
			fetchInterstitials();
		}
		else if( pbAdPlugins != null )
		{
			foreach( PBAdPlugin plugin in pbAdPlugins )
			{
				plugin.disable();
			}
			// Setting the list to null makes this teardown branch run only once.
			pbAdPlugins.Clear();
			pbAdPlugins = null;
		}
		
		
	}
	
	void OnApplicationPause(bool paused)
	{
		if( !paused && GameGlobal.hasAds  )
		{
			// Zeroing the timestamps lets the rate limits and each plugin's re-request waits pass
			// on the next check after resuming. For example, lastTime 0 is more than 20 seconds
			// old once the app has run that long.
			interstitialLastCheckTime = 0f;
			fetchBannerAdLastTime = 0f;
			
			foreach( PBAdPlugin plugin in pbAdPlugins )
			{
				plugin.lastTime = 0f;
				plugin.lastInterstitialRequestTime = 0f;
			}
		}	
	}
	
	
	private void didRecieveAd()
	{
		PBInfo.Log("Got an ad from "+PBAdPlugin.currentAdPlugin.providerName);
		// Walks in priority order. The responding plugin is shown and every later plugin is
		// hidden. An earlier plugin that is already visible and enabled stops the walk first. With
		// [A,B,C], an ad arriving for B while A is visible changes nothing; if A is not visible, B
		// is shown and C hidden.
		for( int i = 0; i < pbAdPlugins.Count; ++i )
		{
			PBAdPlugin plugin = pbAdPlugins[i];
			
			if( plugin == PBAdPlugin.currentAdPlugin )
			{
				if( plugin.bannerEnabled )
				{
					PBInfo.Log("Going to try and show ad...");
					
					
					plugin.ShowBannerView();
					
					// hide lower plugins
					for( int j = i+1; j < pbAdPlugins.Count; ++j)
					{
						pbAdPlugins[j].HideBannerView();
					}
					
					break;
				}
			}
			else if( plugin.adVisible && plugin.bannerEnabled )
				break;
		}	
	}
	
	private void didFailToRecieveAd(string message)
	{
		PBInfo.Log ("Failed to load ad from "+PBAdPlugin.currentAdPlugin.providerName+" =>"+message);
		// On failure the next provider is tried at once, subject to the 1-second limit.
		fetchBannerAd();
	}
	
	
	private void fetchBannerAd()
	{
		// Real time is used, so this keeps running even when Time.timeScale is 0.
		if( Time.realtimeSinceStartup - fetchBannerAdLastTime < 1f )
		{
			return;
		}
		
		fetchBannerAdLastTime = Time.realtimeSinceStartup;
		
		// Several plugins can be asked in one pass: each enabled plugin ahead of the first
		// visible, loaded one is requested unless it is waiting. A plugin that failed 4 seconds
		// ago waits for the 10-second minimum. A plugin that requested 12 seconds ago waits for
		// the 20-second timeout.
		for( int i = 0; i < pbAdPlugins.Count; ++i )
		{
			PBAdPlugin plugin = pbAdPlugins[i];
			
			if( !plugin.bannerEnabled ) continue;
			
			if( plugin.adVisible && plugin.adLoaded )
			{
				// we are visible and loaded, no need to request anything
				break;
			}
			
			if( plugin.lastBannerRequestFailed && Time.realtimeSinceStartup - plugin.lastTime < MIN_REREQUEST_TIME ) 
				continue;
			

			if( plugin.didRequestAd && Time.realtimeSinceStartup - plugin.lastTime < REQUEST_TIME_OUT ) 
				continue;

			PBInfo.Log("Requesting ad from "+plugin.providerName);
			plugin.RequestBannerAd(false);
			
		}
	}
	
	private void fetchInterstitials()
	{
		if( Time.realtimeSinceStartup - interstitialLastCheckTime < 5 ) return;
		
		interstitialLastCheckTime = Time.realtimeSinceStartup;
		
		// Stops once two ready interstitials, or one per plugin, are counted. At most one request
		// is made per pass, to the first plugin that is not ready and never asked or asked over 30
		// seconds ago. With A ready and B never asked, B is requested.
		int count = 0;
		
		foreach( PBAdPlugin plugin in pbAdPlugins )
		{
			if( plugin.isInterstitialReady() ) 
			{
				++count;
				if( count >= pbAdPlugins.Count || count >= 2 ) break;
			}
			else if( !plugin.didRequestInterstitial || Time.realtimeSinceStartup - plugin.lastInterstitialRequestTime > 30 )
			{
				plugin.RequestInterstitialAd(false,plugin.interstitialAppID);
				break;
			}
		}
	}
	
	public static void resetInterstitialTime()
	{	
		lastInterstitialTime = "0";
	}
	
	public static void HideCamerasForInterstitial()
	{
		if( hideAllCamera == null )
		{
			// Created once, as a child of the manager. With an empty culling mask and a solid
			// clear, it draws only its background color.
			GameObject hideAllObject = new GameObject();
			hideAllObject.transform.parent = m_instance.transform;
			hideAllCamera = hideAllObject.AddComponent<Camera>();
			hideAllCamera.backgroundColor = m_instance.hideAllCameraBackgroundColor;
			hideAllCamera.clearFlags = CameraClearFlags.SolidColor;
			hideAllCamera.cullingMask = 0;
		}
		
		float maxDepth = -255;
		foreach( Camera c in Camera.allCameras )
		{
			if( c == hideAllCamera ) continue;
			if( c.depth > maxDepth )
			{
				maxDepth = c.depth;
			}
		}
		// Five above the highest other camera depth, so it renders last. With cameras at -2, 0 and
		// 1 it gets 6.
		hideAllCamera.depth = maxDepth + 5;
		
		// disable NGUI's Camera so we don't see it
		UICamera ngui = PBInfo.MainUICamera.GetComponent<UICamera>();
		if( ngui != null )
		{
			// The mask is saved for Update to restore, then zeroed so taps don't reach the hidden
			// UI.
			m_instance.NGUICameraMask = ngui.eventReceiverMask;
			ngui.eventReceiverMask = 0;
		}
		
		hideAllCamera.enabled = true;
		reenableCameraDelay = 1.75f; // we will hide the others for 1.75 sec.
	}
	
	public static void showInterstitial() 
	{
		// The first ready plugin in priority order is shown. Clearing didRequestInterstitial lets
		// fetchInterstitials request it again.
		if( m_instance != null && GameGlobal.hasAds && PBInfo.secondsSinceFileTimeUTC(lastInterstitialTime) > InterstitialDelay + InterstitialDelayAdjust && m_instance.pbAdPlugins.Count > 0 )
		{
			for(int i = 0; i < m_instance.pbAdPlugins.Count; ++i)
			{
				PBAdPlugin plugin = m_instance.pbAdPlugins[i];

				if( plugin.isInterstitialReady() )
				{
					PBInfo.Log ("Showing interstitial from "+plugin.providerName);
					HideCamerasForInterstitial();
					plugin.showInterstitial(TESTMODE);
					lastInterstitialTime = PBInfo.CurrentFileTimeUTC(0);
					plugin.didRequestInterstitial = false;
					break;
				}
			}	
		}
	}
	
	private void onOrientationChanged()
	{
		if( GameGlobal.hasAds )
		{
			// Unity viewport y counts from the bottom, so y = 1 - scale puts the strip at the top.
			// At adHeight 100 and a height of 2000, the rect spans y 0.95 to 1.
			float adScale = adHeight/Screen.height;
	
			Rect r = camera.rect;
			r.height = adScale;	
			r.y = 1.0f - adScale;
			
			// set the rect
			camera.rect = r;
			
			
			Camera[] allCameras = (Camera[])FindObjectsOfType(typeof(Camera));
			
			foreach( Camera c in allCameras )
			{
				// Every camera is passed in, including the ad camera itself.
				PBInfo.adjustCameraForAdSpace(c,true,LayerMask.NameToLayer("AdLayer"));
			}
			
			// The first plugin is asked again only if more than 5 seconds have passed since its
			// lastTime.
			if( pbAdPlugins.Count > 0 && Time.realtimeSinceStartup - pbAdPlugins[0].lastTime > 5 ) 
			{
				pbAdPlugins[0].RequestBannerAd(TESTMODE);
			}
			
		}
		else if( adsEnabled )
		{
			// Runs once after hasAds turns false: adsEnabled and the unsubscribe prevent a repeat,
			// and every camera is reset to the full screen height.
			camera.enabled = false;
			this.enabled = false;
			adsEnabled = false;
			
			if( pbAdPlugins != null )
			{
				foreach( PBAdPlugin plugin in pbAdPlugins )
				{
					plugin.disable();
				}
				pbAdPlugins.Clear();
				pbAdPlugins = null;
			}
			
			Destroy(camera);
			
			Camera[] allCameras = (Camera[])FindObjectsOfType(typeof(Camera));
			
			foreach( Camera c in allCameras )
			{
				Rect r = c.rect;
				r.y = 0f;
				r.height = 1f;
				c.rect = r;
			}
			
			PBInfo.onOrientationChanged -= onOrientationChanged;
		}
	}
}
