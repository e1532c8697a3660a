/*
 * Drives a walking first-person soldier. Each frame, Update casts a ray down to set height, the
 * minimap dot and the rain floor, and sends the top part's position over the network; then, while
 * the player has control, it applies right-joystick turning and refreshes the aim direction.
 * FixedUpdate moves and jumps the target rigidbody when it is grounded. InitializeCharacter must
 * run first, because it looks up the camera, weapon, warnings and managers by name and spawns a
 * tank nearby; walking into that tank later hands the camera to it. Damage arrives through gotHit
 * and gotBombed, and both are gated by the crashed flag that StartEngine clears.
 */
using UnityEngine;
using System;

public class MovingCharacterFPS : MovingCharacter
{
	
	public Transform toppart;
	public GameObject tank;
	public Transform soldier;
	public Transform headTarget;
	int gustOfWind;
	public AudioSource gunSound;
	
    
    GameManager gameManager;
    bool reverse;
    bool displayed;	
    float time;
    /// <summary>
    /// crashed blocks any further damage; realCrash is set only by ForceCrash and is what
    /// isRealCrash reports.
    /// </summary>
    bool crashed = false;     bool realCrash = false;     public float randomSpeed = 10f;
    public float randomTorque = 0.3f;

    /// <summary>
    /// Body that movement forces and turning act on. Setup falls back to this object's own
    /// Rigidbody when none is assigned.
    /// </summary>
    public Rigidbody target;
    public bool requireLock = true;
    public bool controlLock = false;

	
	public JumpDelegate onJump;
	public DeathDelegate onDeath;
    
    
    public float inputThreshold = 0.01f;
    public float groundDrag = 5f;
    public float directionalJumpFactor = 0.7f;
    public float groundedDistance = 0.1f;

    public float speed = 1.5f;
	public float walkSpeedDownscale = 2;
    public float turnSpeed = 2;
    public float jumpSpeed = 5;
    float mouseTurnSpeed = 3.5f;
	public LayerMask groundLayers = -1;
	public float groundedCheckOffset = -0.03f;
	public bool showGizmos = true;
	bool grounded = false;
	bool walking = false;
	Rigidbody rb;
	Transform tr;
	/// <summary>
	/// Aim direction refreshed every Update from the head or the aiming transform; fireBullet uses
	/// it as the bullet direction.
	/// </summary>
	Vector3 myforwardBug = Vector3.zero;
	/// <summary>
	/// Vertical look amount, written every Update from the inverted right-joystick y.
	/// </summary>
	public float rotationUpAmount = 0;
	public bool Grounded { get { return grounded; }}

	
	bool displayingWater=false;
	public Transform aiming;
	bool destroyed;
	
	float parachuteHit = 7;

