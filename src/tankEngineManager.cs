/*
 * Drives a tank's label, wheels, sounds, particle effects and hit reporting. Start reparents the
 * engine collider and aiming transform, finds the "airplane" NetworkAirplane and cycles the
 * object's activation. SetEnemy fills the label. Until FadeEngine marks the tank as a network
 * player, the label stays hidden and hits are ignored. Shots go to the TankGun, and hits go to
 * NetworkAirplane.EnemyFired.
 */
using UnityEngine;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Requests;
using Sfs2X.Util;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;

public class TankEngineManager : MonoBehaviour,Colisionable,EngineManager {

	public float maxpower = 40;
	public float fansurface=3f;
	public float trustcoefficient=0.05f;
	public Transform [] wheels;
	public Transform engineCollider;
	public Transform aiming;
	public Transform canon;
	public Transform torret;
	bool dualG=false;
	public GameObject colliders;
	/// <summary>
	/// Indexed by role: 0 is played by TurnEngineOn, 1 is the running engine whose pitch follows
	/// speed, 2 is the shot and 3 the explosion. The array therefore needs at least four entries.
	/// </summary>
	public AudioSource [] audioSource;
	public ParticleEmitter pe;
	public ParticleEmitter smoke;
	
	public bool dualGun {
		get { return dualG; }
		set { dualG = value; }
	}
	float m_acceleration;
	public float acceleration {
		get { return m_acceleration; }
		set { m_acceleration = value; }
	}
	float m_rotor;
	public float rotor {
		get { return m_rotor; }
		set { m_rotor = value; }
	}
	public Transform targetToFollow;
	public float trust;
	bool networkPlayer=false;
	
	public GUIText playerLabel;
	private Transform textTransform;
	public string playerName;
	public string id;
	public TankGun gun;
	public string textureName;
	public Transform wheelFR;
	public Transform wheelFL;
	public Transform wheelBL;
	public Transform wheelBR;
	public bool isTankFromParachuter=false;
	private Color fontColor=Color.blue;
	
	private int rankId=1;
	
	public Transform wheelFRp {
		get { return wheelFR; }
	}
	
	public Transform wheelFLp {
		get { return wheelFL; }
	}
	
	public Transform wheelBLp {
		get { return wheelBL; }
	}
	
	public Transform wheelBRp {
		get { return wheelBR; }
	}

	void  Start  (){
		useGUILayout = false;
		textTransform = playerLabel.transform;
		engineCollider.parent = torret;
		aiming.parent = canon;
		
		if (GameObject.Find("airplane") != null) {
			network = (NetworkAirplane) GameObject.Find("airplane").GetComponent(typeof(NetworkAirplane));
		}
		
		gameObject.SetActiveRecursively(false);
		gameObject.SetActiveRecursively(true);
		colliders.SetActiveRecursively(true);
		playerLabel.enabled = false;
	}
	
	public void SetEnemy(bool enemy, string clan, string playerName, string myId) {
		this.fontColor = enemy ? Color.red:Color.blue;
		this.id = myId;
		this.playerName = playerName;
		this.playerLabel.text = clan != null? clan+"\n\n"+playerName:playerName;
		// myId must be a numeric user id, since int.Parse throws on anything else.
		rankId = SmartFoxManager.Connection.UserManager.GetUserById(int.Parse(myId)).GetVariable("rankid").GetIntValue();
	}

   	NetworkAirplane network;
	float speed=0;
	void  Update  (){
		if (networkPlayer) {
			Vector3 playerTextPos = Camera.main.WorldToViewportPoint(transform.position + Vector3.up * 2);

			// Viewport z is depth along the view, so a positive z means the tank is in front of
			// the camera. The label is anchored two units above the tank using viewport x and y.
			if (playerTextPos.z > 0) { // player in front of camera
				playerLabel.material.color = this.fontColor;
				playerLabel.enabled = true;
				Vector2 pos = textTransform.position;
				pos.x = playerTextPos.x;
				pos.y = playerTextPos.y;
				// move actual player name camera position:
				textTransform.position = pos;
			} else { // player not in front of camera
				playerLabel.enabled = false;
			}
		}
		
		for (var i = 0; i < wheels.Length; i++){
			// Each frame the wheels turn −speed/50 degrees, clamped to ±94. For example, speed 100
			// gives −2 degrees, and the clamp only applies beyond speed 4700.
			wheels[i].Rotate(Vector3.up*Mathf.Clamp(-speed/50,-94f,94f),Space.Self);
		}
	}

