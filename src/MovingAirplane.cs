/*
 * Drives the player's vehicle through one swappable MovingCharacter component and draws the
 * related HUD markers. Most public members forward to whichever character (airplane, tank,
 * parachuter or first-person soldier) is attached. ChangeMovingCharacter swaps it:
 * DestroyCurrentMovingCharacter detaches the old one, then the shared joysticks, HUD sprites,
 * camera and network objects are wired into the new one. Start reads multiplayer room variables to
 * pick a mode, then calls DelayedStart, which finds sc, builds the first character and sets
 * initialized. From then on FixedUpdate starts the engine once and, each physics step, places
 * minimap icons and edge arrows and toggles far-away objects.
 */
using UnityEngine;
using System.Collections.Generic;
using Sfs2X;

public class MovingAirplane : MonoBehaviour {
	/// <summary>
	/// These centers of mass are taken from this rigidbody only when firstTime is true, which means
	/// no character existed yet. Later builds of that type reapply the stored value, so a type
	/// first built afterwards gets the stored Vector3.zero.
	/// </summary>
	Vector3 airplaneCenterOfMass = Vector3.zero;
	Vector3 tankCenterOfMass = Vector3.zero;
	Vector3 parachuteCenterOfMass = Vector3.zero;
	
	public MissionManager mmanager;
	public CarrierMultiplayerMove[] carriers;
	public Transform[] spawns;
	public PopupMessage popup;
	public MovingCharacter movingCharacter;
	public BombCamera bombCamera;
	public Joystick leftJoystick;
	public Joystick rightJoystick;
	public GameObject targetToFollow;
	
	/// <summary>
	/// These properties read and write state kept on the current character, so they throw until
	/// DelayedStart has attached one. For this reason Start sets bomb counts only after calling
	/// DelayedStart.
	/// </summary>
	public bool bombWeights {
		get { return movingCharacter.bombWeights; }
		set { movingCharacter.bombWeights = value; }
	}
	
	public int initNumberOfBombs {
		get { return movingCharacter.initNumberOfBombs; }
		set { movingCharacter.initNumberOfBombs = value; }
	}
	
	public int numberOfBombs {
		get { return movingCharacter.numberOfBombs; }
		set { movingCharacter.numberOfBombs = value; }
	}
	
	public int initNumberOfFires {
		get { return movingCharacter.initNumberOfFires; }
		set { movingCharacter.initNumberOfFires = value; }
	}
	
	public int numberOfFires {
		get { return movingCharacter.numberOfFires; }
		set { movingCharacter.numberOfFires = value; }
	}
	
	public EngineManager rotor {
		get { return movingCharacter.rotor; }
	}
	
	public void ForceCrash() {
		movingCharacter.ForceCrash();
	}
	
	public bool isRealCrash() {
		return movingCharacter.isRealCrash();
	}

	/// <summary>
	/// Returns false instead of throwing when no character has been attached yet.
	/// </summary>
	public bool isDead() {
		if (movingCharacter != null)
			return movingCharacter.isDead();
		return false;
	}
	
	public float getSpeed() {
		return movingCharacter.getSpeed();
	}
	
	public bool isAtEnemyAirport() {
		return movingCharacter.isAtEnemyAirport();
	}
	
	public bool isAtFriendAirport() {
		return movingCharacter.isAtFriendAirport();
	}
	
	public void gotHit(float power, string id, string playerName, string where) {
		movingCharacter.gotHit(power, id, playerName, where);
	}
	
	public void gotBombed(Vector3 pos, string id) {
		movingCharacter.gotBombed(pos, id);
	}
	
	public bool setBrake() {
		return movingCharacter.setBrake();
	}
	
	/// <summary>
	/// Silently ignored before a character exists.
	/// </summary>
	public void setMaxSpeed(float sp) {
		if (movingCharacter != null)
			movingCharacter.setMaxSpeed(sp);
	}
	
	public float getMaxSpeed() {
		return movingCharacter.getMaxSpeed();
	}
	
	public void fireBullet() {
		movingCharacter.fireBullet();
	}
	
	public void dropBomb() {
		movingCharacter.dropBomb();
	}
	
	/// <summary>
	/// Enemy objects and friend positions are supplied from outside. resizeArray keeps enemiesGO,
	/// enemiesRadar and friendsGO the same length as these lists, matched index for index.
	/// </summary>
	public List<GameObject> enemies = new List<GameObject>();
	public Vector3[] friends = new Vector3[0];
	private GameObject[] enemiesGO = new GameObject[0];
	private GameObject[] enemiesRadar = new GameObject[0];
	private GameObject[] friendsGO = new GameObject[0];
	/// <summary>
	/// Objects switched on and off by distance in FixedUpdate. The list is filled from
	/// distanceObjects in DelayedStart and through AddDistanceObject and RemoveDistanceObject.
	/// </summary>
	private List<Transform> distanceTransforms = new List<Transform>();
	
