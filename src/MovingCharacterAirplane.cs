/*
 * Flies an airplane with a hand-built flight model and keeps its combat, rearm and network state
 * in step. Each physics step, FixedUpdate reads ground contact from four generated WheelColliders
 * and the direction of the airflow, then doPhysics turns accelerometer or joystick input into tail
 * pitch, rudder and roll angles, computes lift, drag and thrust from air density and speed, and
 * applies them to the rigidbody. Each frame, Update casts rays downward to measure height and pick
 * the surface below, moves the minimap dot and gauges, and handles rearming, repair reporting and
 * sinking on water. Hits, bombs and hard collisions lower hitNumber or crash the plane, and each
 * change is forwarded through network. InitializeCharacter must run before the update loops,
 * because it builds the wheels, the rotor reference and the calibration matrix; ReleaseControl
 * later removes the wheels and destroys the component.
 */
using UnityEngine;

public class MovingCharacterAirplane : MovingCharacter {

	GameManager	gameManager;
	public AudioSource		engineBeginning;
	public AudioSource		engineRunning;

	/// <summary>
	/// Set on every FixedUpdate from isGrounded and read through isAirplaneGrounded, which blocks
	/// bombing and firing and gates the airport checks.
	/// </summary>
	bool grounded = false;
	/// <summary>
	/// When true, doPhysics negates the rotor thrust.
	/// </summary>
	bool reverse = false;

	/// <summary>
	/// Makes the brake warning show only once; nothing here sets it back to false.
	/// </summary>
	bool displayed = false;
	/// <summary>
	/// Frame delta copied at the start of FixedUpdate; it scales the tail and rudder angles and the
	/// rotor acceleration.
	/// </summary>
	float time;
	/// <summary>
	/// Tail control angles in radians; doPhysics zeroes them on every step before reading input.
	/// </summary>
	float	tailPitchRotation;
	float	tailRudderRotation;
	/// <summary>
	/// Per-step rotations in radians (pitch, roll and, in ya, yaw) applied to the rigidbody at the
	/// end of doPhysics.
	/// </summary>
	float   m_fPitchVelocity;
	float   m_fRollVelocity;
	float		ya;

	/// <summary>
	/// crashed is set by hits, bombs and ForceCrash; realCrash only by ForceCrash, where it limits
	/// network.Crash to one send and makes doPhysics stop the rotor at once.
	/// </summary>
	bool crashed;
	bool realCrash;

	public Transform		wheelFR;
	public Transform		wheelFL;
	public Transform		wheelBR;
	public Transform		wheelBL;

	public 	JWheelDrive 	wheelDrive;
	bool			wheelsenabled = true;

	/// <summary>
	/// Four entries built by InitializeCharacter, in the order FR, FL, BR, BL.
	/// </summary>
	private WheelData[]	wheels;

	/// <summary>
	/// Wheel tuning copied into each WheelCollider in InitializeCharacter; brakeTorque is applied
	/// while brake is set.
	/// </summary>
	public float suspensionDistance = 0.1f;
	public float springs = 1000f;
	public float dampers = 1f;
	public float wheelRadius = 0.25f;
	public float brakeTorque = 1000f;
	public float wheelWeight = 3f;
	
	/// <summary>
	/// The force sum in doPhysics is divided by weight/9.81, about 50.97; for example, a thrust of
	/// 509.7 becomes an acceleration of 10.
	/// </summary>
	float weight = 500f;
	public Vector3 shiftCentre = new Vector3 (0,0,0);
	/// <summary>
	/// Given only to the back wheels; the front wheels get 0 and never steer.
	/// </summary>
	public float maxSteerAngle = 30f;
	public float fwdStiffness = 0.8f;
	public float swyStiffness = 5f;

	/// <summary>
	/// Pairs the airplane's own wheel transform with a generated object that carries the collider.
	/// </summary>
	class WheelData {
		public Transform 		transform;
		public GameObject 		go;
		public WheelCollider 	col;
		public Vector3 			startPos;
		public float 			rotation;
		public float 			maxSteer;
		public bool 			motor;

		/// <summary>
		/// DestroyImmediate removes the collider within the same frame, so isGrounded's null check
		/// sees it gone at once.
		/// </summary>
		public void Destroy(){
			// destroy the system of this wheel
			Object.DestroyImmediate(col);
			Object.DestroyImmediate(go);
			// destroy the pointer to airplane's wheel
			transform = null;
		}
	}

	/// <summary>
	/// Creates a child of the airplane at the wheel's position and rotation with a WheelCollider
	/// and no motor torque. A missing wheel throws, which aborts the rest of InitializeCharacter.
	/// </summary>
	WheelData SetWheelParams (Transform wheel,float maxSteer,bool motor){
		if(wheel == null){
			throw new System.Exception("wheel not connected to script!");
		}
		
		WheelData wdata = new WheelData();
		GameObject g = new GameObject ("WheelCollider");
		g.transform.parent = getTransform();
		g.transform.position = wheel.position;
		g.transform.rotation = wheel.rotation;
		WheelCollider c = (WheelCollider)g.AddComponent(typeof(WheelCollider));
		c.motorTorque = 0.0f;
		
		wdata.transform = wheel;
		wdata.go = g;
		wdata.col = c;
		wdata.startPos = g.transform.localPosition;
		wdata.maxSteer = maxSteer;
		wdata.motor = motor;

		return wdata;
	}

	/// <summary>
	/// Seconds between position sends after control is released, so at most five sends per second.
	/// </summary>
	float movementRate = 0.2f;

