/*
 * At Start, appends every descendant transform of this object, but not the object itself, to the
 * SeekProtection route in GetComponentsInChildren order.
 */
using UnityEngine;

public class mailWayPoints : MonoBehaviour {
	public SeekProtection seekProtection;
	// Use this for initialization
	void Start () {
		Component[] components=this.gameObject.GetComponentsInChildren(typeof(Transform));
		foreach (Transform t in components) {
			if (t!=this.transform){
				seekProtection.AddTransforms(t);	
			}
		}
	}
}
