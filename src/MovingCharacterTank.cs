/*
 * Runs a player tank on a Unity Rigidbody. It builds four WheelColliders at runtime, aims the
 * turret and cannon with the right joystick, turns the hull with the left joystick, tracks damage,
 * and reports state over the network. InitializeCharacter must run before Update and FixedUpdate,
 * because it assigns rotor, canon, torret and the wheels array that both of them use. Each frame,
 * Update sends the turret pose, raycasts downward to classify the surface below, and moves the
 * minimap dot and the rain floor. FixedUpdate sets wheel torque, applies a roll-balancing force
 * and ramps the rotor. ReleaseControl ends this by destroying the wheels.
 */
using System;

using UnityEngine;

using Sfs2X.Logging;

public class MovingCharacterTank : MovingCharacter{
	/// <summary>
	/// Both are taken from the TankEngineManager in InitializeCharacter: doPhysics yaws torret and
	/// pitches canon, and fireBullet spawns shots from canon.
	/// </summary>
	private Transform canon, torret;
	private GameManager gameManager;
	public AudioSource engineBeginning, engineRunning;
	private bool smoking;
	/// <summary>
	/// Full health for each life; gotHit starts smoke once hitNumber falls to half of this, which
	/// is 5.
	/// </summary>
	private float initHitNumber=10f;
	/// <summary>
	/// InitializeCharacter sets the rigidbody mass to weight/4, which is 500.
	/// </summary>
	private float weight=2000f;

	private bool grounded = false;
	public float suspensionDistance = 0.1f; 
	public float springs = 100f; 
	public float dampers = 1f; 
	public float wheelRadius = 0.25f; 
	public float brakeTorque = 1000f; 
	public float wheelWeight = 3f; 
	public Vector3 shiftCentre = new Vector3(0f, -8f, -2f); 
	public float maxSteerAngle = 20f; 
	public JWheelDrive wheelDrive = JWheelDrive.All; 
	public float fwdStiffness = 15.0f;
	public float swyStiffness = 5.0f;
	/// <summary>
	/// Filled in InitializeCharacter as 0 front right, 1 front left, 2 back right, 3 back left;
	/// doPhysics reads rpm from index 0 and balances with indexes 2 and 3.
	/// </summary>
	private WheelData[] wheels; //Put Wheels in this array. 
	private Vector3 liftVector; 
    private Vector3 trustVector; 
	private Vector3 dragVector;
	private Vector3 accelerationVector;
    private Vector3 airdirection;
	private bool reverse;
	private bool displayed;
    /// <summary>
    /// crashed is set by every kind of destruction, while realCrash is set only by ForceCrash;
    /// doPhysics zeroes the rotor at once when realCrash is set.
    /// </summary>
    private bool crashed = false;
	private bool realCrash = false; 
	private Rigidbody rb;
	private Transform tr; 

	private float time; 
    private float tailPitchRotation;
    private float tailRudderRotation;

    private float m_fPitchVelocity;
    private float m_fRollVelocity;
	
	public Transform wheelFR, wheelFL, wheelBR, wheelBL;
	private float movementRate=0.2f;

	private ReloadBar reload;

    private float ya;
	
	private float nextMovement;
	private bool displayingWater;
	/// <summary>
	/// Makes the stop at a friendly airport call Retry only once; it is cleared again whenever
	/// speed goes above 4.
	/// </summary>
	private bool displayChoice;

	private float rotationY;
	private float rotationX;
	private Matrix4x4 calibrationMatrix;

    /// <summary>
    /// Identity works as a "not captured yet" marker; doPhysics stores the cannon's first local
    /// rotation here and pitches relative to it.
    /// </summary>
    private Quaternion originalRotation = Quaternion.identity;

    private Rigidbody rigidbody
    {
        get { return rb == null ? base.rigidbody : rb; }
    }

    private Transform transform
    {
        get { return tr == null ? base.transform : tr; }
    }

    /// <summary>
    /// SetRigidbody and SetTransform swap the body and transform used by the private properties;
    /// passing null falls back to the component's own.
    /// </summary>
    public void SetRigidbody(Rigidbody rigidbody)
    {
        rb = rigidbody;
    }