	/// <summary>
	/// Returns the bombs left; nothing drops when none are left or the plane is on the ground. A
	/// free-fall bomb spawns half a unit below the plane, is pitched down, takes the plane's
	/// velocity, is followed by the bomb camera, is sent to the network and is destroyed after 45
	/// seconds.
	/// </summary>
	public override int dropBomb(){
		if (numberOfBombs == 0)
			return numberOfBombs;
		if (isAirplaneGrounded ())
			return numberOfBombs;

		numberOfBombs--;

		if (!bombWeights) {
			Vector3 position = getTransform().TransformPoint (0, -0.5f, 0);
			GameObject newBomb = (GameObject)Instantiate (bomb, position, getTransform().rotation);

			newBomb.transform.Rotate (-90.0f, 0.0f, 0.0f);
		
			BombTrajectory d = (BombTrajectory)newBomb.GetComponent (typeof(BombTrajectory));
			d.bombCamera = bombCamera;
		
			bombCamera.FollowBomb (d);

			d.rigidbody.velocity = getRigidbody().velocity;
		
			Destroy (newBomb, 45f);

			network.Bomb (position,newBomb.transform.rotation,d.rigidbody.velocity);
		} else {
			// han elegido bombas explosivas, formato bomb weights
			sc.DropBomb(bombCamera,getRigidbody().velocity);
		}
		return numberOfBombs;
	}

	/// <summary>
	/// Earliest time the on-water warning may show again; InitializeCharacter and SinkAirplane set
	/// it two seconds ahead.
	/// </summary>
	float waterTimer = Time.time;

	/// <summary>
	/// The ammo count and the ground and speed checks apply only while connected; offline, each
	/// call fires without using ammo. The bullet starts 0.2 units ahead of targetToFollow.
	/// </summary>
	public override int fireBullet(){
		if (SmartFoxManager.IsConnected ()) {
			if (isAirplaneGrounded () || getSpeed () < 0.5f) {
				return numberOfFires;
			}

			if (numberOfFires == 0)
				return numberOfFires;

			numberOfFires--;
		}

		Vector3 position = targetToFollow.transform.TransformPoint (0, 0, 0.2f);
		Vector3 direction = targetToFollow.transform.TransformDirection (Vector3.forward);
		bullet.FireWithNetwork (position,direction,-1025); // La bala disparada por l?nea se le debe indicar cu?l es su layer.

		rotor.FireBullet ();

		return numberOfFires;           
	}

	private Rigidbody	rb;

	// usada por el jugador oponente
	public void SetRigidbody(Rigidbody	rigidbody){
		rb = rigidbody;
	}

	/// <summary>
	/// Uses the rigidbody set through SetRigidbody when there is one, otherwise this component's
	/// own.
	/// </summary>
	private Rigidbody	getRigidbody(){
		return rb == null ? rigidbody : rb;
	}

	private Transform	tr;

	// usada por el jugador oponente
	public void SetTransform(Transform	transform){
		tr = transform;
	}	
	
	/// <summary>
	/// Same fallback as getRigidbody, for the transform.
	/// </summary>
	private Transform	getTransform(){
		return tr == null ? transform : tr;
	}

	/// <summary>
	/// Sends the crash once per real crash, zeroes health, silences the engine, explodes the rotor
	/// and adds a small random yaw torque between -2 and 2.
	/// </summary>
	public override void ForceCrash(){
		if (!realCrash) {
						network.Crash ();
				}
		realCrash = true;
		crashed = true;
		hitNumber = 0;
		stopEngineSound ();
		rotor.Explode ();
		
		getRigidbody ().AddRelativeTorque (0, Random.Range (-2f, 2f), 0);
		
		if (SmartFoxManager.Instance.vibrate) {
			Handheld.Vibrate ();
		}
	}

	/// <summary>
	/// Lowers the top speed by 30 while weighted bombs remain; for example, a maxspeed of 120 gives
	/// 90 until the last bomb drops. doPhysics steers rotor.rotor toward this value.
	/// </summary>
	public override float getMaxSpeed(){
		return maxspeed - (bombWeights && numberOfBombs > 0 ? 30 : 0);
	}

	/// <summary>
	/// Scales by the rotor's power, so rotor must already be assigned.
	/// </summary>
	public override void setMaxSpeed(float sp){
		maxspeed = sp * rotor.GetMaxPower();
	}

	void stopEngineSound (){
		if (engineRunning.isPlaying) {
			engineRunning.Stop();	
		}
	}

	// llamada por un avion de un jugador oponente
	public override void gotBombed(Vector3 pos, string id){
		if (crashed)
			return;

		crashed = true;
		stopEngineSound ();
		hitNumber = 0;
		rotor.Explode ();
		network.Explode (id);
		
		getRigidbody ().AddExplosionForce (20, pos, 10, 2, ForceMode.Impulse);
	}

	RepairBar report;

	/// <summary>
	/// Looks up the "Reporting" object lazily; while it is absent this returns null and the lookup
	/// is retried on the next access.
	/// </summary>
	RepairBar reporting {
		get {
			if (report == null) {
				GameObject po = GameObject.Find("Reporting");
				if(po == null){
					return null;
							}
				report = po.GetComponent<RepairBar>();
			}
			return report;
		}
	}

