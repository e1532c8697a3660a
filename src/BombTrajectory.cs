/*
 * A bomb that explodes on its first enabled collision. It spawns the optional explosion effect for
 * 3 seconds, then reports a hit for each collider within radius, at most once per target: a body
 * named "airplane" goes to the Main Camera's SetScreen, anything else to a Colisionable on the
 * collider or its rigidbody. Finally it destroys itself. ResetBomb prepares a dropped bomb: it
 * moves the bomb under BaseGame, stamps it with the player's id when connected, and hands it to
 * the bomb camera.
 */
using UnityEngine;

public class BombTrajectory : MonoBehaviour {
	public BombCamera bombCamera;
	public bool bombEnabled = true;
	public string playerId;
	public string ignoreCollision;
	public float radius = 15f;
	public GameObject explosion;
	private bool exploded;

	// The local player's bomb, dropped: in a multiplayer game it carries the player's id.
	public void ResetBomb (BombCamera camera) {
		exploded = false;
		bombCamera = camera;
		if (SmartFoxManager.IsConnected()) {
			playerId = "" + SmartFoxManager.Connection.MySelf.Id;
		}
		transform.parent = GameObject.Find("BaseGame").transform;
		if (bombCamera != null) {
			bombCamera.FollowBomb(this);
		}
	}

	void OnCollisionEnter (Collision collision) {
		// The exploded flag stops a second collision in the same frame from exploding again,
		// because Destroy only takes effect at the end of the frame.
		if (!bombEnabled || exploded || (ignoreCollision != null && collision.gameObject.tag == ignoreCollision)) {
			return;
		}
		exploded = true;
		Vector3 pos = transform.position;
		if (explosion != null) {
			Destroy(Instantiate(explosion, pos, Quaternion.identity), 3f);
		}
		SetScreen screen = (SetScreen)GameObject.Find("Main Camera").GetComponent(typeof(SetScreen));
		// This one list holds both rigidbodies and Colisionables, so a target built from several
		// colliders is hit only once.
		System.Collections.ArrayList bombed = new System.Collections.ArrayList();
		foreach (Collider c in Physics.OverlapSphere(pos, radius)) {
			if (ignoreCollision != null && c.gameObject.tag == ignoreCollision) {
				continue;
			}
			Rigidbody body = c.attachedRigidbody;
			if (body != null && body.gameObject.name == "airplane") {
				if (!bombed.Contains(body)) {
					bombed.Add(body);
					screen.gotBombed(pos, playerId);
				}
				continue;
			}
			Colisionable target = (Colisionable)c.gameObject.GetComponent(typeof(Colisionable));
			if (target == null && body != null) {
				target = (Colisionable)body.gameObject.GetComponent(typeof(Colisionable));
			}
			if (target != null && !bombed.Contains(target)) {
				bombed.Add(target);
				target.gotBombed(playerId);
			}
		}
		Destroy(gameObject);
	}
}
