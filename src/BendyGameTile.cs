using UnityEngine;
using System.Collections;

//Each tile inside the tunnel, one of which each being either blank or a trap tile
public class BendyGameTile : MonoBehaviour {
	
	public GameTileType tileType;
	public Vector3 startPosition;
	public bool isActive = false;
	/// <summary>
	/// Shared with OnMouseExit, and cleared at the start of each BounceAlpha.
	/// </summary>
	bool stopColorBounce = false;

	BendyGameTunnel gameTunnel;
	
	// Use this for initialization
	void Start () {
		gameTunnel = NGUITools.FindInParents<BendyGameTunnel>(gameObject);
		if (gameTunnel == null) {
			Debug.Log("Can't find gameTunnel!");
		}
	}
	
	//Set the tile type of this game tile
	public void setTileType(GameTileType newType) {
		tileType = newType;
		// Only BlackTile is black; every other type, traps included, is white.
		if (newType == GameTileType.BlackTile) {
			renderer.material.color = Color.black;
		} else {
			renderer.material.color = Color.white;
		}
	}

	//Taken from http://answers.unity3d.com/questions/232434/lerp-alpha-on-a-material.html
	//Bounce the color between its original color and faded color.
	IEnumerator BounceAlpha(float duration, float targetAlpha) {
		stopColorBounce = false;
		Color c = renderer.material.color;
		float elapsedTime = 0.0f;
		float startAlpha = c.a; //start fading from the original alpha
		
 		float originalAlpha = c.a;

		// Each pass swaps start and target, so alpha goes back and forth once per duration. From
		// alpha 1 with duration 0.5 and target 0.25, it reaches 0.25 after 0.5 s and returns.
		while(!stopColorBounce && isActive) {

			while(elapsedTime <= duration) {
				c.a = Mathf.Lerp(startAlpha, targetAlpha, (elapsedTime / duration));
				renderer.material.color = c;
				yield return null;
				
				if (stopColorBounce || !isActive) {
			
					//Reset the color.
					if (isActive) {
						c.a = originalAlpha;
						renderer.material.color = c;
					}
					
					break;
				}
				
				elapsedTime += Time.deltaTime;
			}
			
			//Switch the values
			float tmp = startAlpha;
			startAlpha = targetAlpha;
			targetAlpha = tmp;
			
			elapsedTime = 0.0f;
			
		}
	}


	//Update the tile if its a trap tile
	void Update () {
		//Debug for test purposes.
		//Indicate which tiles are traps vs. which are not
		if (tileType == GameTileType.TrapTile) {
			// A trap tile should never be black; if it is, it is shown red.
			if (renderer.material.color == Color.black) {
				//Something is wrong!!!
				Debug.Log("Error with color " + name);
				renderer.material.color = Color.red;
			}
		}
	}

	//Determine if the player touched the trap tile
	void OnMouseDown() {
		// Taps do nothing on inactive tiles or while the tunnel advances. Only a BlackTile tap
		// requests an advance.
		if (!isActive || gameTunnel.isAdvancing) {
			return;
		}
		
		if (tileType == GameTileType.BlackTile) {
			gameTunnel.advanceTile = true;
			
			//So we dont get anymore input
			isActive = false;
		}
	}
	
	//Start highlighting the cell
	void OnMouseEnter() {
		// Unity sends mouse events only to objects with a collider.
		if (isActive) {
			StartCoroutine(BounceAlpha(0.5f, 0.25f));
		}
	}
	
	void OnMouseExit() {
		stopColorBounce = true;
	}
}
