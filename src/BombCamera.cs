/*
 * A camera that stays off until FollowBomb gives it a bomb. From then on, each LateUpdate places
 * it at the bomb's position plus offset (10 up and 10 behind by default) and points it at the
 * bomb. It turns itself off once the bomb reference reads null, which includes the bomb having
 * been destroyed.
 */
using UnityEngine;

public class BombCamera : MonoBehaviour {
	public Vector3 offset = new Vector3(0, 10, -10);
	private BombTrajectory bomb;

	void Awake () {
		camera.enabled = false;
	}

	public void FollowBomb (BombTrajectory bomb) {
		this.bomb = bomb;
		camera.enabled = true;
	}

	void LateUpdate () {
		if (bomb == null) {
			camera.enabled = false;
			return;
		}
		transform.position = bomb.transform.position + offset;
		transform.LookAt(bomb.transform);
	}
}
