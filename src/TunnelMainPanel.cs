/*
 * Drives the title, hint, play and results screens of a tile-tapping game with three modes on top
 * of a GameTunnel. Start loads best scores and per-mode start counts from PlayerPrefs, pushes them
 * to GameCenterManager, shows the title and subscribes to GameTunnel's static game-over and bonus
 * events until OnDestroy. Mode buttons reset the tunnel and show hints for the first five starts
 * of a mode. handleGameOver updates the best score for the mode, reports scores and achievements,
 * shows results and saves. Returning to the title is blocked for a second after a game and offers
 * an interstitial once a game has been played. Update refreshes ranks, fades hints and ticks the
 * longest-run timer.
 */
using UnityEngine;
using System;

public class TunnelMainPanel : MonoBehaviour 
{

	/// <summary>
	/// Cast to int as achievement indices, so member order matters.
	/// </summary>
	public enum Achievements {
		quick_tap_novice,
		quick_tap_master,
		fastest_run_novice,
		fastest_run_master,
		longest_run_novice,
		longest_run_master
	}
	
	/// <summary>
	/// Sound indices passed to AudioManager.PlaySFX.
	/// </summary>
	public const int 	FX_DING = 0;
	public const int	FX_BANG = 1;
	public const int 	FX_WON = 2;
	public const int 	FX_TIMETICK = 3;
	public const int	FX_NEWBEST = 4;
	public const int	FX_BONUSTIMEADDED = 5;
	
	
	public UILabel mainTitleLabel;
	public UIPanel titlePanel;
	public UIPanel resultsPanel;
	public UIPanel gamePlayPanel;
	public UIPanel hintPanel;
	
	public UILabel finalScoreLabel;
	public UILabel bestScoreLabel;
	public UILabel gameOverLabel;
	public UILabel topHintLabel;
	public UILabel bottomHintLabel;
	public UILabel resultsGameTitle;
	public UILabel timeBonusEarnedLabel;
	public UILabel score1Label;
	public UILabel score2Label;
	public UILabel score3Label;
	public UIScrollView scoreScrollView;
    public GameTunnel gameTunnel;
	
	/// <summary>
	/// -1 means no best time, and lower is better. For bestSteps and bestQuickTaps, 0 means none
	/// and higher is better.
	/// </summary>
	float bestTime;
	int bestSteps;
	/// <summary>
	/// Start counts per mode: 0 fastest run, 1 longest run, 2 quick tap. The same indices are used
	/// for leaderboards.
	/// </summary>
	int[] gameStarts;
	float bestQuickTaps;
	
	bool playedOnce;
	/// <summary>
	/// Seconds after game over during which showTitlePanel is ignored.
	/// </summary>
	float tapDelay;
	
	readonly string[] longestRunHints = new string[]{"How far can you run before the timer expires?",
													"Tap the black square nearest you to advance - Don't tap the white squares!"};
	readonly string[] fastestRunHints = new string[]{"How fast can you reach the end of the tunnel?",
													"Tap the black square nearest you to advance - Don't tap the white squares!"};
	readonly string[] quickTapHints = new string[]{"How long can you last without letting too many black tiles pass?",
													"Tap the black squares before they get off the screen - Don't tap the white squares!"};
	
	bool didShowHints;
	/// <summary>
	/// Whole second last ticked in the low-time warning; -1 after a reset.
	/// </summary>
	int lastSecond;
	
	/// <summary>
	/// PlayerPrefs keys; renaming one loses its stored value.
	/// </summary>
	const string kBESTTIME = "kBT35";
	const string kBESTSTEPS = "kBS33";
	const string kGAMESTARTS = "kGS25";
	const string kQUICKTAPS = "kQQ72";
	const string kALREADYSENT = "kST31";
	
	
	void Awake()
	{
		// Check if this is an iPad or other opposite aspect ratio device
		if( Screen.dpi > 0 )
		{
			// Width divided by dpi gives the width in inches. 2048 px at 264 dpi is about 7.8
			// inches and enables landscape; 750 px at 326 dpi is about 2.3 inches and does not.
			float aspect = Screen.width / Screen.dpi;
			if( aspect > 3.7f )
			{
				Debug.Log("Landscape enabled");
				Screen.autorotateToLandscapeLeft = true;
				Screen.autorotateToLandscapeRight = true;
			}
		}
	}

