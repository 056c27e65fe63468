/*
 * Grows the object from initialScale to unit scale, then destroys it. Zero inspector values fall
 * back to 0.25 scale and speed 1.
 */
using UnityEngine;

public class TouchTile : MonoBehaviour 
{
	public float scaleSpeed;
	public float initialScale;

	float elapsedTime;

	void Start () 
	{
		if (initialScale == 0) 
		{
			initialScale = 0.25f;
		}

		transform.localScale = Vector3.one * initialScale;
		transform.eulerAngles = Vector3.zero;
		transform.localPosition = new Vector3(0.0f, 0.0f, -0.01f);
		elapsedTime = 0.0f;

		if (scaleSpeed == 0.0f) 
		{
			scaleSpeed = 1.0f;
		}
	}

	void Update()
	{
		float scale = Mathf.Lerp(initialScale, 1.0f, elapsedTime);

		transform.localScale = Vector3.one * scale;

		// With scaleSpeed 1 the effect lasts about one second; with 2, about half a second.
		elapsedTime += (scaleSpeed *  Time.deltaTime);

		if (elapsedTime > 1.0f) 
		{
			Destroy(gameObject);
		}
	}
}
