/*
 * Shows a modal NGUI alert with up to two buttons and reports which one was tapped to a handler
 * supplied by the caller. ShowAlertBox caches the prefab, finds a UIAnchor through
 * GetTopMostAnchor, instantiates the dialog under it and passes it to ShowAlertDialog. Update
 * later re-enables buttons held back by a delay, and each button handler reports its index and
 * then destroys the dialog.
 */
using UnityEngine;


public class AlertBoxDialog : MonoBehaviour
{
	//---------------- Public Properties ---------------
	public UILabel alertTextLabel;
	public UILabel alertTitleLabel;
	public UILabel leftButtonLabel;
	public UILabel rightButtonLabel;
	public UISprite modalOverlaySprite;
	
	bool didShowAlert = false;
	float timeTilEnabled;
	/// <summary>
	/// The prefab is cached across calls and loaded from Resources only while this is still null,
	/// so a failed load is tried again on the next call.
	/// </summary>
	static GameObject alertBoxGameObject = null;

	event System.Action<int> alertBoxComplete;
	
	public static AlertBoxDialog ShowAlertBox( Transform parent, string alertTitle, string alertText, string leftButtonText, string rightButtonText, bool showModalBackground = true, System.Action<int> alertBoxHandler = null, float enabledDelay = 0 )
	{
		if( alertBoxGameObject == null )
		{
			alertBoxGameObject = Resources.Load("Accessories/AlertDialog") as GameObject;
			if(alertBoxGameObject == null){
				Debug.Log ("Unable to load AlertDialog from Resources, using GUI alert");
				// Without the prefab the alert falls back to GUIAlertDialog, and the caller gets
				// null instead of a dialog.
				GUIAlertDialog.ShowAlertDialog(alertTitle, alertText, leftButtonText, rightButtonText, alertBoxHandler);
				return null;
			}
		}
		UIAnchor anchor = GetTopMostAnchor(parent);
		if( !anchor ) {
			Debug.Log("Must provide a UIAnchor as a parent!");
			return null;
		}
		
		var go = Instantiate( alertBoxGameObject ) as GameObject;
		AlertBoxDialog ad = go.GetComponent<AlertBoxDialog>();
		
		// add the new game object to the parent
		ad.transform.parent = anchor.transform;
		ad.transform.localPosition = new Vector3( 0, 0, -450 );
		ad.transform.localScale = Vector3.one;
		
		ad.ShowAlertDialog( alertTitle, alertText, leftButtonText, rightButtonText, showModalBackground, alertBoxHandler, enabledDelay );
		
		return ad;
		
		
	}
	
	
	public static UIAnchor GetTopMostAnchor(Transform parent){
		Transform ancestor = parent;
		// Search our anchor
		if(ancestor != null){
			// Assigning root jumps straight to the top of the hierarchy, so this loop runs at most
			// once.
			while(ancestor != ancestor.root){
				ancestor = ancestor.root;
			}
		} else {
			// With no parent, the search starts from the parent of NGUI's main UI camera; if there
			// is no camera, there is no anchor.
			var cam = UICamera.mainCamera;
			if( !cam )
				return null;
			ancestor = cam.transform.parent;
			Debug.Log("parent was null, setting it to " + ancestor.name  );
		}
		// The root must carry a UIRoot, with a UICamera below it and a UIAnchor below that; any
		// missing link logs a message and returns null.
		var rootCntrl = ancestor.GetComponent<UIRoot>();
		if( !rootCntrl ) {
			Debug.Log("This needs to be under a UIRoot 2D Camera Anchor group!" );
			return null;
		}
		UICamera uiCam = rootCntrl.GetComponentInChildren<UICamera>();
		if(uiCam == null){
			Debug.Log ("Cant find 2D UICamera");
			return null;
		}
		UIAnchor uiAnchored = uiCam.GetComponentInChildren<UIAnchor>();
		if(uiAnchored == null){
			Debug.Log ("Cant find 2D UIAnchor");
			return null;
		}
		return uiAnchored;
	}
	
	
	void Start()
	{
		Transform ancestor = transform;
		while( ancestor != transform.root ){
			ancestor = transform.root;
		}
		// A dialog that never went through ShowAlertDialog hides itself here. ShowAlertBox calls
		// ShowAlertDialog right after instantiating, before Start runs, so its dialogs stay
		// visible.
		if(didShowAlert == false)
			NGUITools.SetActive( gameObject, false );
		
		UIRoot rootCntrl = ancestor.GetComponent<UIRoot>();
		if( !rootCntrl ) {
			Debug.Log("This needs to be under a UIRoot 2D Camera Anchor group!" );
			return;
		}
		UICamera uiCam = rootCntrl.GetComponentInChildren<UICamera>();
		if(uiCam == null){
			Debug.Log ("Cant find 2D UICamera");
			// Without a camera or anchor, the dialog is detached to the scene root rather than
			// left under its old parent.
			transform.parent = null;
			return;
		}
		UIAnchor uiAnchored = uiCam.GetComponentInChildren<UIAnchor>();
		if(uiAnchored == null){
			Debug.Log ("Cant find 2D UIAnchor");
			transform.parent = null;
			return;
		}
		transform.parent = uiAnchored.transform;
	}
	
	
	void Update()
	{
		if (timeTilEnabled == 0){
			return;
		}

		if(timeTilEnabled > 0){
			timeTilEnabled -= Time.deltaTime;
			if (timeTilEnabled > 0){
				return;
			}
			// Only buttons with label text come back, so a button hidden for a one-button layout
			// stays hidden. Example: a delay of 1.5 keeps both buttons off for about 1.5 seconds
			// of frame time.
			if(rightButtonLabel.text.Length > 0)
				NGUITools.SetActive(rightButtonLabel.transform.parent.gameObject, true);
			if(leftButtonLabel.text.Length > 0)
				NGUITools.SetActive(leftButtonLabel.transform.parent.gameObject, true);
			timeTilEnabled = 0;
		}
	}
	
