/*
 * Moves the follow camera and reads fire and touch input for whichever vehicle MovingAirplane is
 * driving: airplane, tank, parachuter or person. It also passes hits, bombs and end-of-game events
 * on to MovingAirplane, MissionManager and the ExitMenu. Update loads missions once, detects
 * crashes and calls StartGame on the first frame with the airplane HUD. FixedUpdate scales weather
 * particles and places the camera, and LateUpdate handles firing and screen touches. The camera
 * glides by adding the signed step distant to distance each FixedUpdate while distance lies
 * strictly between 1 and maxDistance, so flipping distant's sign reverses the glide; below 2 the
 * view is a close-up sitting on the target with the airplane model hidden.
 */
using UnityEngine;
using System.Collections.Generic;

public class SetScreen : MonoBehaviour {
	public MovingAirplane movingAirplane;
	public CustomHudManager hudManager;
	public Transform target; // The target we're tracking
	/// <summary>
	/// Scale factors from the 480 by 320 layout to the real screen, set in Start. Being static,
	/// they are shared by every instance and stay 0 until a Start has run, so CalcWidth and
	/// CalcHeight return 0 before that.
	/// </summary>
	private static float yScale = 0;
	private static float xScale = 0;
	public Transform aimingTarget;
	public float distance = 10f;  // distance away from the target
	public float maxDistance = 5f;
	public float height = 7f;    // the height we want the camera to be above the target
	public bool allowButtonPresses = true;
	public float heightDamping = 2f;  // how quickly to change to the new height
	public float rotationDamping = 3f; // how quickly to change to the new rotation
	/// <summary>
	/// Signed step added to distance each FixedUpdate during a glide: negative moves the camera in,
	/// positive moves it out. The code only ever flips its sign, so its size stays the same.
	/// </summary>
	public float distant = 0.3f;
	/// <summary>
	/// Backing field for rotating. It is true while a finger orbits the camera, which suspends the
	/// automatic camera placement in FixedUpdate.
	/// </summary>
	private bool rotatingCamera = false;
	public GameObject parachuterPre;
	public GameObject brakeButton;
	public SpriteText brakeText;
	private WarningMessages warnings;
	private MissionManager missionManager;
	public GameObject[] glassShots;
	/// <summary>
	/// Glass-crack overlays spawned by gotHit, kept here so RepairGunShots can destroy them.
	/// </summary>
	private List<GameObject> gunshots = new List<GameObject>();
	public Transform hud;
	/// <summary>
	/// False while the airplane is airborne, which makes SetBrakes do nothing; Update switches it
	/// as the airplane leaves or reaches the ground.
	/// </summary>
	private bool brakesEnabled = true;
	public GameObject[] weatherParticles;
	public GameObject[] snowParticles;
	public int maxsnow = 20;
	public BulletLine bulletLine;
	public BulletLine bulletLine2;
	private bool m_dualGun = false;
	/// <summary>
	/// Counts shots that drew a bullet line; with two guns, even counts use bulletLine and odd
	/// counts use bulletLine2.
	/// </summary>
	private int shotNumber = 0;
	/// <summary>
	/// Setting true dims the shared target and joystick materials to 0.4 alpha, which changes every
	/// renderer using them, and hides the simple-cockpit crosshair. Setting false restores full
	/// alpha only in close-up, because the chase view keeps the HUD translucent.
	/// </summary>
	private bool rotating {
		get {
			return rotatingCamera;
		}
		set {
			rotatingCamera = value;
			if(value == true) {
				Color translucent = targetGUI.renderer.sharedMaterial.color;
				translucent.a = .4f;
				hudManager.setTransparent(true);
				targetGUI.renderer.sharedMaterial.color = translucent;
				joystickGUI.renderer.sharedMaterial.color = translucent;
				if(isSimpleCockpit()) {
					if(targetting != null)
						targetting.active = false;
				}
			} else {
				if(movingAirplane.closeUp) {
					Color opaque = targetGUI.renderer.sharedMaterial.color;
					opaque.a = 1f;
					hudManager.setTransparent(false);
					targetGUI.renderer.sharedMaterial.color = opaque;
					joystickGUI.renderer.sharedMaterial.color = opaque;
					if(isSimpleCockpit()) {
						if(!hudManager.isPersonView()) {
							if(targetting != null)
								targetting.active = true;
						}
					}
				}
			}
		}
	}
	public float xSpeed = 200.0f;
	public float ySpeed = 200.0f;
	public int yMinLimit = -80;
	public int yMaxLimit = 80;
	public float zoomDampening = 5.0f;
	private float xDeg = 0.0f;
	private float yDeg = 0.0f;
	public Joystick rightJoystick;
	private float fireRate = 0.2f;
    private float nextFire = 0.0f;
	private bool bombPressed = false;
	private bool firePressed = false;
	public Transform lightSource;
	public UISlider guiSpeed;
	public GameObject breakGears;
	private bool started = false;
	public ExitMenu displayMenu;
	/// <summary>
	/// The getter also rewrites fireRate: 0.5 seconds in person view (where it reports false), 0.15
	/// with two guns, 0.2 with one. FireButtonPress reads it after scheduling nextFire, so a rate
	/// it changes applies from the following shot.
	/// </summary>
	public bool dualGun {
		get {
			if(hudManager.isPersonView()) {
				this.fireRate = 0.5f;
				return false;
			}
			if(m_dualGun)
				this.fireRate = 0.15f;
			else
				this.fireRate = 0.2f;
			return m_dualGun;
		}
		set {
			// Shifts the gun lines sideways from origXStarts: with two guns the first moves by
			// -0.2 and the second by +0.2; with one gun only the first moves, by +0.2.
			if(value) {
				this.bulletLine.origX = this.bulletLine.origXStarts - .2f;
				this.bulletLine2.origX = this.bulletLine2.origXStarts + .2f;
				this.fireRate = 0.15f;
			} else {
				this.bulletLine.origX = this.bulletLine.origXStarts + .2f;
				this.fireRate = 0.2f;
			}
			if(hudManager.isPersonView()) {
				this.fireRate = 0.5f;
			}
			this.m_dualGun = value;
		}
	}
	/// <summary>
	/// Tint for brakeText while the brake is on in a simple cockpit.
	/// </summary>
	private Color myred = new Color(0.8039216f, 0.6627451f, 0.6156863f);