	public AudioSource[] audioSource;
	public NetworkAirplane network;
	private WarningMessages warnings;
	public Transform weatherFloor;
	
	public PackedSprite speedText;
	public PackedSprite heightText;
	public PackedSprite altimeterSmall;
	public PackedSprite map;
	public PackedSprite hud;
	
	public SpriteText bombText;
	public SpriteText fireText;
	public GameObject[] distanceObjects;
	public Transform plane;
	public Transform dotInMap;
	public GameObject enemyInMap;
	public GameObject friendInMap;
	public GameObject targetArrow;
	public GameObject bomb;
	
	public Transform guiManager;
	
	private GameObject targetGO;
	
	/// <summary>
	/// There is no duplicate check: adding an object twice makes FixedUpdate test it twice, and
	/// List.Remove in RemoveDistanceObject drops only one entry.
	/// </summary>
	public void AddDistanceObject(GameObject o) {
		distanceTransforms.Add(o.transform);
	}
	
	public void RemoveDistanceObject(GameObject o) {
		distanceTransforms.Remove(o.transform);
	}
	
	/// <summary>
	/// Scales a value laid out for a 480-wide screen to the real width, truncating the result: 100
	/// on a 960-pixel screen gives 100 * 960 / 480 = 200.
	/// </summary>
	public int CalcWidth(float width) {
		return (int) (width * Screen.width / 480);
	}
	
	/// <summary>
	/// Same scaling against a 320-high reference: 50 on a 640-pixel screen gives 100.
	/// </summary>
	public int CalcHeight(float height) {
		return (int) (height * Screen.height / 320);
	}
	
	/// <summary>
	/// Rescales the GUIText pixel offset in place, so calling it twice on the same text scales it
	/// twice.
	/// </summary>
	private void transposeTransform(GUIText change) {
		change.pixelOffset = new Vector2(CalcWidth(change.pixelOffset.x), CalcHeight(change.pixelOffset.y));
	}
	
	/// <summary>
	/// Turning off useGUILayout lets Unity skip the GUILayout pass for this behaviour's OnGUI.
	/// </summary>
	void Awake () {
		useGUILayout = false;
	}
	
	/// <summary>
	/// Any other HUD type leaves the character unchanged. The last line reads rotor from the
	/// current character, so one must exist by then.
	/// </summary>
	public void ChangeMovingCharacter(CustomHudManager.HudTypeEnum hudType) {
		 if (hudType == CustomHudManager.HudTypeEnum.parachuterHud) {
			InitMovingCharacterParachute();
		} else if (hudType == CustomHudManager.HudTypeEnum.fpsHud) {
			InitMovingCharacterFPS();
		} else if (hudType == CustomHudManager.HudTypeEnum.airplaneHud) {
			InitMovingCharacterAirplane();
		} else if (hudType == CustomHudManager.HudTypeEnum.tankHud) {
			InitMovingCharacterTank();
		}
		mmanager.screenManager.dualGun = rotor.dualGun;
	}

	/// <summary>
	/// If a tank is already active, only its speed text is reassigned and nothing is rebuilt; any
	/// other character is torn down first. audioSource needs at least two entries: the first
	/// becomes the engine start sound, the second the running sound.
	/// </summary>
	private void InitMovingCharacterTank() {
		bool firstTime = true;
		if (movingCharacter != null) {
			firstTime = false;
			movingCharacter.speedText = speedText;
			if (movingCharacter is MovingCharacterTank)
				return;
			DestroyCurrentMovingCharacter();
		}
		// The model is prepared before the component is added. InitializeCharacter runs after
		// every reference and the center of mass are assigned.
		sc.InitTank(0);
		movingCharacter = gameObject.AddComponent<MovingCharacterTank>();
		movingCharacter.hitNumber = 18;
		movingCharacter.leftJoystick = leftJoystick;
		movingCharacter.rightJoystick = rightJoystick;
		movingCharacter.bombText = bombText;
		movingCharacter.fireText = fireText;
		movingCharacter.dotInMap = dotInMap;
		movingCharacter.weatherFloor = weatherFloor;
		movingCharacter.speedText = speedText;
		movingCharacter.heightText = heightText;
		movingCharacter.altimeterSmall = altimeterSmall;
		movingCharacter.bomb = bomb;
		movingCharacter.bombCamera = bombCamera;
		movingCharacter.network = network;
		((MovingCharacterTank)movingCharacter).engineBeginning = audioSource[0];
		((MovingCharacterTank)movingCharacter).engineRunning = audioSource[1];
		if (firstTime) tankCenterOfMass = rigidbody.centerOfMass;
		rigidbody.centerOfMass = tankCenterOfMass;
		movingCharacter.InitializeCharacter();
		// Pushes the new model's transform to the network object after initialisation.
		movingCharacter.network.UpdateTransform(sc.currentPlane.transform);
	}