	// miro si estoy en un aeropuerto
	public override bool isAtFriendAirport(){
		// True only when grounded over the team's own runway (team 0 on "takeoff", team 1 on
		// "takeoffenemy"), or over a carrier marked Friend when carrierBegins is not -1;
		// carriers[0] is matched to the left carrier and carriers[1] to the right.
		if (isAirplaneGrounded () && currentlyObjectHit != null) {
			if ((currentlyObjectHit.name == "takeoff" && SmartFoxManager.getAirplaneTeam() == 0) ||
				(currentlyObjectHit.name == "takeoffenemy" && SmartFoxManager.getAirplaneTeam() == 1) ||
				(SmartFoxManager.carrierBegins != -1 && (currentlyObjectHit.name == "USSTarawaGameLeft" && network.carriers[0].CarrierSideType == CarrierMultiplayerMove.CarrierSide.Friend ||
				 currentlyObjectHit.name == "USSTarawaGameRight" && network.carriers[1].CarrierSideType == CarrierMultiplayerMove.CarrierSide.Friend))) {
				return true;
			}
		}

		return false;	
	}

	/// <summary>
	/// No effect once crashed, or while connected and rolling at speed 2 or less on a friendly
	/// airport. Health is lowered and clamped at 0: for example, 3 minus 2.5 leaves 0.5, which
	/// starts smoke; a further hit of 1 reaches 0 and crashes with a random yaw torque between -45
	/// and 45.
	/// </summary>
	public override void gotHit(float power, string id, string playerName, string where){
		if (crashed)
			return;

		if (SmartFoxManager.IsConnected() && isAtFriendAirport() && getSpeed () <= 2) {
			return;
				}

		hitNumber = Mathf.Max (0f, hitNumber - power);

		if (hitNumber <= 0) {
			crashed = true;
				
			stopEngineSound ();
		
			rotor.Explode ();
			getRigidbody().AddRelativeTorque(0, Random.Range(-45f, 45f), 0);
			network.Explode (id);
		} else if (hitNumber <= 1) {
			rotor.BeginSmoke ();
			network.BeginSmoke();
		}

		if (SmartFoxManager.Instance.vibrate) {
			Handheld.Vibrate ();
		}
	}

	public override bool isAirplaneGrounded(){
		return grounded;
	}

	public override bool isRealCrash(){
		return realCrash;
	}

	public void OnCollisionEnter(Collision c){
		// Squared speeds: 380 is about 19.5 and 100 is 10, so a harder impact always crashes and
		// one above 10 crashes when higher than 5; carrier objects never crash the plane.
		float sq = c.relativeVelocity.sqrMagnitude;
		if (sq > 380 || (height > 5 && sq > 100)) {
			if (!c.gameObject.name.StartsWith ("USSTarawa")) {
				SmartFoxManager.Log ("Collission:" + c.gameObject.tag);
				ForceCrash ();
			}
				}
	}

	/// <summary>
	/// Only while connected and not crashed. A report is sent on every call, but health, smoke, gun
	/// shots and the achievement are restored only when the plane is damaged.
	/// </summary>
	public override void RepairAirplane (string message){

		if (SmartFoxManager.IsConnected () && !crashed) {
			network.Reporting();
			if (hitNumber < SmartFoxManager.hitNumber) {
				hitNumber = SmartFoxManager.hitNumber;
				rotor.StopSmoke ();
				network.StopSmoke();
				screen.RepairGunShots();
				warnings.setText (message, Color.white, 2);
				SmartFoxManager.UnlockAchievement(952512,"Safe Landing");
			}
		}
	}

	public override void setReverse (bool reverse){
		this.reverse = reverse;
	}

	/// <summary>
	/// Clears the crash and brake state and restores health, then plays the start sound at half
	/// pitch; four seconds later fadeEngineIn starts the running loop. listenEngine is checked at
	/// both moments.
	/// </summary>
	public override void StartEngine(){
		crashed = false;
		realCrash = false;
		brake = false;
		hitNumber = SmartFoxManager.hitNumber;
		rotor.StopExplode ();

		engineBeginning.pitch = 0.5f;
		if(SmartFoxManager.Instance.listenEngine && !engineBeginning.isPlaying){
			engineBeginning.Play();
		}
		Invoke ("fadeEngineIn", 4f);
	}

	void fadeEngineIn (){
		if(SmartFoxManager.Instance.listenEngine && !engineRunning.isPlaying){
			engineRunning.Play();
		}
	}

	/// <summary>
	/// While under control, the network sends the position itself each frame; after release, an
	/// explicit pose is sent at most every movementRate seconds.
	/// </summary>
	void SendAirplanePosition(){
		if (!controlReleased) {
			network.SendAirplanePosition();
		} else {
			if (Time.time > nextMovement) {
				nextMovement = Time.time + movementRate;
				Vector3 position = getTransform().localPosition;
				Quaternion rotation = getTransform().localRotation;
				Vector3 velocity = getRigidbody().velocity;
				network.SendAirplanePosition(position,rotation,velocity,0);
				}
		}
	}

	float nextMovement;

	bool displayingWater;