    public void SetTransform(Transform transform)
    {
        tr = transform;
    }

	public override int dropBomb(){
		return 0;
	}

	/// <summary>
	/// Returns the remaining shots, or 0 while crashed or reloading. Shots are counted down only
	/// when connected, and at 0 nothing fires. The bullet appears 3 units ahead of the cannon along
	/// its forward axis.
	/// </summary>
	public override int fireBullet(){
		if(crashed || (reloading != null && reloading.reloading)) return 0;
		
		if(SmartFoxManager.IsConnected()){
			if(numberOfFires==0)
				return numberOfFires;
			numberOfFires--;
		}
		Vector3 spawnPosition = canon.TransformPoint(0,0f,3f);
		Vector3 direction = canon.TransformDirection(Vector3.forward);
		
        bullet.FireWithNetwork(spawnPosition, direction,-1025);
		rotor.FireBullet();
		
		if(reloading!=null)
			reloading.BegingReloading();
		
		return numberOfFires;
    }
	
	/// <summary>
	/// network.Crash is sent only on the first call, because realCrash is tested before it is set.
	/// </summary>
	public override void ForceCrash(){
		if(!realCrash) network.Crash();
		realCrash = true;
        crashed = true;
        brake = true;
        hitNumber = 0;
		stopEngineSound();
		rotor.Explode();
    }
	
	public override float getMaxSpeed(){
		return maxspeed;
	}

    private void stopEngineSound()
    {
		if(engineRunning.isPlaying) engineRunning.Stop();
    }

	/// <summary>
	/// Ignored once crashed, so each life explodes once; the impulse has force 20 at pos, radius 10
	/// and an upward modifier of 2.
	/// </summary>
	public override void gotBombed(Vector3 pos, string id){
		if(crashed) return;
		
		crashed = true;
        brake = true;
		stopEngineSound();
        hitNumber = 0;
		rotor.Explode();
		network.TankExplode(id);
		
        rigidbody.AddExplosionForce(20f, pos, 10f, 2f,ForceMode.Impulse);
	}

	/// <summary>
	/// Looks up the ReloadBar on the "Reporting" object and caches it once found; it stays null if
	/// no such object exists, so callers check for null.
	/// </summary>
	private ReloadBar reloading{
		get{
			if(reload==null){
				GameObject go = GameObject.Find("Reporting");
				if(go!=null)
					reload = go.GetComponent<ReloadBar>();
			}
			return reload;
		}
	}
	
	/// <summary>
	/// Example: with hitNumber 10, a hit of power 6 leaves 4, which is at most 5, so smoke starts;
	/// a further hit of 4 leaves 0 and the tank explodes. Mathf.Max keeps the value from going
	/// below 0, and smoking stops smoke from starting twice.
	/// </summary>
	public override void gotHit(float power, string id,string playerName, string where){
		if(crashed) return;
		
		hitNumber = Mathf.Max(0,hitNumber-power);
		
		if(hitNumber<=0){
			crashed = true;
	        brake = true;
			stopEngineSound();
			rotor.Explode();
			network.TankExplode(id);
		} else if(!smoking && hitNumber<=initHitNumber/2){//smoke engine part
			smoking = true;
			rotor.BeginSmoke();
			network.BeginSmoke();
		}
		if(SmartFoxManager.Instance.vibrate) Handheld.Vibrate();
	}
	
	public override bool isAirplaneGrounded(){
		return grounded;
	}
	
	public override bool isRealCrash(){
		return realCrash;
	}
	
	public override void RepairAirplane(string message){}
	
	public override void setReverse(bool reverse){
		this.reverse = reverse;
	}
	
	/// <summary>
	/// Resets the state of each life; the running engine loop starts 4 seconds later through
	/// fadeEngineIn, and only if engine sound is enabled.
	/// </summary>
	public override void StartEngine(){
		crashed = false;
		smoking = false;
		realCrash = false;
		brake = false;
		hitNumber = initHitNumber;
		rotor.StopExplode();
		engineBeginning.pitch = 0.5f;
		if(SmartFoxManager.Instance.listenEngine && !engineBeginning.isPlaying)
			engineBeginning.Play();
        Invoke("fadeEngineIn",4);
	}

