/*
 * Hitscan gun. Fire casts one ray up to range against the given layer mask. If the hit rigidbody
 * belongs to the object named airplane, power goes to the local player through SetScreen.
 * Otherwise it goes to a Colisionable on the hit object or on its rigidbody's object.
 * FireWithNetwork does the same and also sends the shot through NetworkAirplane.
 */
using UnityEngine;

public class GunTrajectory : MonoBehaviour, Weapon {
	public float power = 0.25f;
	public float range = 1000f;
	/// <summary>
	/// -1 has every bit set, which as a layer mask means all layers.
	/// </summary>
	private int m_layermark = -1;
	private NetworkAirplane network;
	private SetScreen screen;

	public int layermark {
		get { return m_layermark; }
		set { m_layermark = value; }
	}

	void Start () {
		network = (NetworkAirplane)GameObject.Find("airplane").GetComponent(typeof(NetworkAirplane));
		screen = (SetScreen)GameObject.Find("Main Camera").GetComponent(typeof(SetScreen));
	}

	public void FireWithNetwork (Vector3 pos, Vector3 dir, int layer) {
		Fire(pos, dir, layer);
		network.Fire(pos, dir);
	}

	public void Fire (Vector3 pos, Vector3 dir, int layer) {
		RaycastHit hit;
		if (!Physics.Raycast(pos, dir, out hit, range, layer)) {
			return;
		}
		Rigidbody body = hit.collider.attachedRigidbody;
		if (body != null && body.gameObject.name == "airplane") {
			screen.gotHit(power);
			return;
		}
		// The collider's own object is checked first, then the rigidbody's, so a child collider
		// still passes the hit to its parent; the hit object's name goes along as the location.
		Colisionable shot = (Colisionable)hit.collider.gameObject.GetComponent(typeof(Colisionable));
		if (shot == null && body != null) {
			shot = (Colisionable)body.gameObject.GetComponent(typeof(Colisionable));
		}
		if (shot != null) {
			shot.gotHit(power, hit.collider.gameObject.name);
		}
	}
}