	private Transform camTr;
	public Vector3 myOffset;
	private bool crashed = false;
	void Awake() {
		SetWeather();
	}
	/// <summary>
	/// Starts an inward glide only when the step currently points outward, and applies one step at
	/// once. From distance 5 with maxDistance 5, the step becomes -0.3 and distance 4.7, which is
	/// below maxDistance, so FixedUpdate keeps stepping down to 1.
	/// </summary>
	public void MoveCameraNear() {
		if(this.distant > 0f) {
			distant = distant * -1f;
			distance = Mathf.Max(distance + distant, 1f);
		}
	}
	/// <summary>
	/// Starts an outward glide when the step points inward or the view is a close-up, applying one
	/// step at once so distance leaves 1. From 1 with step 0.3 it becomes 1.3, and FixedUpdate then
	/// climbs 1.6, 1.9 and onward until it is clamped at maxDistance.
	/// </summary>
	public void MoveCameraFar() {
		if(this.distant < 0f || this.distance<2f) {
			distant = Mathf.Abs(distant);
			distance = Mathf.Max(distance + distant, 1f);
		}
	}
	/// <summary>
	/// True when any on-screen joystick has a finger down, which stops a touch from starting a
	/// camera orbit.
	/// </summary>
	private bool isJoystickPressed() {
		if(Joystick.enumeratedJoysticks) {
			foreach(Joystick j in Joystick.joysticks) {
				if(j.IsFingerDown()) {
					return true;
				}
			}
		}
		return false;
	}
	/// <summary>
	/// Orbiting is allowed in the cockpit, in parachuter view, and in tank view only at chase
	/// distance (2 or more).
	/// </summary>
	private bool isRotatingAllowed() {
		if(isJoystickPressed()) {
			return false;
		}
		if(hudManager.isTankView() && this.distance>=2f)
			return true;
		if(hudManager.isAirplaneCockpit())
			return true;
		if(hudManager.isParachuterView()) {
			return true;
		}
		return false;
	}
	/// <summary>
	/// Each of these Init methods points MovingAirplane at the matching HUD's controls and switches
	/// the HUD type. It then sets the close-up flag from distance and calls MoveCameraFar to start
	/// an outward glide.
	/// </summary>
	public void InitFPS() {
		this.movingAirplane.leftJoystick = this.hudManager.personHud.leftJoystick;
		this.movingAirplane.rightJoystick = this.hudManager.personHud.rightJoystick;
		this.movingAirplane.fireText = this.hudManager.personHud.fireText;
		this.movingAirplane.ChangeMovingCharacter(CustomHudManager.HudTypeEnum.fpsHud);
		this.hudManager.HudType = CustomHudManager.HudTypeEnum.fpsHud;
		this.targetting = this.hudManager.personHud.targetHud;
		this.target = movingAirplane.movingCharacter.targetToFollow.transform;
		Debug.Log("setscreen to follow now:" + target.name);
		if(this.distance<2f)
			this.hudManager.setCloseUp(true);
		else
			this.hudManager.setCloseUp(false);
		this.MoveCameraFar();
	}
	public void InitParachuter() {
		this.target = GameObject.Find("targetToFollow").transform;
		this.movingAirplane.leftJoystick = this.hudManager.personHud.leftJoystick;
		this.movingAirplane.fireText = this.hudManager.personHud.fireText;
		this.movingAirplane.ChangeMovingCharacter(CustomHudManager.HudTypeEnum.parachuterHud);
		this.hudManager.HudType = CustomHudManager.HudTypeEnum.parachuterHud;
		this.targetting = this.hudManager.personHud.targetHud;
		if(this.distance < 2f)
			this.hudManager.setCloseUp(true);
		else
			this.hudManager.setCloseUp(false);
		this.MoveCameraFar();
	}
	public void InitTank() {
		this.movingAirplane.leftJoystick = this.hudManager.tankHud.leftJoystick;
		this.movingAirplane.rightJoystick = this.hudManager.tankHud.rightJoystick;
		this.targetting = null;
		this.movingAirplane.ChangeMovingCharacter(CustomHudManager.HudTypeEnum.tankHud);
		this.hudManager.HudType = CustomHudManager.HudTypeEnum.tankHud;
		if(this.distance < 2f)
			this.hudManager.setCloseUp(true);
		else
			this.hudManager.setCloseUp(false);
		this.MoveCameraFar();
	}
	/// <summary>
	/// Unlike the other Init methods, this does not call ChangeMovingCharacter or change distance;
	/// StartGame handles the camera afterwards.
	/// </summary>
	public void InitAirplane() {
		this.target = GameObject.Find("targetToFollow").transform;
		this.movingAirplane.fireText = this.hudManager.airplaneHud.fireText;
		this.movingAirplane.speedText = this.hudManager.airplaneHud.speedometer;
		this.movingAirplane.leftJoystick = this.hudManager.airplaneHud.leftJoystick;
		this.targetting = this.hudManager.airplaneHud.targetHud;
		this.hudManager.HudType = CustomHudManager.HudTypeEnum.airplaneHud;
	}
	/// <summary>
	/// True when the joystick or simple-cockpit setting is on, or in person or tank view. It
	/// decides which brake touch zone is used and whether the crosshair gets shown or hidden.
	/// </summary>
	private bool isSimpleCockpit() {
		if(SmartFoxManager.Instance.joystick || SmartFoxManager.Instance.simpleCockpit || hudManager.isPersonView()
		|| hudManager.isTankView())
			return true;
		else
			return false;
	}
	/// <summary>
	/// Water terrain is switched on for rain or snow terrain. Rain weather turns on each rain
	/// emitter and plays its audio only when sound effects are on.
	/// </summary>
	public void SetWeather() {
		if(SmartFoxManager.terrain == TerrainType.Rain) {
			waterTerrain.SetActiveRecursively(true);
		} else if(SmartFoxManager.terrain == TerrainType.Snow) {
			waterTerrain.SetActiveRecursively(true);
		}
		if(SmartFoxManager.weather == WeatherType.Rain) {
			for(int i = 0; i < weatherParticles.Length; i++) {
				weatherParticles[i].active = true;
				if(SmartFoxManager.Instance.listenFX && weatherParticles[i].audio != null) {
					weatherParticles[i].audio.Play();
				}
				weatherParticles[i].particleEmitter.emit = true;
			}
		}

	}
	void Start() {
		// The touch zones below use a 480 by 320 layout; on a 960 by 640 screen both scales are 2,
		// so CalcWidth(50) gives 100.
		xScale = Screen.width / 480.0f;
		yScale = Screen.height / 320.0f;
		// Registers with MissionManager, which supplies the warnings object read a few lines
		// below.
		missionManager = (MissionManager)GameObject.Find("MissionManager").GetComponent(typeof(MissionManager));
		missionManager.SetScreenManagerScript(this);

		if(!SmartFoxManager.Instance.displayClouds)
			GameObject.Find("Cloud_Generator").SetActiveRecursively(false);
		this.warnings = missionManager.warnings;
		this.camTr = this.transform;
		// A camera that is already close at start hides the airplane model and marks close-up.
		if(distance < 2f && this.airplayer.gameObject.active) {
			this.airplayer.DisplayAirplane(false);
			this.movingAirplane.closeUp = true;
		}
	}
	public int CalcWidth(float width) {
		return (int)(width * SetScreen.xScale);
	}
	public int CalcHeight(float height) {
		return (int)(height * SetScreen.yScale);
	}
	private void transposeTransform(GUITexture change) {
		change.pixelInset = new Rect(CalcWidth(change.pixelInset.x), CalcHeight(change.pixelInset.y),
			CalcWidth(change.pixelInset.width), CalcHeight(change.pixelInset.height));
	}
	/// <summary>
	/// Resets state for a new flight: throttle and slider go to 0, the engine starts, and crash,
	/// fire and orbit are cleared. It also removes glass cracks and takes the gun count from the
	/// rotor.
	/// </summary>
	public void StartGame() {
		this.gameStarted = true;
		this.InitAirplane();
		this.movingAirplane.setMaxSpeed(0f);
		this.guiSpeed.Value = 0f;
		this.movingAirplane.StartEngine();
		this.crashed = false;
		this.rotating = false;
		this.airplaneOnFire = false;
		this.RepairGunShots();
		this.dualGun = movingAirplane.rotor.dualGun;
		// Outside tank view, an outward step is turned inward and one step is applied, capped at
		// maxDistance plus the step. From 5 with maxDistance 5 and step 0.3, distance becomes 4.7
		// and glides in to the cockpit view; otherwise the model is hidden at once.
		if(distant > 0f && !hudManager.isTankView()) {
			distant = distant * -1f;
			this.distance = Mathf.Min(Mathf.Max(distance + distant, 1f), maxDistance + distant);
		} else {
			if(this.airplayer.gameObject.active) {
				this.airplayer.DisplayAirplane(false);
				this.movingAirplane.closeUp = true;
			}
		}
	}
	public void RepairGunShots() {

		for(int i = 0; i < gunshots.Count; i++) {
			DestroyImmediate(gunshots[i]);
		}
		gunshots.Clear();
	}
	/// <summary>
	/// Marks the player as crashed, ends any orbit and glides the camera out; the overloads and
	/// menu methods below reuse it after showing their screen.
	/// </summary>
	public void DisableMe() {
		this.crashed = true;
		this.rotating = false;
		this.MoveCameraFar();
	}
	public void MultiplayerGameOver() {
		this.crashed = true;
		this.rotating = false;
		this.MoveCameraFar();
		this.displayMenu.MultiplayerGameOver();
	}
	public void MultiplayerWin() {
		this.crashed = true;
		this.rotating = false;
		this.MoveCameraFar();
		this.displayMenu.MultiplayerWin();
	}
	public void GameOver(string text) {
		this.displayMenu.GameOver(text);
		this.DisableMe();
	}
	/// <summary>
	/// Clears the on-fire state first, so Update stops running after the message.
	/// </summary>
	public void DisableMe(string text) {
		this.airplaneOnFire = false;
		this.displayMenu.Display(text);
		this.DisableMe();
	}
	public bool airplaneOnFire = false;
	public void MultiplayerAirplaneFire() {
		airplaneOnFire = true;
		MultiplayerChoice(LanguageScript.getLanguage("AirplaneOnFire"),
						  LanguageScript.getLanguage("Retry"),
						  LanguageScript.getLanguage("Jump"), 7f);
	}
	/// <summary>
	/// Keeps airplaneOnFire true while DisableMe sets crashed, so Update and gotBombed keep working
	/// during the timed choice.
	/// </summary>
	public void MultiplayerChoice(string message, string left, string right, float timeOut) {
		airplaneOnFire = true;
		this.displayMenu.MultiplayerAirplaneFire(message, left, right, timeOut);
		this.DisableMe();
	}
	public void MultiplayerKilled() {
		this.displayMenu.Display(LanguageScript.getLanguage("YouAreDown"));
		this.DisableMe();
	}
	public void DisplayAdminMessage(string text) {
		this.displayMenu.DisplayAdminMessage(text);
	}
	public void DisplayNetwork() {
		this.displayMenu.DisplayNetwork();
		this.DisableMe();
	}
	public void gotHit(float power) {
		this.gotHit(power, null, null, null);
	}
	/// <summary>
	/// Ignored once the vehicle is dead. If this hit kills it, online person or tank play ends the
	/// game, online airplane play offers the on-fire choice, and offline play ends the game.
	/// </summary>
	public void gotHit(float power, string id, string playerName, string where) {
		if(this.movingAirplane.isDead())
			return;
		this.movingAirplane.gotHit(power, id, playerName, where);
		if(this.movingAirplane.isDead()) {
			this.crashed = true;
			this.rotating = false;
			if(SmartFoxManager.IsConnected()) {
				if(hudManager.isPersonView() || hudManager.isTankView())
					missionManager.GameOver();
				else
					this.MultiplayerAirplaneFire();

			} else {
				missionManager.GameOver();
			}
		} else {
			if(this.hudManager.isAirplaneCockpit()) {
				// A crack overlay is added unless the player is online, at a friendly airport and
				// moving at speed 2 or less. A random glass prefab is cloned under the HUD at a
				// random x within ±140 and kept for RepairGunShots.
				if(!SmartFoxManager.IsConnected() || !movingAirplane.isAtFriendAirport() || movingAirplane.getSpeed()>2f) {
					int randomNum = Random.Range(0, this.glassShots.Length);
					Vector3 position = this.glassShots[randomNum].transform.localPosition;
					position.x = Random.Range(-140f, 140f);
					GameObject glassShot = (GameObject)Object.Instantiate(this.glassShots[randomNum]);
					glassShot.transform.parent = this.hud;
					glassShot.transform.localPosition = position;
					glassShot.active = true;
					this.gunshots.Add(glassShot);
				}
				if(SmartFoxManager.Instance.listenFX)
					this.audio.Play();
			} else if(this.hudManager.isTankView()) {
				if(SmartFoxManager.Instance.listenFX)
					this.audio.Play();
			}
		}
	}
	/// <summary>
	/// Returns when already crashed with no fire choice pending; a bomb during the choice ends both
	/// the choice and the game.
	/// </summary>
	public void gotBombed(Vector3 pos, string id) {
		Debug.Log("got bombed by:" + id+" actual values crashed:"+crashed+" fire:"+airplaneOnFire);
		if(crashed && !airplaneOnFire)
			return;
		this.crashed = true;
		this.airplaneOnFire = false;
		movingAirplane.gotBombed(pos, id);
		missionManager.GameOver();
	}
	private void SetSpeed() {
		movingAirplane.setMaxSpeed(guiSpeed.Value);
	}
	/// <summary>
	/// Steps once, flips the step's sign, then steps again, each time clamped to 1..maxDistance. At
	/// distance 1 with step -0.3, the first step stays at 1 and the second gives 1.3, starting an
	/// outward glide; mid-glide at 3, the two steps cancel and only the direction reverses.
	/// </summary>
	private void CameraSwitch() {
		distance = Mathf.Min(Mathf.Max(distance + distant, 1f), maxDistance);
		distant = distant * -1;
		distance = Mathf.Min(Mathf.Max(distance + distant, 1f), maxDistance);
	}
	private void GoMenu() {
		this.displayMenu.DisplayExit();
	}
	/// <summary>
	/// setBrake returns the new brake state. The full cockpit shows it with the brake gear object
	/// and a simple cockpit with the text tint.
	/// </summary>
	private void SetBrakes() {
		if(!brakesEnabled)
			return;
		bool brakeOn = movingAirplane.setBrake();
		if(!this.isSimpleCockpit()) {
			breakGears.active = brakeOn;
		} else {
			this.brakeText.SetColor(brakeOn ? myred : Color.white);
		}
	}

