/// <summary>
/// This build's settings.
/// </summary>
public static class PBProjectProperties
{
	public const string AppTitle = "Tunnel";
	public const string AppBundleID = "com.example.tunnel";
	public const string AppURL = "https://example.com/tunnel";
	public const string FacebookPageURL = "https://example.com/tunnel/facebook";
	public const string AllAppsLink = "https://example.com/apps";
	
	public const bool HasAds = true;
	public const string AdMobBannerID = "ca-app-pub-0000000000000000/0000000000";
	public const string AdMobInterstitialID = "ca-app-pub-0000000000000000/0000000001";
	public const string AmazonAppID = "00000000000000000000000000000000";
	
	/// <summary>
	/// The rank service; it runs on this machine.
	/// </summary>
	public static string LeaderboardServerURL = "http://localhost:5080";
}
