// The host's stand-in for the game's Unity scenes and prefabs: it builds what the scene files would hold,
// inactive, sets the Inspector fields and button targets, and then activates it as Unity loads a scene.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the "main" or "bendy" scene graph in code. Every root object goes inactive into roots.
/// Children take their parent's layer when they are made. Prefabs sit under a holder object that is
/// never activated. Fields and button targets are all wired before Build activates the roots in the
/// order they were made. For "main" those roots are GameGlobal, Main Camera, GameTunnel and UI
/// Root; for "bendy" they are Main Camera, BendyGameTunnel and UI Root.
/// </summary>
public static class TunnelScene
{
	/// <summary>
	/// Unity's built-in UI layer. The NGUI tree is put on it, and the UI camera's culling mask
	/// selects only it.
	/// </summary>
	const int UILayer = 5;

	/// <summary>
	/// Roots of the scene being built. It is cleared at each Build, so only this build's roots are
	/// activated.
	/// </summary>
	static readonly List<GameObject> roots = new List<GameObject>();

	/// <summary>Builds "main" (the game) or "bendy" (the bendy tunnel) and activates it.</summary>
	public static void Build(string scene)
	{
		roots.Clear();
		// Made directly rather than through Make, so it is not in roots and stays inactive. Tile
		// and dialog templates under it never run as live objects.
		GameObject prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);
		if (scene == "bendy")
		{
			BuildBendy(prefabs);
		}
		else
		{
			BuildMain(prefabs);
		}
		// Activation comes only after every Inspector field and click target is set, so scripts
		// waking on activation find a complete scene.
		foreach (GameObject root in roots)
		{
			root.SetActive(true);
		}
	}

	static void BuildMain(GameObject prefabs)
	{
		// One object carries GameGlobal, AudioManager, MusicManager and the music AudioSource.
		GameObject global = Make("GameGlobal", null);
		GameGlobal gameGlobal = global.AddComponent<GameGlobal>();
		gameGlobal.removeAdToken = "[id]remove_ads";
		gameGlobal.PBLeaderboardPrefix = "tunnel";
		gameGlobal.leaderboardIDs = new[] { "[id]fastest_run", "[id]longest_run", "[id]quick_taps" };
		gameGlobal.achievementIDs = new[] { "[id]quick_tap_novice", "[id]quick_tap_master", "[id]fastest_run_novice", "[id]fastest_run_master", "[id]longest_run_novice", "[id]longest_run_master" };
		gameGlobal.ascLeaderboardIDs = "0";
		AudioManager audio = global.AddComponent<AudioManager>();
		audio.m_sfxList = new List<AudioClip>();
		foreach (string clip in new[] { "ding", "bang", "won", "timetick", "newbest", "bonustimeadded" })
		{
			audio.m_sfxList.Add(new AudioClip(clip));
		}
		MusicManager music = global.AddComponent<MusicManager>();
		music.m_musicList.Add(new AudioClip("theme"));
		music.musicPlayer = global.AddComponent<AudioSource>();

		MainCamera();

		GameObject tunnelObject = Make("GameTunnel", null);
		GameTunnel tunnel = tunnelObject.AddComponent<GameTunnel>();
		tunnel.tileHolder = Make("Tiles", tunnelObject).transform;
		tunnel.backWall = Make("BackWall", tunnelObject);
		tunnel.backWall.AddComponent<Renderer>();
		tunnel.tunnelCamera = Make("TunnelCamera", tunnelObject).AddComponent<Camera>();
		// Mask 1 is layer 0 only. The tunnel camera draws tiles but not the UI on layer 5.
		tunnel.tunnelCamera.cullingMask = 1;
		tunnel.whiteTile = Tile(prefabs, "Tile");
		tunnel.touchTile = Tile(prefabs, "TouchTile");
		// Only the touch tile prefab gets a TouchTile script; the white tile prefab has just a
		// Renderer.
		tunnel.touchTile.AddComponent<TouchTile>().scaleSpeed = 4f;
		tunnel.blackColor = Color.black;
		tunnel.whiteColor = Color.white;
		tunnel.grayColor = new Color(0.5f, 0.5f, 0.5f);

		// Panels hang under the returned Anchor, inside the UI Root and its UICamera.
		GameObject anchor = UIRoot();
		TunnelMainPanel main = Make("TunnelMainPanel", anchor).AddComponent<TunnelMainPanel>();
		main.gameTunnel = tunnel;

		// The out argument fills the panel field on TunnelMainPanel while the object is returned
		// for its children.
		GameObject title = Panel("TitlePanel", anchor, out main.titlePanel);
		main.mainTitleLabel = Label("MainTitle", title);
		main.score1Label = Label("Score1", title);
		main.score2Label = Label("Score2", title);
		main.score3Label = Label("Score3", title);
		Button("FastestRunButton", title, main, "fastestRunTapped");
		Button("LongestRunButton", title, main, "longestRunTapped");
		Button("QuickTapsButton", title, main, "quickTapTapped");
		// Button returns the UIButton, so GameGlobal can keep the remove-ads and restore buttons.
		gameGlobal.removeAdButton = Button("RemoveAdsButton", title, gameGlobal, "removeAdTapped");
		gameGlobal.restorePurchaseButton = Button("RestorePurchaseButton", title, gameGlobal, "restorePurchaseTapped");
		UIButton leaderboard = Button("LeaderboardButton", title, gameGlobal, "GameCenterTapped");
		leaderboard.gameObject.AddComponent<UISprite>().spriteName = "leaderboard";
		leaderboard.gameObject.AddComponent<GameCenterButton>();
		Button("AchievementsButton", title, gameGlobal, "ShowAchievementsTapped");
		Button("FacebookButton", title, gameGlobal, "showFacebookPage");
		Button("ShareButton", title, gameGlobal, "shareOnFacebookTapped");
		Button("AllAppsButton", title, gameGlobal, "ShowAllAppsTapped");
		// Group 0 means no group in NGUI, so sound and music switch independently and both start
		// on.
		gameGlobal.audioToggleButton = Toggle("SoundToggle", title, 0, true, gameGlobal, "OnAudioChange");
		gameGlobal.musicToggleButton = Toggle("MusicToggle", title, 0, true, gameGlobal, "OnMusicChange");

		GameObject swatches = Make("Swatches", title);
		ColorSwatchControl swatchControl = swatches.AddComponent<ColorSwatchControl>();
		// The swatches share group 1, a radio group in which turning one on turns the others off.
		swatchControl.colorGroups = new List<UIToggle>
		{
			Swatch(swatches, "T1 Classic", Color.black, Color.white, new Color(0.5f, 0.5f, 0.5f)),
			Swatch(swatches, "T2 Ocean", new Color(0f, 0.2f, 0.5f), new Color(0.8f, 0.9f, 1f), new Color(0.4f, 0.6f, 0.8f)),
			Swatch(swatches, "T3 Ember", new Color(0.5f, 0.1f, 0f), new Color(1f, 0.9f, 0.8f), new Color(0.8f, 0.5f, 0.4f)),
		};
		// Swatch makes every toggle start off, so this makes the first swatch the one selected at
		// start.
		swatchControl.colorGroups[0].startsActive = true;

		GameObject play = Panel("GamePlayPanel", anchor, out main.gamePlayPanel);
		tunnel.infoLabel = Label("InfoLabel", play);
		tunnel.timeLabel = Label("TimeLabel", play);
		main.timeBonusEarnedLabel = Label("TimeBonusLabel", play);

		GameObject results = Panel("ResultsPanel", anchor, out main.resultsPanel);
		main.resultsGameTitle = Label("ResultsTitle", results);
		main.gameOverLabel = Label("GameOverLabel", results);
		main.finalScoreLabel = Label("FinalScoreLabel", results);
		main.bestScoreLabel = Label("BestScoreLabel", results);
		Button("BackToTitleButton", results, main, "showTitlePanel");

		GameObject hints = Panel("HintPanel", anchor, out main.hintPanel);
		main.topHintLabel = Label("TopHint", hints);
		main.bottomHintLabel = Label("BottomHint", hints);

		// Makes the inactive dialog prefab available through Resources under this path.
		Resources.Register("Accessories/AlertDialog", AlertDialogPrefab(prefabs));
	}

	/// <summary>
	/// The bendy scene has no GameGlobal, panels or alert dialog: only a camera, the tunnel with
	/// one tile prefab, and an info label.
	/// </summary>
	static void BuildBendy(GameObject prefabs)
	{
		MainCamera();
		GameObject tunnelObject = Make("BendyGameTunnel", null);
		BendyGameTunnel tunnel = tunnelObject.AddComponent<BendyGameTunnel>();
		tunnel.tileHolder = Make("Tiles", tunnelObject).transform;
		tunnel.bendyTile = Tile(prefabs, "BendyTile");
		tunnel.infoLabel = Label("InfoLabel", UIRoot());
	}

	/// <summary>The prefab of Resources/Accessories/AlertDialog: title, text, two buttons and a modal overlay.</summary>
	static GameObject AlertDialogPrefab(GameObject prefabs)
	{
		// Under the prefab holder, so the dialog template itself never becomes active.
		GameObject dialog = Make("AlertDialog", prefabs);
		AlertBoxDialog alert = dialog.AddComponent<AlertBoxDialog>();
		alert.alertTitleLabel = Label("AlertTitle", dialog);
		alert.alertTextLabel = Label("AlertText", dialog);
		// Each button label is made under its button's object, so the label's parent transform is
		// the button.
		alert.leftButtonLabel = Label("LeftButtonLabel", Button("LeftButton", dialog, alert, "LeftButtonTapped").gameObject);
		alert.rightButtonLabel = Label("RightButtonLabel", Button("RightButton", dialog, alert, "RightButtonTapped").gameObject);
		// Moving the parents places the two buttons 200 units apart, below the centre of the
		// dialog.
		alert.leftButtonLabel.transform.parent.localPosition = new Vector3(-100, -80, 0);
		alert.rightButtonLabel.transform.parent.localPosition = new Vector3(100, -80, 0);
		alert.modalOverlaySprite = Make("ModalOverlay", dialog).AddComponent<UISprite>();
		return dialog;
	}

	static GameObject Make(string name, GameObject parent)
	{
		GameObject go = new GameObject(name);
		if (parent == null)
		{
			go.SetActive(false);
			roots.Add(go);
		}
		else
		{
			go.transform.parent = parent.transform;
			// The layer is copied only when a child is created. A parent's later layer change does
			// not reach children it already has.
			go.layer = parent.layer;
		}
		return go;
	}

	static void MainCamera()
	{
		GameObject go = Make("Main Camera", null);
		// The tag lets Camera.main find this camera. Depth -1 draws it first, and mask 0 draws
		// nothing.
		go.tag = "MainCamera";
		Camera cam = go.AddComponent<Camera>();
		cam.depth = -1;
		cam.cullingMask = 0;
	}

	/// <summary>UI Root > Camera (UICamera) > Anchor, as NGUI lays it out; returns the anchor.</summary>
	static GameObject UIRoot()
	{
		GameObject root = Make("UI Root", null);
		// This must come before the Camera child is made, or Make would give that child and the
		// anchor layer 0.
		root.layer = UILayer;
		root.AddComponent<UIRoot>();
		GameObject cam = Make("Camera", root);
		Camera uiCamera = cam.AddComponent<Camera>();
		uiCamera.depth = 1;
		// 1 << 5 is 32, the bit of the UI layer alone.
		uiCamera.cullingMask = 1 << UILayer;
		cam.AddComponent<UICamera>();
		GameObject anchor = Make("Anchor", cam);
		anchor.AddComponent<UIAnchor>();
		return anchor;
	}

	static GameObject Tile(GameObject prefabs, string name)
	{
		GameObject tile = Make(name, prefabs);
		tile.AddComponent<Renderer>();
		// Every tile prefab, the bendy one included, is scaled by GameTunnel.TileSize on x and y.
		tile.transform.localScale = new Vector3(GameTunnel.TileSize, GameTunnel.TileSize, 1f);
		return tile;
	}

	static GameObject Panel(string name, GameObject parent, out UIPanel panel)
	{
		GameObject go = Make(name, parent);
		panel = go.AddComponent<UIPanel>();
		return go;
	}

	static UILabel Label(string name, GameObject parent)
	{
		return Make(name, parent).AddComponent<UILabel>();
	}

	static UIButton Button(string name, GameObject parent, MonoBehaviour target, string method)
	{
		UIButton button = Make(name, parent).AddComponent<UIButton>();
		// The click runs the named method on target through an EventDelegate.
		button.onClick.Add(new EventDelegate(target, method));
		return button;
	}

	static UIToggle Toggle(string name, GameObject parent, int group, bool startsActive, MonoBehaviour target, string method)
	{
		UIToggle toggle = Make(name, parent).AddComponent<UIToggle>();
		toggle.group = group;
		toggle.startsActive = startsActive;
		// The change handler is added with the given target, which may be null, as Swatch passes.
		toggle.onChange.Add(new EventDelegate(target, method));
		return toggle;
	}

	static UIToggle Swatch(GameObject parent, string name, Color black, Color white, Color gray)
	{
		// The toggle is made with an empty handler. The ColorGroup that should receive changes
		// does not exist yet.
		UIToggle toggle = Toggle(name, parent, 1, false, null, null);
		ColorGroup colors = toggle.gameObject.AddComponent<ColorGroup>();
		// Replaces that empty handler at index 0, so a swatch change calls onSelected on its own
		// ColorGroup.
		toggle.onChange[0] = new EventDelegate(colors, "onSelected");
		colors.blackColor = black;
		colors.whiteColor = white;
		colors.grayColor = gray;
		// Two child sprites named Black and White are handed to the ColorGroup.
		colors.blackTriangle = Make("Black", toggle.gameObject).AddComponent<UISprite>();
		colors.whiteTriangle = Make("White", toggle.gameObject).AddComponent<UISprite>();
		return toggle;
	}
}