	void Reset()
	{
		Setup();
	}
	void Setup()
	{
		if (target == null)
		{
			target = this.GetComponent<Rigidbody>();
		}
	}
	public override int dropBomb(){
		return 0;
	}
	/// <summary>
	/// When connected, ammo is limited: at zero it returns without firing, otherwise it decrements
	/// before firing. Offline it fires without spending ammo. The return value is the remaining
	/// count.
	/// </summary>
	public override int fireBullet(){
		if(SmartFoxManager.IsConnected()){
			if(numberOfFires==0){
				return numberOfFires;
			}
			numberOfFires--;
		}
		Vector3 gunPos = Vector3.zero;
		// In the close-up view the shot starts 0.2 units ahead of the head instead of at the
		// aiming transform.
		if(closeUp)
			gunPos = headTarget.TransformPoint(0,0,0.2f);
		else
			gunPos = aiming.position;
		bullet.FireWithNetwork(gunPos, myforwardBug, -1025);
		if(SmartFoxManager.Instance.listenFX)
			if (!gunSound.isPlaying) {
					gunSound.Play();
		}
			return numberOfFires;
	}
	public void SetRigidbody(Rigidbody rigidbody){
		this.rb = rigidbody;
	}
	/// <summary>
	/// An injected rigidbody wins; otherwise the component's own rigidbody is used. getTransform
	/// follows the same rule.
	/// </summary>
	Rigidbody getRigidbody() {
		return this.rb == null ? this.rigidbody : this.rb;
	}
	public void SetTransform(Transform transform){
		this.tr = transform;
	}
	Transform getTransform() {
		return this.tr == null ? this.transform : this.tr;
	}
	public override void ForceCrash(){
		realCrash=true;
		crashed = true;
		hitNumber=0;	
	}
	public override float getMaxSpeed(){
		return 0;
	}
	/// <summary>
	/// Only the first bomb counts, since crashed blocks repeats. It zeroes health, notifies the
	/// network, pushes the body away from the blast and raises onDeath.
	/// </summary>
	public override void gotBombed(Vector3 pos, string id){
		if(crashed)
			return;
		crashed=true;
		hitNumber=0;
		network.ParachuteExplode(id);
	    getRigidbody().AddExplosionForce(5f, pos, 10, 2, ForceMode.Impulse);		
		if(onDeath != null)
			onDeath.Invoke();
	}
	/// <summary>
	/// Only locations starting with preParachuter deal damage. Health starts at 1, so a 0.4 hit
	/// leaves 0.6 and a second 0.6 hit kills. Any non-null location vibrates when vibration is
	/// enabled; a null location does nothing.
	/// </summary>
	public override void gotHit(float power, string id, string playerName, string where){
		if(crashed)
			return;
		
		if(where != null)
		{
			if(where.StartsWith("preParachuter"))
          {
              Debug.Log("parachuter hit and dead");
              hitNumber= Mathf.Max(0,hitNumber-power);
              if(hitNumber<=0){
                  crashed = true;
                  getRigidbody().AddRelativeTorque(0,UnityEngine.Random.Range(-45,45),0);
                  network.ParachuteExplode(id);
		if(onDeath != null)
			onDeath.Invoke();
              }
          }
		
		if(SmartFoxManager.Instance.vibrate)
		Handheld.Vibrate();
		}
	}
	
	public override bool isAirplaneGrounded(){
		return this.grounded;
	}	
	
	public override bool isRealCrash(){
		return realCrash;
	}
	public override void RepairAirplane(string message){
	}
	public override void setReverse(bool reverse){
	}
	/// <summary>
	/// Resets the crash flags and restores health to 1, ready for a new life.
	/// </summary>
	public override void StartEngine(){
		crashed = false;
		realCrash=false;
		brake = false;
		hitNumber=1;
	}
	
