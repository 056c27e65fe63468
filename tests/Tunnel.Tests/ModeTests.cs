/*
 * Plays the title page, the three modes and the results page through the host's scene. Each test
 * builds a fresh Game, clicks buttons by name, taps tiles through Host and moves time on with
 * host.Run. It then reads UILabel texts, the tile list, GameTunnel fields and the lines printed to
 * Engine.Lines. A change in Host.Tiles().Last() is read as the nearest row moving on. Tests run
 * one at a time because PlayerPrefs, Engine.Lines and the scene are shared static state.
 */
using System.Linq;
using System.Net.Http;
using UnityEngine;
using Xunit;

/// <summary>The title page, the three modes and the results page, played through the host's scene.</summary>
public class ModeTests
{
	/// <summary>
	/// Takes the first GameTunnel found, so the scene must hold exactly one for the fields read to
	/// be the running game's.
	/// </summary>
	static GameTunnel Tunnel() { return (GameTunnel)Object.FindObjectsOfType(typeof(GameTunnel))[0]; }

	/// <summary>
	/// Blocks on the request so the test can call the rank service directly and compare its reply.
	/// </summary>
	static string Get(string url) { return new HttpClient().GetStringAsync(url).Result; }

	/// <summary>Taps each black tile of the nearest row as it comes; returns how long the last whole step took.</summary>
	static float KeepTapping(Game game, float seconds)
	{
		// A stepStart of -1 means no row change has been seen yet, so the first change records a
		// step time of 0.
		float stepStart = -1f, lastStep = 0f;
		MonoBehaviour nearest = Host.Tiles().Last();
		// t grows by one FrameTime each pass, whether the pass tapped or only ran a frame.
		for (float t = 0f; t < seconds; t += Host.FrameTime)
		{
			int tile = Host.BlackTile();
			if (tile >= 0) { game.host.Tap(0, tile); } else { game.host.Run(Host.FrameTime); }
			// A different last tile means the nearest row has moved on, which counts as one step.
			if (Host.Tiles().Last() != nearest)
			{
				nearest = Host.Tiles().Last();
				// For example, row changes at t = 1.0 and t = 1.81 give lastStep = 0.81; the
				// result stays 0 when fewer than two changes are seen.
				lastStep = stepStart < 0f ? 0f : t - stepStart;
				stepStart = t;
			}
		}
		return lastStep;
	}

