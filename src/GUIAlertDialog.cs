/*
 * Shows one modal alert at a time, with a caption, a message and one or two buttons drawn with
 * immediate-mode GUI. ShowAlertDialog lazily creates a single object holding the component, stores
 * the texts and callback, sets showingAlert and disables the main UICamera while the alert is up.
 * OnGUI draws only while showingAlert is true. A click calls result, which hides the dialog at
 * once and, 0.2 seconds later, re-enables the camera and passes the button index, 0 or 1, to the
 * callback.
 */
using UnityEngine;
using System.Collections;
using System;

public class GUIAlertDialog : MonoBehaviour {
	private const float width = 0.5f;
	private const float height = 0.5f;
	
	private string buttonText1;
	private string buttonText2;
	private string caption;
	private string message;
	
	private static UICamera lastUICamera;
	
	private static GameObject alertObject;
	private static GUIAlertDialog instance;
	
	private Texture2D backgroundPanel;
	private Texture2D backgroundHalfBlack;
	private Texture2D backgroundWhite;
	private Texture2D backgroundLightGray;
	
	private Action<int> onSelected;
	public static bool showingAlert { get; private set; }
	
	/// <summary>
	/// Returns false and leaves the open alert unchanged when one is already shown.
	/// </summary>
	public static bool ShowAlertDialog (string caption, string message, string button1, string button2 = "", Action<int> resultHandler = null) {
		if (alertObject == null) {
			alertObject = new GameObject("AlertDialog");
			// AddComponent runs Awake at once, where alertObject already is this object, so Awake
			// changes nothing here.
			instance = alertObject.AddComponent<GUIAlertDialog>();
		}
		
		if (showingAlert) {
			Debug.Log("Alert already present!");
			return false;
		}
		
		instance.caption = caption;
		instance.message = message;
		instance.buttonText1 = button1;
		instance.buttonText2 = button2;
		showingAlert = true;
		instance.onSelected = resultHandler;
		
		if (UICamera.mainCamera != null) {
			lastUICamera = UICamera.mainCamera.GetComponent<UICamera>();
			if (lastUICamera != null) {
				lastUICamera.enabled = false;
			}
		}
		
		return true;
	}
	
	void Awake () {
		if (alertObject == null) {
			alertObject = gameObject;
			instance = this;
		} else if (alertObject != gameObject) {
			Debug.Log("Only one instance of GUIAlertDialog allowed - remove the one on " + gameObject.name);
		}
	}
	
	/// <summary>
	/// Builds a 1x1 texture of one color; Apply uploads the pixel so it can serve as a style
	/// background.
	/// </summary>
	public static Texture2D createTexture(Color color) {
		Texture2D output = new Texture2D(1,1);
		output.SetPixel(0,0,color);
		output.Apply();
		return output;
	}
	
	// Use this for initialization
	void Start () {
		backgroundPanel = createTexture(new Color(.95f, .95f, .95f));
		backgroundWhite = createTexture(new Color(1, 1, 1));
		backgroundHalfBlack = createTexture(new Color(0, 0, 0, .5f));
		backgroundLightGray = createTexture(new Color(.9f, .9f, .9f));
	}
	
	void result (int b) {
		showingAlert = false;
		StartCoroutine(delayedResult(b));
	}
	
	IEnumerator delayedResult (int r) {
		yield return new WaitForSeconds(.2f);
		// The callback and lastUICamera are cleared before the callback runs, so a handler that
		// opens a new alert keeps that alert's own callback and camera.
		Action<int> handler = onSelected;
		onSelected = null;
		
		if (lastUICamera != null) {
			lastUICamera.enabled = true;
		}
		lastUICamera = null;
		
		if (handler != null) {
			handler(r);
		}
	}
	
	void OnGUI () {
		if (showingAlert == false) {
			return;
		}
		
		string button1 = buttonText1;
		string button2 = buttonText2;
		
		// With an empty first label the second label takes the first slot, so that button reports
		// 0 and is drawn alone, centered.
		if (button1 == null || button1.Length == 0) {
			button1 = buttonText2;
			button2 = string.Empty;
			if (button1 == null) {
				button1 = string.Empty;
			}
		}
		
		// At least 250 pixels each way; on an 800x600 screen the panel is 400x300 at (200, 150),
		// buttons are 160x50 at y 390 with x 210 and 430, and the message fills y 210 to 380.
		float fixedWidth = Mathf.Max(Screen.width * width, 250);
		float fixedHeight = Mathf.Max(Screen.height * height, 250);
		
		Rect r = new Rect((Screen.width - fixedWidth) / 2, (Screen.height - fixedHeight) / 2, fixedWidth, fixedHeight);
		
		Rect dialogButton1 = new Rect(r.x + 10, r.y + 5 * r.height / 6 - 10, r.width * .4f, r.height / 6);
		Rect dialogButton2 = new Rect(r.x + r.width - r.width * .4f - 10, r.y + 5 * r.height / 6 - 10, r.width * .4f, r.height / 6);
		
		if (button2 == null || button2.Length == 0) {
			// Move button 1 to the center.
			dialogButton1.x = r.center.x - dialogButton1.width / 2;
		}
		
		Rect title = new Rect(r.x, r.y, r.width, r.height / 6);
		Rect text = new Rect(r.x + 10, title.yMax + 10, r.width - 20, dialogButton1.y - title.yMax - 20);
		
		// These are the skin's own style objects, so the colors, fonts and padding set below stay
		// on GUI.skin for later drawing with it.
		GUIStyle labelStyle = GUI.skin.label;
		GUIStyle boxStyle = GUI.skin.box;
		GUIStyle buttonStyle = GUI.skin.button;
		
		labelStyle.normal.textColor = Color.black;
		labelStyle.normal.background = backgroundWhite;
		
		// Integer math: 15 * 800 / 400 = 30, capped to 24, so buttons get 24 * 3 / 4 = 18.
		labelStyle.fontSize = Mathf.Min(15 * Screen.width / 400, 24);
		buttonStyle.fontSize = labelStyle.fontSize * 3 / 4;
		
		labelStyle.fontStyle = FontStyle.Bold;
		labelStyle.alignment = TextAnchor.MiddleCenter;
		
		boxStyle.normal.background = backgroundHalfBlack;
		GUI.Box(new Rect(0,0,Screen.width, Screen.height), GUIContent.none, boxStyle);
		
		boxStyle.normal.background = backgroundPanel;
		GUI.Box(r, GUIContent.none, boxStyle);
		
		labelStyle.padding = new RectOffset(0, 0, 0, 0);
		GUI.Box(title, caption, labelStyle);
		
		labelStyle.fontStyle = FontStyle.Normal;
		labelStyle.wordWrap = true;
		labelStyle.padding = new RectOffset(10, 10, 10, 10);
		GUI.Label(text, message, labelStyle);
		
		buttonStyle.normal.textColor = Color.blue;
		buttonStyle.normal.background = backgroundWhite;
		
		buttonStyle.active.textColor = Color.blue;
		buttonStyle.active.background = backgroundLightGray;
		
		buttonStyle.hover.textColor = Color.blue;
		buttonStyle.hover.background = backgroundWhite;
		
		buttonStyle.fontStyle = FontStyle.Bold;
		if (GUI.Button(dialogButton1, button1, buttonStyle)) {
			result(0);
		}
		
		buttonStyle.fontStyle = FontStyle.Normal;
		if (button2 != null && button2.Length > 0) {
			if (GUI.Button(dialogButton2, button2, buttonStyle)) {
				result(1);
			}
		}
	}
}
