using UnityEngine;

public class ZeppelinMultiplayerMove : MonoBehaviour, ColisionableZep {
	public Healthbar[] rotorSmokes;
	public float hitsToDie = 20f;
	private float hl = 20f;

	public float hitsLeft {
		get { return hl; }
		set { hl = value; }
	}

	public void OneDown () {
	}

	public void gotHit (float power) {
	}

	public void gotHit (float power, string where) {
	}

	public void gotBombed (string byWho) {
	}

	public string getName () {
		return null;
	}
}
