/*
 * Tank that subtracts each hit's power from hitsToDie and, at zero or below, is marked destroyed
 * and starts smoking; a bomb destroys it at once.
 */
using UnityEngine;

public class TankCollider : MonoBehaviour, Colisionable {
	public bool destroyed = false;
	public float hitsToDie = 3f;
	public ParticleEmitter smoke;

	public void gotHit (float power) {
		gotHit(power, null);
	}

	public void gotHit (float power, string where) {
		// With 3 to start, shots of power 0.25 destroy it on the twelfth hit.
		hitsToDie -= power;
		if (hitsToDie <= 0f) {
			gotBombed(null);
		}
	}

	public void gotBombed (string byWho) {
		destroyed = true;
		if (smoke != null) smoke.emit = true;
	}

	public string getName () {
		return null;
	}
}