	void Update()
	{
		RaycastHit[] hits;
		// Collects every hit straight down from half a unit above the body, so the nearest
		// qualifying surface can be picked from them below.
		hits = Physics.RaycastAll(getTransform().position + 0.5f * Vector3.up, -Vector3.up, Mathf.Infinity, 256);
		RaycastHit hit;
		bool rainFloorSet = false;
		if(hits.Length>0){
			
			// minv tracks the smallest distance among terrain, carrier and water hits. It starts
			// huge so that the first hit always replaces it.
			float minv = 9000000f;
			currentlyObjectHit = null;
			for(int i=0;i<hits.Length;i++){
				GameObject go = hits[i].collider.gameObject;
				if(go.tag=="terrain"){
					float hitDistance = hits[i].distance;
					// A nearer terrain hit clears water already recorded, so land above a water
					// plane doesn't count as water.
					if(currentlyObjectHit!=null && hitDistance<minv && currentlyObjectHit.name=="water")
						currentlyObjectHit = null;
					minv = Mathf.Min(Mathf.Max(hitDistance,0),minv);
					if(!controlReleased){
						// Maps world x/z to minimap space. For example, x = 1220.2 gives xx =
						// 1000; on a 512-wide map the dot then sits about 68.9 from the map's
						// origin.
						float size = 7433.2f;
						float xx = 2220.2f - getTransform().position.x;
						float yy = 848.9f - getTransform().position.z ;
						dotPosition = dotInMap.localPosition;
						dotPosition.x = xx*map.width/size + map.transform.localPosition.x;
						dotPosition.y = yy*map.height/size + map.transform.localPosition.y;
						dotInMap.rotation = Quaternion.AngleAxis(-getTransform().eulerAngles.y+180, Vector3.forward);
						dotInMap.localPosition = dotPosition;
						if(!rainFloorSet){
							if(SmartFoxManager.weather == WeatherType.Rain){
								// height still holds the previous frame's value here. The rain
								// floor shows under 20 and is hidden above that.
								if(height<20){
									rainFloorSet = true;
									weatherFloor.gameObject.active = true;
									weatherFloor.position = hits[i].point;
									weatherFloor.rotation = Quaternion.FromToRotation( Vector3.up, hits[i].normal );
								}else{
									weatherFloor.gameObject.active = false;
								}
							}
						}
					}
				}else if(go.name == "takeoff" || go.name =="takeoffenemy"){
					if(!controlReleased){
						if(SmartFoxManager.weather == WeatherType.Rain){
							rainFloorSet = true;
							weatherFloor.gameObject.active = true;
							weatherFloor.position = hits[i].point;
							weatherFloor.rotation = Quaternion.FromToRotation( Vector3.up, hits[i].normal );
						}
						
					}
					
					// Runways and the carrier always claim currentlyObjectHit; water only claims
					// it when nothing else has.
					currentlyObjectHit = go;
				}else if(go.name.StartsWith("USSTarawaGame")){
					float hitDistance = hits[i].distance;
					minv = Mathf.Min(Mathf.Max(hitDistance,0),minv);
					
					if(!controlReleased){
						
						if(SmartFoxManager.weather == WeatherType.Rain){
							rainFloorSet = true;
							weatherFloor.gameObject.active = true;
							weatherFloor.position = hits[i].point;
							weatherFloor.rotation = Quaternion.FromToRotation( Vector3.up, hits[i].normal );
						}
					}
					
					currentlyObjectHit = go;
				}else if(go.name.StartsWith("water")){
					float hitDistance = hits[i].distance;
					
					minv = Mathf.Min(Mathf.Max(hitDistance,0),minv);
					
					if(!controlReleased){
						if(SmartFoxManager.weather == WeatherType.Rain){
							rainFloorSet = true;
							weatherFloor.gameObject.active = true;
							weatherFloor.position = hits[i].point;
							weatherFloor.rotation = Quaternion.FromToRotation( Vector3.up, hits[i].normal );
						}
					}
					
					if(currentlyObjectHit == null)
						currentlyObjectHit = go;
				}
			}
			height = minv;
		}else if(Physics.Raycast(getTransform().position+Vector3.up*1000, -Vector3.up, out hit, Mathf.Infinity, 256)){
			height = Mathf.Max(hit.distance,0);
		}else if(!controlReleased){
			height = 0;
			currentlyObjectHit = null;
			ForceCrash();
		}
		// Sent before the controlReleased check, so the position keeps streaming after control is
		// released.
		network.SendFPSPosition(toppart);
        
			if(controlReleased)
				return;
		float turnX;
		float adjust = 1f;
		// The close-up view halves the turn rate.
		if(closeUp)
			adjust = 0.5f;
		turnX = rightJoystick.position.x *turnSpeed*Time.deltaTime*adjust;
		rotationUpAmount = -rightJoystick.position.y *turnSpeed*Time.deltaTime*adjust;
		// Only yaw turns the target body; pitch stays in rotationUpAmount.
		target.transform.RotateAround(target.transform.up, turnX);
        
        
        
        if(Input.GetKeyDown(KeyCode.Backslash)||Input.GetKeyDown(KeyCode.Plus))
            walking = !walking;
        // Warns once and schedules a recheck after 7 seconds. displayingWater blocks repeated
        // warnings until SinkAirplane clears it.
        if(isWater() && !displayingWater){
            displayingWater = true;
            warnings.setText(LanguageScript.getLanguage("OnWater"),Color.red,4);
            Invoke("SinkAirplane",7f);
        }
        if(closeUp)
            myforwardBug = headTarget.forward;
        else
            myforwardBug = aiming.forward;
        
    }

    /// <summary>
    /// Crashes and retries the mission only if the body is still on water after the delay.
    /// </summary>
    public void SinkAirplane()
    {
        if (isWater())
        {
            ForceCrash();
            GameObject.Find("MissionManager").GetComponent<MissionManager>().Retry();
        }
        displayingWater = false;
    }
	
