/*
 * Shows the latest lines passed to the static Log method as on-screen text. Log and Clear fill a
 * list shared by every instance. Update drains that list each frame into a per-instance history,
 * newest first and trimmed to numberOfLines, and writes it to a GUIText on a child object made in
 * Awake. Start disables the component, so nothing is drained or drawn until it is enabled again,
 * and logged lines pile up until then.
 */
using UnityEngine;

public class DebugStreamer : MonoBehaviour {
	public int numberOfLines = 5;
	public bool showLineMovement;
	public TextAnchor anchorAt;
	public int pixelOffset = 5;
	public Font debugFont;

	private GameObject guiObj;
	private GUIText guiTxt;
	
	private System.Collections.Generic.List<string> messageHistory = new System.Collections.Generic.List<string>();
	private TextAnchor _anchorAt;
	private float _pixelOffset;
	private bool _showLineMovement;
	private int messageHistoryLength;
	private string displayText;
	/// <summary>
	/// Spinner marks appended after a tab when showLineMovement is on, so consecutive lines end in
	/// different marks.
	/// </summary>
	private string[] pattern = {"-", "\\", "|", "/"};
	private int patternIndex = 0;

	/// <summary>
	/// Shared by all instances; whichever instance's Update runs first in a frame consumes and
	/// clears it.
	/// </summary>
	static System.Collections.Generic.List<string> messages = new System.Collections.Generic.List<string>();

	void Awake() {
		guiObj = new GameObject("DebugStreamerText");
		guiObj.transform.parent = transform;
		guiTxt = guiObj.AddComponent<GUIText>();
	}

	public static void Clear() {
		messages.Clear();
	}

	public static void Log(string s) {
		messages.Add(s);
	}

	void Start () {
		this.enabled = false;
	}

	void Update () {
		// The underscore fields cache the last values applied, so SetPosition runs only on a
		// change; with the default pixelOffset of 5 the first Update differs from the cached 0 and
		// positions the text.
		if (_anchorAt != anchorAt || _pixelOffset != pixelOffset) {
			_anchorAt = anchorAt;
			_pixelOffset = pixelOffset;
			SetPosition();
		}

		for (int i = 0; i < messages.Count; i++) {
			if (showLineMovement) {
				messageHistory.Insert (0, messages [i] + "\t" + pattern [patternIndex]);
			} else {
				messageHistory.Insert (0, messages [i]);
			}
			messageHistoryLength = messageHistory.Count;
			// Cycles through the pattern entries, and it advances even when showLineMovement is off.
			patternIndex = (patternIndex + 1) % pattern.Length;
			while (messageHistoryLength > numberOfLines) {
				messageHistory.RemoveAt (messageHistory.Count - 1);
				messageHistoryLength = messageHistory.Count;
			}

			displayText = string.Empty;
			
			// History index 0 is the newest line and each older entry is prepended with a newline,
			// so the oldest shows at the top: history [c, b, a] gives "a\nb\nc".
			for (int j = 0; j < messageHistory.Count; j++) {
				if (j == 0) {
					displayText = messageHistory [j];
				}
				else {
					displayText = messageHistory [j] + "\n" + displayText;
				}
			}
			guiTxt.text = displayText;
		}
		messages.Clear();
	}

	public void OnDisable () {
	}

	/// <summary>
	/// Position is in viewport units, 0 to 1 on each axis, and the pixel offset points inward from
	/// the chosen edge: LowerRight with pixelOffset 5 puts the text at (1, 0) shifted by (-5, 5).
	/// </summary>
	public void SetPosition() {
		switch (anchorAt) {
		case TextAnchor.UpperLeft:
			guiObj.transform.position = new Vector3 (0f, 1f, 0f);
			guiTxt.anchor = anchorAt;
			guiTxt.alignment = TextAlignment.Left;
			guiTxt.pixelOffset = new Vector2 (pixelOffset, -pixelOffset);
			break;
		case TextAnchor.UpperCenter:
			guiObj.transform.position = new Vector3 (0.5f, 1f, 0f);
			guiTxt.anchor = anchorAt;
			guiTxt.alignment = TextAlignment.Center;
			guiTxt.pixelOffset = new Vector2 (0, -pixelOffset);
			break;
		case TextAnchor.UpperRight:
			guiObj.transform.position = new Vector3 (1f, 1f, 0f);
			guiTxt.anchor = anchorAt;
			guiTxt.alignment = TextAlignment.Right;
			guiTxt.pixelOffset = new Vector2 (-pixelOffset, -pixelOffset);
			break;
		case TextAnchor.MiddleLeft:
			guiObj.transform.position = new Vector3 (0f, 0.5f, 0f);
			guiTxt.anchor = anchorAt;
			guiTxt.alignment = TextAlignment.Left;
			guiTxt.pixelOffset = new Vector2 (pixelOffset, 0);
			break;
		case TextAnchor.MiddleCenter:
			guiObj.transform.position = new Vector3 (0.5f, 0.5f, 0f);
			guiTxt.anchor = anchorAt;
			guiTxt.alignment = TextAlignment.Center;
			guiTxt.pixelOffset = new Vector2 (0, 0);
			break;
		case TextAnchor.MiddleRight:
			guiObj.transform.position = new Vector3 (1f, 0.5f, 0f);
			guiTxt.anchor = anchorAt;
			guiTxt.alignment = TextAlignment.Right;
			guiTxt.pixelOffset = new Vector2 (-pixelOffset, 0);
			break;
		case TextAnchor.LowerLeft:
			guiObj.transform.position = new Vector3 (0f, 0f, 0f);
			guiTxt.anchor = anchorAt;
			guiTxt.alignment = TextAlignment.Left;
			guiTxt.pixelOffset = new Vector2 (pixelOffset, pixelOffset);
			break;
		case TextAnchor.LowerCenter:
			guiObj.transform.position = new Vector3 (0.5f, 0f, 0f);
			guiTxt.anchor = anchorAt;
			guiTxt.alignment = TextAlignment.Center;
			guiTxt.pixelOffset = new Vector2 (0, pixelOffset);
			break;
		case TextAnchor.LowerRight:
			guiObj.transform.position = new Vector3 (1f, 0f, 0f);
			guiTxt.anchor = anchorAt;
			guiTxt.alignment = TextAlignment.Right;
			guiTxt.pixelOffset = new Vector2 (-pixelOffset, pixelOffset);
			break;
		}
	}
}