	/// <summary>
	/// Follows the same pattern as the tank: an existing airplane is kept as it is, otherwise the
	/// old character is released first. The model index and hit count come from SmartFoxManager,
	/// and no right joystick is passed.
	/// </summary>
	private void InitMovingCharacterAirplane() {
		Debug.Log("initcharacterairplane");
		bool firstTime = true;
		if (movingCharacter != null) {
			firstTime = false;
			if (movingCharacter is MovingCharacterAirplane)
				return;
			DestroyCurrentMovingCharacter();
		}
		sc.InitAirplane(SmartFoxManager.airplaneIndex);
		
		movingCharacter = gameObject.AddComponent<MovingCharacterAirplane>();
		movingCharacter.hitNumber = SmartFoxManager.hitNumber;
		movingCharacter.leftJoystick = leftJoystick;
		movingCharacter.bombText = bombText;
		movingCharacter.fireText = fireText;
		movingCharacter.dotInMap = dotInMap;
		movingCharacter.weatherFloor = weatherFloor;
		movingCharacter.speedText = speedText;
		movingCharacter.heightText = heightText;
		movingCharacter.altimeterSmall = altimeterSmall;
		movingCharacter.bomb = bomb;
		movingCharacter.bombCamera = bombCamera;
		movingCharacter.network = network;
		movingCharacter.targetToFollow = targetToFollow;
		((MovingCharacterAirplane)movingCharacter).engineBeginning = audioSource[0];
		((MovingCharacterAirplane)movingCharacter).engineRunning = audioSource[1];
		if (firstTime) airplaneCenterOfMass = rigidbody.centerOfMass;
		rigidbody.centerOfMass = airplaneCenterOfMass;
		Debug.Log("sc:" + sc.transform.position + " airplane:" + sc.airplane.position + " us:" + transform.position + " usrot:" + transform.eulerAngles + " local:" + transform.localEulerAngles + " rigid:" + rigidbody.rotation.eulerAngles);
		movingCharacter.InitializeCharacter();
		// The fire counter is shown only in connected games.
		if (SmartFoxManager.IsConnected()) {
			fireText.gameObject.active = true;
			fireText.Text = ""+numberOfFires;
		}
		Debug.Log("sc2:" + sc.transform.position + " airplane:" + sc.airplane.position + " us:" + transform.position + " usrot:" + transform.eulerAngles + " local:" + transform.localEulerAngles + " rigid:" + rigidbody.rotation.eulerAngles);
	}
	
	/// <summary>
	/// Unlike the tank and airplane paths, an existing character of the same type is not kept; any
	/// current one is released.
	/// </summary>
	private void InitMovingCharacterFPS() {
		if (movingCharacter != null) {
			DestroyCurrentMovingCharacter();
		}
		
		movingCharacter = gameObject.AddComponent<MovingCharacterFPS>();
		movingCharacter.leftJoystick = leftJoystick;
		movingCharacter.rightJoystick = rightJoystick;
		movingCharacter.bombText = bombText;
		movingCharacter.fireText = fireText;
		movingCharacter.dotInMap = dotInMap;
		movingCharacter.weatherFloor = weatherFloor;
		movingCharacter.speedText = speedText;
		movingCharacter.heightText = heightText;
		movingCharacter.altimeterSmall = altimeterSmall;
		movingCharacter.bomb = bomb;
		movingCharacter.bombCamera = bombCamera;
		movingCharacter.network = network;
		// Raises the camera target 0.7 units along its up axis. The FPS branch of
		// DestroyCurrentMovingCharacter subtracts the same offset when the soldier is released.
		targetToFollow.transform.localPosition = targetToFollow.transform.localPosition + targetToFollow.transform.up * 0.7f;
		movingCharacter.targetToFollow = targetToFollow;
		
		// sc.InitFPS prepares the model before its ParachuteMovement is read for the soldier, aim
		// and gun sound. The parachute object is destroyed immediately.
		sc.InitFPS();
		ParachuteMovement other = sc.currentPlane.GetComponent<ParachuteMovement>();
		other.isFPS = true;
		((MovingCharacterFPS)movingCharacter).soldier = other.soldier;
		((MovingCharacterFPS)movingCharacter).headTarget = targetToFollow.transform;
		((MovingCharacterFPS)movingCharacter).aiming = other.aim;
		Object.DestroyImmediate(other.parachute.gameObject);
		((MovingCharacterFPS)movingCharacter).gunSound = other.audioSource[0];
		((MovingCharacterFPS)movingCharacter).target = rigidbody;
		// The model's AnimationController is pointed at this new character and this object's
		// rigidbody, and is enabled only after that wiring.
		AnimationController an = sc.currentPlane.GetComponent<AnimationController>();
		an.controller = (MovingCharacterFPS)movingCharacter;
		((MovingCharacterFPS)movingCharacter).toppart = an.toppart;
		an.rigidbody = rigidbody;
		an.enabled = true;
		movingCharacter.InitializeCharacter();
		if (SmartFoxManager.IsConnected()) {
			fireText.gameObject.active = true;
			fireText.Text = ""+numberOfFires;
		}
		movingCharacter.network.UpdateTransform(sc.currentPlane.transform);
	}
	
