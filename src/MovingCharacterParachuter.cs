/*
 * Drives a parachuting soldier that drifts forward under a constant force and is steered by the
 * left joystick until it reaches ground. Update casts down every frame to set height, the minimap
 * dot and the rain floor. Landing is detected either when that cast finds nothing but a cast from
 * 1000 units above does, or by a collision on the terrain-cast layer. ReleaseParachuter then drops
 * the canopy, stands the soldier on the ground and, after one second, RestartLevel offers a
 * vehicle choice or retries. Body and canopy damage arrive through gotHit and gotBombed, gated by
 * crashed.
 */
using UnityEngine;
using System;

public class MovingCharacterParachuter : MovingCharacter
{
	
	public Transform soldier;
	public Transform headTarget;
	public Transform parachute;
	int gustOfWind;
	public AudioSource gunSound;
	
    GameManager gameManager;
    bool grounded;
    bool reverse;
    bool displayed;
    float time;
    bool crashed = false;
    bool realCrash = false;
    
	
	Rigidbody rb;
	Transform tr;
	/// <summary>
	/// Set once on landing; it stops steering, canopy damage and any repeated release.
	/// </summary>
	bool levelRestarted = false;
    
    public float randomSpeed = 10f;
    public float randomTorque = 0.3f;
	
	/// <summary>
	/// Canopy health, kept separate from hitNumber; canopy hits subtract their power from it.
	/// </summary>
	float parachuteHit = 7;
	
