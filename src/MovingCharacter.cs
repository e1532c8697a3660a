/*
 * Abstract base for a player-controlled aircraft in Unity. It holds HUD references, ammo counts,
 * hit points and the object the craft last touched. Subclasses supply flight, weapons and damage
 * through the abstract members. The base answers location questions by combining
 * isAirplaneGrounded with the name of currentlyObjectHit, and its ammo setters keep the HUD text
 * in step.
 */
using UnityEngine;

public abstract class MovingCharacter: MonoBehaviour{
	
	protected SetScreen screen;
	public bool closeUp = false;
	
	public Joystick leftJoystick;
	public Joystick rightJoystick;
	protected WarningMessages warnings;
		
	protected bool brake = false;
				   
	public Transform dotInMap;
	public Transform weatherFloor;
	
	public PackedSprite speedText;
	public PackedSprite heightText;
	public PackedSprite altimeterSmall;
	public SpriteText bombText;
	public SpriteText fireText;
	
	protected Vector3 dotPosition;
	public float height;
	
	protected PackedSprite map{
		get{ return screen.hudManager.map; }
	}
	
	public int initNumberOfBombs = 2;
	public int initNumberOfFires = 450;
	/// <summary>
	/// Seeded from SmartFoxManager.hitNumber when the object is created; isDead reports true once
	/// this reaches zero or below.
	/// </summary>
	public float hitNumber = SmartFoxManager.hitNumber;
				
	public abstract void InitializeCharacter();

	public bool bombWeights = false;
	public GameObject bomb;
	public BombCamera bombCamera;
	protected bool controlReleased = false;
	
	public virtual void ReleaseControl(){
		controlReleased = true;
	}
				
	public virtual float getSpeed(){
		return speedKmph;
	}
	
	public NetworkAirplane network;
	protected ShowHideAirplane sc;
	
	public GameObject targetToFollow;

	/// <summary>
	/// Read by the airport and water checks only while grounded; when it is null, none of those
	/// checks match.
	/// </summary>
	protected GameObject currentlyObjectHit;
	
	public virtual bool isAtEnemyAirport(){
		if (isAirplaneGrounded() && currentlyObjectHit != null && currentlyObjectHit.name == "takeoffenemy"){
			return true;
		}else{
			return false;
		}
	}
	
	public virtual bool isFireAllowed(){
		return (numberOfFires > 0);
	}
	
	public virtual bool isAtFriendAirport(){
		if (isAirplaneGrounded() && currentlyObjectHit != null){
			// For team 0, "takeoff" counts as friendly; for team 1, "takeoffenemy" does; in
			// allVsAll mode, either does. For example, a team 1 craft grounded on "takeoffenemy"
			// gets true here, and isAtEnemyAirport also returns true, because that method checks
			// only the name.
			if ((currentlyObjectHit.name == "takeoff" && (SmartFoxManager.allVsAll || SmartFoxManager.getAirplaneTeam() == 0))
				|| (currentlyObjectHit.name == "takeoffenemy" && (SmartFoxManager.allVsAll || SmartFoxManager.getAirplaneTeam() == 1))){
					return true;
				}
		}
		return false;
	}
	
	public Weapon bullet;
	
	public EngineManager rotor;
	
	public virtual bool isDead(){
		return hitNumber <= 0;
	}
	
	public virtual bool isWater(){
		bool res = (currentlyObjectHit!=null) && isAirplaneGrounded() && (currentlyObjectHit.name == "water");
		return res;
	}
	
	protected float maxspeed;
	protected float speedKmph;
	
	/// <summary>
	/// These start at 2 and 450 regardless of the init fields; Reload copies the init values in
	/// through the properties.
	/// </summary>
	private int bombs = 2;
	private int fires = 450;

	public virtual int numberOfBombs{
		// Setting this writes the HUD text too, so bombText and fireText must be assigned before
		// any set, including a call to Reload.
		set{bombs = value; bombText.Text = ""+value; }
		get{return bombs;}
	}
	
	public virtual int numberOfFires{
		set{fires = value; fireText.Text = ""+value; }
		get{return fires;}
	}
	
	public virtual void Reload(){
        numberOfBombs = initNumberOfBombs;
        numberOfFires = initNumberOfFires;
	}
	
	public virtual bool setBrake(){
		// Each call flips the brake state and returns the new value.
		brake = !brake;
		return brake;
	}
	
	public virtual void setMaxSpeed(float sp){
		maxspeed = sp;
	}
		
	public abstract int dropBomb();
	public abstract int fireBullet();
	public abstract void ForceCrash();
	public abstract float getMaxSpeed();
	public abstract void gotBombed(Vector3 pos, string id);
	public abstract void gotHit(float power, string id, string playerName, string where);
	public abstract bool isAirplaneGrounded();
	public abstract bool isRealCrash();
	public abstract void RepairAirplane(string message);
	public abstract void setReverse(bool reverse);
	public abstract void StartEngine();
}
