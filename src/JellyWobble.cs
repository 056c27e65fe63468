/*
 * Scales the object through each factor in scaleFactor after startWobble is set, then eases back
 * to its original scale and calls wobbleComplete. A stage of -1 means idle, and each stage lerps
 * from the previous factor to the next over an equal share of wobbleDuration.
 */
using UnityEngine;

public class JellyWobble : MonoBehaviour {
	public static JellyWobble currentWobble;

	public bool jellySquash = false;

	public bool startWobble;
	public float[] scaleFactor;
	public float wobbleDuration;
	public System.Action wobbleComplete;

	private Vector3 initialScale;
	
	private float elapsedTime;
	private int stage;
	private float stageDuration;
	private float initialScaleFactor;
	private float targetScaleFactor;

	// Use this for initialization
	void Start () {
		resetWobble();
	}
	
	// Update is called once per frame
	void Update () {
		elapsedTime += Time.deltaTime;
		
		if (stage < 0 && startWobble) {
			startWobble = false;
			resetWobble();
			
			// With no factors or a zero duration, stage stays -1 and the request is dropped.
			if (scaleFactor != null && scaleFactor.Length > 0 && stageDuration > 0) {
				stage = 0;
				initialScaleFactor = 1.0f;
				targetScaleFactor = scaleFactor[0];
			}
		} else if (stage >= 0) {
			processWobble();
		}
	}
		
	void processWobble() {
		currentWobble = this;
		float currentScale = Mathf.Lerp(initialScaleFactor, targetScaleFactor, elapsedTime/stageDuration);

		if (jellySquash) {
			// Squash divides width and multiplies height, so a factor of 1.2 gives x 0.83 and y
			// 1.2.
			transform.localScale = new Vector3 (initialScale.x/currentScale, initialScale.y*currentScale, initialScale.z);
		} else {
			transform.localScale = initialScale * currentScale;
		}
		
		if (elapsedTime >= stageDuration) {
			//Done with this stage
			//Go to next stage
			elapsedTime = 0;
			stage++;
			
			initialScaleFactor = targetScaleFactor;

			if (stage < scaleFactor.Length) {
				targetScaleFactor = scaleFactor[stage];
			} else if (stage == scaleFactor.Length) {
				// One extra stage after the last factor returns to 1.0.
				targetScaleFactor = 1.0f;
			} else {
				//Done doing wobble! Flag to end
				stage = -1;
				if (wobbleComplete != null) {
					wobbleComplete();
				}
			}
		}
	}

	void resetWobble() {
		initialScale = transform.localScale;
		elapsedTime = 0;
		stage = -1;
		
		//Add an extra stage so we get back to the original scale
		if (scaleFactor != null && scaleFactor.Length > 0) {
			// For example, three factors over 0.8 seconds give four stages of 0.2 seconds each.
			stageDuration = wobbleDuration/(scaleFactor.Length+1);
		}
	}
}
