using UnityEngine;

public class DebugPanel : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
		NGUITools.SetActive (gameObject, false);
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