	/// <summary>
	/// Height and surface detection run even after control is released; everything past the
	/// controlReleased return runs only while the plane is controlled.
	/// </summary>
	void Update () {
		SendAirplanePosition ();
		// Casts an infinite ray straight down with layer mask 256. The loop keeps the smallest
		// distance in h instead of relying on the order of the hits.
		RaycastHit[] hits = Physics.RaycastAll (getTransform().position, -Vector3.up, Mathf.Infinity, 256);

		RaycastHit hit2;
		bool rainFloorSet = false;

		if (hits.Length > 0) {
			// h starts very large so that any counted hit lowers it; currentlyObjectHit is rebuilt
			// every frame.
			float	h = 9000000f;
			currentlyObjectHit = null;
			for (int j = 0; j < hits.Length; j++) {
				GameObject ob = hits [j].collider.gameObject;

				// A terrain hit closer than the distance recorded so far makes a previously chosen
				// water surface stop being the surface.
				if (ob.tag == "terrain") {
					float distance = hits [j].distance;
					if (currentlyObjectHit != null &&  distance < h && currentlyObjectHit.name == "water") {
						currentlyObjectHit =  null;
					}
					h = Mathf.Min (Mathf.Max(distance,0), h);

					// Minimap: the plane's offset from the point (2220.2, 848.9) is scaled so that
					// every 7433.2 world units move the dot by one map width or height. Moving
					// toward +x moves the dot toward -x, and the dot turns against the yaw plus
					// 180 degrees.
					if(!controlReleased){
							float scale = 7433.2f;
							float rx = 2220.2f - getTransform().position.x;
							float rz = 848.9f - getTransform().position.z;
							dotPosition = dotInMap.localPosition;
							dotPosition.x = rx * map.width / scale + map.transform.localPosition.x;
							dotPosition.y = rz * map.height / scale + map.transform.localPosition.y;
							dotInMap.rotation = Quaternion.AngleAxis (- getTransform().eulerAngles.y + 180, Vector3.forward);
							dotInMap.localPosition = dotPosition;

							// Within 20 units, the rain floor is placed on the first such terrain
							// hit. A farther hit hides it, but rainFloorSet stays false, so a
							// later hit can still place it.
							if(!rainFloorSet && SmartFoxManager.weather == WeatherType.Rain){
								if(h < 20){
									rainFloorSet = true;
									weatherFloor.gameObject.active = true;
									weatherFloor.position = hits[j].point;
									weatherFloor.rotation = Quaternion.FromToRotation(Vector3.up,hits[j].normal);
} else {
									weatherFloor.gameObject.active = false;
								}
							}
					}
				} else {
					// Runways always become the surface but do not lower h, so height still comes
					// from terrain, carrier or water hits.
					if (ob.name == "takeoff" || ob.name == "takeoffenemy") {
						if (!controlReleased && SmartFoxManager.weather == WeatherType.Rain) {
							rainFloorSet = true;
							weatherFloor.gameObject.active = true;
							weatherFloor.position = hits [j].point;
							weatherFloor.rotation = Quaternion.FromToRotation (Vector3.up, hits [j].normal);
						}
						currentlyObjectHit = ob;
							} else {
						// Carrier decks lower h and become the surface.
						if (ob.name.StartsWith("USSTarawaGame")) {
							h = Mathf.Min (Mathf.Max (hits [j].distance, 0), h);
							if (!controlReleased && SmartFoxManager.weather == WeatherType.Rain) {
								rainFloorSet = true;
								weatherFloor.gameObject.active = true;
								weatherFloor.position = hits [j].point;
								weatherFloor.rotation = Quaternion.FromToRotation (Vector3.up, hits [j].normal);
							}
							currentlyObjectHit = ob;							
						} else {
							// Water counts only when it is nearer than every hit so far, and it
							// becomes the surface only if nothing else has been chosen; a nearer
							// terrain hit later in the array clears it again.
							if (ob.name == "water") {
								float distance = hits [j].distance;
								if (distance < h) {
									h = Mathf.Min (Mathf.Max (distance, 0), h);
									if (!controlReleased && currentlyObjectHit == null && SmartFoxManager.weather == WeatherType.Rain) {
										rainFloorSet = true;
										weatherFloor.gameObject.active = true;
										weatherFloor.position = hits [j].point;
										weatherFloor.rotation = Quaternion.FromToRotation (Vector3.up, hits [j].normal);
									}
									if(currentlyObjectHit == null){
									currentlyObjectHit = ob;
									}
								}
							}
						}
					}
				}
			}
			// If the only hits are runways or unnamed objects, height keeps the starting value of
			// 9000000.
			height = h;
		} else {
			// With no hit below, a ray from 1000 units up checks whether the plane has sunk under
			// the surface. Sunk 2 units deep, the ray hits at 998, height becomes 998, and the
			// plane is lifted by 2.1.
			bool castHit2 = Physics.Raycast(getTransform().position + Vector3.up * 1000, -Vector3.up, out hit2, Mathf.Infinity, 256);

			if(castHit2){
				height = Mathf.Max(hit2.distance,0);
				getRigidbody().position += Vector3.up * (1000 - height) * 1.05f;
			} else {
				// Still nothing below: a controlled plane is crashed.
				if(!controlReleased){
					height = 0;
					currentlyObjectHit = null;
					ForceCrash();
				}
			}
		}
	
		if(controlReleased){
			return;
		}
		
		// Converts m/s to km/h.
		speedKmph = getRigidbody().velocity.magnitude * 3.6f;
		
		ComputeSpeedometer ();
		ComputeAltimeter ();

		// Moving faster than 2 at a friendly airport with ammo missing shows the brake warning and
		// stops reporting. Stopped and connected, the plane reports while anything differs from
		// its full state and reloads otherwise; offline it reloads on every frame.
		if (isAtFriendAirport ()) {
			if (getSpeed () > 2) {
				if (numberOfBombs < initNumberOfBombs || numberOfFires < initNumberOfFires) {
					if (!displayed) {
						displayed = true;
						warnings.setText (LanguageScript.getLanguage ("HitTheBrakes"), Color.red, 2);						
					}
					if (SmartFoxManager.IsConnected () && reporting != null && reporting.reporting) {
						reporting.StopReporting ();
					}
				}
			} else {
				if (SmartFoxManager.IsConnected ()) {
					if(!crashed){
						if ((hitNumber < SmartFoxManager.hitNumber || numberOfBombs != initNumberOfBombs || numberOfFires != initNumberOfFires)) {
							if (reporting != null) {
								reporting.DoReporting ();
							}
						} else {
							Reload ();
						}
					} else {
						if (reporting != null && reporting.reporting) {
							reporting.StopReporting ();
						}
					}
				} else {
					Reload ();
				}
			}
		} else {
			// Away from an airport while reporting, the report is stopped; otherwise water shows a
			// warning and schedules SinkAirplane in 7 seconds, and displayingWater blocks repeats.
			if (SmartFoxManager.IsConnected () && reporting != null && reporting.reporting) {
				reporting.StopReporting ();
			} else {
				if(isWater() && !displayingWater && (int)(waterTimer - Time.time) <= 0){
					displayingWater = true;
					warnings.setText (LanguageScript.getLanguage ("OnWater"), Color.red, 4);
					Invoke("SinkAirplane",7);
				}
			}
		}
	}

