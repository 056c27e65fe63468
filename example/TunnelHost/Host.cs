// The host's part of the device: it starts the game as a fresh app start, runs its frames, delivers the
// player's touches (NGUI buttons and toggles, drawn dialog buttons, tunnel tiles) and reads the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

public class Host
{
	public const float FrameTime = 1f / 60f;
	public const float CommandTime = 0.25f;

	readonly Dictionary<UILabel, string> shownLabels = new Dictionary<UILabel, string>();
	string shownDialog = string.Empty;
	string shownRows = string.Empty;
	GameObject pointed;

	/// <summary>A fresh start of the app with the named scene ("main" or "bendy").</summary>
	public void Start(string scene = "main")
	{
		Engine.Restart();
		shownLabels.Clear();
		shownDialog = shownRows = string.Empty;
		pointed = null;
		TunnelScene.Build(scene);
	}

	public void Run(float seconds)
	{
		for (float t = 0; t < seconds - FrameTime / 2; t += FrameTime)
		{
			Engine.Step(FrameTime);
		}
	}

	/// <summary>Runs one command line and a short time after it; returns what the player sees change.</summary>
	public string Execute(string line)
	{
		string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string command = words.Length > 0 ? words[0] : string.Empty;
		string rest = line.Trim().Substring(command.Length).Trim();
		string said = string.Empty;
		switch (command)
		{
		case "show":
			return Show();
		case "click":
			said = Click(rest);
			break;
		case "tap":
			said = words.Length == 3 ? Tap(Number(words[1]), Number(words[2])) : words.Length == 2 ? Tap(0, Number(words[1])) : "usage: tap [ROW] TILE";
			break;
		case "wait":
			Run(float.Parse(rest, CultureInfo.InvariantCulture));
			return Changes();
		case "screen":
			said = SetScreen(Number(words[1]), Number(words[2]));
			break;
		default:
			return "commands: show, click NAME, tap [ROW] TILE, wait SECONDS, screen WIDTH HEIGHT, quit";
		}
		Run(CommandTime);
		return said + Changes();
	}

	static int Number(string word) { return int.Parse(word, CultureInfo.InvariantCulture); }

	/// <summary>A touch on the named NGUI button or toggle, or on a drawn dialog button with that text.</summary>
	public string Click(string name)
	{
		GameObject target = Active<MonoBehaviour>().Select(c => c.gameObject)
			.FirstOrDefault(go => go.name == name && (go.GetComponent<UIButton>() != null || go.GetComponent<UIToggle>() != null));
		if (target != null)
		{
			return UICamera.Click(target) ? string.Empty : "(the touch did not reach " + name + ")\n";
		}
		foreach (GUI.Drawn drawn in GUI.drawn)
		{
			if (drawn.kind == "button" && drawn.text == name)
			{
				GUI.Click(drawn.rect.center);
				return string.Empty;
			}
		}
		return "nothing to click called " + name + "\n";
	}