    private void fadeEngineIn()
    {
        if (SmartFoxManager.Instance.listenEngine && !engineRunning.isPlaying)
        {
            engineRunning.Play();
        }
    }

    /// <summary>
    /// Sends the turret's local yaw (y) and pitch (x) with the current speed; Update calls it every
    /// frame.
    /// </summary>
    private void SendTankPosition()
    {
        Vector3 localRot = torret.localRotation.eulerAngles;
        network.SendTankPosition(localRot.y, localRot.x, speedKmph);
    }

    void Update()
    {
        SendTankPosition();

		RaycastHit[] hits;
		// Collects every hit straight below on the layer-8 mask; RaycastAll returns hits in no set
		// order, so the loop tracks the nearest relevant distance in maxDist.
		hits = Physics.RaycastAll(transform.position,(-Vector3.up),Mathf.Infinity,(1 <<8));
		RaycastHit rayHit; 
		bool displayedWeather = false;
		if(hits.Length>0){
			// Starts large, so the first terrain, carrier or water hit sets it.
			float maxDist = 9000000;
			currentlyObjectHit = null;
			for(int i=0;i<hits.Length;i++){
				GameObject selected = hits[i].collider.gameObject;
				if(selected.tag=="terrain"){
					float min = hits[i].distance;
					// A terrain hit nearer than every earlier hit drops an earlier water
					// selection.
					if(currentlyObjectHit!=null && min < maxDist && currentlyObjectHit.name=="water")
						currentlyObjectHit = null;
					maxDist = Mathf.Min( Mathf.Max(min,0),maxDist);
					
					if(!controlReleased){
						// The dot position is a fixed reference point minus the world position,
						// scaled by map size over 7433.2. For example, a tank at x = 2220.2, z =
						// 848.9 gives rx = rz = 0, so the dot sits at the map's own local
						// position.
						float mapSize = 7433.2f;
						float rx = 2220.2f - transform.position.x; 
						float rz = 848.9f - transform.position.z;
						
						dotPosition = dotInMap.localPosition;
						dotPosition.x = rx * map.width / mapSize + map.transform.localPosition.x;
						dotPosition.y = rz * map.height / mapSize + map.transform.localPosition.y;
						
						dotInMap.rotation = Quaternion.AngleAxis(-transform.eulerAngles.y+180,Vector3.forward);
						dotInMap.localPosition = dotPosition;
						//weather display
						if(!displayedWeather && SmartFoxManager.weather==WeatherType.Rain)
						{
							// The rain floor is placed on the ground hit only below height 20;
							// above that it is hidden.
							if (height < 20)
							{//draw over ground
								displayedWeather = true;
								weatherFloor.gameObject.active = true;
								weatherFloor.position = hits[i].point;
								weatherFloor.rotation = Quaternion.FromToRotation(Vector3.up, hits[i].normal);
							}
							else
							{
								weatherFloor.gameObject.active = false;
							}
						}
					}
				} else if(selected.name=="takeoff" || selected.name=="takeoffenemy"){//starting harbours or non terrain ground
					if(!controlReleased && SmartFoxManager.weather==WeatherType.Rain){
						displayedWeather = true;
						weatherFloor.gameObject.active = true;
						weatherFloor.position = hits[i].point;
						weatherFloor.rotation = Quaternion.FromToRotation(Vector3.up, hits[i].normal);
					}
					currentlyObjectHit = selected;
		      	}else if(selected.name.StartsWith("USSTarawaGame")){//carriers
		      		float min = hits[i].distance;
		      		maxDist = Mathf.Min( Mathf.Max(min,0),maxDist);
					if(!controlReleased && SmartFoxManager.weather==WeatherType.Rain){
						displayedWeather = true;
						weatherFloor.gameObject.active = true;
						weatherFloor.position = hits[i].point;
						weatherFloor.rotation = Quaternion.FromToRotation(Vector3.up, hits[i].normal);
					}
					currentlyObjectHit = selected;
				} else if(selected.name=="water"){
					float min = hits[i].distance;
					if(min < maxDist){
						maxDist = Mathf.Min( Mathf.Max(min,0),maxDist);
						if(!controlReleased && currentlyObjectHit==null && SmartFoxManager.weather==WeatherType.Rain){
							displayedWeather = true;
							weatherFloor.gameObject.active = true;
							weatherFloor.position = hits[i].point;
							weatherFloor.rotation = Quaternion.FromToRotation(Vector3.up, hits[i].normal);
						}
						if(currentlyObjectHit==null)
							currentlyObjectHit = selected;
					}
				}
			}
		}else if(Physics.Raycast (transform.position+Vector3.up*1000,(-Vector3.up),out rayHit,Mathf.Infinity,(1 <<8))) {
			height = Mathf.Max(rayHit.distance,0);
			rigidbody.position += Vector3.up*(1000-height)*1.05f;
		} else {
			// With no ground at all, the tank crashes unless control has been released.
			if(!controlReleased){
				height = 0;
				currentlyObjectHit = null;
				ForceCrash();
			}
		}
		
		// After release, only the ground check and the lift above run.
		if(controlReleased) return;
		
		// Converts m/s to km/h.
		speedKmph = rigidbody.velocity.magnitude * 3.6f;
		
		// At a friendly airport, a speed above 4 shows the stop warning once; a slower speed calls
		// Retry once.
		if(isAtFriendAirport()){
			if(getSpeed()>4){
				displayChoice = false;
				if(!displayed){
					displayed = true;
					warnings.setText(LanguageScript.getLanguage("StopToSwitch"), Color.red,2);
				}
			}else if(!displayChoice){
				displayChoice = true;
				GameObject go = GameObject.Find("MissionManager");
				MissionManager man = go.GetComponent<MissionManager>();
				man.Retry();
			}
		}else if(isWater() && !displayingWater){
			displayingWater = true;
			warnings.setText(LanguageScript.getLanguage("OnWater"), Color.red,4);
			Invoke("SinkAirplane",7);
		}
    }