	/// <summary>
	/// Each branch hands control back, then moves the old model (sc.currentPlane) under a fresh
	/// GameObject below BaseGame, placed at the same pose. That object gets a rigidbody, and the
	/// old character is pointed at it through SetRigidbody and SetTransform. For the parachuter,
	/// FPS and tank branches the object is destroyed at once, which in Unity also destroys the
	/// reparented model, and then the component is removed. Nothing happens when no character is
	/// attached.
	/// </summary>
	void DestroyCurrentMovingCharacter() {
		if (movingCharacter == null)
			return;
		if (movingCharacter is MovingCharacterParachuter) {
			movingCharacter.ReleaseControl();
			// An airplane component left by InitMovingCharacterParachute is still waiting for its
			// 30-second timed destruction, so it is removed now instead.
			if (GameObject.Find("airplaneReleased") != null) {
				MovingCharacterAirplane mca = GetComponent<MovingCharacterAirplane>();
				if (mca != null) {
					Object.DestroyImmediate(mca);
				}
			}
			GameObject go = new GameObject("parachuteReleased");
			go.transform.position = sc.currentPlane.transform.position;
			go.transform.rotation = sc.currentPlane.transform.rotation;
			go.transform.parent = GameObject.Find("BaseGame").transform;
			sc.currentPlane.transform.parent = go.transform;
			go.AddComponent<Rigidbody>();
			((MovingCharacterParachuter)movingCharacter).SetRigidbody(go.rigidbody);
			((MovingCharacterParachuter)movingCharacter).SetTransform(go.transform);
			Object.DestroyImmediate(go);
			Object.DestroyImmediate(GetComponent<MovingCharacterParachuter>());
		} else if (movingCharacter is MovingCharacterFPS) {
			movingCharacter.ReleaseControl();
			if (GameObject.Find("airplaneReleased") != null) {
				MovingCharacterAirplane mca = GetComponent<MovingCharacterAirplane>();
				if (mca != null) {
					Object.DestroyImmediate(mca);
				}
			}
			GameObject go = new GameObject("fpsReleased");
			go.transform.position = sc.currentPlane.transform.position;
			go.transform.rotation = sc.currentPlane.transform.rotation;
			go.transform.parent = GameObject.Find("BaseGame").transform;
			sc.currentPlane.transform.parent = go.transform;
			go.AddComponent<Rigidbody>();
			((MovingCharacterFPS)movingCharacter).SetRigidbody(go.rigidbody);
			((MovingCharacterFPS)movingCharacter).SetTransform(go.transform);
			// The object held in the character's tank field is destroyed as well.
			Object.DestroyImmediate(((MovingCharacterFPS)movingCharacter).tank);
			Object.DestroyImmediate(go);
			Object.DestroyImmediate(GetComponent<MovingCharacterFPS>());
			// Resets the camera target's rotation and removes the 0.7 offset added in
			// InitMovingCharacterFPS.
			targetToFollow.transform.localRotation = Quaternion.identity;
			targetToFollow.transform.localPosition = targetToFollow.transform.localPosition - targetToFollow.transform.up * 0.7f;
		}
		else if (movingCharacter is MovingCharacterTank) {
			movingCharacter.ReleaseControl();
			if (GameObject.Find("airplaneReleased") != null) {
				MovingCharacterAirplane mca = GetComponent<MovingCharacterAirplane>();
				if (mca != null) {
					Object.DestroyImmediate(mca);
				}
			}
			GameObject go = new GameObject("tankReleased");
			go.transform.position = sc.currentPlane.transform.position;
			go.transform.rotation = sc.currentPlane.transform.rotation;
			go.transform.parent = GameObject.Find("BaseGame").transform;
			sc.currentPlane.transform.parent = go.transform;
			go.AddComponent<Rigidbody>();
			((MovingCharacterTank)movingCharacter).SetRigidbody(go.rigidbody);
			((MovingCharacterTank)movingCharacter).SetTransform(go.transform);
			Object.DestroyImmediate(go);
			Object.DestroyImmediate(GetComponent<MovingCharacterTank>());
		}
		else if (movingCharacter is MovingCharacterAirplane) {
			movingCharacter.ReleaseControl();
			
			GameObject go = new GameObject("airplaneReleased");
			go.transform.position = sc.currentPlane.transform.position;
			go.transform.rotation = sc.currentPlane.transform.rotation;
			go.transform.parent = GameObject.Find("BaseGame").transform;
			Rigidbody rb = rigidbody;
			sc.currentPlane.transform.parent = go.transform;
			go.AddComponent<Rigidbody>();
			go.rigidbody.drag = 0.4f;
			go.rigidbody.mass = rb.mass;
			go.rigidbody.velocity = rb.velocity;
			go.rigidbody.angularVelocity = rb.angularVelocity;
			go.rigidbody.centerOfMass = go.transform.localPosition;
			go.rigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous;
			((MovingCharacterAirplane)movingCharacter).SetRigidbody(go.rigidbody);
			((MovingCharacterAirplane)movingCharacter).SetTransform(go.transform);
			Object.Destroy(go, 30f);
			Object.Destroy(GetComponent<MovingCharacter>(), 30);
		}
	}

