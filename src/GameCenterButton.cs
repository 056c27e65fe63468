/*
 * Sets this button's sprite to the icon named by GameGlobal.gameCircleIconName each time it is
 * enabled. Start requires a UISprite on the object or a child and a UIButton, disables the
 * component if either is missing, and hides googlePlayPanel when one is assigned.
 */
using UnityEngine;

public class GameCenterButton : MonoBehaviour {
	
	UISprite sprite;
	UIButton button;
	
	public static bool isHovering = false;
	
	public UIPanel googlePlayPanel;
	public UILabel goolePlayUsernameLabel;
	public static string userName;
	private string lastUserName;
	
	// Use this for initialization
	void Start () {
		sprite = GetComponent<UISprite>();
		if (sprite == null) {
			sprite = GetComponentInChildren<UISprite>();
		}
		if (sprite == null) {
			Debug.Log ("Expected to find a UISprite on " + name);
			enabled = false;
			return;
		}
		
		button = GetComponent<UIButton>();
		if (button == null) {
			Debug.Log ("Expected to find a UIButton on " + name);
			enabled = false;
			return;
		}
		
		if (googlePlayPanel != null) {
			googlePlayPanel.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// OnEnable runs before Start, so the sprite is looked up here as well.
	/// </summary>
	void OnEnable () {
		if (sprite == null) {
			sprite = GetComponentInChildren<UISprite>();
		}
		if (sprite == null) {
			sprite = GetComponent<UISprite>();
		}
		
		if (sprite != null) {
			sprite.spriteName = GameGlobal.gameCircleIconName;
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
}
