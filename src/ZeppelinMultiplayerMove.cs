using UnityEngine;

public class ZeppelinMultiplayerMove : MonoBehaviour, ColisionableZep {
	public Healthbar[] rotorSmokes;
	public Transform healthBar;
	public Transform[] path;
	public float speed = 8f;
	public float hitsToDie = 20f;
	private float m_hitsLeft = 20f;
	private int fans = 2;
	private int next;
	private bool down;

	// The hull's health, as the game room's zepLife says; at zero the zeppelin is down.
	public float hitsLeft {
		get { return m_hitsLeft; }
		set {
			m_hitsLeft = value;
			Vector3 scale = healthBar.localScale;
			scale.x = Mathf.Max(0f, m_hitsLeft / hitsToDie);
			healthBar.localScale = scale;
			if (m_hitsLeft <= 0f && !down) {
				down = true;
				rigidbody.useGravity = true;
				((NetworkAirplane)GameObject.Find("airplane").GetComponent(typeof(NetworkAirplane))).ZeppelinDown();
			}
		}
	}

	public void OneDown () {
		fans--;
	}

	void FixedUpdate () {
		if (down || path.Length == 0) {
			return;
		}
		Vector3 to = path[next].position - transform.position;
		if (to.magnitude < speed * Time.deltaTime * 2f) {
			next = Mathf.Min(next + 1, path.Length - 1);
			return;
		}
		rigidbody.MovePosition(transform.position + to.normalized * speed * Time.deltaTime);
		transform.LookAt(path[next]);
	}

	// A hit on the hull counts only once both rotors are down; the server keeps the score.
	public void gotHit (float power) {
		gotHit(power, "hull");
	}

	public void gotHit (float power, string where) {
		if (fans == 0 && !down) {
			((NetworkAirplane)GameObject.Find("airplane").GetComponent(typeof(NetworkAirplane))).EnemyFired("-1", power, where);
		}
	}

	public void gotBombed (string byWho) {
	}

	public string getName () {
		return null;
	}
}