	// Use this for initialization
	void Start () 
	{
		
		resultsGameTitle.text = mainTitleLabel.text = PBProjectProperties.AppTitle;
		
		bestTime = PlayerPrefs.GetFloat(kBESTTIME,-1f);
		// Leaderboard 0 stores milliseconds, leaderboard 1 raw steps and leaderboard 2 hundredths
		// of a second.
		if( bestTime > 0 )	{ GameCenterManager.SetBestLocal((long)(bestTime * 1000), 0); }
		
		bestSteps = PlayerPrefs.GetInt(kBESTSTEPS,0);
		if( bestSteps > 0 ) { GameCenterManager.SetBestLocal(bestSteps, 1); }
		
		gameStarts = new int[5];
		int[] intList = PBInfo.ArrayFromString<int>( PlayerPrefs.GetString(kGAMESTARTS,string.Empty), ';' );
		// Slots not covered by the stored list stay 0. CopyTo throws if the stored list has more
		// than five entries.
		intList.CopyTo(gameStarts,0);
		
		bestQuickTaps = PlayerPrefs.GetFloat(kQUICKTAPS,0f);
		if( bestQuickTaps > 0 ) { GameCenterManager.SetBestLocal((long)(bestQuickTaps * 100), 2); }
		
		
		tapDelay = 0f;
		
		// The key is written before reporting, so this one-time report of bests for modes already
		// played never repeats.
		if( !PlayerPrefs.HasKey(kALREADYSENT) )
		{
			PlayerPrefs.SetInt(kALREADYSENT,1);
			PlayerPrefs.Save();
			
			if( gameStarts[0] > 0 && bestTime > 0 ) { GameCenterManager.ReportHighscore((long)(bestTime * 1000), 0); }
			if( gameStarts[1] > 0 && bestSteps > 0 ) { GameCenterManager.ReportHighscore(bestSteps, 1); }
			if( gameStarts[2] > 0 && bestQuickTaps > 0 ) { GameCenterManager.ReportHighscore((long)(bestQuickTaps * 100), 2); }	
		}
		
		showTitlePanel();
	
		GameTunnel.handleGameOver += handleGameOver;
		GameTunnel.handleBonusTime += handleBonusTime;
		
		MusicManager.PlayMusic(0,0.25f);
	}
	
	void OnDestroy()
	{
		GameTunnel.handleGameOver -= handleGameOver;
		GameTunnel.handleBonusTime -= handleBonusTime;
	}
	
	public void	updateBestScorePanel()
	{
		long val = -1;
		float timeVal;
		
		// get updated data from game center
		if( GameCenterManager.LeaderboardRanks.TryGetValue(GameGlobal.PBLeaderboardIDs[0]+GameCenterManager.ScoreKey,out val) )
		{
			timeVal = val/1000f;
			if( bestTime == -1 || bestTime > timeVal )
			{
				bestTime = timeVal;
			} 
		}
		if( GameCenterManager.LeaderboardRanks.TryGetValue(GameGlobal.PBLeaderboardIDs[1]+GameCenterManager.ScoreKey,out val) )
		{
			if( val > bestSteps )
			{
				bestSteps = (int)val;
			}
		}
		if( GameCenterManager.LeaderboardRanks.TryGetValue(GameGlobal.PBLeaderboardIDs[2]+GameCenterManager.ScoreKey,out val) )
		{
			timeVal = val/100f;
			if( timeVal > bestQuickTaps )
			{
				bestQuickTaps = timeVal;
			}
		}
		
		score1Label.text = "Fastest Run: " + (bestTime > 0 ? bestTime.ToString("N2") : "-.--");
		long rank = -1;
		score2Label.text = "Longest Run: " + bestSteps.ToString("N0");
		score3Label.text = "Quick Tap Time: " + bestQuickTaps.ToString("N2");
		
		
		if( GameCenterManager.LeaderboardRanks.TryGetValue(GameGlobal.PBLeaderboardIDs[0],out rank) )
		{
			score1Label.text += "\nGlobal Rank #"+ rank.ToString("N0");
		}
		if( GameCenterManager.LeaderboardRanks.TryGetValue(GameGlobal.PBLeaderboardIDs[1],out rank) )
		{
			score2Label.text += "\nGlobal Rank #"+ rank.ToString("N0");
		}
		if( GameCenterManager.LeaderboardRanks.TryGetValue(GameGlobal.PBLeaderboardIDs[2],out rank) )
		{
			score3Label.text += "\nGlobal Rank #"+ rank.ToString("N0");
		}
		
	}
	