	void FixedUpdate() {
		if(movingAirplane.movingCharacter == null)
			return;
		if(SmartFoxManager.weather == WeatherType.Snow) {
			// Emission follows speed. At speed 160, snowQ is 160/80*25 = 50, clamped to maxsnow+5
			// (25 with the default 20). The near layer uses speed/50*20 clamped between 5 and
			// maxsnow in either order, and is shown only below speed 70. This needs at least two
			// snow particle objects.
			int snowQ = Mathf.Clamp((int)(((movingAirplane.getSpeed() / 80f) * 25f)), 1, maxsnow + 5);
			this.snowParticles[1].active = true;
			this.snowParticles[1].particleEmitter.minEmission = snowQ;
			this.snowParticles[1].particleEmitter.maxEmission = snowQ;

			int quantity = Mathf.Clamp((int)(((movingAirplane.getSpeed() / 50f) * 20f)), Mathf.Min(maxsnow, 5), Mathf.Max(5, maxsnow));
			this.snowParticles[0].active = movingAirplane.getSpeed() < 70f;

			this.snowParticles[0].particleEmitter.minEmission = quantity;
			this.snowParticles[0].particleEmitter.maxEmission = quantity;

		} else if(SmartFoxManager.weather == WeatherType.Rain) {
			// Rain emission is speed times 0.4, clamped to 20..100, so speed 100 gives 40.
			int quantity = Mathf.Clamp((int)(((movingAirplane.getSpeed() / 50f) * 20f)), 20, 100);
			this.weatherParticles[0].particleEmitter.minEmission = quantity;
			this.weatherParticles[0].particleEmitter.maxEmission = quantity;
		}
		if(!rotating) {
			// Close-up copies the target's position and rotation; in tank view the camera then
			// aims at aimingTarget.
			if(distance < 2f) {
				this.camTr.position = this.target.position;
				this.camTr.rotation = this.target.rotation;
				if(hudManager.isTankView() && this.aimingTarget != null) {
					this.camTr.LookAt(this.aimingTarget);
				}
			} else {
				// Chase view eases yaw and height toward the target's, using damping times the
				// step time. Inside FixedUpdate, Time.deltaTime is the fixed step, so
				// rotationDamping 3 at a 0.02 step closes 6% of the gap per call. The target's
				// pitch and roll are not followed.
				Vector3 rotationVector = target.eulerAngles;

				// Damp the rotation around the y-axis
				float wantedRotationAngle = rotationVector.y;
				float wantedHeight = target.position.y + height;

				float currentRotationAngle = this.camTr.eulerAngles.y;
				float currentHeight = this.camTr.position.y;

				// Damp the rotation around the y-axis
				currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);

				// Damp the height
				currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);

				// Convert the angle into a rotation
				Quaternion currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);

