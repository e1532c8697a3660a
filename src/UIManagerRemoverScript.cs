/*
 * Deletes its own game object as soon as it wakes, so its components never reach Start.
 */
using UnityEngine;

public class UIManagerRemoverScript : MonoBehaviour {
	
	void Awake ()
	{
		DestroyImmediate(gameObject);
	}
}