	public void showTitlePanel()
	{
		// Keeps the tap that ended a game from also skipping the results.
		if( tapDelay > 0f )
		{
			return;
		}
		
		// Before any game is played the interstitial timer is reset each time instead.
		if( playedOnce )
		{
			AdManager.showInterstitial(); 
		}
		else 
		{
			AdManager.resetInterstitialTime();
		}
		
		hideAllPanels();
		titlePanel.gameObject.SetActive(true);
		// The title page runs the tunnel in demo mode as a backdrop.
		gameTunnel.gameMode = GameTunnel.GameMode.TitlePage;
		gameTunnel.resetTunnel();
		gameTunnel.infiniteMode = true;
		gameTunnel.demoMode = true;
		
		updateBestScorePanel();
		
		// Fade tweens left from the previous hints are removed so the labels are fully opaque
		// again.
		TweenAlpha t = topHintLabel.GetComponent<TweenAlpha>();
		if( t != null ) { Destroy(t); }
		t = bottomHintLabel.GetComponent<TweenAlpha>();
		if( t != null ) { Destroy(t); }
		topHintLabel.alpha = 1f;
		bottomHintLabel.alpha = 1f;
		didShowHints = false;
		
		lastSecond = -1;
		gameTunnel.timeLabel.color = Color.white;
	}
	
	
	void handleGameOver()
	{

		playedOnce = true;
		tapDelay = 1f;
		
		string betterString = string.Empty;
		string completeString = string.Empty;
		
		// levelFailed false means the game ended by its own rules, not by a white-tile tap.
		if( !gameTunnel.levelFailed )
		{
			if( gameTunnel.quickTapMode ) { gameOverLabel.text = "No Lives Left"; }
			else 						{ gameOverLabel.text = "Run Completed"; }
			AudioManager.PlaySFX(FX_WON,0.5f);
		}
		else 
		{
			AudioManager.PlaySFX(FX_BANG,0.75f);
			gameOverLabel.text = "Tapped White Tile!";
			if( gameTunnel.gameMode == GameTunnel.GameMode.FastestRun) 
			{
				gameOverLabel.text += "\nIncomplete Run";
				completeString = "[C0C0C0]";
			}
		}
		
		if( gameTunnel.gameMode == GameTunnel.GameMode.FastestRun )
		{
			// The first completed run seeds the best as time + 10 so the check below marks it new.
			// A first run of 20.3 sets 30.3, then 20.3 replaces it as *NEW*.
			if( bestTime <= 0 && !gameTunnel.levelFailed )
			{
				bestTime = gameTunnel.gameTime + 10f;
			}
			if( gameTunnel.gameTime < bestTime && !gameTunnel.levelFailed )
			{
				bestTime = gameTunnel.gameTime;
				betterString = "[FF0000]*NEW*[-] ";
				AudioManager.PlaySFX(FX_NEWBEST,0.75f);
			}
			if( gameTunnel.levelFailed )
			{
				finalScoreLabel.text = "Failed to Finish";
			}
			else
			{
				GameCenterManager.ReportAchievementsProgress((int)Achievements.fastest_run_novice,100f);
				if( gameTunnel.gameTime < 15 )
				{
					GameCenterManager.ReportAchievementsProgress((int)Achievements.fastest_run_master,100f);
				}
				finalScoreLabel.text = completeString+"Time Completed:\n"+gameTunnel.gameTime.ToString("N2");
				// Reported in milliseconds, matching the scale used in Start.
				GameCenterManager.ReportHighscore((int)(1000 * gameTunnel.gameTime),0);
			}
			if( bestTime <= 0 )
			{
				bestScoreLabel.text = "No Best Time";
			}
			else
			{
				bestScoreLabel.text = betterString+"Best:\n"+bestTime.ToString("N2");
			}
		}
		else if( gameTunnel.gameMode == GameTunnel.GameMode.LongestRun )
		{
			if( gameTunnel.steppedTiles > bestSteps )
			{
				bestSteps = gameTunnel.steppedTiles;
				betterString = "[FF0000]*NEW*[-] ";
				AudioManager.PlaySFX(FX_NEWBEST,0.75f);
			}
			// Steps are reported after every longest run, with achievements at 10 and 60 steps.
			GameCenterManager.ReportHighscore(gameTunnel.steppedTiles,1);
			if( gameTunnel.steppedTiles >= 10)
			{
				GameCenterManager.ReportAchievementsProgress((int)Achievements.longest_run_novice,100f);
			}
			if( gameTunnel.steppedTiles >=60 )
			{
				GameCenterManager.ReportAchievementsProgress((int)Achievements.longest_run_master,100f);
			}
			
			finalScoreLabel.text = completeString+"Steps Completed:\n"+gameTunnel.steppedTiles.ToString("N0");
			bestScoreLabel.text = betterString+"Best:\n"+bestSteps.ToString("N0");
		}
		else if ( gameTunnel.gameMode == GameTunnel.GameMode.QuickTaps )
		{
			if( gameTunnel.gameTime > bestQuickTaps )
			{
				bestQuickTaps = gameTunnel.gameTime;
				betterString = "[FF0000]*NEW*[-] ";
				AudioManager.PlaySFX(FX_NEWBEST,0.75f);
			}
			
			// Quick-tap time is reported in hundredths.
			GameCenterManager.ReportHighscore((long)(gameTunnel.gameTime * 100),2);
			if( gameTunnel.gameTime >= 10f )
			{
				GameCenterManager.ReportAchievementsProgress((int)Achievements.quick_tap_novice, 100f);
			}
			if( gameTunnel.gameTime >= 35f )
			{
				GameCenterManager.ReportAchievementsProgress((int)Achievements.quick_tap_master,100f);
			}
			
			finalScoreLabel.text = completeString+"Tap Time:\n"+gameTunnel.gameTime.ToString("N2");
			bestScoreLabel.text = betterString+"Best:\n"+bestQuickTaps.ToString("N2");
		}
		
		
		showResultPanel();
		
		// All three bests and the start counts are saved after every game, whatever the mode.
		PlayerPrefs.SetFloat(kBESTTIME,bestTime);
		PlayerPrefs.SetInt(kBESTSTEPS,bestSteps);
		PlayerPrefs.SetFloat(kQUICKTAPS,bestQuickTaps);
		PlayerPrefs.SetString(kGAMESTARTS,PBInfo.StringFromArray<int>(gameStarts, ';'));
		PlayerPrefs.Save();
	}
	
