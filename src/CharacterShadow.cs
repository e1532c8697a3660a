/*
 * After each frame's movement, keeps this object at the target's position plus offset, 20 units
 * above by default. It does nothing while there is no target.
 */
using UnityEngine;

public class CharacterShadow : MonoBehaviour {
	public GameObject target;
	public Vector3 offset = new Vector3(0, 20, 0);

	void LateUpdate () {
		if (target != null) {
			transform.position = target.transform.position + offset;
		}
	}
}
