/*
 * Checks the services around the game by their visible effects: camera rectangles for banners and
 * interstitials, PurchaseManager's preset answers for the remove-ads purchase, printed lines for
 * sharing, URLs and GameCircle, and labels for global ranks. Static switches such as AdMob's
 * noFill, Screen.dpi and PurchaseManager's answers are set before the host runs. Screen size and
 * dpi are put back in finally blocks. The rank tests talk to Game's local rank service, or to a
 * small HTTP listener that returns whatever text the test puts in a shared one-element array.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>Jobs 10-16 and 28: ads, the remove-ads purchase, sharing, GameCircle and the rank service.</summary>
public class ServiceTests
{
	/// <summary>The banner band: 50 dp at the host's 480 dpi, on its 1920 px high screen.</summary>
	const float Band = 150f / 1920f;

	/// <summary>The full-screen cameras stop below a band of that share of the screen, and no other camera enters it.</summary>
	static void AssertCamerasLeave(float band)
	{
		// The main camera keeps the height left below the band: with Band = 150/1920 = 0.078125 it
		// is 0.921875.
		Assert.Equal(1f - band, Camera.main.rect.height, 5);
		// _AdManager's camera is the band itself, so it is left out.
		foreach (Camera c in Camera.allCameras.Where(c => c.name != "_AdManager"))
		{
			// The 1e-5 allows for float rounding; the message names the camera that enters the
			// band.
			Assert.True(c.rect.y >= 0f && c.rect.yMax <= 1f - band + 1e-5f, c.name + " " + c.rect);
		}
	}

	/// <summary>A run ended at once by a white tile, then back to the title.</summary>
	static void BackToTitleAfterAGame(Game game)
	{
		// Ends at once because the second tap is white, so the next step is the results page.
		game.Click("FastestRunButton");
		game.FailAndGoBack();
	}

	[Fact]
	public void BannerIsReceivedAndShownAtTheTopWithTheOtherCamerasBelowIt()
	{
		Game game = new Game();
		GameObject ads = GameObject.Find("_AdManager");
		Assert.NotNull(ads.GetComponentInChildren<AdMobPlugin>());
		Assert.NotNull(ads.GetComponentInChildren<AmazonAdPlugin>());
		Assert.True(game.Printed("ads: AdMob banner shown at the top"));
		Rect band = ads.GetComponent<Camera>().rect;
		// The band sits at the top: it starts at 1 - Band and reaches the screen's top edge.
		Assert.Equal(1f - Band, band.y, 5);
		Assert.Equal(Band, band.height, 5);
		AssertCamerasLeave(Band);
		Assert.Empty(Engine.Exceptions);

		// ads switched off between frames, then the screen turns
		GameGlobal.hasAds = false;
		// One frame with ads off passes before the screen turns.
		game.host.Run(0.1f);
		try
		{
			// Turning the screen forces the layout to be worked out again; finally puts portrait
			// back for the asserts and later tests.
			game.host.SetScreen(1920, 1080);
			game.host.Run(0.25f);
		}
		finally
		{
			game.host.SetScreen(1080, 1920);
		}
		// With ads off the band's camera is gone and the other cameras take the whole screen.
		Assert.Null(ads.GetComponent<Camera>());
		AssertCamerasLeave(0f);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void NoFillMovesToTheNextProviderAndATallerBannerWidensTheBand()
	{
		Game game = new Game();
		// AdMob then answers with no fill, so the banner has to come from the next provider.
		com.google.unity.GPAdMobPluginPB.noFill = true;
		// Banner height is 50 dp, which is 50 * dpi / 160 px: 150 px at 480 dpi and 200 px at 640
		// dpi.
		Screen.dpi = 640;
		try
		{
			game.host.Run(5f); // the banner is asked for again 5 s after the start
		}
		finally
		{
			Screen.dpi = 480;
		}
		Assert.True(game.Printed("ads: AdMob banner hidden"));
		Assert.True(game.Printed("ads: Amazon banner shown at the top"));
		Assert.Equal(200f, AdManager.adHeight); // 50 dp at 640 dpi
		AssertCamerasLeave(200f / 1920f);
	}

	[Fact]
	public void InterstitialHidesTheScreenAndTouchesForAMomentAndWaits90Seconds()
	{
		Game game = new Game();
		game.host.Run(5f); // interstitials are asked for from 5 s after the start
		BackToTitleAfterAGame(game);
		// Exactly one interstitial is shown when the game ends.
		Assert.Single(Engine.Lines, l => l.EndsWith("interstitial shown"));
		Assert.Contains(Camera.allCameras, c => c.depth == 6); // above the UI camera's 1
		// Click returns a non-empty message when the button cannot be pressed, so touches are
		// blocked while the cover shows.
		Assert.NotEqual(string.Empty, game.host.Click("FastestRunButton"));

		// Within 1.75 s the cover camera has gone.
		game.host.Run(1.75f);
		Assert.DoesNotContain(Camera.allCameras, c => c.depth == 6);
		game.host.Run(5f);
		BackToTitleAfterAGame(game);
		// The second game falls inside the 90 s wait, so the count of interstitials shown stays at
		// one.
		Assert.Single(Engine.Lines, l => l.EndsWith("interstitial shown"));
	}

	[Fact]
	public void RemoveAdsAnsweredUnpaidShowsTheTransactionErrorAlert()
	{
		Game game = new Game();
		// By default the store answers unpaid.
		game.Click("RemoveAdsButton");
		Assert.Equal("Transaction Error", game.Label("AlertTitle"));
		// Closing the alert leaves the button and the banner in place.
		game.Click("LeftButton");
		Assert.Null(GameObject.Find("AlertDialog(Clone)"));
		Assert.NotNull(GameObject.Find("RemoveAdsButton"));
		Assert.NotNull(GameObject.Find("_AdManager").GetComponent<Camera>());
	}

	[Fact]
	public void PaidOrAlreadyEntitledRemovesTheAdsForGood()
	{
		// One pass with a paid answer, and one unpaid with an already-entitled receipt; both must
		// remove the ads.
		foreach (bool paid in new[] { true, false })
		{
			Game game = new Game();
			PurchaseManager.answerSuccess = paid;
			PurchaseManager.answerReceipt = paid ? null : "Already Entitled";
			game.Click("RemoveAdsButton");
			Assert.True(game.Printed("ads: AdMob banner hidden"));
			Assert.Null(GameObject.Find("_AdManager").GetComponent<Camera>());
			AssertCamerasLeave(0f);
			Assert.Null(GameObject.Find("RemoveAdsButton"));

			// After the restart the ad manager is never created and the button stays gone, so the
			// purchase was kept; no new "ads:" line is printed.
			game.Restart();
			Assert.Null(GameObject.Find("_AdManager"));
			Assert.Null(GameObject.Find("RemoveAdsButton"));
			Assert.True(GameGlobal.CheckForUpgrade());
			Assert.False(game.Printed("ads:"));
		}
	}

	[Fact]
	public void UpgradePromptStartsThePurchaseOnlyOnUpgradeNow()
	{
		Game game = new Game();
		// Without the purchase this returns false, and the prompt is drawn on the next frame.
		Assert.False(GameGlobal.CheckForUpgrade());
		game.host.Run(Host.FrameTime);
		Assert.Contains(GUI.drawn, d => d.text == "Upgrade App?");
		game.Click("Maybe Later");
		// "Maybe Later" must not reach the store.
		Assert.False(game.Printed("store:"));

		// Brings the prompt back for the second choice.
		GameGlobal.CheckForUpgrade();
		game.host.Run(Host.FrameTime);
		game.Click("Upgrade Now");
		// The purchase runs against the default unpaid answer, so it ends in the same error alert.
		Assert.True(game.Printed("store: purchase com.example.tunnel.remove_ads not paid"));
		Assert.Equal("Transaction Error", game.Label("AlertTitle"));
	}

	[Fact]
	public void RestorePurchasesIsHiddenAndSaysItIsNotSupported()
	{
		Game game = new Game();
		Assert.Null(GameObject.Find("RestorePurchaseButton"));
		// The button is hidden, so its handler is called directly.
		GameObject.Find("GameGlobal").GetComponent<GameGlobal>().restorePurchaseTapped();
		Assert.True(game.Printed("warning: Restore not supported"));
	}

	[Fact]
	public void FacebookShareAndAllAppsButtonsOpenTheirPagesAndShare()
	{
		Game game = new Game();
		game.Click("FacebookButton");
		game.Click("ShareButton");
		game.Click("AllAppsButton");
		// The lines must come in the order of the clicks.
		Assert.Equal(new[]
		{
			"open url: " + PBProjectProperties.FacebookPageURL,
			"share: Check out this fun game I've been playing. " + PBProjectProperties.AppURL,
			"open url: " + PBProjectProperties.AllAppsLink,
		}, Engine.Lines.Where(l => l.StartsWith("open url:") || l.StartsWith("share:")));
	}

	[Fact]
	public void GameCircleTakesTheRunsScoreAndAchievementsAndShowsThemFromBothButtons()
	{
		Game game = new Game();
		Assert.True(GameCenterManager.isSignedIn);
		game.PlayFastestRun();
		Assert.True(game.Printed("gamecircle: achievement com.example.tunnel.fastest_run_novice 100%"));
		Assert.True(game.Printed("gamecircle: score "));
		// Past the one-second wait, so the back button is accepted.
		game.host.Run(1.1f);
		game.Click("BackToTitleButton");
		game.host.Run(2f); // past the interstitial
		game.Click("LeaderboardButton");
		Assert.True(game.Printed("  leaderboard com.example.tunnel.fastest_run: "));
		// Cleared so that the achievement check cannot match lines printed by the leaderboard
		// view.
		Engine.Lines.Clear();
		game.Click("AchievementsButton");
		Assert.True(game.Printed("  achievement com.example.tunnel.fastest_run_novice: 100% unlocked"));
	}

	[Fact]
	public void AchievementsLoadedAtTheStartTellWhetherTheyAreCompleteAndTheirProgress()
	{
		Game game = new Game();
		// Achievements are reported by index; index 4 reaches only 40%.
		GameCenterManager.ReportAchievementsProgress(2, 100f);
		GameCenterManager.ReportAchievementsProgress(4, 40f);
		game.Restart();
		Assert.True(GameCenterManager.IsAchievementComplete(2));
		Assert.False(GameCenterManager.IsAchievementComplete(4));
		// The progress loaded at the restart keeps its value.
		Assert.Equal(40f, GameCenterManager.GetAchievementProgress(4));
		Assert.False(GameCenterManager.IsAchievementComplete(0)); // never reported
		Assert.Equal(-1f, GameCenterManager.GetAchievementProgress(0));
		Assert.Equal(-1f, GameCenterManager.GetAchievementProgress(6)); // no such achievement
	}

	[Fact]
	public void AchievementProgressIsClampedTo100AndNotSentAgain()
	{
		Game game = new Game();
		// 40% is reported before the restart, so that value is loaded at the next start.
		GameCenterManager.ReportAchievementsProgress(4, 40f);
		game.Restart();
		// 30 is below the loaded 40 and is not sent; 130 is sent as 100; the second 100 is not
		// sent again, leaving exactly one line.
		GameCenterManager.ReportAchievementsProgress(4, 30f);
		GameCenterManager.ReportAchievementsProgress(4, 130f);
		GameCenterManager.ReportAchievementsProgress(4, 100f);
		Assert.Equal(new[] { "gamecircle: achievement com.example.tunnel.longest_run_novice 100%" },
			Engine.Lines.Where(l => l.StartsWith("gamecircle: achievement")));
	}

	[Fact]
	public void TheRunIsRankedOnTheTitleAndTheRankFetchedAgainAtTheNextStart()
	{
		Game game = new Game();
		game.PlayFastestRun();
		game.host.Run(1.1f);
		game.Click("BackToTitleButton");
		// The finished run is ranked by the time the title shows again.
		Assert.EndsWith("\nGlobal Rank #1", game.Label("Score1"));

		game.Restart();
		// At a new start the rank is not shown until it has been fetched, which happens within a
		// second.
		Assert.DoesNotContain("Rank", game.Label("Score1"));
		game.host.Run(1f);
		Assert.EndsWith("\nGlobal Rank #1", game.Label("Score1"));
	}

	[Fact]
	public void OnlyABetterScoreIsSentAndFastestRunCountsLowerAsBetter()
	{
		Game game = new Game();
		// Pairs of score and board index: board 0 is Fastest Run, where lower is better, so 12000
		// is not sent after 9000; board 1 is Longest Run, where 40 is not sent after 50.
		foreach (int[] report in new[] { new[] { 9000, 0 }, new[] { 12000, 0 }, new[] { 8000, 0 }, new[] { 50, 1 }, new[] { 40, 1 }, new[] { 60, 1 } })
		{
			GameCenterManager.ReportHighscore(report[0], report[1]);
			game.host.Run(0.1f);
		}
		Assert.False(game.Printed("gamecircle: score 12000 "));
		Assert.False(game.Printed("gamecircle: score 40 "));
		// 8000 ms is shown as 8.00.
		Assert.Equal("Fastest Run: 8.00\nGlobal Rank #1", game.Label("Score1"));
		Assert.Equal("Longest Run: 60\nGlobal Rank #1", game.Label("Score2"));
	}

	[Fact]
	public void OnlyARankAnswerOfThreeNumbersWithARankIsTaken()
	{
		Game game = new Game();
		// Stopping the real service makes this first report go unanswered.
		game.ranks.Stop();
		GameCenterManager.ReportHighscore(70, 1);
		game.host.Run(0.1f);
		// A one-element array, so the listener thread sees each new reply the loop writes.
		string[] answer = { string.Empty };
		PBProjectProperties.LeaderboardServerURL = Answering(answer);
		// Only the last reply is taken: one has two numbers, one has rank 0 and three are not
		// numbers; "3,70,9" gives rank #3.
		foreach (string text in new[] { "3,70", "0,70,9", "x,70,9", "3,x,9", "3,70,x", "3,70,9" })
		{
			// Each rejected reply leaves no rank stored for the board.
			Assert.False(GameCenterManager.LeaderboardRanks.ContainsKey(GameGlobal.PBLeaderboardIDs[1]));
			answer[0] = text;
			GameCenterManager.ReportHighscore(70, 1);
			game.host.Run(0.1f);
		}
		Assert.Equal("Longest Run: 70\nGlobal Rank #3", game.Label("Score2"));
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>A rank service on a free local port that answers every request with answer[0].</summary>
	static string Answering(string[] answer)
	{
		// Port 0 makes the system choose a free port; the probe is stopped so the HttpListener can
		// take that port.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		string url = "http://localhost:" + ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add(url + "/");
		listener.Start();
		// The background thread answers requests forever without keeping the test process alive.
		new Thread(() =>
		{
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				// answer[0] is read again for each request, so changes made by the test apply to
				// the next reply.
				byte[] body = Encoding.UTF8.GetBytes(answer[0]);
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
		}) { IsBackground = true }.Start();
		return url;
	}
}