    /// <summary>
    /// Crashes and retries only if the tank is still on water when the timer fires; the flag is
    /// cleared in either case, so the warning can repeat.
    /// </summary>
    public void SinkAirplane()
    {
        if (isWater())
        {
            ForceCrash();
			GameObject go = GameObject.Find("MissionManager");
			MissionManager man = go.GetComponent<MissionManager>();
			man.Retry();
        }
        displayingWater = false;
    }

    void ComputeSpeedometer()
    {
        // 260 km/h turns the needle a full -360 degrees; 130 km/h turns it -180.
        speedText.transform.rotation = Quaternion.AngleAxis(-speedKmph * 360 / 260, Vector3.forward);
    }

    /// <summary>
    /// Order matters: grounded is updated before doPhysics, and the rotor speed follows the
    /// front-right wheel's rpm afterwards.
    /// </summary>
    private void FixedUpdate()
    {
		time = Time.deltaTime;
		
        grounded = isGrounded();
        doPhysics();
		if(!controlReleased) rotor.SetRotorSpeed(wheels[0].col.rpm);

        if (SmartFoxManager.Instance.listenEngine && engineRunning.isPlaying)
        {
            // Pitch rises from 0.5 at 0 km/h to 1.5 at 45 km/h and is clamped to 2 from 67.5 km/h.
            engineRunning.pitch = Mathf.Clamp(0.5f + speedKmph / 45, 0.5f, 2f);
        }

    }

    /// <summary>
    /// True if any wheel collider touches the ground; always false after release.
    /// </summary>
    bool isGrounded()
    {
        if (controlReleased)
            return false;

        for (int i = 0; i < wheels.Length; i++)
        {
          if (wheels[i].col != null && wheels[i].col.isGrounded)
            return (true);
        }
        return (false);
    }

    private Vector3 redirect(Vector3 vec)
    {
        return (rigidbody.rotation * vec).normalized;
    }

    /// <summary>
    /// Wraps by at most one step of 360 and then clamps; doPhysics uses -89 to 10, so the cannon's
    /// pitch offset stays in that range.
    /// </summary>
    private float ClampAngle(float angle, float min, float max) {
        if (angle < -360)
            angle += 360;
        if (angle > 360)
            angle -= 360;

        // clamp values
        return Mathf.Clamp(angle, min, max);
    }