	[Fact]
	public void TitlePageRunsTheDemoAndShowsTheTitleTheBestScoresAndTheGlobalRank()
	{
		Game game = new Game();
		// On the title page the demo moves the rows by itself, so the nearest row must change
		// within half a second.
		MonoBehaviour nearest = Host.Tiles().Last();
		game.host.Run(0.5f);
		Assert.NotSame(nearest, Host.Tiles().Last());
		Assert.Equal(PBProjectProperties.AppTitle, game.Label("MainTitle"));
		Assert.Equal("Fastest Run: -.--", game.Label("Score1"));
		Assert.Equal("Longest Run: 0", game.Label("Score2"));
		Assert.Equal("Quick Tap Time: 0.00", game.Label("Score3"));
		Assert.True(game.Printed("music: theme"));

		// The rank service knows a better Fastest Run of this player than the phone does.
		PlayerPrefs.SetFloat("kBT35", 9.5f);
		// Saved so that the restarted scene reads 9.5 as the phone's own best.
		PlayerPrefs.Save();
		// Reports 8000 for the Fastest Run board straight to the rank service; the title then
		// shows 8.00, the better value for a mode where lower is better.
		Get(PBInfo.LeaderboardReportURL(GameGlobal.PBLeaderboardIDs[0], 8000, true));
		game.Restart();
		game.host.Run(1f);
		Assert.Equal("Fastest Run: 8.00\nGlobal Rank #1", game.Label("Score1"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void FastestRunShowsHintsThenReportsTheNewBestAndTheAchievements()
	{
		Game game = new Game();
		game.Click("FastestRunButton");
		Assert.Equal("How fast can you reach the end of the tunnel?", game.Label("TopHint"));
		for (int step = 0; step < GameTunnel.TunnelLength; step++)
		{
			game.TapBlack();
		}
		// Read after the last step, so it is the run's finishing time.
		float time = Tunnel().gameTime;
		Assert.Equal("[FF0000]*NEW*[-] Best:\n" + time.ToString("N2"), game.Label("BestScoreLabel"));
		// The score is sent in whole milliseconds: a time of 7.345 gives 7345.
		Assert.True(game.Printed("gamecircle: score " + (int)(1000 * time) + " on com.example.tunnel.fastest_run"));
		Assert.True(game.Printed("gamecircle: achievement com.example.tunnel.fastest_run_novice 100%"));
		Assert.True(game.Printed("gamecircle: achievement com.example.tunnel.fastest_run_master 100%"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void WhiteTileTappedAfterTheFirstTapEndsTheRunUnfinished()
	{
		Game game = new Game();
		game.Click("FastestRunButton");
		// The first tap is forgiven, so a black tap comes first to make the white tap count.
		game.TapBlack();
		game.TapWhite();
		Assert.Equal("Tapped White Tile!\nIncomplete Run", game.Label("GameOverLabel"));
		Assert.Equal("Failed to Finish", game.Label("FinalScoreLabel"));
		Assert.Equal("No Best Time", game.Label("BestScoreLabel"));
		Assert.True(game.Printed("sound: bang"));
		Assert.False(game.Printed("gamecircle: score"));
	}

	[Fact]
	public void LongestRunCountsDownFromTheFirstTapAndReportsTheStepsWhenTimeIsUp()
	{
		Game game = new Game();
		game.Click("LongestRunButton");
		// The clock does not run before the first tap, so 2 s later it still reads 30.00.
		game.host.Run(2f);
		Assert.Equal("Time:  30.00", game.Label("TimeLabel"));
		for (int step = 0; step < 60; step++)
		{
			game.TapBlack();
		}
		Assert.Equal("Step: 60", game.Label("InfoLabel"));
		// Long enough for the clock to reach zero however much time the 60 taps used.
		game.host.Run(30f);
		Assert.Equal("Steps Completed:\n60", game.Label("FinalScoreLabel"));
		Assert.Equal("[FF0000]*NEW*[-] Best:\n60", game.Label("BestScoreLabel"));
		Assert.True(game.Printed("gamecircle: score 60 on com.example.tunnel.longest_run"));
		Assert.True(game.Printed("gamecircle: achievement com.example.tunnel.longest_run_novice 100%"));
		Assert.True(game.Printed("gamecircle: achievement com.example.tunnel.longest_run_master 100%"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void QuickTapsCostsALifeForEachBlackTileLeftUntappedUntilNoneAreLeft()
	{
		Game game = new Game();
		game.Click("QuickTapsButton");
		Assert.Equal("Lives: 3", game.Label("InfoLabel"));
		int tile = Host.BlackTile();
		// Tapped without running any time, so the tile's state can be read straight after the tap.
		game.host.Tap(0, tile);
		// The tile list ends with the nearest row of 8, so Count - 8 + tile is that row's tile:
		// with 120 tiles and tile 3 this gives index 115.
		Assert.Equal(GameTileType.TappedTile, Host.TileType(Host.Tiles()[Host.Tiles().Count - 8 + tile]));
		// Taps past the 10 s mark; afterwards no taps are made, so untapped black tiles begin to
		// cost lives.
		KeepTapping(game, 10.5f);
		game.host.Run(1.25f);
		Assert.Equal("Lives: 3", game.Label("InfoLabel"));
		game.host.Run(2f);
		Assert.Equal("No Lives Left", game.Label("GameOverLabel"));
		float time = Tunnel().gameTime;
		Assert.Equal("Tap Time:\n" + time.ToString("N2"), game.Label("FinalScoreLabel"));
		Assert.Equal("[FF0000]*NEW*[-] Best:\n" + time.ToString("N2"), game.Label("BestScoreLabel"));
		// Quick Taps scores are sent in hundredths of a second, truncated: 12.345 s gives 1234.
		Assert.True(game.Printed("gamecircle: score " + (long)(time * 100) + " on com.example.tunnel.quick_taps"));
		Assert.True(game.Printed("gamecircle: achievement com.example.tunnel.quick_tap_novice 100%"));
		Assert.False(game.Printed("quick_tap_master"));
	}

	[Fact]
	public void ResultsGoBackToTheTitleOnlyAfterASecondWithAnInterstitialAndTheNewBest()
	{
		Game game = new Game();
		game.Click("LongestRunButton");
		game.host.Run(4f);
		game.TapBlack();
		game.TapWhite();
		// Clicked before a second has passed, so the results page must still be showing.
		game.Click("BackToTitleButton");
		Assert.Equal("Tapped White Tile!", game.Label("GameOverLabel"));
		game.host.Run(1f);
		game.Click("BackToTitleButton");
		Assert.True(game.Printed("ads: AdMob interstitial shown"));
		Assert.Equal("Longest Run: 1\nGlobal Rank #1", game.Label("Score2"));
	}

	[Fact]
	public void BestScoresAndStartCountsAreKeptForTheNextStartAndHintsStopAfterFiveStarts()
	{
		Game game = new Game();
		for (int start = 0; start < 5; start++)
		{
			game.Click("LongestRunButton");
			Assert.Equal("How far can you run before the timer expires?", game.Label("TopHint"));
			game.FailAndGoBack();
			game.host.Run(2f);
			// A restart halfway through checks that the start count survives the app closing.
			if (start == 2)
			{
				game.Restart();
			}
		}
		game.Restart();
		Assert.StartsWith("Longest Run: 1", game.Label("Score2"));
		game.Click("LongestRunButton");
		// After five Longest Run starts its hint is no longer shown.
		Assert.DoesNotContain("TopHint:", game.host.Show());
		game.FailAndGoBack();
		game.host.Run(2f);
		game.Click("QuickTapsButton");
		// Quick Taps has not reached five starts, so its hint still shows: starts are counted per
		// mode.
		Assert.Contains("TopHint:", game.host.Show());
	}

	[Fact]
	public void OldBestsOfAnEarlierVersionAreReportedOnceForModesThatWerePlayed()
	{
		Game game = new Game();
		// Clears what the first start wrote, so only the old-version keys below are present.
		PlayerPrefs.DeleteAll();
		PlayerPrefs.SetFloat("kBT35", 12.5f);
		PlayerPrefs.SetInt("kBS33", 40);
		PlayerPrefs.SetFloat("kQQ72", 20.5f);
		PlayerPrefs.SetString("kGS25", "2;0;3");
		PlayerPrefs.Save();
		game.Restart();
		Assert.Equal("Fastest Run: 12.50\nGlobal Rank #1", game.Label("Score1"));
		Assert.Equal("Longest Run: 40", game.Label("Score2"));
		// Only Fastest Run and Quick Taps show a rank, so the old Longest Run best of 40 was not
		// reported.
		Assert.Equal("Quick Tap Time: 20.50\nGlobal Rank #1", game.Label("Score3"));

		// A changed old best after the restart must not be sent again: the service still holds
		// 12500, which is 12.5 s in milliseconds.
		PlayerPrefs.SetFloat("kBT35", 11f);
		PlayerPrefs.Save();
		game.Restart();
		Assert.Equal("1,12500,1", Get(PBInfo.LeaderboardFetchRankURL(GameGlobal.PBLeaderboardIDs[0], true)));
	}

	[Fact]
	public void FastestRunStopsRecyclingRowsAfterStep20AndEndsAtStep35()
	{
		Game game = new Game();
		game.Click("FastestRunButton");
		for (int step = 1; step < GameTunnel.TunnelLength; step++)
		{
			game.TapBlack();
			// 120 tiles, 15 rows of 8, stay until step 20; then each step removes a row, so step
			// 25 leaves 120 - 8 * 5 = 80.
			Assert.Equal(step <= 20 ? 120 : 120 - 8 * (step - 20), Host.Tiles().Count);
		}
		Assert.Equal("Step: 34", game.Label("InfoLabel"));
		// Waiting 6 s before the last tap makes the run too slow for the master achievement.
		game.host.Run(6f);
		game.TapBlack();
		Assert.Equal(8, Host.Tiles().Count);
		Assert.Equal("Run Completed", game.Label("GameOverLabel"));
		Assert.True(game.Printed("fastest_run_novice 100%"));
		Assert.False(game.Printed("fastest_run_master"));
		// Fastest Run never adds bonus time.
		Assert.False(game.Printed("sound: bonustimeadded"));
	}

	[Fact]
	public void LongestRunTicksRedUnderTenSecondsAndAddsFiveSecondsEveryTwentySteps()
	{
		Game game = new Game();
		game.Click("LongestRunButton");
		game.TapBlack();
		// 19 s of the 30 s pass here, so the taps that follow take the clock below 10 s and turn
		// it red.
		game.host.Run(19f);
		// Stops one short of BonusStepCount, so the tap at the next check is the one that earns
		// the bonus.
		for (int step = 2; step < GameTunnel.BonusStepCount; step++)
		{
			game.TapBlack();
		}
		GameTunnel tunnel = Tunnel();
		float before = tunnel.gameTime;
		Assert.Equal(Color.red, tunnel.timeLabel.color);
		Assert.True(game.Printed("sound: timetick"));
		game.TapBlack();
		// The bonus adds 5 s, and the assertion expects the tapped step to use 16 frames of clock;
		// it compares to 3 decimal places.
		Assert.Equal(before + 5f - 16 * Host.FrameTime, tunnel.gameTime, 3);
		Assert.Equal(Color.white, tunnel.timeLabel.color);
		Assert.Equal("Time Bonus Earned!", game.Label("TimeBonusLabel"));
		game.host.Run(0.5f);
		Assert.DoesNotContain("TimeBonusLabel", game.host.Show());
	}

	[Fact]
	public void QuickTapsAddsALifeAndSpeedsTheRowsUpEveryTenSeconds()
	{
		Game game = new Game();
		game.Click("QuickTapsButton");
		// Before the 10 s mark a step takes about 0.81 s, both just before the mark and just after
		// it.
		Assert.InRange(KeepTapping(game, 9.5f), 0.8f, 0.82f);
		Assert.InRange(KeepTapping(game, 1f), 0.8f, 0.82f);
		Assert.Equal("Lives: 4", game.Label("InfoLabel"));
		Assert.Equal("Bonus Life Added!", game.Label("TimeBonusLabel"));
		Assert.True(game.Printed("sound: bonustimeadded"));
		// After the bonus the rows come faster, at about 0.65 s a step.
		Assert.InRange(KeepTapping(game, 2f), 0.64f, 0.66f);
	}

	[Fact]
	public void TheFirstTapIsForgiven()
	{
		// A white tile as the very first tap starts the clock but does not end the run.
		Game game = new Game();
		game.Click("FastestRunButton");
		// A white tile as the first tap.
		game.TapWhite();
		game.host.Run(0.5f);
		Assert.NotEqual("Time:   0.00", game.Label("TimeLabel"));
		game.TapBlack();
		Assert.Equal("Step: 1", game.Label("InfoLabel"));

		// In Quick Taps a first tap on a farther row greys the black tiles nearer than it: they cost no life.
		game = new Game();
		game.Click("QuickTapsButton");
		// Row 0 is the nearest; this first tap is on the third row.
		game.host.Tap(2, Host.BlackTile(2));
		Assert.Equal(-1, Host.BlackTile(0));
		Assert.Equal(-1, Host.BlackTile(1));
		// 2.4 s is enough for the two greyed rows to pass the end without costing a life.
		game.host.Run(2.4f);
		Assert.Equal("Lives: 3", game.Label("InfoLabel"));
	}
}