	/// <summary>
	/// Switches to the parachuter. The release steps below repeat the airplane branch of
	/// DestroyCurrentMovingCharacter and cast the current character to MovingCharacterAirplane, so
	/// an airplane must be attached. The old component stays on this object for up to 30 seconds
	/// beside the parachuter; DestroyCurrentMovingCharacter removes it early when it finds
	/// airplaneReleased.
	/// </summary>
	void InitMovingCharacterParachute () {
		if (movingCharacter != null) {
			movingCharacter.ReleaseControl();
		}
		GameObject go = new GameObject("airplaneReleased");
		go.transform.position = sc.currentPlane.transform.position;
		go.transform.rotation = sc.currentPlane.transform.rotation;
		go.transform.parent = GameObject.Find("BaseGame").transform;
		Rigidbody rb = rigidbody;
		sc.currentPlane.transform.parent = go.transform;
		go.AddComponent<Rigidbody>();
		go.rigidbody.drag = 0.4f;
		go.rigidbody.mass = rb.mass;
		go.rigidbody.velocity = rb.velocity;
		go.rigidbody.angularVelocity = rb.angularVelocity;
		go.rigidbody.centerOfMass = go.transform.localPosition;
		go.rigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous;
		((MovingCharacterAirplane)movingCharacter).SetRigidbody(go.rigidbody);
		((MovingCharacterAirplane)movingCharacter).SetTransform(go.transform);
		Object.Destroy(go, 30f);
		// Runs before the parachuter is added, so GetComponent returns an existing component
		// rather than the new parachuter.
		Object.Destroy(GetComponent<MovingCharacter>(), 30);
		
		movingCharacter = gameObject.AddComponent<MovingCharacterParachuter>();
		movingCharacter.leftJoystick = leftJoystick;
		movingCharacter.bombText = bombText;
		movingCharacter.fireText = fireText;
		movingCharacter.dotInMap = dotInMap;
		movingCharacter.weatherFloor = weatherFloor;
		movingCharacter.speedText = speedText;
		movingCharacter.heightText = heightText;
		movingCharacter.altimeterSmall = altimeterSmall;
		movingCharacter.bomb = bomb;
		movingCharacter.bombCamera = bombCamera;
		movingCharacter.network = network;
		movingCharacter.targetToFollow = targetToFollow;
		
		// The component is wired first, then the parachuter model is prepared. Its
		// ParachuteMovement then supplies the soldier, head target, parachute and gun sound.
		sc.InitParachuter();
		ParachuteMovement other = sc.currentPlane.GetComponent<ParachuteMovement>();
		((MovingCharacterParachuter)movingCharacter).soldier = other.soldier;
		((MovingCharacterParachuter)movingCharacter).headTarget = other.headTarget;
		((MovingCharacterParachuter)movingCharacter).parachute = other.parachute;
		((MovingCharacterParachuter)movingCharacter).gunSound = other.audioSource[0];
		movingCharacter.InitializeCharacter();
		if (SmartFoxManager.IsConnected()) {
			fireText.gameObject.active = true;
			fireText.Text = ""+numberOfFires;
		}
		movingCharacter.network.UpdateTransform(sc.currentPlane.transform);
	}
	
	/// <summary>
	/// Cached in DelayedStart; FixedUpdate uses tr for the distance checks.
	/// </summary>
	private Transform tr;
	private Rigidbody rb;
	private ShowHideAirplane sc;
	/// <summary>
	/// Set at the end of DelayedStart; FixedUpdate does nothing until then.
	/// </summary>
	private bool initialized = false;
	
	/// <summary>
	/// sc must be found before ChangeMovingCharacter, because every Init method prepares the model
	/// through it. The player begins as an airplane.
	/// </summary>
	public void DelayedStart() {
		SmartFoxManager.Log("MovingAirplane started");
		sc = (ShowHideAirplane) GameObject.Find("planeHolder").GetComponent(typeof(ShowHideAirplane));
		ChangeMovingCharacter(CustomHudManager.HudTypeEnum.airplaneHud);
		useGUILayout = false;
		warnings = ((MissionManager) GameObject.Find("MissionManager").GetComponent(typeof(MissionManager))).warnings;
		if (SmartFoxManager.IsConnected()) {
			fireText.text = ""+numberOfFires;
			fireText.gameObject.active = true;
		}
		bombText.Text = ""+numberOfBombs;
		tr = transform;
		rb = rigidbody;
		// Objects assigned in the inspector join the distance list alongside any added through
		// AddDistanceObject.
		for (int i = 0; i < distanceObjects.Length; i++) {
			distanceTransforms.Add(distanceObjects[i].transform);
		}
		initialized = true;
	}
	