	public void handleBonusTime(float t)
	{
		if( gameTunnel.quickTapMode )
		{
			timeBonusEarnedLabel.text = "Bonus Life Added!";	
		}
		else
		{
			timeBonusEarnedLabel.text = "Time Bonus Earned!";
		}
		// Starts at 5x and tweens to 0.01 over 0.5 s, then hideObject hides it.
		timeBonusEarnedLabel.transform.localScale = new Vector3(5f,5f,1f);
		TweenScale scaleTween = TweenScale.Begin(timeBonusEarnedLabel.gameObject,0.5f,0.01f*Vector3.one); 
		scaleTween.AddOnFinished( hideObject );
		timeBonusEarnedLabel.gameObject.SetActive(true);
	}
	
	void hideObject()
	{
		timeBonusEarnedLabel.gameObject.SetActive(false);
	}
	
	public void showResultPanel()
	{
		hideAllPanels();
		resultsPanel.gameObject.SetActive(true);
		gameTunnel.gameMode = GameTunnel.GameMode.ResultsPage;
	}
	
	void showGamePlayPanel()
	{
		hideAllPanels();
		gamePlayPanel.gameObject.SetActive(true);
	}
	
	void hideAllPanels()
	{
		gamePlayPanel.gameObject.SetActive(false);
		titlePanel.gameObject.SetActive(false);
		resultsPanel.gameObject.SetActive(false);
		hintPanel.gameObject.SetActive(false);
		timeBonusEarnedLabel.gameObject.SetActive(false);
	}
	
