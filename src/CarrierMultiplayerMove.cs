using UnityEngine;

public class CarrierMultiplayerMove : MonoBehaviour, Colisionable {
	public enum CarrierSide { Friend, Enemy, Neutral }

	public GameObject icon;
	public int carrierIndex;
	public Transform[] path;
	public float speed = 5f;
	public float hitsToDie = 10f;
	private double percentage;
	private float hl = 10f;

	public CarrierSide CarrierSideType {
		get {
			if (percentage == 0) return CarrierSide.Neutral;
			bool teamA = percentage > 0;
			return teamA == (SmartFoxManager.getAirplaneTeam() == 0) ? CarrierSide.Friend : CarrierSide.Enemy;
		}
	}

	public double PercentageBar {
		get { return percentage; }
		set { percentage = value; }
	}

	public float hitsLeft {
		get { return hl; }
		set { hl = value; }
	}

	public void ImmediatePositionCarrier () {
		if (path != null && path.Length > 0) {
			int index = (int)(SmartFoxManager.gameBegins / 1000f * speed / 100f) % path.Length;
			transform.position = path[index].position;
		}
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