	public override int dropBomb(){
		return 0;
	}
	/// <summary>
	/// Ammo is limited only when connected. Shots start 0.2 units ahead of targetToFollow and
	/// travel along its forward axis.
	/// </summary>
	public override int fireBullet(){
		if(SmartFoxManager.IsConnected()){
			if(numberOfFires==0){
				return numberOfFires;
			}
			numberOfFires--;
		}
		Vector3 gunPos = targetToFollow.transform.TransformPoint(0,0,0.2f);
		Vector3 gunDir = targetToFollow.transform.TransformDirection(Vector3.forward);
		bullet.FireWithNetwork(gunPos, gunDir, -1025);
		
		if(SmartFoxManager.Instance.listenFX)
			if (!gunSound.isPlaying) {
				gunSound.Play();
			}
		return numberOfFires;
	}
	public void SetRigidbody(Rigidbody rigidbody){
		this.rb = rigidbody;
	}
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
	/// Only the first bomb counts. It zeroes health, notifies the network and pushes the body away
	/// from the blast.
	/// </summary>
	public override void gotBombed(Vector3 pos, string id){
		if(crashed)
			return;
		crashed=true;
		hitNumber=0;
		network.ParachuteExplode(id);
	    getRigidbody().AddExplosionForce(5f, pos, 10, 2, ForceMode.Impulse);
	}
	/// <summary>
	/// A body hit (location prefixed preParachuter) drains hitNumber. Any other location, while
	/// still airborne, drains the canopy instead: hits of 3, 3 and 1 take it from 7 to 0, after
	/// which drag drops to 0.4 and the soldier falls crashed.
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
              }
          }
          else if(!levelRestarted)
          {
              Debug.Log("parachute hit at canope");
              parachuteHit = Mathf.Max(0,parachuteHit-power);
              // Range(0,3) yields 0, 1 or 2; both even values give +1, so the nudge turns one way
              // twice as often as the other.
              int dir = UnityEngine.Random.Range(0,3)%2 == 0 ? 1: -1;
              getRigidbody().AddTorque(Vector3.up*(randomTorque * dir * Time.deltaTime), ForceMode.Force);
              if(parachuteHit<=0){
                  hitNumber=0;
                  getRigidbody().drag = 0.4f;
                  crashed = true;
                  getRigidbody().AddRelativeTorque(0,UnityEngine.Random.Range(-45,45),0);
                  network.ParachuteExplode(id);
              }
          }
		
		if(SmartFoxManager.Instance.vibrate)
		Handheld.Vibrate();
		}
	}
	
	public override bool isAirplaneGrounded(){
		return grounded;
	}	
	
	public override bool isRealCrash(){
		return realCrash;
	}
	public override void RepairAirplane(string message){
	}
	public override void setReverse(bool reverse){
	}
	public override void StartEngine(){
		crashed = false;
		realCrash=false;
		brake = false;
		hitNumber=1;
	}
	
	void Update()
	{
		RaycastHit[] hits;
		// Casts from the body's own position, with no upward offset.
		hits = Physics.RaycastAll(getTransform().position, -Vector3.up, Mathf.Infinity, 256);
		RaycastHit hit;
		bool rainFloorSet = false;
		if(hits.Length>0){
			
			float minv = 9000000f;
			currentlyObjectHit = null;
			for(int i=0;i<hits.Length;i++){
					GameObject go = hits[i].collider.gameObject;
				if(go.tag=="terrain"){
					float hitDistance = hits[i].distance;
					if(currentlyObjectHit!=null && hitDistance<minv && currentlyObjectHit.name=="water")
						currentlyObjectHit = null;
					minv = Mathf.Min(Mathf.Max(hitDistance,0),minv);
					if(!controlReleased){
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
            if(!levelRestarted)
                ReleaseParachuter();
		}else if(!controlReleased){
			height = 0;
			currentlyObjectHit = null;
			ForceCrash();
		}
		
        // Position is sent every frame, including after landing.
        network.SendParachuterPosition();
	}
    private void FixedUpdate()
    {
        if(levelRestarted)
            return;
        // Constant drift along world z; FixedUpdate stops acting once levelRestarted is set.
        getRigidbody().AddForce(Vector3.forward*(randomSpeed*Time.deltaTime), ForceMode.Force);
        // Joystick y pitches and x yaws. Full deflection targets about 4.4 degrees (250 times
        // Deg2Rad, passed to Euler as degrees), and the 0.2 slerp moves a fifth of the way, about
        // 0.9 degrees per step.
        if(leftJoystick.position.y!=0 || leftJoystick.position.x!=0)
            getRigidbody().rotation = Quaternion.Slerp(getRigidbody().rotation, getRigidbody().rotation* Quaternion.Euler(leftJoystick.position.y*-250*Mathf.Deg2Rad, leftJoystick.position.x*250*Mathf.Deg2Rad, 0), 0.2f);
    }
	
	void Awake () {
		useGUILayout = false;
	}
	
	public override void InitializeCharacter(){
		useGUILayout = false;
		gameManager = ((GameManager)GameObject.Find("GameManager").GetComponent( typeof( GameManager)));
		screen  = ((SetScreen)Camera.main.GetComponent( typeof( SetScreen)));
		sc = ((ShowHideAirplane)GameObject.Find("planeHolder").GetComponent( typeof( ShowHideAirplane)));
		warnings =((MissionManager)GameObject.Find("MissionManager").GetComponent( typeof( MissionManager))).warnings;
		bullet = ((Weapon)GameObject.Find("gun").GetComponent( typeof( Weapon)));
		rotor = sc.propeller;

		initNumberOfFires =42;
		numberOfFires  = initNumberOfFires;
		bullet.layermark = -1025;
		hitNumber=1;

		// The body is physics-driven and free to rotate; drag 1.2 slows the fall until the canopy
		// fails.
		getRigidbody().isKinematic = false;
		getRigidbody().freezeRotation = false;
		getRigidbody().drag = 1.2f;
		getRigidbody().angularDrag = 0.1f;
		
		soldier.animation.wrapMode = WrapMode.Loop;
	}

	
	/// <summary>
	/// Squared distance, so callers compare against a squared radius without taking a root.
	/// </summary>
	private static float sqrDis(Vector3 a, Vector3 b){
        float dx = a.x - b.x;
        float dy = a.y - b.y;
        float dz = a.z - b.z;
        return dx*dx + dy*dy + dz*dz;
    }
	/// <summary>
	/// Any carrier start value other than -1 counts as near. Otherwise the team's own takeoff
	/// object must lie within the squared radius 12000000, about 3464 units.
	/// </summary>
	private bool isNearFriendAirport(){
		if(SmartFoxManager.carrierBegins != -1)
			return true;
		if(SmartFoxManager.getAirplaneTeam()==0 && GameObject.Find("takeoff")!=null && sqrDis(GameObject.Find("takeoff").transform.position, transform.position) <=12000000f){
			return true;
		}else if(SmartFoxManager.getAirplaneTeam()==1 && GameObject.Find("takeoffenemy")!=null && sqrDis(GameObject.Find("takeoffenemy").transform.position, transform.position) <=12000000f){
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Dead or already at a friendly airport: nothing happens here. Near a friendly airport, or in
	/// all-versus-all mode, with tanks or walking enabled: offers airplane against walk (walk takes
	/// precedence) or against tank. Otherwise it retries the mission, with a warning when tanks are
	/// enabled.
	/// </summary>
	public void RestartLevel(){
        if(isDead()){
        }else if(isAtFriendAirport()){
        }else if((isNearFriendAirport() || SmartFoxManager.allVsAll) && (SmartFoxManager.tanksEnabled || SmartFoxManager.walkEnabled)){
			if(SmartFoxManager.walkEnabled){
				screen.MultiplayerChoice(LanguageScript.getLanguage("ChooseVehicle"),LanguageScript.getLanguage("Airplane"),LanguageScript.getLanguage("Walk"), 20);
			}else{
				screen.MultiplayerChoice(LanguageScript.getLanguage("ChooseVehicle"),LanguageScript.getLanguage("Airplane"),LanguageScript.getLanguage("Tank"), 20);
			}
	   }else{
           if(SmartFoxManager.tanksEnabled )
               warnings.setText(LanguageScript.getLanguage("LandedAtEnemy"), Color.white, 2);
           
           GameObject.Find("MissionManager").GetComponent<MissionManager>().Retry();
        }
	}
	/// <summary>
	/// levelRestarted makes every step below run at most once per life.
	/// </summary>
	void ReleaseParachuter(){
		if(levelRestarted)
			return;
		levelRestarted = true;
		screen.MoveCameraFar();
        Invoke("RestartLevel",1);
        
		// The canopy moves to the soldier's parent so it falls on its own with its own rigidbody,
		// and is destroyed after 15 seconds.
		parachute.parent = getTransform().parent;
		Rigidbody c = parachute.gameObject.AddComponent<Rigidbody>();
		c.isKinematic = false;
		c.useGravity = true;
		c.drag = 1.2f;
		c.angularDrag = 0.1f;
		Destroy (parachute.gameObject, 15);
		
		
		// The soldier becomes kinematic and upright, keeping only its yaw.
		getRigidbody().isKinematic = true;
		Quaternion soldierRot = Quaternion.Euler(0,getRigidbody().rotation.eulerAngles.y,0);
		getRigidbody().rotation =soldierRot;
		getTransform().rotation = soldierRot;
		
		
		RaycastHit hit;
		if(Physics.Raycast(getTransform().position+Vector3.up*1000, -Vector3.up, out hit, Mathf.Infinity, 256)){
			height = Mathf.Max(hit.distance,0);
			Debug.Log("2pushing me up distance:"+height);
			// Lands the soldier model on the ground. For example, body y 50, model y 49, ground
			// 10: the ray from 1050 hits at 1040, so the new y is 50 + 1000 + 1 − 1040 = 11, which
			// puts the model at 10.
			Vector3 position = getTransform().position+Vector3.up*(1000+(getTransform().position.y-soldier.transform.position.y)-height);
			getRigidbody().position = position;
			getTransform().position = position;
		}
		// A safe landing is reported only when the soldier survived.
		if(!isDead()){
			network.SafeParachute();
			SmartFoxManager.UnlockAchievement(952502,"Safe Jump");
		}
	}
	public void OnCollisionEnter(Collision collision) {
		// Ground contact on this layer lands the soldier even if the raycasts in Update have not
		// yet detected it.
		if(collision.gameObject.layer == LayerMask.NameToLayer ("terrain cast")){ 
			if(!levelRestarted)
				ReleaseParachuter();
			return;
		}
	}
}