    /// <summary>
    /// Applies turret input, wheel brake and motor torque, hull turning, the roll balance and the
    /// rotor ramp each fixed step.
    /// </summary>
    private void doPhysics()
    {
		Vector3 currentVelocity = rigidbody.velocity;
		float soundOld = currentVelocity.sqrMagnitude;
		
		tailRudderRotation = 0f;
		tailPitchRotation = 0f;
		m_fRollVelocity = 0f;

		float turn = 0;
		
		if(!crashed && !controlReleased){
			if(originalRotation==Quaternion.identity) originalRotation = canon.localRotation;
			Vector3 euler = torret.localEulerAngles;
			// Each unit of right-stick x adds 3 degrees of target yaw per step, and the lerp moves
			// 30% toward that target to smooth the motion.
			euler.y += rightJoystick.position.x*3;
			torret.localRotation = Quaternion.Lerp(torret.localRotation, Quaternion.Euler(euler), 0.3f);
			euler = canon.localEulerAngles;
			rotationX -= rightJoystick.position.y/2;

	        rotationX = ClampAngle(rotationX, -89, 10);
	        canon.localRotation = originalRotation * Quaternion.AngleAxis(rotationX, Vector3.right);
			turn = -leftJoystick.position.x;
		}		

		if(!controlReleased){
			// The automatic brake is 1000 in closeUp, or 200 when the wheel's spin direction
			// disagrees with the reverse flag; while brake is true, the brakeTorque field applies
			// instead.
			float brakeThorque=0, throttle = 0;
			if(closeUp)
				brakeThorque = 1000;
			else if(getMaxSpeed()!=0){
				WheelCollider ws = wheels[0].col;
				if(ws.rpm>0 && reverse)
					brakeThorque = 200;
				else if(ws.rpm<0 && !reverse)
					brakeThorque = 200;
			}
			foreach (WheelData w in wheels) 
			{
				WheelCollider ws = w.col;
				ws.brakeTorque = brake?brakeTorque:brakeThorque; 
				// Every wheel gets the same motor torque, getMaxSpeed times GetMaxPower, but only
				// while not braking, not in closeUp, and at a speed no higher than GetMaxPower.
				ws.motorTorque = (!brake && !closeUp && (speedKmph <= rotor.GetMaxPower())) ? getMaxSpeed()*rotor.GetMaxPower() : 0; 
			}
			
			if(!crashed)
				transform.Rotate(0f, turn*-40*Time.deltaTime,0f);
			
			//tank balance
			WheelHit hit;
			// Each length is the hit distance below the wheel centre minus the radius, as a
			// fraction of suspension travel; it stays at 1 when the wheel has no ground hit.
			float normalizedLength1 = 1;
			float normalizedLength2 = 1;
			bool hassGroundHit1;
			bool hassGroundHit2;
			
			hassGroundHit1 = wheels[3].col.GetGroundHit(out hit);
			if (hassGroundHit1) { 
			    normalizedLength1 = (-wheels[3].col.transform.InverseTransformPoint(hit.point).y - (wheels[3].col.radius))/wheels[3].col.suspensionDistance; 
			}
			
			hassGroundHit2 = wheels[2].col.GetGroundHit(out hit);
			if(hassGroundHit2){ 
			  normalizedLength2 = (-wheels[2].col.transform.InverseTransformPoint(hit.point).y - (wheels[2].col.radius))/wheels[2].col.suspensionDistance; 
			}
							
			float mymaincoeff = 5000f; 
			// Example: lengths of 0.6 and 0.4 give Balanz 1000, which pushes the back-left wheel
			// down and the back-right wheel up along their up axes to resist roll.
			float Balanz = (normalizedLength1-normalizedLength2)*mymaincoeff;
			
			if(hassGroundHit1) base.rigidbody.AddForceAtPosition(wheels[3].col.transform.up * -Balanz, wheels[3].col.transform.position); 
			if(hassGroundHit2) base.rigidbody.AddForceAtPosition(wheels[2].col.transform.up * Balanz, wheels[2].col.transform.position);
		}
		
		// While alive, rotor.rotor ramps toward getMaxSpeed at a rate of 25 with a floor of 0.5.
		// After a crash or release it ramps down, brake is held, and it snaps to 0.
		float acelVelocity = 25;
		
		if(!crashed && !controlReleased){
			if(rotor.rotor>getMaxSpeed())
				rotor.acceleration = -acelVelocity;
			else if(rotor.rotor<getMaxSpeed())
				rotor.acceleration = acelVelocity;
			else
				rotor.acceleration = 0;
			
			if(rotor.rotor<0.5f){
				rotor.acceleration = 0;
				rotor.rotor = 0.5F;
			}
		}else{
			rotor.acceleration = -acelVelocity;
			brake = true;
			if(realCrash || rotor.rotor<0.5f || controlReleased){
				rotor.acceleration = 0;
				rotor.rotor = 0;
			}
		}
		
		liftVector.y = 0f;
		
		m_fPitchVelocity = 0;
        ya = 0;
    }