	public void SetRotorSpeed(float r) {
		speed = r;
		if(SmartFoxManager.Instance.listenEngine && audioSource[1].isPlaying){
			// Pitch is 0.5 + speed/45, kept between 0.5 and 2. Speed 0 gives 0.5, speed 45 gives
			// 1.5, and 67.5 or more gives 2.
			audioSource[1].pitch = Mathf.Clamp(0.5f+(speed/45),0.5f,2f);
		}
	}

	public float GetTrust(float airdensity, float speedSquared) {
		return 0;
	}

	/// <summary>
	/// Undoes Explode and BeginSmoke, and zeroes acceleration and rotor.
	/// </summary>
	public void StopExplode() {
		StopSmoke();
		if (pe != null) {
			pe.emit = false;
			pe.ClearParticles();
		}
		acceleration = 0f;
		rotor = 0f;
	}

	public void StopSmoke() {
		if (smoke != null) {
			smoke.emit = false;
			smoke.ClearParticles();
		}
	}

	public void Explode() {
		// While the explosion emitter is already on, a repeat call returns without touching smoke
		// or sound.
		if(pe!=null && pe.emit)return;
		if (smoke != null) {
			smoke.emit = false;
			smoke.ClearParticles();
		}
		if(pe!=null)pe.emit = true;
		
		if(audioSource[1].isPlaying)audioSource[1].Stop();
		if(SmartFoxManager.Instance.listenFX && !audioSource[3].isPlaying)audioSource[3].Play();
	}

	public void BeginSmoke() {
		if (smoke != null && !smoke.emit) {
			smoke.emit = true;
		}
	}
	
	public void FireBullet() {
		if(SmartFoxManager.Instance.listenFX && !audioSource[2].isPlaying)audioSource[2].Play();
	}

	public void FireBullet(Vector3 pos, Vector3 dir) {
	}
	
	/// <summary>
	/// Plays the shot sound, then spawns the shell, passing playerId so the shell records its
	/// shooter.
	/// </summary>
	public void FireBullet(Vector3 pos, Vector3 dir, string playerId) {
		FireBullet();
		gun.Fire(pos, dir, playerId);
	}
	
	/// <summary>
	/// Enables the label updates in Update and the hit reporting, hands the rigidbody to physics,
	/// and starts the engine loop if engine audio is on.
	/// </summary>
	public void FadeEngine (){
		networkPlayer = true;
        GetComponent<Rigidbody>().isKinematic = false;
		
		if(SmartFoxManager.Instance.listenEngine  && !audioSource[1].isPlaying)audioSource[1].Play();
	}
	
	public void TurnEngineOn (){
		if(SmartFoxManager.Instance.listenEngine) {
			audioSource[0].pitch = 0.5f;
			audioSource[0].Play();
		}
	}

	public void DisplayAirplane(bool show) {
		colliders.SetActiveRecursively(true);
		// Every child collider is tagged "myself"; the show argument is not read.
		foreach(Collider c in colliders.GetComponentsInChildren<Collider>()) {
			c.gameObject.tag = "myself";
		}
	}

	public float GetWingAngle() {
		return 0f;
	}

	public MovingCharacter getMovingCharacter() {
		return null;
	}

	public void gotHit(float power) {
		SmartFoxManager.Log("got hit tankengine");
		// Hits are forwarded only after FadeEngine and not for tanks from a parachuter. network
		// must have been found in Start.
		if(!networkPlayer || isTankFromParachuter)return;
		network.EnemyFired(id,power,null);
	}
	
	public void gotHit(float power, string where) {
		SmartFoxManager.Log("got hit tankengine in "+where);
		if(!networkPlayer || isTankFromParachuter)return;
		network.EnemyFired(id,power,where);
	}

	public void gotBombed(string byWho) {
		SmartFoxManager.Log("got bombed tankengine by"+byWho);
		if(!networkPlayer || isTankFromParachuter)return;
		// A bombing is reported as a fixed 50 damage with no hit location; byWho is only logged.
		network.EnemyFired(id,50f,null);
	}

	public string getName() {
		return playerName;
	}

	public float GetMaxPower () {
		return maxpower;
	}

	public float GetManeuver () {
		return 0f;
	}

	public int GunShoot () {
		return 100000;
	}
}
