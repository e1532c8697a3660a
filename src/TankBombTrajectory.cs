/*
 * Tank shell that explodes on its first collision, unless it is disabled or the other object
 * carries the ignoreCollision tag. It scans a sphere of radius around itself and damages only the
 * first target it finds: either the local airplane, through SetScreen, or a Colisionable. Then it
 * destroys itself.
 */
using UnityEngine;

public class TankBombTrajectory : MonoBehaviour {
	public bool bombEnabled = true;
	public string playerId;
	public string ignoreCollision;
	public float radius = 5f;
	public float power = 1f;
	private bool exploded;

	public void ResetBomb (BombCamera camera) {
		exploded = false;
		bombEnabled = true;
		rigidbody.isKinematic = false;
	}

	void OnCollisionEnter (Collision collision) {
		// exploded stops a second contact from exploding again before Destroy takes effect.
		if (!bombEnabled || exploded || (ignoreCollision != null && collision.gameObject.tag == ignoreCollision)) {
			return;
		}
		exploded = true;
		Vector3 pos = transform.position;
		foreach (Collider c in Physics.OverlapSphere(pos, radius)) {
			if (ignoreCollision != null && c.gameObject.tag == ignoreCollision) {
				continue;
			}
			Rigidbody body = c.attachedRigidbody;
			if (body != null && body.gameObject.name == "airplane") {
				((SetScreen)GameObject.Find("Main Camera").GetComponent(typeof(SetScreen))).gotHit(power, playerId, null, null);
				// break: one target per explosion takes damage, in the order OverlapSphere returns
				// them.
				break;
			}
			Colisionable target = (Colisionable)c.gameObject.GetComponent(typeof(Colisionable));
			if (target == null && body != null) {
				target = (Colisionable)body.gameObject.GetComponent(typeof(Colisionable));
			}
			if (target != null) {
				target.gotHit(power, c.gameObject.name);
				break;
			}
		}
		Destroy(gameObject);
	}
}