	#region External System.Action handlers
	/// <summary>
	/// The right button reports 1 and the left reports 0 to the handler, before the dialog destroys
	/// itself.
	/// </summary>
	void RightButtonTapped()
	{
		if( alertBoxComplete != null )
			alertBoxComplete( 1 );
			
		Destroy( gameObject );
	}
	
	
	void LeftButtonTapped()
	{
		if( alertBoxComplete != null )
			alertBoxComplete( 0 );
		
		Destroy( gameObject );
	}
	#endregion
	
	void ShowAlertDialog( string alertTitle, string alertText, string leftButtonText, string rightButtonText, bool showModalBackground, System.Action<int> alertBoxHandler, float enabledDelay )
	{
		
		transform.localPosition = new Vector3( 0, 0, -450 );
		transform.localScale = Vector3.one;
		
		// setup our text
		alertTextLabel.text = alertText;
		alertTitleLabel.text = alertTitle;
		leftButtonLabel.text = leftButtonText;
		rightButtonLabel.text = rightButtonText;
		
		modalOverlaySprite.enabled = showModalBackground;
		
		// setup the handler
		alertBoxComplete += alertBoxHandler;
		timeTilEnabled = enabledDelay;
		
		// Setup 1 button as needed!
		if(leftButtonText == null || leftButtonText.Length == 0)
		{
			// Disable the left button!
			NGUITools.SetActive(leftButtonLabel.transform.parent.gameObject, false);
			// The remaining button is moved to x = 0 to centre it. When both texts are empty, only
			// the left button is hidden, because the right-button check is an else branch.
			Vector3 pos = rightButtonLabel.transform.parent.localPosition;
			pos.x = 0;
			rightButtonLabel.transform.parent.localPosition = pos;
		}
		else if(rightButtonText == null || rightButtonText.Length == 0)
		{
			// Disable the right button!
			NGUITools.SetActive(rightButtonLabel.transform.parent.gameObject, false);
			Vector3 pos = leftButtonLabel.transform.parent.localPosition;
			pos.x = 0;
			leftButtonLabel.transform.parent.localPosition = pos;
			
		}
		// A positive delay hides both buttons, so the alert cannot be dismissed until Update
		// restores them.
		if(enabledDelay > 0)
		{
			NGUITools.SetActive(rightButtonLabel.transform.parent.gameObject, false);
			NGUITools.SetActive(leftButtonLabel.transform.parent.gameObject, false);
		}
		
		// show it
		NGUITools.SetActive( gameObject, true );

		didShowAlert = true;
	}
}