				// Set the position of the camera on the x-z plane to:
				// distance meters behind the target
				Vector3 destino = target.position - (currentRotation * Vector3.forward * distance);
				destino.y = currentHeight;
				camTr.position = destino;

				// Always look at the target
				camTr.LookAt(target);
			}
			// Inside the glide window, crossing distance 2 swaps views, and the display check
			// makes each swap happen once. Below 2 the HUD goes opaque and the model is hidden; at
			// 2 or more the HUD goes translucent and the model is shown. The step is applied last
			// and clamped, so the glide stops at 1 or maxDistance.
			if(distance > 1f && distance < maxDistance) {
				if(distance < 2f) {
					if(this.airplayer.display) {
						Color opaque = targetGUI.renderer.sharedMaterial.color;
						opaque.a = 1f;
						hudManager.setTransparent(false);
						targetGUI.renderer.sharedMaterial.color = opaque;
						joystickGUI.renderer.sharedMaterial.color = opaque;
						if(targetting != null) {
							if(isSimpleCockpit() || hudManager.isPersonView()) {
								if(!hudManager.isTankView())
									targetting.active = true;
							}
						}
						this.hudManager.setCloseUp(true);
						this.airplayer.DisplayAirplane(false);
						this.movingAirplane.closeUp = true;
					}
				} else {
					if(!this.airplayer.display) {
						Color translucent = targetGUI.renderer.sharedMaterial.color;
						translucent.a = .4f;
						hudManager.setTransparent(true);
						targetGUI.renderer.sharedMaterial.color = translucent;
						joystickGUI.renderer.sharedMaterial.color = translucent;
						if(targetting != null) {
							if(isSimpleCockpit() || hudManager.isPersonView()) {
								if(!hudManager.isTankView())
									targetting.active = false;
							}
						}
						this.hudManager.setCloseUp(false);
						this.airplayer.DisplayAirplane(true);
						this.movingAirplane.closeUp = false;
					}
				}
				distance = Mathf.Min(Mathf.Max(distance + distant, 1f), maxDistance);
			}
		}
	}
	bool blockInput() {
		// True after a crash while the airplane HUD is active.
		return this.crashed && this.hudManager.HudType == CustomHudManager.HudTypeEnum.airplaneHud;
	}
	void LateUpdate() {
		if(target == null || movingAirplane.movingCharacter == null)
			return;

		if(target != null)
			lightSource.position = target.position + myOffset;
		if(!blockInput() && !SmartFoxManager.displayKeyboard && !movingAirplane.isDead()) {
			if(movingAirplane.isFireAllowed()) {
				if(hudManager.isTankView()) {
					// The tank fires once per press, gated by fireRate; other vehicles keep firing
					// while the button is held, through FireButtonPress.
					if(Input.GetButtonDown("Fire1") && Time.time > nextFire) {
						this.nextFire = Time.time + fireRate;
						this.firePressed = true;
						movingAirplane.fireBullet();
					}
				} else {
					if((Input.GetButton("Fire1")) && Time.time > nextFire) {
						FireButtonPress();
					}
				}
			}
			for(int i = 0; i < Input.touches.Length; ++i) {
				Touch touch = Input.touches[i];
				if(touch.phase == TouchPhase.Moved) {
					if(rotating) {
						// Orbit turns by the finger's movement times 0.07*speed*0.07, about 0.98
						// degrees per pixel at the default 200. The camera is then put back on the
						// target in close-up, or distance behind it along its new forward.
						camTr.Rotate(touch.deltaPosition.y * 0.07f * ySpeed * 0.07f, -touch.deltaPosition.x * 0.07f * xSpeed * 0.07f, 0);
						if(this.movingAirplane.closeUp)
							this.camTr.position = target.position;
						else
							camTr.position = this.target.position - camTr.rotation * Vector3.forward * distance;
					}
				} else if(!rotating && touch.phase == TouchPhase.Began) {
					// A new touch in the middle band starts an orbit when allowed. The band runs
					// from y 105 (125 in tank view) up to 270 and from x 50 to 430, in layout
					// units with the origin at the bottom left. The continue stops the touch from
					// reaching the other zones.
					if(this.isRotatingAllowed()) {
						if((touch.position.y > this.CalcHeight(105f) && !hudManager.isTankView())
						|| (touch.position.y > this.CalcHeight(125f) && hudManager.isTankView())) {
							if(touch.position.y < this.CalcHeight(270f)) {
								if(touch.position.x > this.CalcWidth(50)) {
									if(touch.position.x < this.CalcWidth(430)) {
										rotating = true;
										continue;
									}
								}
							}
						}
					}
					//as it gets to brakes, when in single player the vertical touches are very low
					if(!isSimpleCockpit())
						if(touch.position.y < this.CalcHeight(98f)) {
							if(touch.position.y > this.CalcHeight(60f)) {
								if(touch.position.x > this.CalcWidth(130f)) {
									if(touch.position.x < this.CalcWidth(180f)) {
										SetBrakes();
										continue;
									}
								}
							}
						}
					// Brake button zone for a simple cockpit: y 125..150, x 1..100 in layout
					// units.
					if(isSimpleCockpit()) {
						if(touch.position.y < this.CalcHeight(150f)) {
							if(touch.position.y > this.CalcHeight(125f)) {
								if(touch.position.x > this.CalcWidth(1f)) {
									if(touch.position.x < this.CalcWidth(100f)) {
										SetBrakes();
										continue;
									}
								}
							}
						}
					}

					// Top strip above y 270: a touch right of 355 switches camera distance, and
					// one between 310 and 345 opens the exit menu.
					if(touch.position.y > this.CalcHeight(270f)) {
						if(touch.position.x > this.CalcWidth(355f)) {
							CameraSwitch();
						} else {
							if(touch.position.x > this.CalcWidth(310f)) {
								if(touch.position.x < this.CalcWidth(345f)) {
									this.GoMenu();
								}
							}
						}
					}
				} else if(touch.phase == TouchPhase.Stationary) {
					if(rotating) {
						camTr.Rotate(touch.deltaPosition.y * 0.07f * ySpeed * 0.07f, -touch.deltaPosition.x * 0.07f * xSpeed * 0.07f, 0);
						if(this.movingAirplane.closeUp)
							this.camTr.position = target.position;
						else
							camTr.position = this.target.position - camTr.rotation * Vector3.forward * distance;
					}
				} else if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
					// On release, the fire and bomb flags are cleared; if an orbit was running, it
					// ends instead, and the rotating setter restores the HUD.
					if(!rotating) {
						//fire
						if(firePressed) {
							firePressed = false;
							//parar de disparar
						}
						if(bombPressed) {
							bombPressed = false;
							//parar de bombardear
						}
					} else {
						rotating = false;
					}
				}
			}
			if(hudManager.isTankView()) {
				// Tank throttle is the left stick's vertical position, and a value below 0 drives
				// in reverse.
				float yy = hudManager.tankHud.leftJoystick.position.y;
				movingAirplane.setMaxSpeed(yy);
				movingAirplane.setReverse(yy < 0f);
			}
		}

	}
	/// <summary>
	/// For hits on a vehicle part (wings, chasis, canope or a preParachuter object), the
	/// Colisionable is read from the rigidbody's object; otherwise from the hit object itself.
	/// Returns its name, or null when none is found.
	/// </summary>
	private string reactCollision(RaycastHit hit, GameObject obj, Rigidbody rigid) {
		SmartFoxManager.Log("selected with:" + obj.name);
		Colisionable colisionable = null;
		if(obj.name == "wings" || obj.name == "chasis" || obj.name == "canope"
		|| obj.name.StartsWith("preParachuter")) {
			colisionable = (Colisionable)rigid.gameObject.GetComponent(typeof(Colisionable));

			if(colisionable != null) {
				return colisionable.getName();
			}
		} else {
			colisionable = (Colisionable)obj.GetComponent(typeof(Colisionable));
		}
		if(colisionable != null) {
			Debug.Log("react collision:" + colisionable.getName());
			return colisionable.getName();
		}
		return null;
	}
    public 	void BombButtonPress()
	{
		if(!allowButtonPresses)
			return;
		// With no bombs, a two-second red warning is shown; its text depends on whether zepBegins
		// is -1 or the game is single player.
		if(movingAirplane.numberOfBombs > 0) {
			this.bombPressed = true;
			movingAirplane.dropBomb();
		} else {
			if(SmartFoxManager.zepBegins == -1 || !SmartFoxManager.IsMultiplayer)
				warnings.setText(LanguageScript.getLanguage("OutOfBombs"), Color.red, 2);
			else
				warnings.setText(LanguageScript.getLanguage("NoBombsWithZep"), Color.red, 2);

		}
	}
	public void FireButtonPress() {
		if(!allowButtonPresses)
			return;
		// A shot needs no orbit in progress, fire allowed and the cooldown passed. A bullet line
		// is drawn only in close-up with fires remaining, alternating between guns when two are
		// fitted.
		if(!rotating && movingAirplane.isFireAllowed() && Time.time > this.nextFire) {
			this.nextFire = Time.time + this.fireRate;
			this.firePressed = true;
			if(this.movingAirplane.closeUp && movingAirplane.numberOfFires > 0) {
				if(!dualGun || shotNumber % 2 == 0)
					bulletLine.DrawBulletLine();
				else
					bulletLine2.DrawBulletLine();
				shotNumber++;
			}
			movingAirplane.fireBullet();
		}
	}

	public GameObject targetGUI;
	public GameObject joystickGUI;
	public GameObject targetting;
	public ShowHideAirplane airplayer;

	public GameObject waterTerrain;
	private bool gameStarted = false;
	void Update () {
		// Stops updating after a crash, except while the on-fire choice is pending.
		if(crashed && !airplaneOnFire)
			return;
		// Mission loading runs once, on the first Update, after Start has set missionManager.
		if(!started) {
			Debug.Log("loading missions from setscreen");
			missionManager.SceneLoaded();
			started = true;
		}
		if(movingAirplane.movingCharacter == null)
			return;
		if(movingAirplane.isRealCrash()) 
		{
			DisableMe();
			missionManager.Crashed();
		}
		// Everything below applies only to the airplane HUD, and the first such frame starts the
		// game.
		if(hudManager.HudType != CustomHudManager.HudTypeEnum.airplaneHud)
			return;
		if(!gameStarted) {
			StartGame();
		}
		if(!airplaneOnFire && hudManager.isAirplaneCockpit()) {
			// Brakes work only on the ground. Leaving it hides the brake button (simple cockpit)
			// or the brake gear object, and makes SetBrakes do nothing.
			if(movingAirplane.isAirplaneGrounded()) {
				if(!brakesEnabled) {
					if(this.isSimpleCockpit()) {
						this.brakeButton.SetActiveRecursively(true);
					}
					brakesEnabled = true;
				}
			} else {
				if(brakesEnabled) {
					if(this.isSimpleCockpit()) {
						this.brakeButton.SetActiveRecursively(false);
					} else
						breakGears.active = false;
					brakesEnabled = false;
				}
			}
		}
	}
	/// <summary>
	/// Wraps an angle by one turn when it is beyond ±360, then clamps it to min..max; -370 becomes
	/// -10 before clamping.
	/// </summary>
	static float ClampAngle(float angle, float min, float max) {
		if(angle < -360F)
			angle += 360F;
		if(angle > 360F)
			angle -= 360F;
		return Mathf.Clamp(angle, min, max);
	}
}
