/*
 * Engine and hit handler for a propeller airplane. It gives flight code thrust, wing angle and
 * limits, taking the server's per-plane values when connected. It spins the propeller and pitches
 * the engine sound with rotor speed, and runs the explosion and smoke particles. For network
 * copies it shows a name label and forwards hits to NetworkAirplane.
 */
using UnityEngine;

public class PropellerManager : MonoBehaviour, Colisionable, EngineManager {
	public float maxpower = 100f;
	public float fansurface = 3f;
	public float trustcoefficient = 0.0103f;
	public float wingAngle = -5f;
	public float maneuver = 1f;
	public int gunShots = 450;
	public Transform propeller;
	public Transform wheelFR;
	public Transform wheelFL;
	public Transform wheelBL;
	public Transform wheelBR;
	public GameObject model;
	public AudioSource[] audioSource;
	public ParticleEmitter pe;
	public ParticleEmitter smoke;
	public GUIText playerLabel;
	public Material specialMaterial;
	public string playerName;
	public string id;
	/// <summary>
	/// acceleration and rotor are plain storage for the flight code; StopExplode zeroes both.
	/// </summary>
	private bool dualG = false;
	private float m_acceleration;
	private float m_rotor;
	private float speed;
	/// <summary>
	/// Set by FadeEngine; it turns on the label and hit reporting.
	/// </summary>
	private bool networkPlayer = false;
	private Color fontColor = Color.blue;
	private NetworkAirplane network;

	public Transform wheelFRp { get { return wheelFR; } }
	public Transform wheelFLp { get { return wheelFL; } }
	public Transform wheelBLp { get { return wheelBL; } }
	public Transform wheelBRp { get { return wheelBR; } }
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
		if (GameObject.Find("airplane") != null) {
			network = (NetworkAirplane)GameObject.Find("airplane").GetComponent(typeof(NetworkAirplane));
		}
		if (playerLabel != null) {
			playerLabel.enabled = false;
		}
	}

	void Update () {
		if (propeller != null) {
			// Turns by speed × 10 degrees per frame, capped at 360: rotor speed 20 gives 200
			// degrees.
			propeller.Rotate(Vector3.forward * Mathf.Clamp(speed * 10f, 0f, 360f), Space.Self);
		}
		if (networkPlayer && playerLabel != null) {
			Vector3 pos = Camera.main.WorldToViewportPoint(transform.position + Vector3.up * 2);
			playerLabel.enabled = pos.z > 0;
			playerLabel.material.color = fontColor;
			playerLabel.transform.position = new Vector3(pos.x, pos.y, 0);
		}
	}

	public void SetEnemy (bool enemy, string clan, string playerName, string myId) {
		fontColor = enemy ? Color.red : Color.blue;
		this.id = myId;
		this.playerName = playerName;
		if (playerLabel != null) {
			playerLabel.text = clan != null ? clan + "\n\n" + playerName : playerName;
		}
	}

	public float GetTrust (float airdensity, float speedSquared) {
		// Thrust grows with the square of the rotor, and speedSquared is not used: with the
		// defaults, density 1 and rotor 10 give 0.0103 × 3 × 100 ≈ 3.09.
		return trustcoefficient * fansurface * airdensity * m_rotor * m_rotor;
	}

	public float GetWingAngle () {
		return wingAngle;
	}

	public void SetRotorSpeed (float r) {
		speed = r;
		if (SmartFoxManager.Instance.listenEngine && audioSource.Length > 1 && audioSource[1].isPlaying) {
			// Pitch is 0.5 + speed / 45, clamped to 0.5..2: speed 45 gives 1.5, and from 67.5 up
			// it stays at 2.
			audioSource[1].pitch = Mathf.Clamp(0.5f + speed / 45f, 0.5f, 2f);
		}
	}

	public float GetMaxPower () {
		// When connected and the plane table is loaded, the server's limits for airplaneIndex
		// replace the inspector values; the same holds for the two methods below.
		if (SmartFoxManager.IsConnected() && SmartFoxManager.planes != null) {
			return SmartFoxManager.getMaxSpeed(SmartFoxManager.airplaneIndex);
		}
		return maxpower;
	}

	public float GetManeuver () {
		if (SmartFoxManager.IsConnected() && SmartFoxManager.planes != null) {
			return SmartFoxManager.getMaxMan(SmartFoxManager.airplaneIndex);
		}
		return maneuver;
	}

	public int GunShoot () {
		if (SmartFoxManager.IsConnected() && SmartFoxManager.planes != null) {
			return SmartFoxManager.getMaxArm(SmartFoxManager.airplaneIndex);
		}
		return gunShots;
	}

	public void Explode () {
		// Returns while already exploding, so the smoke stop and the sound happen once per
		// explosion.
		if (pe != null && pe.emit) return;
		StopSmoke();
		if (pe != null) pe.emit = true;
		// Audio sources by index: 1 engine, 2 gun, 3 explosion; each use checks the array length
		// first.
		if (audioSource.Length > 3 && SmartFoxManager.Instance.listenFX) audioSource[3].Play();
	}

	public void StopExplode () {
		StopSmoke();
		if (pe != null) {
			pe.emit = false;
			pe.ClearParticles();
		}
		acceleration = 0f;
		// GetTrust reads rotor, so thrust drops to zero after this.
		rotor = 0f;
	}

	public void BeginSmoke () {
		if (smoke != null && !smoke.emit) {
			smoke.emit = true;
		}
	}

	public void StopSmoke () {
		if (smoke != null && smoke.emit) {
			smoke.emit = false;
			smoke.ClearParticles();
		}
	}

	public void FireBullet () {
		if (audioSource.Length > 2 && SmartFoxManager.Instance.listenFX) audioSource[2].Play();
	}

	public void FireBullet (Vector3 pos, Vector3 dir) {
		FireBullet();
	}

	public void FadeEngine () {
		networkPlayer = true;
		// Starts the engine loop only if sound is on and it is not already playing.
		if (audioSource.Length > 1 && SmartFoxManager.Instance.listenEngine && !audioSource[1].isPlaying) audioSource[1].Play();
	}

	public void DisplayAirplane (bool display) {
		if (model != null) {
			model.SetActiveRecursively(display);
		}
	}

	public void ChangeTexture () {
		// Needs the model, its renderer and the special material; if any is missing, nothing
		// changes.
		if (model != null && model.renderer != null && specialMaterial != null) {
			model.renderer.sharedMaterial = specialMaterial;
		}
	}

	public void gotHit (float power) {
		gotHit(power, null);
	}

	public void gotHit (float power, string where) {
		// Only network copies report hits, under this plane's id.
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