	/// <summary>
	/// Chooses the multiplayer mode from SmartFoxManager flags and room variables. Each path calls
	/// DelayedStart before setting bomb counts, because those properties write through to the
	/// character that DelayedStart creates.
	/// </summary>
	void Start () {
		mmanager = GameObject.Find("MissionManager").GetComponent<MissionManager>();
		if (SmartFoxManager.IsMultiplayer) {
			network.carriers = carriers;
			// For carrier-style modes, carrierBegins is refreshed from the room. When it is not
			// -1, the dogfight and bomb-carrier room variables decide which network start routine
			// runs, with dogfight checked first. This path starts with one bomb.
			if (SmartFoxManager.allVsAll || SmartFoxManager.bombCarriers || SmartFoxManager.room.ContainsVariable("dogfightBegins") || SmartFoxManager.carrierBegins != -1 || SmartFoxManager.room.ContainsVariable("carrierBegins")) {
				SmartFoxManager.carrierBegins = SmartFoxManager.room.GetVariable("carrierBegins").GetIntValue();
				if (SmartFoxManager.carrierBegins != -1) {
					if (SmartFoxManager.room.ContainsVariable("dogfightBegins")) SmartFoxManager.allVsAll = true;
					if (SmartFoxManager.room.ContainsVariable("bombCarriersBegins")) SmartFoxManager.bombCarriers = true;
					if (SmartFoxManager.allVsAll) {
						network.BeginDogfight(spawns);
					} else if (SmartFoxManager.bombCarriers) {
						network.BeginBombCarriers(spawns);
					} else {
						network.BeginCarriers();
					}
				}
				DelayedStart();
				initNumberOfBombs = 1;
			} else if (SmartFoxManager.zepBegins != -1 || SmartFoxManager.room.ContainsVariable("zepBegins")) {
				SmartFoxManager.zepBegins = SmartFoxManager.room.GetVariable("zepBegins").GetIntValue();
				if (SmartFoxManager.zepBegins != -1) {
					DelayedStart();
					initNumberOfBombs = 0;
					numberOfBombs = initNumberOfBombs;
				} else {
					DelayedStart();
					initNumberOfBombs = 1;
				}
			} else {
				// No mode specified, must be free for all play
				DelayedStart();
				initNumberOfBombs = 1;
				mmanager.centeredText.SetTextAndBegin(LanguageScript.getLanguage("FirstToDestroy"));
			}
			// tanksEnabled is set either way, but this code only switches walkEnabled on and never
			// clears it.
			if (SmartFoxManager.room.ContainsVariable("tankEnabled") && SmartFoxManager.room.GetVariable("tankEnabled").GetIntValue() == 1) {
				SmartFoxManager.tanksEnabled = true;
			} else {
				SmartFoxManager.tanksEnabled = false;
			}
			if (SmartFoxManager.room.ContainsVariable("walkEnabled") && SmartFoxManager.room.GetVariable("walkEnabled").GetIntValue() == 1) {
				SmartFoxManager.walkEnabled = true;
			}
		} else {
			DelayedStart();
		}
	}
	
	/// <summary>
	/// The squared distance avoids a square root; FixedUpdate compares it with 6000000, a range of
	/// about 2449 units.
	/// </summary>
	private static float sqrDis(Vector3 a, Vector3 b) {
		float x = a.x - b.x;
		float y = a.y - b.y;
		float z = a.z - b.z;
		return x*x + y*y + z*z;
	}

	public bool isAirplaneGrounded() {
		return movingCharacter.isAirplaneGrounded();
	}
	
	public void StartEngine() {
		SmartFoxManager.Log("Startengine");
		if (movingCharacter != null) {
			movingCharacter.StartEngine();
		}
	}
	
	// returns a multiline string, each 29 chars long
	private string CreateMultilineMessage(string message) {
		// Text with real line breaks is returned untouched, and literal backslash-n sequences
		// become real breaks without wrapping. Otherwise a break is inserted every 29 positions of
		// the growing string: a 60-character message gets breaks at indexes 29 and 58, giving
		// lines of 29, 28 and 3 characters.
		if (message.Contains("\n")) {
			return message;
		}
		if (message.Contains("\\n")) {
			message = message.Replace("\\n", "\n");
			return message;
		}
		int loops = message.Length / 29;
		for (int i = 0; i < loops; i++) {
			message = message.Insert(29 * (i + 1), "\n");
		}
		return message;
	}
	