    void Awake()
    {
		// Turns off the OnGUI layout pass for this component.
		useGUILayout = false;
    }

	public override bool isFireAllowed(){
		// Also false when no ReloadBar was found.
		return numberOfFires > 0 && !crashed && (reloading!=null && !reloading.reloading);
	}
	
	/// <summary>
	/// Must run before Update and FixedUpdate. It finds objects by name, casts rotor to
	/// TankEngineManager, and builds the wheels: the front wheels get steer 0 and the back wheels
	/// maxSteerAngle, with motor flags taken from wheelDrive.
	/// </summary>
	public override void InitializeCharacter (){
		
		gameManager = (GameManager)GameObject.Find("GameManager").GetComponent(typeof(GameManager));

		sc = (ShowHideAirplane)GameObject.Find("planeHolder").GetComponent(typeof(ShowHideAirplane));
		screen = (SetScreen)Camera.main.GetComponent(typeof(SetScreen));
		MissionManager manager = (MissionManager)GameObject.Find("MissionManager").GetComponent(typeof(MissionManager));
		warnings = manager.warnings;
		
		bullet = (Weapon)GameObject.Find("tankGun").GetComponent(typeof(Weapon));
		
		initNumberOfFires = sc.propeller.GunShoot();
		numberOfFires = sc.propeller.GunShoot();
		bullet.layermark = -1025;
		
		hitNumber = initHitNumber;
		rotor = sc.propeller;
		targetToFollow = ((TankEngineManager)rotor).targetToFollow.gameObject;
		canon = ((TankEngineManager)rotor).canon;
		torret = ((TankEngineManager)rotor).torret;
		screen.target = ((TankEngineManager)rotor).targetToFollow;
		screen.aimingTarget = ((TankEngineManager)rotor).aiming;
		wheelFR = rotor.wheelFRp;
		wheelBR = rotor.wheelBRp;
		wheelFL = rotor.wheelFLp;
		wheelBL = rotor.wheelBLp;
		
		liftVector = new Vector3(0,0,0);
        trustVector = new Vector3(0,0,0);
		dragVector = new Vector3(0,0,0);
		
		// Needs gameManager, which is assigned above.
		calibrateAccelerometer();
		
		wheels = new WheelData[4];
		
		bool tf = wheelDrive == JWheelDrive.Front || wheelDrive == JWheelDrive.All;
		bool tb = wheelDrive == JWheelDrive.Back || wheelDrive == JWheelDrive.All; 
		
		wheels[0] = SetWheelParams(wheelFR, 0, tf);
		wheels[1] = SetWheelParams(wheelFL, 0, tf);
		wheels[2] = SetWheelParams(wheelBR, maxSteerAngle, tb);
		wheels[3] = SetWheelParams(wheelBL, maxSteerAngle, tb);
		foreach (WheelData w in wheels) 
		{
			WheelCollider ws = w.col;
			ws.suspensionDistance = suspensionDistance; 
			JointSpring spring = ws.suspensionSpring; 
			spring.spring = springs; 
			spring.damper = dampers; 
			ws.suspensionSpring = spring; 
			ws.radius = wheelRadius; 
			ws.mass = wheelWeight; 
		    
			// Both friction curves peak at slip 1 with value 20000 and level off at slip 2 with
			// value 10000, scaled by the stiffness fields.
			WheelFrictionCurve newCurve = ws.forwardFriction; 
			newCurve.asymptoteValue = 10000; 
			newCurve.extremumSlip = 1f; 
			newCurve.extremumValue = 20000; 
			newCurve.asymptoteSlip = 2f; 
			newCurve.stiffness = fwdStiffness; 
			ws.forwardFriction = newCurve; 
			
			newCurve = ws.sidewaysFriction; 
			newCurve.extremumSlip = 1f; 
			newCurve.extremumValue = 20000; 
			newCurve.asymptoteValue = 10000; 
			newCurve.asymptoteSlip = 2f; 
			newCurve.stiffness = swyStiffness; 
			ws.sidewaysFriction = newCurve; 
		}
		
		// Adds shiftCentre to the current centre of mass, so the default moves it 8 down and 2
		// back.
		rigidbody.centerOfMass += shiftCentre; 
		rigidbody.mass = weight/4; 
		rigidbody.freezeRotation = false; 
		rigidbody.isKinematic = false; 
		rigidbody.drag = 0.2f; 
		rigidbody.angularDrag = 0.5f; 		
	}
	