	/// <summary>
	/// A touch on a tunnel tile: row 0 is the nearest, tiles 0-7 in the tunnel's order. The pointer moves onto
	/// the tile (OnMouseExit for the last one, OnMouseEnter for this one), presses and lets go.
	/// </summary>
	public string Tap(int row, int tile)
	{
		List<MonoBehaviour> tiles = Tiles();
		int index = tiles.Count - 8 * (row + 1) + tile;
		if (tile < 0 || tile > 7 || index < 0 || index >= tiles.Count)
		{
			return "no tile " + tile + " in row " + row + "\n";
		}
		GameObject go = tiles[index].gameObject;
		if (pointed != go)
		{
			if (pointed != null)
			{
				pointed.SendMessage("OnMouseExit", null, SendMessageOptions.DontRequireReceiver);
			}
			pointed = go;
			go.SendMessage("OnMouseEnter", null, SendMessageOptions.DontRequireReceiver);
		}
		Input.SetMouseButton(0, true);
		go.SendMessage("OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
		Engine.Step(FrameTime);
		Input.SetMouseButton(0, false);
		return string.Empty;
	}

	public string SetScreen(int width, int height)
	{
		Screen.width = width;
		Screen.height = height;
		Screen.orientation = width > height ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
		return "screen " + width + "x" + height + " " + Screen.orientation + "\n";
	}

	/// <summary>The tunnel's tiles, nearest row last, from whichever tunnel the scene has.</summary>
	public static List<MonoBehaviour> Tiles()
	{
		foreach (GameTunnel tunnel in Active<GameTunnel>())
		{
			return tunnel.tiles.Cast<MonoBehaviour>().ToList();
		}
		foreach (BendyGameTunnel tunnel in Active<BendyGameTunnel>())
		{
			return tunnel.tiles.Cast<MonoBehaviour>().ToList();
		}
		return new List<MonoBehaviour>();
	}

	public static GameTileType TileType(MonoBehaviour tile)
	{
		return tile is GameTile ? ((GameTile)tile).tileType : ((BendyGameTile)tile).tileType;
	}

	/// <summary>The index, 0-7, of the black tile in the nearest row, or -1.</summary>
	public static int BlackTile(int row = 0)
	{
		List<MonoBehaviour> tiles = Tiles();
		for (int tile = 0; tile < 8; tile++)
		{
			int index = tiles.Count - 8 * (row + 1) + tile;
			if (index >= 0 && TileType(tiles[index]) == GameTileType.BlackTile)
			{
				return tile;
			}
		}
		return -1;
	}

	static T[] Active<T>() where T : Component { return (T[])UnityEngine.Object.FindObjectsOfType(typeof(T)); }

	/// <summary>Everything on screen: labels of the visible panels, what can be clicked, the nearest rows, the tunnel view, any dialog.</summary>
	public string Show()
	{
		StringBuilder text = new StringBuilder();
		foreach (UILabel label in VisibleLabels())
		{
			text.AppendLine(label.name + ": " + Flat(label.text));
		}
		IEnumerable<string> buttons = Active<UIButton>().Select(b => b.name)
			.Concat(Active<UIToggle>().Select(t => t.name + (t.value ? " [on]" : " [off]")));
		text.AppendLine("click: " + string.Join(", ", buttons));
		text.Append(Rows());
		foreach (GameTunnel tunnel in Active<GameTunnel>())
		{
			text.AppendLine("tunnel view: " + tunnel.tunnelCamera.rect);
		}
		text.Append(Dialog());
		return text.ToString();
	}

	static string Flat(string text) { return text.Replace("\n", " | "); }

	/// <summary>Labels of active objects that have not faded out.</summary>
	static IEnumerable<UILabel> VisibleLabels() { return Active<UILabel>().Where(l => l.alpha > 0); }

	/// <summary>The three nearest rows of the tunnel: W white, B black, G tapped, X trap.</summary>
	static string Rows()
	{
		StringBuilder text = new StringBuilder();
		List<MonoBehaviour> tiles = Tiles();
		for (int row = 0; row < 3 && tiles.Count >= 8 * (row + 1); row++)
		{
			IEnumerable<string> types = tiles.Skip(tiles.Count - 8 * (row + 1)).Take(8).Select(t => "WBGX".Substring((int)TileType(t), 1));
			text.AppendLine("row " + row + ": " + string.Join(" ", types));
		}
		return text.ToString();
	}

	static string Dialog()
	{
		if (GUI.drawn.Count == 0)
		{
			return string.Empty;
		}
		IEnumerable<string> parts = GUI.drawn.Where(d => !string.IsNullOrEmpty(d.text)).Select(d => d.kind == "button" ? "[" + d.text + "]" : d.text);
		return "dialog: " + string.Join(" ", parts) + "\n";
	}

	/// <summary>The visible labels, the nearest rows and the dialog that changed since the last look.</summary>
	public string Changes()
	{
		StringBuilder text = new StringBuilder();
		HashSet<UILabel> visible = new HashSet<UILabel>(VisibleLabels());
		foreach (UILabel label in visible)
		{
			string last;
			if (!shownLabels.TryGetValue(label, out last) || last != label.text)
			{
				text.AppendLine(label.name + ": " + Flat(label.text));
			}
		}
		shownLabels.Clear();
		foreach (UILabel label in visible)
		{
			shownLabels[label] = label.text;
		}
		string rows = Rows();
		if (rows != shownRows)
		{
			shownRows = rows;
			text.Append(rows);
		}
		string dialog = Dialog();
		if (dialog != shownDialog)
		{
			shownDialog = dialog;
			text.Append(dialog.Length > 0 ? dialog : "dialog closed\n");
		}
		return text.ToString();
	}
}