	/// <summary>
	/// Crashes only if the plane is still on water when this runs, then allows another warning two
	/// seconds later.
	/// </summary>
	public void SinkAirplane(){
		if(isWater()){
			ForceCrash();
			}
		waterTimer = Time.time + 2;
		displayingWater = false;
	}

	/// <summary>
	/// Restores both counts; the bomb holder reloads only when the plane carries bombs.
	/// </summary>
	public override void Reload(){
		numberOfBombs = initNumberOfBombs;
		numberOfFires = initNumberOfFires;

		if (numberOfBombs > 0) {
			sc.Reload();
		}
	}

	/// <summary>
	/// One full needle turn per 260 km/h; for example, 130 km/h turns the needle -180 degrees.
	/// </summary>
	private void ComputeSpeedometer(){
		speedText.transform.rotation = Quaternion.AngleAxis(-speedKmph * 360f/260f,Vector3.forward);
	}

	/// <summary>
	/// The large needle turns once per 1000 units of height and the small one once per 10000; at a
	/// height of 2500 they turn -900 and -90 degrees.
	/// </summary>
	private void ComputeAltimeter(){
		heightText.transform.rotation = Quaternion.AngleAxis(-height * 360f/1000f,Vector3.forward);
		altimeterSmall.transform.rotation = Quaternion.AngleAxis(-height * 360f/10000f,Vector3.forward);
		}

	/// <summary>
	/// grounded and airdirection must be set before doPhysics, which reads both. The engine pitch
	/// is 0.5 + rotor/45 clamped to 0.5..2, so a rotor of 45 gives 1.5.
	/// </summary>
	void FixedUpdate(){
		time = Time.deltaTime;

		grounded = isGrounded ();
		airdirection = getRigidbody().velocity.normalized * -1;
		
		doPhysics ();
		rotor.SetRotorSpeed (rotor.rotor);

		if(SmartFoxManager.Instance.listenEngine && engineRunning.isPlaying){
			engineRunning.pitch = Mathf.Clamp(0.5f + rotor.rotor/45f,0.5f,2f);
		}
	}

