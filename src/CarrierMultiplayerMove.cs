/*
 * A carrier that loops along its path at a fixed speed and can be captured and bombed. Move adds
 * distance to traveled, wraps the total with Mathf.Repeat by the path's full length, and places
 * the carrier on the leg that contains that distance. ImmediatePositionCarrier sets traveled from
 * SmartFoxManager.gameBegins, divided by 1000 as if it were milliseconds. A bombing with a known
 * bomber, or hitsLeft reaching zero, is reported to the NetworkAirplane on the object named
 * "airplane".
 */
using UnityEngine;

public class CarrierMultiplayerMove : MonoBehaviour, Colisionable {
	public enum CarrierSide { Friend, Enemy, Neutral }

	public GameObject icon;
	public Transform healthBar;
	public Transform[] path;
	public float speed = 5f;
	private double percentage;
	private float m_hitsLeft = 10f;
	private float traveled;

	// Whose carrier it is: the capture bar runs from -1 (team b) to 1 (team a).
	public CarrierSide CarrierSideType {
		get {
			if (percentage == 0 || SmartFoxManager.allVsAll) return CarrierSide.Neutral;
			// Example: at percentage 0.4, a team-0 player sees Friend and a team-1 player sees
			// Enemy. At 0, or in all-versus-all, the carrier is Neutral.
			return (percentage > 0) == (SmartFoxManager.getAirplaneTeam() == 0) ? CarrierSide.Friend : CarrierSide.Enemy;
		}
	}

	public double PercentageBar {
		get { return percentage; }
		set {
			percentage = value;
			Vector3 scale = healthBar.localScale;
			scale.x = (float)System.Math.Abs(value);
			healthBar.localScale = scale;
		}
	}

	public float hitsLeft {
		get { return m_hitsLeft; }
		set {
			m_hitsLeft = value;
			Vector3 scale = healthBar.localScale;
			// Ten hits left gives a full bar, and five gives half. PercentageBar writes the same x
			// scale, so whichever setter ran last decides the bar.
			scale.x = Mathf.Max(0f, m_hitsLeft / 10f);
			healthBar.localScale = scale;
			if (m_hitsLeft <= 0f) {
				((NetworkAirplane)GameObject.Find("airplane").GetComponent(typeof(NetworkAirplane))).CarrierDown();
			}
		}
	}

	// Where the carrier is since the game began, along its path.
	public void ImmediatePositionCarrier () {
		traveled = SmartFoxManager.gameBegins / 1000f * speed;
		Move(0f);
	}

	private void Move (float distance) {
		traveled += distance;
		float length = 0f;
		for (int i = 0; i + 1 < path.Length; i++) length += (path[i + 1].position - path[i].position).magnitude;
		// Example: with legs of 100 and 50 and traveled at 170, d = Repeat(170, 150) = 20, which
		// puts the carrier 20% of the way along the first leg.
		float d = length > 0f ? Mathf.Repeat(traveled, length) : 0f;
		for (int i = 0; i + 1 < path.Length; i++) {
			float leg = (path[i + 1].position - path[i].position).magnitude;
			if (d <= leg) {
				transform.position = Vector3.Lerp(path[i].position, path[i + 1].position, leg > 0f ? d / leg : 0f);
				return;
			}
			d -= leg;
		}
	}

	void Update () {
		Move(speed * Time.deltaTime);
	}

	public void gotHit (float power) {
	}

	public void gotHit (float power, string where) {
	}

	public void gotBombed (string byWho) {
		if (byWho != null) {
			((NetworkAirplane)GameObject.Find("airplane").GetComponent(typeof(NetworkAirplane))).BombCarrier(name);
		}
	}

	public string getName () {
		return name;
	}
}