	/// <summary>
	/// Builds the rotation that takes (0,0,-1) to the saved x/y and current z tilt, and stores its
	/// inverse, so getAccelerometer maps a reading along that direction back to (0,0,-1).
	/// </summary>
	private void calibrateAccelerometer(){
		Vector3 calibration = new Vector3(gameManager.xSaved,gameManager.ySaved,Input.acceleration.z);
		Quaternion rotate = Quaternion.FromToRotation(new Vector3(0, 0, -1), calibration);
		Matrix4x4 mat = Matrix4x4.TRS(Vector3.zero, rotate, new Vector3(1, 1, 1));
		calibrationMatrix = mat.inverse;
	}
	private Vector3 getAccelerometer(){
		Vector3 output = calibrationMatrix.MultiplyVector(Input.acceleration);
		return output;
	}

	private void DestroyMyself(){
		DestroyImmediate(this);
	}
	
	/// <summary>
	/// Wheels are destroyed at once and this component 5 seconds later; controlReleased makes
	/// Update and FixedUpdate skip wheel work in the meantime.
	/// </summary>
	public override void ReleaseControl (){
	 	controlReleased = true;
		foreach (WheelData w in wheels) 
		{
			w.Destroy();
		}
		Invoke("DestroyMyself",5);
	}
		
	/// <summary>
	/// Pairs a visual wheel transform with its generated collider object.
	/// </summary>
	private class WheelData 
	{ 
	    public Transform transform; 
	    public GameObject go; 
	    public WheelCollider col; 
	    public Vector3 startPos; 
	    public float rotation; 

	    public float maxSteer; 
	    public bool motor;

		public void Destroy(){
			DestroyImmediate(col);
			DestroyImmediate(go);
			transform = null; 
		}

	} 
	
	/// <summary>
	/// Throws if the wheel is null; otherwise adds a child "WheelCollider" object under the tank at
	/// the wheel's pose, with zero motor torque.
	/// </summary>
	private WheelData SetWheelParams(Transform wheel, float maxSteer, bool motor) 
	{ 
	    if (wheel == null) { 
	        throw new Exception("wheel not connected to script!"); 
    	}         

	    WheelData d = new WheelData();

	    GameObject newWheel = new GameObject("WheelCollider"); 
	    newWheel.transform.parent = transform; 
	    newWheel.transform.position = wheel.position; 
	    newWheel.transform.rotation = wheel.rotation; 
	    WheelCollider col = (WheelCollider)newWheel.AddComponent(typeof(WheelCollider));
		col.motorTorque = 0; 

	    d.transform = wheel; 
	    d.go = newWheel; 
	    d.col = col; 
	    d.startPos = newWheel.transform.localPosition; 
	    d.maxSteer = maxSteer; 
	    d.motor = motor;
		return d;
	}
}
