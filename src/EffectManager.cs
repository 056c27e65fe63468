/*
 * Keeps a single EffectManager in the scene, whose effectObjects hold inactive templates;
 * PlayEffect clones the template at an index as a child of the manager, places it at a local
 * position and activates it, so Awake must run before any PlayEffect call.
 */
using UnityEngine;

//Manage special effects for the bendy game.
public class EffectManager : MonoBehaviour {
	public const int SKULLEFFECT = 0;
	public const int STARSEFFECT = 1;
	public const int BONUSLIFEEFFECT = 2;

	private static EffectManager instance;

	public GameObject[] effectObjects;

	// Use this for initialization
	void Awake () {
		if (instance != null) {
			Debug.Log("Can only be one instance of EffectManager!");
			Destroy(gameObject);
			return;
		}
		
		instance = this;

		//Everything starts as inactive
		foreach(GameObject effect in effectObjects) {
			effect.SetActive(false);
		}
	}

	public static void PlayEffect(int effectID, Vector3 position) {
		// IDs at or past the array length are ignored.
		if (effectID >= instance.effectObjects.Length) {
			return;
		}

		GameObject newEffect = NGUITools.AddChild(instance.gameObject, instance.effectObjects[effectID]);
		newEffect.transform.localPosition = position;
		newEffect.SetActive(true);
	}
}
