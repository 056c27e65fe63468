/// <summary>
/// Base class for ad-provider plugins. Subclasses wrap a native SDK behind the abstract banner and
/// interstitial methods. When the native side calls back, they invoke the on-helpers, which record
/// the plugin as currentAdPlugin, update lastBannerRequestFailed and raise the matching C# event.
/// checkAdHeight pushes the height of a newly loaded banner into AdManager.
/// </summary>
public abstract class PBAdPlugin : UnityEngine.MonoBehaviour
{
	public static PBAdPlugin currentAdPlugin;
	
	public string providerName;
	public string bannerAppID;
	public string interstitialAppID;
	public int adHeight;
	
	
	
	///these are here so that non-enabled plugins don't show up even if they manage to get a successful or
	///failed ad request after they're no longer used (likely due to caching)
	public bool adLoaded;
	public bool adVisible;
	public bool bannerEnabled;
	public bool interstitialEnabled;
	
	public bool lastBannerRequestFailed;
	
	///a system to regulate ad calls
	public float lastTime;
	public bool didRequestAd;
	
	/// <summary>
	/// Seconds between automatic banner requests in subclasses that refresh, measured as
	/// realtimeSinceStartup minus lastTime; zero turns that refresh off.
	/// </summary>
	public float refreshRate;
	public float lastInterstitialRequestTime;
	public bool didRequestInterstitial;
	
	//event handlers
	public event System.Action ReceivedAd = delegate { };
	/// <summary>
	/// Events start with an empty delegate so they can be raised without subscribers. disable sets
	/// them to null, which is why the helpers below check for null.
	/// </summary>
	public event System.Action<string> FailedToReceiveAd = delegate { };
	public event System.Action ShowingOverlay = delegate { };
	public event System.Action DismissedOverlay = delegate { };
	public event System.Action LeavingApplication = delegate { };

	
	
	protected string callbackname;
	protected int actualHeight;
	

	/* Abstract methods */
	
	/// IAd Plugin Methods
	public abstract void CreateBannerView( string publisherId, string adSize, bool positionAtTop );
	public abstract void SetTestDeviceIDs( string[] deviceIDs );
	public abstract int GetAdHeight ();
	public abstract void RequestBannerAd(bool isTesting, string extras = null );
	public abstract void SetCallbackHandlerName( string callbackHandlerName );
	public abstract void HideBannerView();
	public abstract void ShowBannerView();
	
	/// IInterstitialAd Plugin Methods
	public abstract void RequestInterstitialAd(bool isTesting, string AdID);
	public abstract bool isInterstitialReady();
	public abstract bool showInterstitial (bool isTesting);
	public abstract bool didShowInterstitial();

	
	
	// must be called by subclasses
	public void onRecieveAd()
	{
		currentAdPlugin = this;
		lastBannerRequestFailed = false;
		if( ReceivedAd != null )
			ReceivedAd();
	}

	public void onFailedToReceiveAd( string message )
	{
		currentAdPlugin = this;
		lastBannerRequestFailed = true;
		if( FailedToReceiveAd != null )
			FailedToReceiveAd( message );
	}

	public void onShowingOverlay()
	{
		currentAdPlugin = this;
		if( ShowingOverlay != null )
			ShowingOverlay();
	}

	public void onDismissedOverlay()
	{
		currentAdPlugin = this;
		if( DismissedOverlay != null )
			DismissedOverlay();
	}

	public void onLeavingApplication()
	{
		currentAdPlugin = this;
		if( LeavingApplication != null )
			LeavingApplication();
	}
	
	public void checkAdHeight()
	{
		PBInfo.Log( "Checking adHeight..." );
#region return getAdHeight
		// Runs only after a load while adHeight is still 0; subclasses reset it to 0 on each
		// received ad. Example: a native height of 100 with AdManager.adHeight at 50 stores 100 in
		// both and triggers a layout update through PBInfo.onOrientationChanged.
		if( adLoaded && adHeight == 0 )
		{
			actualHeight = GetAdHeight();
			if(actualHeight > adHeight){
				adHeight = actualHeight;
			}
			PBInfo.Log( "*****\nGot Height: " + actualHeight + "\n*****" );

			if(adHeight > AdManager.adHeight){
				AdManager.adHeight = actualHeight;
				PBInfo.onOrientationChanged();
			}
		}
#endregion
	}
	
	public virtual void disable()
	{
		FailedToReceiveAd = null;
		ReceivedAd = null;
		ShowingOverlay = null;
		DismissedOverlay = null;
		LeavingApplication = null;
		
		// adVisible is forced to true first, because a HideBannerView that returns early when the
		// ad is already hidden would otherwise skip the native hide.
		adVisible = true;
		HideBannerView();
		adLoaded = false;
		bannerEnabled = false;
		interstitialEnabled = false;
		SetCallbackHandlerName( string.Empty );
	}
	
}
