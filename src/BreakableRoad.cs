/*
 * Shows either the intact road or the broken one. The road counts as broken only when the current
 * room has a variable named after this object whose value is 0. With no room or no such variable,
 * the road stays intact.
 */
using UnityEngine;

public class BreakableRoad : MonoBehaviour {
	public GameObject road;
	public GameObject broken;

	public void Recalculate () {
		bool isBroken = SmartFoxManager.room != null && SmartFoxManager.room.ContainsVariable(name) && SmartFoxManager.room.GetVariable(name).GetIntValue() == 0;
		road.SetActiveRecursively(!isBroken);
		broken.SetActiveRecursively(isBroken);
	}
}