	/// <summary>
	/// Skipped while the centered mission text is visible; otherwise the message is shown in white
	/// with a time of 2 passed to setText.
	/// </summary>
	public void DisplayNotification(string message) {
		if (mmanager.centeredText.gameObject.active == false)
			warnings.setText(CreateMultilineMessage(message), Color.white, 2);
	}
	
	public void DisplayNotification(string message, Color color, int time) {
		if (mmanager.centeredText.gameObject.active == false)
			warnings.setText(CreateMultilineMessage(message), color, time);
	}
	
	public void RepairAirplane(string message) {
		movingCharacter.RepairAirplane(message);
	}

	public void Reload() {
		movingCharacter.Reload();
	}
	
	public bool isFireAllowed() {
		if (movingCharacter != null)
			return movingCharacter.isFireAllowed();
		return false;
	}
	
	/// <summary>
	/// The getter throws when no character exists, while the setter ignores the value in that case.
	/// </summary>
	public bool closeUp {
		get { return movingCharacter.closeUp; }
		set {
			if (movingCharacter != null)
				movingCharacter.closeUp = value;
		}
	}
	
	public void setReverse(bool reverse) {
		movingCharacter.setReverse(reverse);
	}

	/// <summary>
	/// Lets the engine start on the first physics step after initialization rather than inside
	/// DelayedStart.
	/// </summary>
	private bool started = false;
    private void FixedUpdate() {
		if (initialized == false) return;
		if (started == false) {
			started = true;
			StartEngine();
		}
		// Icons are created lazily and moved only when FindPositionInMap returns a non-zero point,
		// so an enemy outside the map leaves its icon at its last position.
		resizeArray(enemies, ref enemiesGO);
		for (int i = 0; i < enemies.Count; i++) {
			Vector3 pos = FindPositionInMap(enemies[i].transform.position);
			if (pos != Vector3.zero) {
				if (enemiesGO[i] == null) {
					enemiesGO[i] = (GameObject) Instantiate(enemyInMap, Vector3.zero, Quaternion.identity);
					enemiesGO[i].transform.parent = guiManager;
				}
				enemiesGO[i].transform.localPosition = pos;
			}
		}
		
		CheckTargets();
		
		if (SmartFoxManager.IsConnected()) {
			// Carrier icons are placed only while carrierBegins is not -1. An icon without a
			// parent is put under guiManager the first time it is positioned.
			if (SmartFoxManager.carrierBegins != -1) {
				if (carriers != null) {
					for (int i = 0; i < carriers.Length; i++) {
						if (carriers[i].icon != null) {
							Vector3 pos = FindPositionInMap(carriers[i].transform.position);
							if (pos != Vector3.zero) {
								if (carriers[i].icon.transform.parent == null) {
									carriers[i].icon.transform.parent = guiManager;
								}
								carriers[i].icon.transform.localPosition = pos;
							}
						}
					}
				}
			}
			// Friends are plain positions, so their icons are matched to the array by index rather
			// than by object.
			resizeArray(friends, ref friendsGO);
			for (int i = 0; i < friends.Length; i++) {
				Vector3 pos = FindPositionInMap(friends[i]);
				if (pos != Vector3.zero) {
					if (friendsGO[i] == null) {
						friendsGO[i] = (GameObject) Instantiate(friendInMap, Vector3.zero, Quaternion.identity);
						friendsGO[i].transform.parent = guiManager;
					}
					friendsGO[i].transform.localPosition = pos;
				}
			}
		}
		// Objects whose squared distance exceeds 6000000 are deactivated with all their children
		// and reactivated once back in range. The active checks avoid repeating the recursive call
		// every step.
		foreach (Transform t in distanceTransforms) {
			if (sqrDis(t.position, tr.position) > 6000000) {
				if (t.gameObject.active) {
					t.gameObject.SetActiveRecursively(false);
				}
			} else {
				if (!t.gameObject.active) {
					t.gameObject.SetActiveRecursively(true);
				}
			}
		}
	}
	