	public void longestRunTapped()
	{
		showGamePlayPanel();
		gameTunnel.gameMode = GameTunnel.GameMode.LongestRun;
		gameTunnel.resetTunnel();
		gameTunnel.infiniteMode = true;
		gameTunnel.demoMode = false;
		
		// Counts 0 to 4 get hints; the increment after the check makes five hinted starts.
		if( gameStarts[1] < 5 )
		{
			setHintText(longestRunHints);
		}
		gameStarts[1]++;
	}
	
	public void fastestRunTapped()
	{
		showGamePlayPanel();
		gameTunnel.gameMode = GameTunnel.GameMode.FastestRun;
		gameTunnel.resetTunnel();
		gameTunnel.infiniteMode = false;
		gameTunnel.demoMode = false;
		
		if( gameStarts[0] < 5 )
		{
			setHintText(fastestRunHints);
		}
		gameStarts[0]++;
	}
	
	public void quickTapTapped()
	{
		showGamePlayPanel();
		gameTunnel.gameMode = GameTunnel.GameMode.QuickTaps;
		gameTunnel.resetTunnel();
		gameTunnel.infiniteMode = true;
		gameTunnel.demoMode = false;
		gameTunnel.quickTapMode = true;
		
		
		if( gameStarts[2] < 5 )
		{
			setHintText(quickTapHints);
		}
		gameStarts[2]++;
		
	}
	
	public void setHintText( string[] texts )
	{
		// Expects at least two strings: top hint, then bottom hint.
		topHintLabel.text = texts[0];
		bottomHintLabel.text = texts[1];
		hintPanel.gameObject.SetActive(true);
		didShowHints = true;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if( gameTunnel.gameMode == GameTunnel.GameMode.TitlePage )
		{
			// Ranks are refreshed only on the title page; clearing the flag means one refresh per
			// update.
			if( GameCenterManager.LeaderboardRanksUpdated )
			{
				GameCenterManager.LeaderboardRanksUpdated = false;
				updateBestScorePanel();
			}
		}
		
		if( tapDelay > 0f )
		{
			tapDelay -= Time.deltaTime; 
			if( tapDelay < 0f )
			{
				tapDelay = 0;
			}
		}
		
		// On the first tap after hints show, both fade to 0 over 1 second.
		if( didShowHints && gameTunnel.didTap )
		{
			didShowHints = false;
			TweenAlpha.Begin(topHintLabel.gameObject,1f,0f);
			TweenAlpha.Begin(bottomHintLabel.gameObject,1f,0f);
		}
		
		if( gameTunnel.gameMode == GameTunnel.GameMode.LongestRun )
		{
			// Bonus time is paid into the clock at 0.5 s per frame, so a bonus of 3 takes six
			// frames. The label turns white again once the time reaches 10.
			if( gameTunnel.bonusTimeAdd > 0 )
			{
				gameTunnel.gameTime += 0.5f;
				gameTunnel.bonusTimeAdd -= 0.5f;
				if( gameTunnel.gameTime >= 10f )
				{
					gameTunnel.timeLabel.color = Color.white;
				}
			} 
			// Below 10 seconds, each new whole second ticks once: 9.7 ticks at 9, 9.2 stays silent
			// and 8.9 ticks at 8.
			if( gameTunnel.gameTime < 10f && lastSecond != (int)gameTunnel.gameTime )
			{
				lastSecond = (int)gameTunnel.gameTime;
				AudioManager.PlaySFX(FX_TIMETICK,0.4f);
				gameTunnel.timeLabel.color = Color.red;
			}
		}
	}
}