    float SidestepAxisInput
   {
      get
      {
	return leftJoystick.position.x;
      }
      }
	void FixedUpdate() {
          if(controlReleased)
              return;
		// groundedCheckOffset is negative, so the ray starts 0.03 above the body and runs
		// groundedDistance down along its own axis.
		grounded = Physics.Raycast(transform.position + transform.up * -groundedCheckOffset, transform.up * -1, groundedDistance, 256);
		if(grounded)
		{
			// High drag on the ground damps sliding; in the air drag is zero.
			target.drag = groundDrag;
			if(Input.GetButton("Jump"))
			{
				// Adds 5 upward plus 0.7 along the current travel direction, as a velocity change.
				// It repeats every physics step while Jump is held and the body is grounded.
				target.AddForce(jumpSpeed * target.transform.up + target.velocity.normalized * directionalJumpFactor, ForceMode.VelocityChange);
				if(onJump != null)
					onJump.Invoke();
			}
			else
			{
				float inputModifyFactor =  leftJoystick.position.y;
				Vector3 localMovementDirection = inputModifyFactor * target.transform.forward + SidestepAxisInput * target.transform.right;
                // With the defaults, walking halves the speed and moving backwards halves it
                // again: 1.5 becomes 0.75, then 0.375.
                float ret =   walking ? speed/walkSpeedDownscale : speed ;if(inputModifyFactor < 0) ret /= walkSpeedDownscale;
				if(localMovementDirection.magnitude > inputThreshold)
				{
					target.AddForce(localMovementDirection.normalized * ret, ForceMode.VelocityChange);
				}
				else
				{
					// Without input, horizontal velocity is zeroed at once while the vertical fall
					// is kept.
					target.velocity = new UnityEngine.Vector3(0, target.velocity.y, 0);
				}
			}
		}
		else
		{
			target.drag = 0;
		}
	}
	
	void Start()
	{	
		Setup();
		// With no rigidbody found, the component disables itself instead of failing every frame.
		if(target == null)
		{
			Debug.LogError("No target assigned. Please correct and restart.");
			enabled = false;
			return;
		}
		target.isKinematic = false;
		// Freezing rotation keeps collisions from tipping the soldier over; turning happens only
		// through RotateAround.
		target.freezeRotation = true;
		walking = false;
		
	}
	
	void Awake () {
		useGUILayout = false;
	}

	public override void InitializeCharacter(){
		useGUILayout = false;
		// Each named object must exist in the scene, or the lookup chain dereferences null.
		gameManager = ((GameManager)GameObject.Find("GameManager").GetComponent( typeof( GameManager)));
		screen  = ((SetScreen)Camera.main.GetComponent( typeof( SetScreen)));
		sc = ((ShowHideAirplane)GameObject.Find("planeHolder").GetComponent( typeof( ShowHideAirplane)));
		warnings =((MissionManager)GameObject.Find("MissionManager").GetComponent( typeof( MissionManager))).warnings;
		bullet = ((Weapon)GameObject.Find("fpsGun").GetComponent( typeof( Weapon)));
	    screen.target = targetToFollow.transform;
		screen.aimingTarget = aiming;
	    Debug.Log("initialized fps target to follow:"+screen.target.name);
		rotor = sc.propeller;

		// Ammo is capped at 42 shots per life, and the weapon gets the same layer value that
		// fireBullet passes.
		initNumberOfFires =42;
		numberOfFires  = initNumberOfFires;
		bullet.layermark = -1025;
		hitNumber=1;
		
		// Starts kinematic and level, keeping only the yaw of the current rotation.
		getRigidbody().isKinematic = true;
		Quaternion soldierRot = Quaternion.Euler(0,getRigidbody().rotation.eulerAngles.y,0);
		getRigidbody().rotation =soldierRot;
		getTransform().rotation = soldierRot;

		soldier.animation.wrapMode = WrapMode.Loop;
		
		RaycastHit hit;
		// Spawns the tank half a unit above the ground found 10 units forward of the soldier,
		// casting from 100 up. If no ground is hit, no tank is spawned.
		if(Physics.Raycast(getTransform().position+Vector3.forward*10+Vector3.up*100, -Vector3.up, out hit, Mathf.Infinity, 256)){
			tank =network.InstantiateStaticTank(hit.point+Vector3.up*0.5f, Quaternion.identity);
			tank.transform.parent = GameObject.Find("BaseGame").transform;
		}
	}
	public void SwitchToTank(){
		screen.InitTank();
	}

	/// <summary>
	/// The first contact with the spawned tank switches to it; destroyed blocks repeats, and the
	/// 0.1 s Invoke defers the switch.
	/// </summary>
	public void OnCollisionEnter(Collision collision)
        {
			if(destroyed)
				return;
			if(collision.gameObject == tank){
				destroyed = true;
				Invoke("SwitchToTank",0.1f);
			}
        }
}
