/*
 * Tests the game's components through the simulated frame loop. Most tests start a full Game and
 * drive it with clicks, taps and elapsed time through its Host. The rest call Engine.Restart,
 * build a few GameObjects by hand and step frames directly. Those hand-built objects are created
 * inactive, given their fields, and only then activated, so their scripts run only with those
 * values in place. Most tests end by asserting that Engine.Exceptions stayed empty.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ComponentTests
{
	/// <summary>
	/// Rows are counted back from the end of Host.Tiles in groups of eight. With 40 tiles, row 0
	/// tile 3 is index 40 − 8 + 3 = 35, and row 1 tile 3 is index 27. The helper returns the colour
	/// of that tile's first material.
	/// </summary>
	static Color Tile(int row, int tile) { return Host.Tiles()[Host.Tiles().Count - 8 * (row + 1) + tile].renderer.material.color; }

	[Fact]
	public void SoundAndMusicSwitchesAreSavedAndRestoredAndOnlyATouchClicks()
	{
		Game game = new Game();
		game.Click("SoundToggle");
		game.Click("MusicToggle");
		// Turning the music switch off pauses the theme, and the test sees this in the printed
		// output.
		Assert.True(game.Printed("music paused: theme"));
		game.Restart();
		UIToggle sound = GameObject.Find("SoundToggle").GetComponent<UIToggle>();
		// After the restart both switches read false, so both choices were stored and read back.
		Assert.False(sound.value || GameObject.Find("MusicToggle").GetComponent<UIToggle>().value);
		Assert.False(game.Printed("music: theme"));
		// Setting the value from code must not play the click sound.
		sound.value = true;
		Assert.False(game.Printed("sound: ding"));
		// Two clicks turn the switch off and then on again, and only these clicks are expected to
		// print the ding.
		game.Click("SoundToggle");
		game.Click("SoundToggle");
		Assert.True(game.Printed("sound: ding"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AColourThemeRecoloursTheTilesAndIsRestoredUnlessItsIndexIsGone()
	{
		Game game = new Game();
		game.Click("T2");
		Color white = new Color(0.8f, 0.9f, 1f), black = new Color(0f, 0.2f, 0.5f);
		// Theme T2 colours the black tile of the front row with this dark blue, and its white
		// tiles with the light blue checked after the restart.
		Assert.Equal(black, Tile(0, Host.BlackTile()));
		game.Restart();
		Assert.True(GameObject.Find("T2").GetComponent<UIToggle>().value);
		Assert.Equal(white, Tile(0, (Host.BlackTile() + 1) % 8));
		Assert.Equal(black, Tile(0, Host.BlackTile()));
		// An index of 3 is stored under kSS1996. After the next restart T1 is selected, the
		// fallback the test's name gives for an index that no longer exists.
		PlayerPrefs.SetInt("kSS1996", 3);
		PlayerPrefs.Save();
		game.Restart();
		Assert.True(GameObject.Find("T1").GetComponent<UIToggle>().value);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ATurnedScreenRefitsTheTunnelViewSquareAndCentredBelowTheAdBand()
	{
		Game game = new Game();
		try
		{
			// Landscape 1920×1080. Viewport rects are fractions of the screen, with y measured
			// from the bottom.
			game.host.SetScreen(1920, 1080);
			game.host.Run(0.25f);
			Rect view = GameObject.Find("TunnelCamera").GetComponent<Camera>().rect, main = Camera.main.rect;
			// The band is the ad height as a fraction of the 1080-pixel screen height. The ad
			// camera starts at 1 − band, and the main camera fills the height below it.
			float band = AdManager.adHeight / 1080f;
			Assert.Equal(1f - band, GameObject.Find("_AdManager").GetComponent<Camera>().rect.y, 4);
			Assert.Equal(1f - band, main.height, 4);
			// Equal widths and heights in pixels mean a square view. For example, a height of 0.5
			// needs a width of 0.5 × 1080 / 1920 = 0.28125.
			Assert.Equal(view.width * 1920f, view.height * 1080f, 2);
			Assert.Equal(0.5f, view.x + view.width / 2, 4);
			// The vertical centre sits halfway up the area below the band, which runs from 0 to
			// main.height.
			Assert.Equal(main.height / 2, view.y + view.height / 2, 4);

			// a reloaded scene's second GameGlobal, unloaded again
			GameObject second = new GameObject("SecondGlobal");
			second.AddComponent<GameGlobal>();
			game.host.Run(0.1f);
			Object.Destroy(second);
			game.host.Run(0.1f);
			// Destroying the second GameGlobal must leave a GameGlobal handler subscribed to the
			// orientation event.
			Assert.Contains(PBInfo.onOrientationChanged.GetInvocationList(), d => d.Method.DeclaringType == typeof(GameGlobal));

			PlayerPrefs.SetInt(GameGlobal.kHAS_ADS, 1);
			PlayerPrefs.Save();
			game.Restart();
			view = GameObject.Find("TunnelCamera").GetComponent<Camera>().rect;
			// With kHAS_ADS stored as 1, the view uses the full height. Its width is 0.5625 × 1920
			// = 1080 pixels, matching the height of 1 × 1080, and 0.21875 + 0.5625 / 2 = 0.5 keeps
			// it centred.
			Assert.Equal(new Rect(0.21875f, 0f, 0.5625f, 1f), view);
		}
		finally
		{
			// Restores the portrait size in a finally block, so later tests see the usual screen
			// even if an assertion fails.
			game.host.SetScreen(1080, 1920);
		}
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AlertBoxReportsLeftZeroRightOneAndLaysOutOneButtonOrADelay()
	{
		Game game = new Game();
		int result = -1;
		AlertBoxDialog.ShowAlertBox(null, "Title", "Text", "No", "Yes", true, r => result = r);
		game.host.Run(0.1f);
		Assert.Equal("Title", game.Label("AlertTitle"));
		game.Click("RightButton");
		// The right button answers 1 and the left button 0. Once a dialog is answered, none is
		// left in the scene.
		Assert.Equal(1, result);
		AlertBoxDialog.ShowAlertBox(null, "Title", "Text", "No", "Yes", true, r => result = r);
		game.Click("LeftButton");
		Assert.Equal(0, result);
		Assert.Empty(Object.FindObjectsOfType(typeof(AlertBoxDialog)));

		AlertBoxDialog one = AlertBoxDialog.ShowAlertBox(null, "Title", "Text", "OK", null);
		// With a null right label, the single button is centred at x = 0 and no right button is
		// made.
		Assert.Equal(0f, GameObject.Find("LeftButton").transform.localPosition.x);
		Assert.Null(GameObject.Find("RightButton"));
		Object.Destroy(one.gameObject);
		// The final argument delays the buttons. They are absent after 0.9 s and present after 1.1
		// s.
		AlertBoxDialog.ShowAlertBox(null, "Title", "Text", "No", "Yes", true, null, 1f);
		game.host.Run(0.9f);
		Assert.Null(GameObject.Find("LeftButton"));
		game.host.Run(0.2f);
		Assert.NotNull(GameObject.Find("LeftButton"));
		Assert.NotNull(GameObject.Find("RightButton"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void GUIAlertShowsOneAtATimeBlocksTouchesAndAnswersAfterAFifthOfASecond()
	{
		Game game = new Game();
		int result = -1;
		Assert.True(GUIAlertDialog.ShowAlertDialog("Quit?", "Really?", "No", "Yes", r => result = r));
		// While a dialog is showing, another request is refused and returns false.
		Assert.False(GUIAlertDialog.ShowAlertDialog("Other", "Text", "OK"));
		game.host.Run(0.1f);
		Assert.Contains("dialog: Quit? Really? [No] [Yes]", game.host.Show());
		// Host.Click returns a non-empty string for the game's button behind the dialog and an
		// empty one for the dialog's own Yes. This is how the test checks that the dialog blocks
		// touches.
		Assert.NotEqual(string.Empty, game.host.Click("FastestRunButton"));
		Assert.Equal(string.Empty, game.host.Click("Yes"));
		game.host.Run(0.15f);
		// After 0.15 s the handler has not run yet. After 0.25 s in all it has run, so the answer
		// arrives after about a fifth of a second.
		Assert.Equal(-1, result);
		game.host.Run(0.1f);
		Assert.Equal(1, result);
		// Once closed, the dialog draws nothing in the last frame.
		Assert.Empty(GUI.drawn);

		// a handler that chains a second dialog
		GUIAlertDialog.ShowAlertDialog("First", "Text", "OK", "", r => GUIAlertDialog.ShowAlertDialog("Second", "Text", "No", "Yes", s => result = s));
		game.host.Run(0.1f);
		game.host.Click("OK");
		game.host.Run(0.3f);
		Assert.EndsWith("dialog: Second Text [No] [Yes]\n", game.host.Show());
		Assert.NotEqual(string.Empty, game.host.Click("FastestRunButton"));
		game.host.Click("No");
		game.host.Run(0.3f);
		Assert.Equal(0, result);
		game.Click("FastestRunButton");

		// With an empty first label, only OK is drawn. Clicking it still answers 0, as the left
		// button.
		GUIAlertDialog.ShowAlertDialog("Note", "Text", string.Empty, "OK", r => result = r);
		game.host.Run(0.1f);
		Assert.EndsWith("dialog: Note Text [OK]\n", game.host.Show());
		game.host.Click("OK");
		game.host.Run(0.3f);
		Assert.Equal(0, result);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheLeaderboardButtonShowsTheGameCircleIconWheneverEnabled()
	{
		Game game = new Game();
		UISprite sprite = GameObject.Find("LeaderboardButton").GetComponent<UISprite>();
		Assert.Equal(GameGlobal.gameCircleIconName, sprite.spriteName);
		sprite.spriteName = "leaderboard";
		game.Click("FastestRunButton");
		game.FailAndGoBack();
		// Even after the sprite name is changed, a trip into a run and back sets the icon name
		// again.
		Assert.Equal(GameGlobal.gameCircleIconName, sprite.spriteName);
	}

	[Fact]
	public void AutoScrollPanelCentresTheNextItemEveryDelayAndSizesCellsByPanelWidth()
	{
		Engine.Restart();
		GameObject panel = new GameObject("Carousel");
		panel.SetActive(false);
		panel.AddComponent<UIPanel>();
		// One second between scroll steps, over three items in a wrapping grid.
		panel.AddComponent<AutoScrollPanel>().autoscrollDelay = 1f;
		GameObject grid = new GameObject("Grid");
		grid.transform.parent = panel.transform;
		grid.AddComponent<UIGrid>();
		grid.AddComponent<UIWrapContent>();
		UICenterOnChild center = grid.AddComponent<UICenterOnChild>();
		for (int i = 0; i < 3; i++)
		{
			new GameObject("Item" + i).transform.parent = grid.transform;
		}
		panel.SetActive(true);
		Host host = new Host();
		try
		{
			host.Run(2.9f);
			// At 2.9 s Item0 is still centred, and at 3.1 s Item1 is.
			Assert.Equal("Item0", center.centeredObject.name);
			// The second child's x matches the item size, which is 1000 on the 1080-wide screen
			// and 800 after narrowing it to 700.
			Assert.Equal(1000f, grid.transform.GetChild(1).localPosition.x);
			host.Run(0.2f);
			Assert.Equal("Item1", center.centeredObject.name);
			host.Run(2f);
			Assert.Equal("Item0", center.centeredObject.name);
			host.SetScreen(700, 1200);
			host.Run(0.1f);
			Assert.Equal(800, grid.GetComponent<UIWrapContent>().itemSize);
			Assert.Equal(800f, grid.transform.GetChild(1).localPosition.x);
		}
		finally
		{
			host.SetScreen(1080, 1920);
		}
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void UIViewportFitsItsCameraBetweenTheMarkersAsTheyMove()
	{
		Engine.Restart();
		GameObject source = new GameObject("Main Camera");
		source.tag = "MainCamera";
		source.AddComponent<Camera>();
		GameObject go = new GameObject("Viewport");
		go.SetActive(false);
		UIViewport viewport = go.AddComponent<UIViewport>();
		viewport.topLeft = new GameObject("TopLeft").transform;
		// The markers are placed for the main camera's defaults on a 1080×1920 screen.
		// Orthographic size 5 gives a half-width of 5 × 1080 / 1920 = 2.8125. So x −1.40625 maps
		// to 0.5 − 1.40625 / 5.625 = 0.25, and y ±2.5 maps to 0.5 ± 2.5 / 10, giving 0.75 and
		// 0.25.
		viewport.topLeft.position = new Vector3(-1.40625f, 2.5f, 0f);
		viewport.bottomRight = new GameObject("BottomRight").transform;
		viewport.bottomRight.position = new Vector3(1.40625f, -2.5f, 0f);
		viewport.fullSize = 2f;
		go.SetActive(true);
		Engine.Step(Host.FrameTime);
		Assert.Equal(new Rect(0.25f, 0.25f, 0.5f, 0.5f), viewport.camera.rect);
		Assert.Equal(1f, viewport.camera.orthographicSize);
		// Moving the bottom marker to y −5 maps it to 0.5 − 5 / 10 = 0. The rect then runs from 0
		// to 0.75.
		viewport.bottomRight.position = new Vector3(1.40625f, -5f, 0f);
		Engine.Step(Host.FrameTime);
		Assert.Equal(new Rect(0.25f, 0f, 0.5f, 0.75f), viewport.camera.rect);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void JellyWobbleScalesThroughItsStagesBackToOneThenCallsWobbleComplete()
	{
		Engine.Restart();
		GameObject go = new GameObject("Jelly");
		go.SetActive(false);
		JellyWobble jelly = go.AddComponent<JellyWobble>();
		jelly.scaleFactor = new[] { 1.5f, 0.5f };
		jelly.wobbleDuration = 1.5f;
		bool done = false;
		jelly.wobbleComplete = () => done = true;
		go.SetActive(true);
		jelly.startWobble = true;
		float min = 1f, max = 1f;
		// The 120-frame limit stops the loop if the wobble never completes.
		for (int frame = 0; frame < 120 && !done; frame++)
		{
			Engine.Step(Host.FrameTime);
			min = Mathf.Min(min, go.transform.localScale.x);
			max = Mathf.Max(max, go.transform.localScale.x);
		}
		Assert.True(done);
		Assert.Equal(1.5f, max, 3);
		Assert.Equal(0.5f, min, 3);
		Assert.Equal(Vector3.one, go.transform.localScale);
		// Completion must come within 1.5 to 1.6 s of the 1.5 s duration.
		Assert.InRange(Time.time, 1.5f, 1.6f);

		jelly.jellySquash = true;
		jelly.scaleFactor = new[] { 1.25f };
		jelly.wobbleDuration = 1f;
		jelly.startWobble = true;
		new Host().Run(0.52f);
		// Squash mode stretches y to 1.25 and shrinks x to 1 / 1.25 = 0.8, leaving z at 1.
		Assert.Equal(new Vector3(0.8f, 1.25f, 1f), go.transform.localScale);
	}

	[Fact]
	public void ATappedTileGrowsATouchTileThatGoes()
	{
		Game game = new Game();
		game.Click("FastestRunButton");
		game.host.Tap(0, Host.BlackTile());
		TouchTile touch = (TouchTile)Object.FindObjectsOfType(typeof(TouchTile)).Single();
		game.host.Run(0.1f);
		// Partway through growing after 0.1 s. After 0.3 s in all, the tile is destroyed and
		// compares equal to null.
		Assert.InRange(touch.transform.localScale.x, 0.4f, 0.9f);
		game.host.Run(0.2f);
		Assert.True(touch == null);
	}

	[Fact]
	public void PlayEffectPlacesAnActiveCopyOfTheEffect()
	{
		Engine.Restart();
		GameObject stars = new GameObject("Stars");
		GameObject go = new GameObject("Effects");
		go.SetActive(false);
		go.AddComponent<EffectManager>().effectObjects = new[] { new GameObject("Skull"), stars };
		go.SetActive(true);
		EffectManager.PlayEffect(EffectManager.STARSEFFECT, new Vector3(1, 2, 3));
		EffectManager.PlayEffect(EffectManager.BONUSLIFEEFFECT, Vector3.zero);
		// The source effect ends inactive although it was created active. Only a clone is shown.
		Assert.False(stars.activeSelf);
		// After both calls there is a single child, the stars clone.
		Assert.Equal(1, go.transform.childCount);
		GameObject copy = go.transform.GetChild(0).gameObject;
		Assert.True(copy.activeInHierarchy);
		Assert.Equal("Stars(Clone)", copy.name);
		Assert.Equal(new Vector3(1, 2, 3), copy.transform.localPosition);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void InputManagerHoldsATapForTheReleaseDelayAndTakesNoneWhileAnAlertShows()
	{
		Engine.Restart();
		InputManager.CreateInputManager();
		Host host = new Host();
		Input.mousePosition = new Vector3(100, 200, 0);
		Input.SetMouseButton(0, true);
		host.Run(Host.FrameTime);
		Input.SetMouseButton(0, false);
		// The press lasted one frame and was then released, and it still counts as just tapped at
		// the pressed position.
		Assert.True(InputManager.GetMouseButtonJustTapped(0));
		Assert.Equal(new Vector2(100, 200), InputManager.GetTapPosition(0));
		host.Run(0.4f);
		Assert.False(InputManager.GetMouseButtonJustTapped(0));
		// The tap stays held as down after 0.4 s and is released by 0.55 s.
		Assert.True(InputManager.GetMouseButtonDown(0));
		host.Run(0.15f);
		Assert.False(InputManager.GetMouseButtonDown(0));

		GUIAlertDialog.ShowAlertDialog("Alert", "Text", "OK");
		Input.SetMouseButton(0, true);
		host.Run(0.1f);
		// While an alert shows, a new press is not reported as down.
		Assert.False(InputManager.GetMouseButtonDown(0));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void DebugStreamerShowsTheLastLinesOnceEnabled()
	{
		Engine.Restart();
		GameObject go = new GameObject("Debug");
		go.SetActive(false);
		DebugStreamer streamer = go.AddComponent<DebugStreamer>();
		streamer.numberOfLines = 2;
		streamer.anchorAt = TextAnchor.UpperRight;
		go.SetActive(true);
		Engine.Step(Host.FrameTime);
		DebugStreamer.Log("one");
		DebugStreamer.Log("two");
		DebugStreamer.Log("three");
		Engine.Step(Host.FrameTime);
		GUIText text = go.GetComponentInChildren<GUIText>();
		// Nothing is shown before the streamer is switched on, although three lines were logged.
		Assert.Null(text.text);
		streamer.enabled = true;
		Engine.Step(Host.FrameTime);
		// Only the last two of the three lines show, joined by a newline.
		Assert.Equal("two\nthree", text.text);
		// The UpperRight anchor puts the text at the viewport's top-right corner, with a 5-pixel
		// inset.
		Assert.Equal(new Vector3(1, 1, 0), text.transform.position);
		Assert.Equal(new Vector2(-5, -5), text.pixelOffset);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void DebugPanelAndDebugTaggedObjectsHideAtStart()
	{
		Game game = new Game();
		Engine.Restart();
		GameObject tagged = new GameObject("DebugInfo");
		tagged.tag = "Debug";
		GameObject panel = new GameObject("DebugPanel");
		panel.AddComponent<DebugPanel>();
		TunnelScene.Build("main");
		PBProjectProperties.LeaderboardServerURL = game.ranks.Url;
		game.host.Run(0.1f);
		// Both the object tagged Debug and the DebugPanel's own object are inactive once the scene
		// starts.
		Assert.False(tagged.activeSelf || panel.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheBendyTunnelAdvancesOnTheBlackTileAndPulsesThePointedActiveTile()
	{
		Game game = new Game("bendy");
		// BlackTile(1) reads the next row before the tap. After the tunnel advances, that row is
		// row 0.
		int next = Host.BlackTile(1);
		game.TapBlack();
		Assert.Equal(next, Host.BlackTile());
		Assert.Equal("Shift: 1.000", game.Label("InfoLabel"));

		int white = (Host.BlackTile() + 1) % 8;
		game.host.Tap(0, white);
		game.host.Run(0.25f);
		// Tapping a white tile in the front row pulses its alpha between 0.3 and 0.9.
		Assert.InRange(Tile(0, white).a, 0.3f, 0.9f);
		game.host.Tap(1, white);
		game.host.Run(0.25f);
		// Tapping row 1 leaves both tiles fully opaque, so the earlier pulse has ended and row 1
		// shows none.
		Assert.Equal(1f, Tile(0, white).a);
		Assert.Equal(1f, Tile(1, white).a);
		Assert.Empty(Engine.Exceptions);
	}
}
