/*
 * Parachuting soldier that fills the EngineManager contract with inert values: no wheels, zero
 * thrust, wing angle and power, and 100 gun shots. This lets flight code drive it like an
 * airplane. For a network player it floats a red or blue name label above itself and forwards hits
 * and bombs to NetworkAirplane under its player id.
 */
using UnityEngine;

public class ParachuteMovement : MonoBehaviour, Colisionable, EngineManager {
	public bool isFPS = false;
	public Transform soldier;
	public Transform aim;
	public Transform parachute;
	public Transform headTarget;
	public Transform toppart;
	public AudioSource[] audioSource;
	public GUIText playerLabel;
	public ParticleEmitter pe;
	public string playerName;
	public string id;
	private bool networkPlayer = false;
	private Color fontColor = Color.blue;
	private bool dualG;
	private float m_acceleration;
	private float m_rotor;
	private NetworkAirplane network;

	public Transform wheelFRp { get { return null; } }
	public Transform wheelFLp { get { return null; } }
	public Transform wheelBLp { get { return null; } }
	public Transform wheelBRp { get { return null; } }
	public bool dualGun {
		get { return dualG; }
		set { dualG = value; }
	}
	public float acceleration {
		get { return m_acceleration; }
		set { m_acceleration = value; }
	}
	public float rotor {
		get { return m_rotor; }
		set { m_rotor = value; }
	}

	void Start () {
		// NetworkAirplane is looked up only if an airplane object exists; otherwise network stays
		// null.
		if (GameObject.Find("airplane") != null) {
			network = (NetworkAirplane)GameObject.Find("airplane").GetComponent(typeof(NetworkAirplane));
		}
		if (playerLabel != null) {
			playerLabel.enabled = false;
		}
	}

	void Update () {
		if (networkPlayer && playerLabel != null) {
			// The label is anchored two units above the soldier in viewport space and hidden while
			// that point is behind the camera (z ≤ 0).
			Vector3 pos = Camera.main.WorldToViewportPoint(transform.position + Vector3.up * 2);
			playerLabel.enabled = pos.z > 0;
			playerLabel.material.color = fontColor;
			playerLabel.transform.position = new Vector3(pos.x, pos.y, 0);
		}
	}

	public void ActivateNetworkPlayer () {
		networkPlayer = true;
	}

	public void SetEnemy (bool enemy, string clan, string playerName, string myId) {
		fontColor = enemy ? Color.red : Color.blue;
		this.id = myId;
		this.playerName = playerName;
		if (playerLabel != null) {
			// With a clan, the label reads the clan, a blank line, then the name.
			playerLabel.text = clan != null ? clan + "\n\n" + playerName : playerName;
		}
	}

	public float GetTrust (float airdensity, float speedSquared) { return 0f; }
	public float GetWingAngle () { return 0f; }
	public void SetRotorSpeed (float r) { }
	public float GetMaxPower () { return 0f; }
	public float GetManeuver () { return 0f; }
	public int GunShoot () { return 100; }
	public void FadeEngine () { }
	public void StopSmoke () { }
	public void BeginSmoke () { }

	public void Explode () {
		// Explosion only starts particle emission; unlike firing, it plays no sound here.
		if (pe != null) pe.emit = true;
	}

	public void StopExplode () {
		if (pe != null) {
			pe.emit = false;
			pe.ClearParticles();
		}
	}

	public void DisplayAirplane (bool display) {
		if (soldier != null) soldier.gameObject.SetActiveRecursively(display);
	}

	public void FireBullet () {
		// The gun sound is the first audio source and plays only when sound effects are on.
		if (audioSource.Length > 0 && SmartFoxManager.Instance.listenFX) audioSource[0].Play();
	}

	public void FireBullet (Vector3 pos, Vector3 dir) {
		FireBullet();
	}

	public void gotHit (float power) {
		gotHit(power, null);
	}

	public void gotHit (float power, string where) {
		// Only network copies report hits; the local soldier ignores them.
		if (!networkPlayer) return;
		network.EnemyFired(id, power, where);
	}

	public void gotBombed (string byWho) {
		if (!networkPlayer) return;
		// A bomb counts as a hit of power 50 with no location.
		network.EnemyFired(id, 50f, null);
	}

	public string getName () {
		return playerName;
	}
}