	// check whether this car is running on the ground or not
	bool isGrounded(){
		// False after release; otherwise true as soon as any remaining wheel collider touches
		// ground.
		if(controlReleased)
			return false;

		for (int i=0;i<wheels.Length;i++) {
			if(wheels[i].col != null && wheels[i].col.isGrounded)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Turns a local surface normal into a unit world direction so it can be dotted with
	/// airdirection.
	/// </summary>
	Vector3 redirect(Vector3 vec){
		return (getRigidbody().rotation * vec).normalized;
	}

	/// <summary>
	/// A flat surface with a local normal, an area of height times width and a drag coefficient
	/// that stays 0 unless set.
	/// </summary>
	private struct AttachedObject {
		public Vector3 normal;
		public float area;
		public float dragCoefficient;

		public AttachedObject (float height,float width, Vector3 normal ){
			this.normal = normal;
			this.area = height * width;
			this.dragCoefficient = 0;
		}
	}
	
	Vector3	liftVector;
	Vector3	trustVector;
	Vector3	dragVector;
	Vector3	accelerationVector;
	Vector3	airdirection;

	AttachedObject	leftBottonWing;
	AttachedObject	rightBottonWing;

	AttachedObject	frontSpan;
	AttachedObject	tailSpan;
	AttachedObject	lateralSpan;
	AttachedObject	bottomSpan;
	AttachedObject	tailLateralSpan;

	/// <summary>
	/// Each wing is 3 by 6, an area of 18, with its normal tilted about x by the rotor's wing
	/// angle; only the left wing feeds calculateLift. The body spans are 4 by 4 (16), and head-on
	/// drag uses 0.05 against 0.2 elsewhere.
	/// </summary>
	private void CalculateObjectsProperties(){
		leftBottonWing = new AttachedObject(3,6,new Vector3(0, 1, 0));
		rightBottonWing = new AttachedObject(3,6,new Vector3(0, 1, 0));
	
		Quaternion rs = Quaternion.AngleAxis(rotor.GetWingAngle(),Vector3.right);
		leftBottonWing.normal = rs * leftBottonWing.normal;
		rightBottonWing.normal = rs * rightBottonWing.normal;
	
		tailSpan = new AttachedObject(1,1,new Vector3(0,1,0));
		tailSpan.dragCoefficient = 0.2f;
		tailLateralSpan = new AttachedObject(1,1,new Vector3(1,0,0));
		tailLateralSpan.dragCoefficient = 0.2f;
		bottomSpan = new AttachedObject(4,4,new Vector3(0, 1, 0));
		bottomSpan.dragCoefficient = 0.2f;
		frontSpan = new AttachedObject(4,4,new Vector3(0, 0, 1));
		frontSpan.dragCoefficient = 0.05f;
		lateralSpan = new AttachedObject(4,4,new Vector3(1, 0, 0));
		lateralSpan.dragCoefficient = 0.2f;
	}
	
	/// <summary>
	/// |cos| below 0.017 means the surface lies within about one degree of edge-on, so it meets no
	/// air.
	/// </summary>
	float	CalculateContactArea(float cosangle, float area){
		if (Mathf.Abs (cosangle) < 0.017f) {
			return 0;
		} else {
			return area * cosangle;
		}
	}
	
	/// <summary>
	/// The angle of attack is |acos - 90 degrees|. The coefficient rises linearly to 1.2 at 14
	/// degrees, stays 1.2 up to 16 degrees, and beyond that is (28 degrees - angle) * 1.2 / 14,
	/// which reaches 0 at 28 degrees. For example, 7 degrees gives 0.6 and 20 degrees about 0.69.
	/// The result is multiplied by density, squared speed and signed area.
	/// </summary>
	private float calculateLift(float sqrMagnitude,float airdensity){
		float cosangle = Vector3.Dot (airdirection, redirect(leftBottonWing.normal) );
		
		float l = 1.2f;
		
		float	FastProtuctionAngle = 14 * Mathf.Deg2Rad;
		
		float result = 0.0f;
		float	angle = Mathf.Abs(Mathf.Acos ( Mathf.Clamp (cosangle, -1, 1)) - 90 * Mathf.Deg2Rad );

		if (angle < FastProtuctionAngle ) {
			result = angle*l/FastProtuctionAngle;
		} else {
			if(angle <= 16 * Mathf.Deg2Rad){
				result = l;
			} else {
				result = (angle - (angle - FastProtuctionAngle)*2)*l/FastProtuctionAngle;
			}
		}

		if(result < 0){
			return 0;
		}
		
		//calculate lift
		return result * airdensity * sqrMagnitude * CalculateContactArea (cosangle, leftBottonWing.area);
	}
	
	/// <summary>
	/// The tail is treated as a drag surface (coefficient 0.2, halved), divided by 5.09684 and
	/// scaled by time, then turned into a pitch step of atan(lift/5). It is capped at plus or minus
	/// the flow angle when |lift| exceeds 5 * tan(angle).
	/// </summary>
	private float calculateTailLift(float sqrMagnitude,float airdensity){
		float cosangle = Vector3.Dot (airdirection, redirect (Quaternion.AngleAxis (tailPitchRotation * Mathf.Rad2Deg, Vector3.right) * tailSpan.normal));
		float lift = tailSpan.dragCoefficient * airdensity * sqrMagnitude * CalculateContactArea (cosangle, tailSpan.area) * 0.5f;

		float	angle = Mathf.Acos( Mathf.Clamp(cosangle,-1,1) );						// detect the angle
		float	degree = Mathf.Tan(angle) * 5;																			// calculate which need to be the lift 
		lift = lift / 5.09684f * time;
		// normalise the lift
		if(	Mathf.Abs(lift) > Mathf.Abs(degree)){
			// retornamos el angulo maximo
			if(lift > 0)
				return angle;
			else
				return -angle;
		} else {
			return Mathf.Atan (lift/5);
		}
	}

	/// <summary>
	/// Drag is Cd * density * speed² * area * cos / 2, signed by cos. For example, the front span
	/// at density 1.5, speed 10 and cos 1 gives 60.
	/// </summary>
	private float GetAirResistance(AttachedObject o,float airdensity,float speedSquared){
		float cosangle = Vector3.Dot(airdirection,redirect(o.normal));
		if(Mathf.Abs(cosangle) < 0.017f){
			return 0;
		}
		return o.dragCoefficient*airdensity*speedSquared*o.area*cosangle*0.5f;
	}

	private float GetAirResistance(float cosangle,float area,float dragCoefficient,float airdensity,float speedSquared){
		if(Mathf.Abs(cosangle) < 0.017f){
			return 0;
		}
		return dragCoefficient*airdensity*speedSquared*area*cosangle*0.5f;
	}

	/// <summary>
	/// Works like calculateTailLift, using the rudder angle about y and the lateral span, with the
	/// signs negated to give a yaw step.
	/// </summary>
	private float calculateTailRudder(float sqrMagnitude,float airdensity){
		float cosangle = Vector3.Dot (airdirection, redirect (Quaternion.AngleAxis (tailRudderRotation * Mathf.Rad2Deg, Vector3.up) * tailLateralSpan.normal));
		float	angle = Mathf.Acos( Mathf.Clamp(cosangle,-1,1));
		float lift = GetAirResistance(cosangle,tailLateralSpan.area,tailLateralSpan.dragCoefficient,airdensity,sqrMagnitude);
		lift = lift / 5.09684f * time;
		// normalise the lift
		if(	Mathf.Abs(lift) > Mathf.Abs(Mathf.Tan(angle) * 5)){
			// retornamos el angulo maximo
			if(lift > 0)
				return -angle;
			else
				return angle;
		} else {
			lift = Mathf.Atan (lift/5);
			return -lift;
		}
	}

	/// <summary>
	/// Density starts at 1.5 at height 0 or below and falls by 1 per 3000 units; at 1500 it is 1.0,
	/// and from 4500 up it is 0.
	/// </summary>
	private float CalculateAirDensity(){
		float airdensity = 1.5f;		
		if(height > 0){		
			airdensity -= height/3000f; 
			if(airdensity < 0){
				return 0;
			}
		} 
		return airdensity;
	}

	/// <summary>
	/// Input is read only while flying and not crashed. On the ground below speed 10 (squared 100)
	/// it steers the wheels; faster, it turns the rudder; airborne, it rolls. Pitch always comes
	/// from the forward tilt or the stick.
	/// </summary>
	private void doPhysics(){
		Vector3 velocity = getRigidbody().velocity;
		
		float sqrMagnitude = velocity.sqrMagnitude;
		
				tailRudderRotation = 0;
				tailPitchRotation = 0;
				m_fRollVelocity = 0;
				
				float	steer = 0;
				
				if(!crashed && !controlReleased){
					
					if(!SmartFoxManager.Instance.joystick){
						float	sensitivity = 0.5f;
						Vector3 inclination = getAccelerometer();
						if(grounded){
							if(sqrMagnitude < 100 && sqrMagnitude > 0)	{
								steer = inclination.y;
							} else {
								tailRudderRotation = inclination.y * 60 * sensitivity * Mathf.Deg2Rad;
							}
						} else {
							m_fRollVelocity = inclination.y * 5f * SmartFoxManager.RealSensitivity * Mathf.Deg2Rad;
						}
						tailPitchRotation = - inclination.x * 20 * sensitivity * SmartFoxManager.RealSensitivity * rotor.GetManeuver() * SmartFoxManager.gyshan * Mathf.Deg2Rad;
					} else {
						float	sensitivity = 0.5f;
						if(grounded){ 
							if(sqrMagnitude < 100 && sqrMagnitude > 0)	{
								steer = - leftJoystick.position.x;
							} else {
								tailRudderRotation = - leftJoystick.position.x * 60 * sensitivity * SmartFoxManager.RealSensitivity * Mathf.Deg2Rad;
							}
						} else {
							m_fRollVelocity = -leftJoystick.position.x * SmartFoxManager.RealSensitivity * 3 * Mathf.Deg2Rad;
						}
						tailPitchRotation = - leftJoystick.position.y * 8 * sensitivity * SmartFoxManager.RealSensitivity * Mathf.Deg2Rad * (SmartFoxManager.Instance.switchYCoordinate? -1 : 1);
					}
				}
				
				// Below height 5, brakes and steering are written on every step; front wheels have
				// a maxSteer of 0, so only the back wheels turn.
				if(!controlReleased){
					float	handBrakeValue = 0;
					if(height < 5) {
						foreach (WheelData wheel in wheels) {
							WheelCollider col = wheel.col;
							col.brakeTorque = (brake?brakeTorque:handBrakeValue);						
							col.steerAngle = steer * wheel.maxSteer;
						}
						wheelsenabled = true;
					} else {
						if(wheelsenabled){
							wheelsenabled = false;
						}
					}
				}
		
				// The rotor moves toward getMaxSpeed at 11.88888 per second and stays at least 0.5
				// while running. Crashed or released, it spins down with the brake on, stopping at
				// once on a real crash, on release or below 0.5.
				float acc = 11.88888f;
				if(!crashed && !controlReleased){
					if (rotor.rotor > getMaxSpeed()) {
						rotor.acceleration = -acc;
					} else {
						if (rotor.rotor < getMaxSpeed()) {
							rotor.acceleration = acc;
						} else {
							rotor.acceleration = 0;
						}
					} 
			
					if (rotor.rotor < 0.5f) {
						rotor.acceleration = 0;
						rotor.rotor = 0.5f;
				}
				} else {
				rotor.acceleration = -acc;
				brake =true;
				if (realCrash || rotor.rotor < 0.5f || controlReleased) {
					rotor.acceleration = 0;
					rotor.rotor = 0;
				}
			}
		
				float	airdensity = CalculateAirDensity();
		
				// With no velocity airdirection is zero, so lift and the tail angles are set to 0
				// instead of computed.
				if(sqrMagnitude == 0){
			liftVector.y = 0;
					m_fPitchVelocity = 0;
					ya = 0;
				}else {
			liftVector.y = calculateLift(sqrMagnitude, airdensity);
			m_fPitchVelocity = calculateTailLift(sqrMagnitude,airdensity);

			ya = calculateTailRudder(sqrMagnitude,airdensity);
				}

				dragVector.z = GetAirResistance(frontSpan, airdensity, sqrMagnitude);
				dragVector.x = GetAirResistance(lateralSpan,airdensity, sqrMagnitude);
				dragVector.y = GetAirResistance(bottomSpan,airdensity, sqrMagnitude);
		
				trustVector.z = (reverse)? -rotor.GetTrust(airdensity,sqrMagnitude):rotor.GetTrust(airdensity,sqrMagnitude);
		
				// The rotor is advanced after thrust is taken, so thrust uses the previous step's
				// rotor.
				rotor.rotor += rotor.acceleration * time;
		
		
				//Force sum
				accelerationVector = (trustVector + liftVector + dragVector)/(weight/9.81f);

				getRigidbody().AddRelativeForce(accelerationVector, ForceMode.Acceleration);
												
		// Pitch, yaw and roll are applied by rotating the rigidbody directly, in local axes, once
		// per step.
		getRigidbody().rotation *= Quaternion.Euler (m_fPitchVelocity * Mathf.Rad2Deg, ya * Mathf.Rad2Deg, m_fRollVelocity * Mathf.Rad2Deg);
	}

		private void Awake(){
				useGUILayout = false;
		}

	public override bool isFireAllowed(){
		return !isAirplaneGrounded () && numberOfFires > 0;
	}
	
	/// <summary>
	/// Order matters: gameManager must exist before calibrateAccelerometer, and rotor before the
	/// wing shapes and wheel transforms. Each Find by name throws if its object is absent.
	/// </summary>
	public override void InitializeCharacter(){
		Debug.Log("initializing airplane character");
		displayingWater = false;
		waterTimer = Time.time + 2;
		gameManager = (GameManager)GameObject.Find ("GameManager").GetComponent (typeof(GameManager));
		screen = (SetScreen)Camera.main.GetComponent(typeof(SetScreen));
		sc = (ShowHideAirplane)GameObject.Find ("planeHolder").GetComponent (typeof(ShowHideAirplane));
		warnings = ((MissionManager)GameObject.Find ("MissionManager").GetComponent (typeof(MissionManager))).warnings;
		bullet = (Weapon)GameObject.Find ("gun").GetComponent (typeof(Weapon));
		initNumberOfFires = sc.propeller.GunShoot ();
		numberOfFires = sc.propeller.GunShoot ();
		bullet.layermark = -1025;
	 	hitNumber = SmartFoxManager.hitNumber;

		rotor = sc.propeller;
		wheelFR = rotor.wheelFRp;
		wheelBR = rotor.wheelBRp;
		wheelFL = rotor.wheelFLp;
		wheelBL = rotor.wheelBLp;
		
		liftVector = new Vector3(0,0,0);
		trustVector = new Vector3(0,0,0);
		dragVector = new Vector3(0,0,0);

		calibrateAccelerometer();
		
		CalculateObjectsProperties();

		
		// Front wheels get no steering angle; motor flags follow wheelDrive.
		wheels = new WheelData[4];
		bool front = wheelDrive == JWheelDrive.Front || wheelDrive == JWheelDrive.All;
		bool back = wheelDrive == JWheelDrive.Back || wheelDrive == JWheelDrive.All;
		wheels[0] = SetWheelParams (wheelFR,0f,front);
		wheels[1] = SetWheelParams (wheelFL,0f,front);
		wheels[2] = SetWheelParams (wheelBR,maxSteerAngle,back);
		wheels[3] = SetWheelParams (wheelBL,maxSteerAngle,back);
		
		foreach(WheelData wheel in wheels){
			WheelCollider wc = wheel.col;
			wc.suspensionDistance = suspensionDistance;
			JointSpring js = wc.suspensionSpring;
			js.spring = springs;
			js.damper = dampers;
			wc.suspensionSpring = js;
			wc.radius = wheelRadius;
			wc.mass = wheelWeight;
			
			// The same friction curves are applied to every wheel, using the public stiffness
			// fields.
			WheelFrictionCurve fsf = wc.forwardFriction;
			fsf.asymptoteValue = 5000.0f;
			fsf.extremumSlip = 2.0f;
			fsf.asymptoteSlip = 20.0f;
			fsf.stiffness = fwdStiffness;
			wc.forwardFriction = fsf;
			fsf = wc.sidewaysFriction;
			fsf.asymptoteValue = 7500.0f;
			fsf.asymptoteSlip = 2.0f;
			fsf.stiffness = swyStiffness;			
			wc.sidewaysFriction = fsf;
		}
		//Center of mass
		getRigidbody().centerOfMass += shiftCentre;
		
		getRigidbody().mass = 10f;
		getRigidbody().freezeRotation = false;
		getRigidbody().drag = 0;
		getRigidbody().angularDrag = 0.5f;
		getRigidbody().isKinematic = false;
		getRigidbody().useGravity = true;
	}
	
	/// <summary>
	/// Builds the rotation from straight down (0,0,-1) to the saved rest tilt, with z taken from
	/// the current reading, and inverts it so that later readings are measured from that rest pose.
	/// </summary>
	void calibrateAccelerometer(){
        Vector3 zeroVector = new Vector3(gameManager.xSaved,gameManager.ySaved, Input.acceleration.z);
		
			Quaternion rotateQuaternion = Quaternion.FromToRotation(new Vector3(0f,0f,-1),zeroVector);
			Matrix4x4 matrix = Matrix4x4.TRS(Vector3.zero,rotateQuaternion,new Vector3(1,1,1));
			calibrationMatrix = matrix.inverse;
	}
	
	Matrix4x4 	calibrationMatrix;
	
	Vector3 getAccelerometer(){
			Vector3 accValue = calibrationMatrix.MultiplyVector(Input.acceleration);
			return accValue;
	}

	/// <summary>
	/// Removes only this component, not the airplane's GameObject.
	/// </summary>
	void  DestroyMyself (){
			Object.DestroyImmediate(this);
	}

	/// <summary>
	/// Stops input and ground contact by destroying every wheel collider. The component is removed
	/// after 5 seconds, and until then Update still sends the throttled pose.
	/// </summary>
	public override void ReleaseControl(){
			controlReleased = true;
			wheelsenabled = false;
			foreach (WheelData wheel in wheels) {
					wheel.Destroy();
				}
			Invoke("DestroyMyself",5f);
		}
}