	/// <summary>
	/// Marks off-screen enemies with arrows at the screen edge. For each enemy, the segment from 1
	/// unit in front of the main camera to the enemy is clipped against the first four frustum
	/// planes; Unity orders them left, right, bottom, top, near, far, so near and far are skipped.
	/// If a plane cut the segment, the clipped point places the arrow; otherwise the arrow is
	/// hidden.
	/// </summary>
	private void CheckTargets() {
		resizeArray(enemies, ref enemiesRadar);
		Plane[] planes = GeometryUtility.CalculateFrustumPlanes(Camera.main);
		Vector3 nearPoint = Camera.main.transform.position + 1f * Camera.main.transform.forward;
		for (int i = 0; i < enemiesRadar.Length; i++) {
			Vector3 clipPoint = enemies[i].transform.position;
			for (int j = 0; j < planes.Length - 2; j++) {
				Vector3 aux = LineClip(nearPoint, clipPoint, planes[j]);
				if (aux != Vector3.zero) {
					clipPoint = aux;
				}
			}
			if (clipPoint != enemies[i].transform.position) {
				if (enemiesRadar[i] == null) {
					enemiesRadar[i] = (GameObject) Instantiate(targetArrow, new Vector3(0, 0, 0), Quaternion.identity);
					enemiesRadar[i].transform.parent = guiManager;
				}
				clipPoint = Camera.main.WorldToScreenPoint(clipPoint);
				// The point is kept 10 pixels inside the screen, and the arrow is turned toward
				// the edge it was pushed against. A vertical clamp overrides the rotation set by a
				// horizontal one, and a point inside the margins keeps the arrow's previous
				// rotation.
				if (clipPoint.x < 10) {
					clipPoint.x = 10;
					enemiesRadar[i].transform.rotation = Quaternion.AngleAxis(90, Vector3.forward);
				} else if (clipPoint.x > Screen.width-10) {
					clipPoint.x = Screen.width-10;
					enemiesRadar[i].transform.rotation = Quaternion.AngleAxis(-90, Vector3.forward);
				}
				if (clipPoint.y < 10) {
					clipPoint.y = 10;
					enemiesRadar[i].transform.rotation = Quaternion.AngleAxis(180, Vector3.forward);
				} else if (clipPoint.y > Screen.height-10) {
					clipPoint.y = Screen.height-10;
					enemiesRadar[i].transform.rotation = Quaternion.identity;
				}
				// Converts screen pixels to hud-local units centered on the screen: with
				// Screen.width 960 and a hud 480 wide, x = 10 becomes (10 - 480) * 480 / 960 =
				// -235.
				enemiesRadar[i].transform.localPosition = new Vector3((clipPoint.x - (Screen.width/2f)) * hud.width / Screen.width, (clipPoint.y - (Screen.height/2f)) * hud.height / Screen.height, -1);
				enemiesRadar[i].active = true;
			} else if (enemiesRadar[i] != null) {
				enemiesRadar[i].active = false;
			}
		}
	}
	
	/// <summary>
	/// Intersects segment P0 to P1 with a plane, using Unity's convention normal·p + distance = 0.
	/// sI is the fraction of the way along the segment where the crossing lies. For the plane x = 5
	/// (normal (1,0,0), distance -5), P0 at x 0 and P1 at x 10 give w = (-5,0,0), D = -10, N = -5
	/// and sI = 0.5, so the point is x = 5. Returns Vector3.zero when the crossing falls outside
	/// the segment.
	/// </summary>
	private Vector3 LineClip(Vector3 P0, Vector3 P1, Plane Pn)
	{
		Vector3 u = P1 - P0;
		Vector3 w = P0 - -Pn.normal * Pn.distance;
		float D = Vector3.Dot(-Pn.normal, u);
		float N = -Vector3.Dot(-Pn.normal, w);
		float sI = N / D;
		if (sI < 0 || sI > 1)
			return Vector3.zero;
		return P0 + sI * u;
	}
	
	/// <summary>
	/// Maps a world position to minimap-local coordinates. Offsets are measured from the fixed x
	/// and z values and grow as the world coordinate decreases, and 7433.2 world units span the
	/// whole map sprite. With map.width 200, a world x 3716.6 below 2220.2 gives 3716.6 * 200 /
	/// 7433.2 = 100, plus the map's own x. Positions with x above 2220.2 or z above 848.9 return
	/// Vector3.zero, which callers treat as off the map.
	/// </summary>
	private Vector3 FindPositionInMap(Vector3 position) {
		Vector3 aux = Vector3.zero;
		float mapSize = 7433.2f;
		float x = 2220.2f - position.x;
		float z = 848.9f - position.z;
		if (x < 0 || z < 0)
			return aux;
		aux.x = x * map.width / mapSize + map.transform.localPosition.x;
		aux.y = z * map.height / mapSize + map.transform.localPosition.y;
		aux.z = -2;
		return aux;
	}
	
	/// <summary>
	/// Keeps an icon array the same length as its source. Surplus icons are destroyed when the
	/// source shrinks, and Array.Resize keeps existing entries and fills new slots with null for
	/// lazy creation.
	/// </summary>
	private void resizeArray(List<GameObject> array, ref GameObject[] go) {
		if (go.Length == array.Count)
			return;
		if (array.Count < go.Length) {
			for (int i = array.Count; i < go.Length; i++) {
				Destroy(go[i]);
				go[i] = null;
			}
		}
		System.Array.Resize<GameObject>(ref go, array.Count);
	}
	
	/// <summary>
	/// Same as the list overload, for a position array.
	/// </summary>
	private void resizeArray(Vector3[] array, ref GameObject[] go) {
		if (go.Length == array.Length)
			return;
		if (array.Length < go.Length) {
			for (int i = array.Length; i < go.Length; i++) {
				Destroy(go[i]);
				go[i] = null;
			}
		}
		System.Array.Resize<GameObject>(ref go, array.Length);
	}
}
