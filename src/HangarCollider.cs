/*
 * Hangar that ignores gun hits and reacts only to bombs. The first gotBombed swaps the model for
 * its ruins. If the bomb came from this client's own user id, it also reports the kill to
 * NetworkAirplane. Restart undoes the swap.
 */
using UnityEngine;

public class HangarCollider : MonoBehaviour, Colisionable {
	public bool destroyed = false;
	public GameObject model;
	public GameObject ruins;

	public void gotHit (float power) {
	}

	public void gotHit (float power, string where) {
	}

	public void gotBombed (string byWho) {
		// Further bombs on a destroyed hangar do nothing, so a kill is reported once until
		// Restart.
		if (destroyed) {
			return;
		}
		destroyed = true;
		if (model != null) model.SetActiveRecursively(false);
		if (ruins != null) ruins.SetActiveRecursively(true);
		// byWho is compared with the local user id as a string: id 7 matches "7".
		if (byWho != null && SmartFoxManager.IsConnected() && byWho == "" + SmartFoxManager.Connection.MySelf.Id) {
			NetworkAirplane network = (NetworkAirplane)GameObject.Find("airplane").GetComponent(typeof(NetworkAirplane));
			network.GotBombed(getName(), byWho);
		}
	}

	public void Restart () {
		destroyed = false;
		if (model != null) model.SetActiveRecursively(true);
		if (ruins != null) ruins.SetActiveRecursively(false);
	}

	public string getName () {
		// A parent whose name starts with h gives the hangar's name; otherwise this object's own
		// name is used.
		return transform.parent != null && transform.parent.name.StartsWith("h") ? transform.parent.name : name;
	}
}
