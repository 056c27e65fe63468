/*
 * Has an empty Start, so the component does nothing at runtime.
 */
using UnityEngine;


public class ScaleOnSurface : MonoBehaviour 
{
	void Start()
	{
	}
}
