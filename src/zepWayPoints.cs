/*
 * Hands this object's child transforms, sorted by name, to the linked airship as its route.
 */
using UnityEngine;
using System.Collections;

public class zepWayPoints : MonoBehaviour {
	
	
	
	
	public ZepellinWay seekProtection;
	
	private void Start () {
		ArrayList t = seekProtection.GetGameObjectTransforms(gameObject);
		
		seekProtection.AddTransforms(t);
		
	}
}
