/*
 * Connects the local player to a SmartFox room in both directions. Outgoing, it sends the local
 * aircraft, tank, parachuter or walking soldier as extension requests. Incoming, it turns the
 * server's extension responses and room or user variable updates into remote avatars, chat lines,
 * mode changes and carrier or zeppelin state. Each remote user gets a State in the players table,
 * keyed by the user id as a string, holding up to four spawned GameObjects plus the last received
 * samples. Packets only overwrite those samples; Update then moves the avatars toward them and
 * destroys any that have gone silent for four seconds. BeginNetwork has to run first, since the
 * send methods, Update and the network part of FixedUpdate do nothing until it sets the
 * multiplayer flag, takes the connection and registers the handlers; FixedUpdate then pumps the
 * event queue and refreshes the enemy and friend data given to MovingAirplane.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;

using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using Sfs2X.Util;

public class NetworkAirplane : MonoBehaviour {
	/// <summary>
	/// Every entry is recalculated whenever a changed room variable's name contains "road".
	/// </summary>
	public BreakableRoad[] roads;
	/// <summary>
	/// Scene object found by the name "BaseGame". Remote avatars not on a carrier are parented to
	/// it, and positions sent while not on a carrier are expressed in its local space.
	/// </summary>
	private Transform baseGame;
	public GameObject chatWindowGO;
	/// <summary>
	/// -1 when the local player is not on a carrier, otherwise an index into carriers. It is sent
	/// as "c" with each position and picks the space that position is expressed in; BeginNetwork
	/// and RestartAirplane reset it to -1.
	/// </summary>
	public int carrierParented = -1;
	
	public ZeppelinMultiplayerMove zeppelin;
	private Vector3 beginPosition;
	public GameManager gameManager;
	private Quaternion beginRotation;
	public MovingAirplane movingAirplane;
	public MissionManager missionManager;
	public ShowHideAirplane airplayer;
	public GameObject bomb;
	
	/// <summary>
	/// Plane names indexed by a user's "plane" variable. PlaneType rejects indices outside this
	/// array, and LoadPlane prefixes the chosen name with "pre" to find the prefab.
	/// </summary>
	public string[] airplanesST;
	/// <summary>
	/// Only entry 0 is used, both for remote parachuters and for remote walking soldiers.
	/// </summary>
	public GameObject[] parachutes;
	/// <summary>
	/// Only entry 0 is used, for remote tanks and InstantiateStaticTank.
	/// </summary>
	public GameObject[] tanks;
	/// <summary>
	/// Transform whose position and rotation the senders report; set by UpdateTransform and
	/// RestartAirplane.
	/// </summary>
	public Transform myairplane;
	private SetScreen mycamara;
	
	public EngineManager propeller;
	
	/// <summary>
	/// Remote users' State objects keyed by the user id as a string, for example "42". BeginNetwork
	/// and OnJoinRoom skip the local user when seeding it; getPlayer returns null for ids not
	/// present.
	/// </summary>
	private Hashtable players = new Hashtable();
	
	/// <summary>
	/// Checked by the send methods, Update, HandleEnemyDots and the network part of FixedUpdate.
	/// Only BeginNetwork sets it; connection loss and OnDisable clear it.
	/// </summary>
	private bool multiplayer = false;
	private SmartFox smartFox = null;
	
	/// <summary>
	/// Milliseconds, compared against Environment.TickCount. An avatar whose last packet arrived
	/// within this window is blended toward that packet in Update.
	/// </summary>
	private int m_InterpolationBackTime = 150;
	/// <summary>
	/// Milliseconds of immunity given to a remote player after their "re" restart; EnemyFired
	/// applies it only to players whose rankid is below 4.
	/// </summary>
	private int m_Immunity = 15000;
	/// <summary>
	/// 4000 ms. An avatar with no packet for longer than this is destroyed and removed from the
	/// enemy list, and it is rebuilt when the sender's next packet arrives. Between this and
	/// m_InterpolationBackTime only its velocity is reapplied.
	/// </summary>
	private int m_ExpiredBackTime = 4 * 1000;
	private int m_ExtrapolationLimit = 500;
	
	private string showAlert;
	
	/// <summary>
	/// Newest sender timestamp "t" accepted per sender id, shared by all five movement commands. A
	/// packet whose timestamp is not strictly greater is dropped, so a reordered or repeated packet
	/// never moves an avatar backwards. An unseen id counts as 0.
	/// </summary>
	private Dictionary<int, long> lastPackageTime = new Dictionary<int, long>();
	
	/// <summary>
	/// Indexed by the received carrier id "c" and by carrierParented; indexes 0 and 1 are also used
	/// directly by the carrier mode code.
	/// </summary>
	public CarrierMultiplayerMove[] carriers;
	/// <summary>
	/// Set by RestartAirplane and consumed on the next FixedUpdate, so the relocation and velocity
	/// reset happen inside the physics step.
	/// </summary>
	private bool restarting = false;
	
	/// <summary>
	/// Seconds between throttled position sends. It is 1.0 normally and 0.2 while the local user's
	/// "speed" variable is true, so at most one or five packets per second.
	/// </summary>
	private float movementRate = 1.0f;
	/// <summary>
	/// Shared by all four throttled senders, so a send through any one of them also delays the
	/// others.
	/// </summary>
	private float nextMovement;
	
	/// <summary>
	/// Cache behind the levelBar property.
	/// </summary>
	private LevelBar level;
	public MultiplayerScript multiplayerScript;
	
	// Use this for initialization
	void Start() {
		baseGame = GameObject.Find("BaseGame").transform;
	}
	
	private void Awake() {
		// With GUI layout off, Unity skips the layout pass for this behaviour's OnGUI.
		useGUILayout = false;
		// Found in Awake, before any Start runs, because position sends and avatar parenting both
		// depend on it.
		baseGame = GameObject.Find("BaseGame").transform;
	}
	
	/// <summary>
	/// Enables tanks globally and shows a red banner; triggered by a change to the room variable
	/// "tankEnabled".
	/// </summary>
	public void BeginTank() {
		SmartFoxManager.tanksEnabled = true;
		missionManager.centeredText.SetTextAndBegin("Tanks are on!", Color.red);
	}
	
	/// <summary>
	/// Enables the walking soldier globally; triggered by a change to the room variable
	/// "walkEnabled".
	/// </summary>
	public void BeginWalk() {
		SmartFoxManager.walkEnabled = true;
		missionManager.centeredText.SetTextAndBegin("Walking soldier is on!", Color.red);
	}
	
	/// <summary>
	/// Activates both carriers only while carriers[0] is still inactive, so later calls skip that
	/// block and only clear hangarsEnabled. The capture HUD, capture text and capture percentages
	/// apply only when the mode is neither all-vs-all nor bomb carriers. In bomb carriers mode the
	/// remaining hits are read from "carrierLife0" and "carrierLife1" instead. Every hangar under
	/// "airport" and "airportenemy" is deactivated.
	/// </summary>
	public void BeginCarriers() {
		if (!SmartFoxManager.allVsAll) {
			Debug.Log("beginning carrier");
		}
		if (!carriers[0].gameObject.active) {
			if (!SmartFoxManager.allVsAll && !SmartFoxManager.bombCarriers) {
				GameObject.Find("guiManager").GetComponent<CustomHudManager>().carriersHuds.SetActiveRecursively(true);
			}
			carriers[0].gameObject.SetActiveRecursively(true);
			carriers[1].gameObject.SetActiveRecursively(true);
			carriers[0].ImmediatePositionCarrier();
			carriers[1].ImmediatePositionCarrier();
			
			movingAirplane.AddDistanceObject(carriers[0].GetComponentInChildren<CarrierMultiplayerParenting>().gameObject);
			movingAirplane.AddDistanceObject(carriers[1].GetComponentInChildren<CarrierMultiplayerParenting>().gameObject);
			
			// Still null if BeginNetwork has not run yet, so it is looked up by name here.
			if (missionManager == null) {
				missionManager = (MissionManager)GameObject.Find("MissionManager").GetComponent(typeof(MissionManager));
			}
			if (!SmartFoxManager.allVsAll && !SmartFoxManager.bombCarriers) {
				missionManager.centeredText.SetTextAndBegin(LanguageScript.getLanguage("FirstCaptureCarrier"), Color.red);
				// Only "carrier0" is checked; "carrier1" is read whenever "carrier0" exists.
				if (SmartFoxManager.room.ContainsVariable("carrier0")) {
					carriers[0].PercentageBar = (SmartFoxManager.room.GetVariable("carrier0")).GetDoubleValue();
					carriers[1].PercentageBar = (SmartFoxManager.room.GetVariable("carrier1")).GetDoubleValue();
				}
			}
			if (SmartFoxManager.bombCarriers) {
				if (SmartFoxManager.room.ContainsVariable("carrierLife0")) {
					carriers[0].hitsLeft = (float)(SmartFoxManager.room.GetVariable("carrierLife0")).GetDoubleValue();
					carriers[1].hitsLeft = (float)(SmartFoxManager.room.GetVariable("carrierLife1")).GetDoubleValue();
				}
			}
			if (GameObject.Find("airport") != null) {
				// Passing true includes inactive children, so hangars that are already inactive
				// are found as well.
				HangarCollider[] hangars = GameObject.Find("airport").GetComponentsInChildren<HangarCollider>(true);
				foreach (HangarCollider hangar in hangars) {
					hangar.gameObject.SetActiveRecursively(false);
				}
			}
			if (GameObject.Find("airportenemy") != null) {
				HangarCollider[] hangars = GameObject.Find("airportenemy").GetComponentsInChildren<HangarCollider>(true);
				foreach (HangarCollider hangar in hangars) {
					hangar.gameObject.SetActiveRecursively(false);
				}
			}
		}
		// Runs on every call, including repeated calls that skip activation.
		SmartFoxManager.hangarsEnabled = false;
	}
	
	/// <summary>
	/// Switches to all-vs-all and appends the extra spawns after the existing ones. With 4 existing
	/// and 3 new, newSpawns holds 7, with the existing ones at 0–3 and the new ones at 4–6.
	/// allVsAll is set before BeginCarriers, so it skips the capture HUD and capture text.
	/// </summary>
	public void BeginDogfight(Transform[] spawns) {
		Debug.Log("beginning dogfight");
		SmartFoxManager.allVsAll = true;
		
		Transform[] newSpawns = new Transform[spawns.Length + airplayer.spawns.Length];
		airplayer.spawns.CopyTo(newSpawns, 0);
		spawns.CopyTo(newSpawns, airplayer.spawns.Length);
		airplayer.spawns = newSpawns;
		BeginCarriers();
		missionManager.centeredText.SetTextAndBegin(LanguageScript.getLanguage("DogfightDesc"), Color.red);
	}
	
	/// <summary>
	/// Same spawn merge as BeginDogfight. bombCarriers is set before BeginCarriers, so it reads the
	/// carrierLife room variables instead of capture percentages and skips the capture HUD.
	/// </summary>
	public void BeginBombCarriers(Transform[] spawns) {
		Debug.Log("beginning bomb carriers");
		SmartFoxManager.bombCarriers = true;
		
		Transform[] newSpawns = new Transform[spawns.Length + airplayer.spawns.Length];
		airplayer.spawns.CopyTo(newSpawns, 0);
		spawns.CopyTo(newSpawns, airplayer.spawns.Length);
		airplayer.spawns = newSpawns;
		BeginCarriers();
		missionManager.centeredText.SetTextAndBegin(LanguageScript.getLanguage("BombCarriersDesc"), Color.red);
	}
	
	/// <summary>
	/// The activation block runs once, while the zeppelin is inactive. It shows a team-specific
	/// banner and loads the fan and hull hits from the room. The rest runs on every call: tanks are
	/// turned off, and the local plane loses its bombs and bomb ability.
	/// </summary>
	public void BeginZeppelin() {
		if (!zeppelin.gameObject.active) {
			
			zeppelin.transform.parent.gameObject.SetActiveRecursively(true);
			
			if (missionManager == null) {
				missionManager = (MissionManager)GameObject.Find("MissionManager").GetComponent(typeof(MissionManager));
			}
			// A local user of type "b" is told to bring the zeppelin down; any other type is told
			// to protect it.
			if (SmartFoxManager.Connection.MySelf.GetVariable("type").GetStringValue() == "b") {
				missionManager.centeredText.SetTextAndBegin(LanguageScript.getLanguage("BringZepDown"), Color.red);
			} else {
				missionManager.centeredText.SetTextAndBegin(LanguageScript.getLanguage("ProtectZep"), Color.red);
			}
			// These room variables are read without checking that they exist.
			zeppelin.rotorSmokes[0].hitsLeft = (float)SmartFoxManager.room.GetVariable("zepFan1").GetDoubleValue();
			zeppelin.rotorSmokes[1].hitsLeft = (float)SmartFoxManager.room.GetVariable("zepFan2").GetDoubleValue();
			zeppelin.hitsLeft = (float)SmartFoxManager.room.GetVariable("zepLife").GetDoubleValue();
			if (GameObject.Find("airport") != null) {
				HangarCollider[] hangars = GameObject.Find("airport").GetComponentsInChildren<HangarCollider>(true);
				foreach (HangarCollider hangar in hangars) {
					hangar.gameObject.SetActiveRecursively(false);
				}
			}
		}
		SmartFoxManager.tanksEnabled = false;
		if (movingAirplane!=null) {
			// The initial count is zeroed as well, not only the current one.
			movingAirplane.initNumberOfBombs = 0;
			movingAirplane.numberOfBombs = movingAirplane.initNumberOfBombs;
		}
		if (airplayer != null) {
			airplayer.RemoveBomb();
			airplayer.bombEnabled = false;
		}
	}
	
	/// <summary>
	/// Always false in all-vs-all. Otherwise type "a" is friendly when the local plane's team is 0,
	/// and "b" when it is 1; &amp;&amp; binds tighter than ||. Worked cases: type "b" with team 1
	/// gives true, type "a" with team 1 gives false, and any other type gives false.
	/// </summary>
	public bool IsFriend(string type) {
		if (SmartFoxManager.allVsAll) return false;
		if (type == "a" && SmartFoxManager.getAirplaneTeam(airplayer.indexPlane) == 0 || type == "b" && SmartFoxManager.getAirplaneTeam(airplayer.indexPlane) == 1) {
			return true;
		}
		return false;
	}
	
	//we sum all the airplane with normal collider and add it to the moving airplane 'enemies' array
	public void HandleEnemyDots() {
		// Runs each FixedUpdate. Each non-friendly remote user adds one avatar to
		// movingAirplane.enemies, picked in the order tank, parachuter, walking soldier, airplane.
		// Contains prevents duplicates, and removal happens wherever avatars are destroyed.
		// Friends' last received positions are rebuilt into a new array on every call.
		if (multiplayer) {
			
			int count = 0;
			int fcount = 0;
			foreach (State state in players.Values) {
				// fcount sizes the friends array: friendly states with at least one live avatar.
				if (state.instanceAirplane != null || state.instanceFPS != null || state.instanceParachuter != null || state.instanceTank != null) {
					if (state.friend) {
						fcount++;
					} else {
						count++;
					}
				}
			}
			foreach (string uid in players.Keys) {
				State state = getPlayer(uid);
				if (state != null && !state.friend) {
					if (state.instanceTank!=null) {
						// Users the connection no longer knows, and the local user, are skipped.
						User user = smartFox.UserManager.GetUserById(int.Parse(uid));
						if (user!=null && smartFox.MySelf.Id != user.Id) {
							if (!movingAirplane.enemies.Contains(state.instanceTank)) {
								movingAirplane.enemies.Add(state.instanceTank);
							}
							count++;
						}	
					} else if (state.instanceParachuter != null) {
						User user = smartFox.UserManager.GetUserById(int.Parse(uid));
						if (user!=null && smartFox.MySelf.Id != user.Id) {
							if (!movingAirplane.enemies.Contains(state.instanceParachuter)) {
								movingAirplane.enemies.Add(state.instanceParachuter);
							}
							count++;
						}
					} else if (state.instanceFPS != null) {
						User user = smartFox.UserManager.GetUserById(int.Parse(uid));
						if (user!=null && smartFox.MySelf.Id != user.Id) {
							if (!movingAirplane.enemies.Contains(state.instanceFPS)) {
								movingAirplane.enemies.Add(state.instanceFPS);
							}
							count++;
						}
					} else if (state.instanceAirplane != null) {
						User user = smartFox.UserManager.GetUserById(int.Parse(uid));
						if (user!=null && smartFox.MySelf.Id != user.Id) {
							if (!movingAirplane.enemies.Contains(state.instanceAirplane)) {
								movingAirplane.enemies.Add(state.instanceAirplane);
							}
							count++;
						}
					}
				}
			}
			Vector3[] friends = new Vector3[fcount];
			// count is reused as the write index into friends, filled in the same tank,
			// parachuter, soldier, airplane order.
			count = 0;
			foreach (string uid in players.Keys) {
				State state = getPlayer(uid);
				if (state != null && state.friend) {
					if (state.instanceTank!=null) {
						User user = smartFox.UserManager.GetUserById(int.Parse(uid));
						if (user!=null && smartFox.MySelf.Id != user.Id) {
							friends[count] = state.gpsTank.pos;
							count++;
						}	
					} else if (state.instanceParachuter != null) {
						User user = smartFox.UserManager.GetUserById(int.Parse(uid));
						if (user!=null && smartFox.MySelf.Id != user.Id) {
							friends[count] = state.gpsParachuter.pos;
							count++;
						}
					} else if (state.instanceFPS != null) {
						User user = smartFox.UserManager.GetUserById(int.Parse(uid));
						if (user!=null && smartFox.MySelf.Id != user.Id) {
							// Walking soldiers share gpsParachuter with parachuters, because "mf"
							// packets are stored there.
							friends[count] = state.gpsParachuter.pos;
							count++;
						}
					} else if (state.instanceAirplane != null) {
						User user = smartFox.UserManager.GetUserById(int.Parse(uid));
						if (user!=null && smartFox.MySelf.Id != user.Id) {
							// Airplane samples are in the avatar's parent space, baseGame or a
							// carrier, exactly as received.
							friends[count] = state.gpsAirplane.pos;
							count++;
						}
					}
				}
			}
			movingAirplane.friends = friends;
		}
	}
		
	
	void OnApplicationPause(bool pausing) {
		// Any pause drops the connection; this method does not reconnect on resume.
		if (pausing) {
			SmartFoxManager.Instance.Disconnect();
		}
	}
	
	/// <summary>
	/// Entry point into a multiplayer room, and it has to run before any send or Update work
	/// because it sets multiplayer and takes the connection. It seeds a State for every other user
	/// already in the room, applies hangar room variables and posts join lines, including one for
	/// the local user.
	/// </summary>
	public void BeginNetwork() {
		carrierParented = -1;
		multiplayer = true;
		// Deactivating and then reactivating the chat window makes Unity run its scripts'
		// OnDisable and then OnEnable, restarting it even if it was already active.
		chatWindowGO.SetActiveRecursively(false);
		chatWindowGO.SetActiveRecursively(true);
		ChatWindow.Instance().EnableKeyboard(true);
		smartFox = SmartFoxManager.Connection;
		gameManager = (GameManager)GameObject.Find("GameManager").GetComponent(typeof(GameManager));
		missionManager = (MissionManager)GameObject.Find("MissionManager").GetComponent(typeof(MissionManager));
		
		// Removing before adding leaves each handler registered once when this runs again.
		UnregisterSFSSceneCallbacks();
		RegisterSFSSceneCallbacks();
		
		//add every player in the room
		foreach (User user in SmartFoxManager.room.UserList) {
			if (smartFox.MySelf.Id != user.Id) {
				ChatWindow.Instance().AddPlayerJoinMessage(user.Name,IsFriend(user.GetVariable("type").GetStringValue()), LanguageScript.getLanguage("Joined"));
				// An existing State is reused, but its avatar references are cleared, not
				// destroyed.
				State state = getPlayer("" + user.Id);
				if (state == null) {
					state = new State();
				}
				state.team = user.GetVariable("type").GetStringValue();
				state.rankid = user.GetVariable("rankid").GetIntValue();
				state.friend = IsFriend(state.team);
				state.playerName = user.Name;
				state.propeller = null;
				state.instanceAirplane = null;
				state.parachuteMovement = null;
				state.instanceParachuter = null;
				state.instanceFPS = null;
				state.tankEngine = null;
				state.instanceTank = null;
				players["" + user.Id] = state;
			}
		}
		foreach (RoomVariable var in SmartFoxManager.room.GetVariables()) {
			// Variables whose name starts with "h" and does not end in "Time" are passed to
			// DecideHangar, with their string value parsed as an int; for example "h3" passes and
			// "h3Time" does not.
			if (!var.Name.EndsWith("Time") && var.Name.StartsWith("h")) {
				SmartFoxManager.Instance.DecideHangar(SmartFoxManager.room,var.Name, int.Parse(var.GetStringValue()));
			}
		}
		
		ChatWindow.Instance().AddPlayerJoinMessage(smartFox.MySelf.Name, true, LanguageScript.getLanguage("Joined"));
		SmartFoxManager.UnlockAchievement(873842, "Stepped into multiplayer");
	}
	
	/// <summary>
	/// Only flags the restart; the next FixedUpdate does the relocation, velocity reset and "re"
	/// send. It takes the current plane's transform and engine, which also supplies myairplane when
	/// Update found it null.
	/// </summary>
	public void RestartAirplane() {
		SmartFoxManager.Log("Restartairplane");
		carrierParented = -1;
		restarting = true;
		myairplane = airplayer.currentPlane.transform;
		propeller = airplayer.propeller;
	}
	
	public void StopSmoke() {
		// Relayed commands are identified on receipt by "id", which these requests do not carry
		// themselves.
		if (!multiplayer || !smartFox.IsConnected) return;
		// The last ExtensionRequest argument selects UDP. Smoke, movement, fire and hits go over
		// UDP, while outcomes such as a safe parachute, zeppelin or carrier down, explosions,
		// crash and restart go over TCP.
		ExtensionRequest request = new ExtensionRequest("ss",new SFSObject(),SmartFoxManager.room,true);
		smartFox.Send(request);
	}
	public void SafeParachute() {
		if (!multiplayer || !smartFox.IsConnected) return;
		ExtensionRequest request = new ExtensionRequest("safep",new SFSObject(),SmartFoxManager.room,false);
		smartFox.Send(request);
	}
	public void ZeppelinDown() {
		if (!multiplayer || !smartFox.IsConnected) return;
		ExtensionRequest request = new ExtensionRequest("zdown",new SFSObject(),SmartFoxManager.room,false);
		smartFox.Send(request);
	}
	public void CarrierDown() {
		if (!multiplayer || !smartFox.IsConnected) return;
		ExtensionRequest request = new ExtensionRequest("cdown",new SFSObject(),SmartFoxManager.room,false);
		smartFox.Send(request);
	}
	
	public void Reporting() {
		if (!multiplayer || !smartFox.IsConnected) return;
		ExtensionRequest request = new ExtensionRequest("checkpoint",new SFSObject(),SmartFoxManager.room,false);
		smartFox.Send(request);
	}
			
	void FixedUpdate() {
		// The restart block runs before the multiplayer check, so relocation also happens offline;
		// Restart itself returns early when not connected.
		if (restarting) {
			restarting = false;
			airplayer.RelocateFromSpawns(rigidbody, true);
			//resest speed
			rigidbody.velocity = Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;
			// propeller is the engine taken by RestartAirplane.
			propeller.StopExplode();
			Restart();
		}
		if (!multiplayer || airplayer.currentPlane==null) return;
		HandleEnemyDots();
		// Queued SmartFox events are dispatched here, so the handlers in this class run inside
		// FixedUpdate, after the enemy list refresh.
		smartFox.ProcessEvents();
	}
	
	/// <summary>
	/// Throttled through nextMovement. The position is in the carrier's local space when
	/// carrierParented is set and in baseGame's otherwise; on a carrier the world position is added
	/// as wx/wy/wz. Receivers turn a carrier-local position back into world space with their copy
	/// of the same carrier. The packet also carries rotation, turret angles ty/tx, velocity, engine
	/// speed r, the sender tick t and carrier c.
	/// </summary>
	public void SendTankPosition(float torretY,float torretX, float speed) {
		if (!multiplayer || airplayer.currentPlane==null) return;
		if (Time.time > nextMovement) {
	        nextMovement = Time.time + movementRate;
			Vector3 localPos = Vector3.zero;
			if (carrierParented != -1) {
				localPos = carriers[carrierParented].transform.InverseTransformPoint(myairplane.position);
			} else {
				localPos = baseGame.InverseTransformPoint(myairplane.position);
			}
			Quaternion angle = myairplane.rotation;
			Vector3 velocity = rigidbody.velocity;
			
			ISFSObject parameters = new SFSObject();
			parameters.PutFloat("x",localPos.x);
			parameters.PutFloat("y",localPos.y);
			parameters.PutFloat("z",localPos.z);
			if (carrierParented != -1) {
				localPos = myairplane.position;
				parameters.PutFloat("wx",localPos.x);
				parameters.PutFloat("wy",localPos.y);
				parameters.PutFloat("wz",localPos.z);
			}
			parameters.PutFloat("rx",angle.x);
			parameters.PutFloat("ry",angle.y);
			parameters.PutFloat("rz",angle.z);
			parameters.PutFloat("rw",angle.w);
			parameters.PutFloat("ty",torretY);
			parameters.PutFloat("tx",torretX);
			parameters.PutFloat("vx",velocity.x);
			parameters.PutFloat("vy",velocity.y);
			parameters.PutFloat("vz",velocity.z);
			parameters.PutFloat("r",speed);
			
			// The sender's own tick count; receivers use it only to order packets from this sender
			// through lastPackageTime, never as a clock.
			parameters.PutLong("t", Environment.TickCount);
			parameters.PutInt("c",carrierParented);
			
			try {
				ExtensionRequest request = new ExtensionRequest("mt",parameters,SmartFoxManager.room,true);
				smartFox.Send(request);
			} catch (Exception exc) {
				SmartFoxManager.Log(exc.ToString());
				smartFox.Disconnect();
			}
		}
	}
	
	/// <summary>
	/// Same layout and throttle as SendTankPosition without the turret and engine fields, sent as
	/// "mp".
	/// </summary>
	public void SendParachuterPosition() {
		if (!multiplayer || airplayer.currentPlane==null) return;
		if (Time.time > nextMovement) {
	        nextMovement = Time.time + movementRate;
			Vector3 localPos = Vector3.zero;
			if (carrierParented != -1) {
				localPos = carriers[carrierParented].transform.InverseTransformPoint(myairplane.position);
			} else {
				localPos = baseGame.InverseTransformPoint(myairplane.position);
			}
			Quaternion angle = myairplane.rotation;
			Vector3 velocity = rigidbody.velocity;
			
			ISFSObject parameters = new SFSObject();
			parameters.PutFloat("x",localPos.x);
			parameters.PutFloat("y",localPos.y);
			parameters.PutFloat("z",localPos.z);
			if (carrierParented != -1) {
				localPos = myairplane.position;
				parameters.PutFloat("wx",localPos.x);
				parameters.PutFloat("wy",localPos.y);
				parameters.PutFloat("wz",localPos.z);
			}
			parameters.PutFloat("rx",angle.x);
			parameters.PutFloat("ry",angle.y);
			parameters.PutFloat("rz",angle.z);
			parameters.PutFloat("rw",angle.w);
			parameters.PutFloat("vx",velocity.x);
			parameters.PutFloat("vy",velocity.y);
			parameters.PutFloat("vz",velocity.z);
			
			parameters.PutLong("t", Environment.TickCount);
			parameters.PutInt("c",carrierParented);
			
			try {
				ExtensionRequest request = new ExtensionRequest("mp",parameters,SmartFoxManager.room,true);
				smartFox.Send(request);
			} catch (Exception exc) {
				SmartFoxManager.Log(exc.ToString());
				smartFox.Disconnect();
			}
		}
	}
	
	/// <summary>
	/// Same layout as the parachuter packet plus the toppart's world rotation as tx/ty/tz/tw, sent
	/// as "mf". Receivers apply that rotation directly to the remote soldier's top part.
	/// </summary>
	public void SendFPSPosition(Transform toppart) {
		if (!multiplayer || airplayer.currentPlane==null) return;
		if (Time.time > nextMovement) {
	        nextMovement = Time.time + movementRate;
			Vector3 localPos = Vector3.zero;
			if (carrierParented != -1) {
				localPos = carriers[carrierParented].transform.InverseTransformPoint(myairplane.position);
			} else {
				localPos = baseGame.InverseTransformPoint(myairplane.position);
			}
			Quaternion angle = myairplane.rotation;
			Vector3 velocity = rigidbody.velocity;
			
			ISFSObject parameters = new SFSObject();
			parameters.PutFloat("x",localPos.x);
			parameters.PutFloat("y",localPos.y);
			parameters.PutFloat("z",localPos.z);
			if (carrierParented != -1) {
				localPos = myairplane.position;
				parameters.PutFloat("wx",localPos.x);
				parameters.PutFloat("wy",localPos.y);
				parameters.PutFloat("wz",localPos.z);
			}
			parameters.PutFloat("rx",angle.x);
			parameters.PutFloat("ry",angle.y);
			parameters.PutFloat("rz",angle.z);
			parameters.PutFloat("rw",angle.w);
			angle = toppart.rotation;
			parameters.PutFloat("tx",angle.x);
			parameters.PutFloat("ty",angle.y);
			parameters.PutFloat("tz",angle.z);
			parameters.PutFloat("tw",angle.w);
			parameters.PutFloat("vx",velocity.x);
			parameters.PutFloat("vy",velocity.y);
			parameters.PutFloat("vz",velocity.z);
			
			parameters.PutLong("t", Environment.TickCount);
			parameters.PutInt("c",carrierParented);
			
			try {
				ExtensionRequest request = new ExtensionRequest("mf",parameters,SmartFoxManager.room,true);
				smartFox.Send(request);
			} catch (Exception exc) {
				SmartFoxManager.Log(exc.ToString());
				smartFox.Disconnect();
			}
		}
	}
	
	/// <summary>
	/// Unthrottled; the caller has already put pos into carrier or baseGame local space. On a
	/// carrier, wx/wy/wz carry the baseGame-local position, whereas the other senders put the world
	/// position there. Sent as "m" over UDP.
	/// </summary>
	public void SendAirplanePosition(Vector3 pos, Quaternion rot, Vector3 velocity, float rotor) {
		if (!multiplayer) return;
		
		ISFSObject parameters = new SFSObject();
		parameters.PutFloat("x",pos.x);
		parameters.PutFloat("y",pos.y);
		parameters.PutFloat("z",pos.z);
		if (carrierParented != -1) {
			Vector3 otherpos = baseGame.InverseTransformPoint(myairplane.position);
			parameters.PutFloat("wx",otherpos.x);
			parameters.PutFloat("wy",otherpos.y);
			parameters.PutFloat("wz",otherpos.z);
		}
		parameters.PutFloat("rx",rot.x);
		parameters.PutFloat("ry",rot.y);
		parameters.PutFloat("rz",rot.z);
		parameters.PutFloat("rw",rot.w);
		parameters.PutFloat("vx",velocity.x);
		parameters.PutFloat("vy",velocity.y);
		parameters.PutFloat("vz",velocity.z);
		parameters.PutFloat("r",rotor);
		parameters.PutLong("t", Environment.TickCount);
		parameters.PutInt("c",carrierParented);
		
		try {
			ExtensionRequest request = new ExtensionRequest("m",parameters,SmartFoxManager.room,true);
			smartFox.Send(request);
		} catch (Exception exc) {
			SmartFoxManager.Log(exc.ToString());
			smartFox.Disconnect();
		}
	}
	
	public void SendAirplanePosition() {
		// Throttled wrapper. Receivers keep airplane positions in the parent's local space, so c
		// decides which parent they use.
		if (!multiplayer || airplayer.currentPlane==null) return;
		
		if (Time.time > nextMovement) {
	        nextMovement = Time.time + movementRate;
			if (carrierParented == -1) 
				SendAirplanePosition(baseGame.InverseTransformPoint(myairplane.position), myairplane.rotation, rigidbody.velocity ,propeller.rotor);
			else 
				SendAirplanePosition(carriers[carrierParented].transform.InverseTransformPoint(myairplane.position), myairplane.rotation, rigidbody.velocity,propeller.rotor);
		}	
	}
	
	//called from ShowHideAirplane
	public void UpdateTransform(Transform t) {
		// Rebinds the transform whose pose the senders report.
		myairplane = t;
	}
	
	private State getPlayer(string playerId) {
		// Hashtable's indexer returns null for a missing key, so unknown ids give null here.
		return (State)players[playerId];
	}
	/// <summary>
	/// Checked before carriers is indexed with a received id; -1 fails it, so callers test -1 first
	/// where it is allowed.
	/// </summary>
	private bool IsCarrierIndex(int index) {
		return index >= 0 && index < carriers.Length;
	}
	/// <summary>
	/// Parses the user's "plane" variable. The result is -1 when the value is not an int or lies
	/// outside airplanesST; with three names, "2" gives 2, while "3" and "x" give -1. Callers drop
	/// the packet on -1.
	/// </summary>
	private int PlaneType(User user) {
		int type;
		if (int.TryParse(user.GetVariable("plane").GetStringValue(), out type) && type >= 0 && type < airplanesST.Length) {
			return type;
		}
		return -1;
	}
	/// <summary>
	/// One received sample. timestamp is the receiver's tick count at arrival, not the sender's
	/// "t". pos is parent-local for airplanes and world space for the other avatars, and torret
	/// holds tank turret euler angles.
	/// </summary>
	internal struct Data {
		internal int timestamp;
		internal Vector3 pos;
		internal Vector3 velocity;
		internal Quaternion rot;
		internal Vector3 torret;
	}
	/// <summary>
	/// Everything known about one remote user. Each kind of avatar has its own slot, and the
	/// walking soldier and parachuter share gpsParachuter and parachuteMovement. reset makes the
	/// next Update snap an airplane to its sample instead of blending. resettimestamp is the tick
	/// count until which the user counts as immune after a restart.
	/// </summary>
	internal class State {
		internal GameObject instanceAirplane;
		internal GameObject instanceParachuter;
		internal GameObject instanceFPS;
		internal GameObject instanceTank;
		internal PropellerManager propeller;
		internal ParachuteMovement parachuteMovement;
		internal TankEngineManager tankEngine;
		internal Data gpsAirplane;
		internal Data gpsParachuter;
		internal Data gpsTank;
		internal string playerName;
		internal string team;
		internal int planeType;
		internal int rankid;
		
		internal int clanid;
		internal string clan;
		internal bool friend;
		internal bool reset;
		internal int resettimestamp;
	}
	/// <summary>
	/// Runs only in multiplayer with a local plane, and chooses per avatar by how recently its last
	/// packet arrived. Example with a packet received at tick 10000: at 10100 interpolationTime is
	/// 9950, so the avatar blends. At 10200 (9950 becomes 10050) it only gets its velocity back.
	/// Once TickCount passes 14000 the avatar is destroyed.
	/// </summary>
	private void Update () {
		if (!multiplayer || airplayer.currentPlane==null) return;
		if (myairplane == null) {
			// Sets up the deferred restart that FixedUpdate performs.
			RestartAirplane();
		}
		// This is where most of the Interpolation action happens
		//
		int currentTime = Environment.TickCount;
		int interpolationTime = currentTime - m_InterpolationBackTime;
	
		foreach (DictionaryEntry entry in players) {
			State player = (State)entry.Value;	
			if (player.instanceAirplane!=null) {
				if (player.gpsAirplane.timestamp > interpolationTime) {
					if (!player.reset) {
						// Blends 3×deltaTime of the way from where the avatar is toward the
						// sample, about 5% per frame at 60 fps, and stores the blend back as the
						// sample. The assigned velocity keeps the avatar moving between packets,
						// and rotation blends faster at 15×.
						player.gpsAirplane.pos = Vector3.Lerp(player.instanceAirplane.transform.localPosition, player.gpsAirplane.pos, 3.0f*Time.deltaTime);
						player.gpsAirplane.rot = Quaternion.Lerp(player.instanceAirplane.transform.rotation, player.gpsAirplane.rot, 15.0f * Time.deltaTime);
					} else {
						// The first frame after a spawn or restart snaps straight to the sample,
						// skipping the blend.
						player.reset = false;
					}
					player.instanceAirplane.transform.localPosition = player.gpsAirplane.pos;
					player.instanceAirplane.transform.rotation = player.gpsAirplane.rot;
					player.instanceAirplane.rigidbody.velocity = player.gpsAirplane.velocity;
				} else if (player.gpsAirplane.timestamp < (Environment.TickCount - m_ExpiredBackTime)) {
					// Clearing propeller stops relayed fire, smoke and crash from reaching the
					// destroyed airplane.
					player.propeller = null;
					if (player.instanceAirplane!=null) {
						movingAirplane.enemies.Remove(player.instanceAirplane);	
					}
					Destroy(player.instanceAirplane);
					player.instanceAirplane = null;
				} else {
					player.instanceAirplane.rigidbody.velocity = player.gpsAirplane.velocity;
				}
			}
			if (player.instanceFPS!=null) {
				if (player.gpsParachuter.timestamp > interpolationTime) {
					// Soldiers, parachuters and tanks move through the rigidbody in world space,
					// unlike airplanes, which use localPosition.
					player.gpsParachuter.pos = Vector3.Lerp(player.instanceFPS.rigidbody.position, player.gpsParachuter.pos, 3.0f*Time.deltaTime);
					player.gpsParachuter.rot = Quaternion.Lerp(player.instanceFPS.rigidbody.rotation, player.gpsParachuter.rot, 3.0f * Time.deltaTime);
					player.instanceFPS.rigidbody.MovePosition(player.gpsParachuter.pos);
					player.instanceFPS.rigidbody.MoveRotation(player.gpsParachuter.rot);
					player.instanceFPS.rigidbody.velocity = player.gpsParachuter.velocity;
				} else if (player.gpsParachuter.timestamp < (Environment.TickCount - m_ExpiredBackTime)) {
					// With parachuteMovement cleared, relayed "f" fire falls back to the
					// propeller, if any.
					player.parachuteMovement = null;
					if (player.instanceFPS!=null) {
						movingAirplane.enemies.Remove(player.instanceFPS);
						Destroy(player.instanceFPS);
					}
					player.instanceFPS = null;
				} else {
					player.instanceFPS.rigidbody.velocity = player.gpsParachuter.velocity;
				}
			}
			if (player.instanceParachuter!=null) {
				if (player.gpsParachuter.timestamp > interpolationTime) {
					player.gpsParachuter.pos = Vector3.Lerp(player.instanceParachuter.rigidbody.position, player.gpsParachuter.pos, 3.0f*Time.deltaTime);
					player.gpsParachuter.rot = Quaternion.Lerp(player.instanceParachuter.rigidbody.rotation, player.gpsParachuter.rot, 3.0f * Time.deltaTime);
					player.instanceParachuter.rigidbody.MovePosition(player.gpsParachuter.pos);
					player.instanceParachuter.rigidbody.MoveRotation(player.gpsParachuter.rot);
					player.instanceParachuter.rigidbody.velocity = player.gpsParachuter.velocity;
				} else if (player.gpsParachuter.timestamp < (Environment.TickCount - m_ExpiredBackTime)) {
					player.parachuteMovement = null;
					if (player.instanceParachuter!=null) {
						movingAirplane.enemies.Remove(player.instanceParachuter);
						Destroy(player.instanceParachuter);
					}
					player.instanceParachuter = null;
				} else {
					player.instanceParachuter.rigidbody.velocity = player.gpsParachuter.velocity;
				}
			}
			if (player.instanceTank!=null)
			{
				if (player.gpsTank.timestamp > interpolationTime) {
					player.gpsTank.pos = Vector3.Lerp(player.instanceTank.rigidbody.position, player.gpsTank.pos, 3.0f*Time.deltaTime);
					// Tank rotation blends at 15×, like airplanes; position at 3×.
					player.gpsTank.rot = Quaternion.Lerp(player.instanceTank.rigidbody.rotation, player.gpsTank.rot, 15.0f * Time.deltaTime);
					player.instanceTank.rigidbody.MovePosition(player.gpsTank.pos);
					player.instanceTank.rigidbody.MoveRotation(player.gpsTank.rot);
					player.instanceTank.rigidbody.velocity = player.gpsTank.velocity;
				} else if (player.gpsTank.timestamp < (Environment.TickCount - m_ExpiredBackTime)) {
					// Clearing tankEngine stops "ft", "bs" and "c" from reaching the destroyed
					// tank.
					player.tankEngine = null;
					if (player.instanceTank!=null) {
						movingAirplane.enemies.Remove(player.instanceTank);
						Destroy(player.instanceTank);
					}
					player.instanceTank = null;
				} else {
					player.instanceTank.rigidbody.velocity = player.gpsTank.velocity;
				}
			}
		}
	}
	
	/// <summary>
	/// Sends the muzzle position and direction as "ft". Receivers recompute the muzzle from their
	/// copy of the tank's canon and use only the direction.
	/// </summary>
	public void FireTank(Vector3 pos, Vector3 dir) {
		if (!multiplayer || !smartFox.IsConnected) return;
		
		ISFSObject parameters = new SFSObject();
		parameters.PutFloat("x",pos.x);
		parameters.PutFloat("y",pos.y);
		parameters.PutFloat("z",pos.z);
		parameters.PutFloat("dx",dir.x);
		parameters.PutFloat("dy",dir.y);
		parameters.PutFloat("dz",dir.z);
		
		ExtensionRequest request = new ExtensionRequest("ft",parameters,SmartFoxManager.room,true);
		smartFox.Send(request);
	}
	
	/// <summary>
	/// Receivers fire from their copy's transform position, so only dx/dy/dz matter to them.
	/// </summary>
	public void Fire(Vector3 pos, Vector3 dir) {
		if (!multiplayer || !smartFox.IsConnected) return;
		ISFSObject parameters = new SFSObject();
		parameters.PutFloat("x",pos.x);
		parameters.PutFloat("y",pos.y);
		parameters.PutFloat("z",pos.z);
		parameters.PutFloat("dx",dir.x);
		parameters.PutFloat("dy",dir.y);
		parameters.PutFloat("dz",dir.z);
		
		ExtensionRequest request = new ExtensionRequest("f",parameters,SmartFoxManager.room,true);
		smartFox.Send(request);
	}
	
	/// <summary>
	/// The rotation travels as dx..dw despite the names. Sent over TCP, and each receiver spawns a
	/// bomb with this pose and velocity.
	/// </summary>
	public void Bomb(Vector3 pos,Quaternion rot, Vector3 velocity) {
		if (!multiplayer || !smartFox.IsConnected) return;
		
		ISFSObject parameters = new SFSObject();
		parameters.PutFloat("x",pos.x);
		parameters.PutFloat("y",pos.y);
		parameters.PutFloat("z",pos.z);
		parameters.PutFloat("dx",rot.x);
		parameters.PutFloat("dy",rot.y);
		parameters.PutFloat("dz",rot.z);
		parameters.PutFloat("dw",rot.w);
		parameters.PutFloat("vx",velocity.x);
		parameters.PutFloat("vy",velocity.y);
		parameters.PutFloat("vz",velocity.z);
		ExtensionRequest request = new ExtensionRequest("b",parameters,SmartFoxManager.room,false);
		smartFox.Send(request);
	}
	
	/// <summary>
	/// The carrier name "USSTarawaGameLeft" maps to index 0, and any other name maps to 1.
	/// </summary>
	public void BombCarrier(string carrier) {
		if (!multiplayer || !smartFox.IsConnected) return;
		
		SmartFoxManager.Log("enviando bombardeo de carrier:" + carrier);
		ISFSObject parameters = new SFSObject();
		if (carrier == "USSTarawaGameLeft") {
			parameters.PutInt("p",0);
		} else {
			parameters.PutInt("p",1);
		}
		parameters.PutInt("who",SmartFoxManager.Connection.MySelf.Id);
		ExtensionRequest request = new ExtensionRequest("ec",parameters,SmartFoxManager.room,false);
		smartFox.Send(request);
	}
	
	/// <summary>
	/// byWho must be a numeric id or null; null sends -1, which the "eo" handler treats as no
	/// bomber.
	/// </summary>
	public void GotBombed(string n,string byWho) {
		if (!multiplayer || !smartFox.IsConnected) return;
		
		SmartFoxManager.Log("enviando bombardeo de:" + n +" by:" + byWho);
		ISFSObject parameters = new SFSObject();
		parameters.PutUtfString("n",n);
		parameters.PutInt("who", byWho != null ? int.Parse(byWho) : -1);
		ExtensionRequest request = new ExtensionRequest("eo",parameters,SmartFoxManager.room,false);
		smartFox.Send(request);
	}
	/// <summary>
	/// An enemyId of "-1" skips the local checks and is sent as it is. A known player below rank 4
	/// whose resettimestamp is still ahead of the tick count is reported as immune, and the hit is
	/// not sent while the connection still knows the user. Otherwise, when where is set, a hit line
	/// goes to chat: "wings" adds the wing text, "canope" shows nothing and anything else shows the
	/// plain message.
	/// </summary>
	public void EnemyFired(string enemyId,float power, string where) {
		if (!multiplayer || enemyId == null || !smartFox.IsConnected) return;
		//fake it so you win achievements vs bots.
		if (enemyId != "-1") {
			State enemyInfo = getPlayer(enemyId);
			if (enemyInfo!=null && enemyInfo.rankid < 4 && enemyInfo.resettimestamp >= Environment.TickCount) {
				User user = smartFox.UserManager.GetUserById(int.Parse(enemyId));
				if (user != null) {
					ChatWindow.Instance().AddSystemMessage(user.Name + LanguageScript.getLanguage("Immune"));
					return;
				}
			} else if (where != null) {
				User user = smartFox.UserManager.GetUserById(int.Parse(enemyId));
				if (user != null) {
					if (where == "wings") {
						ChatWindow.Instance().AddSystemMessage(LanguageScript.getLanguage("YouHit") + " " + user.Name + LanguageScript.getLanguage("YouHitWing"));
					} else if (where != "canope") {
						ChatWindow.Instance().AddSystemMessage(LanguageScript.getLanguage("YouHit") + " " + user.Name);
					}
				}
			}
		}
		
		ISFSObject parameters = new SFSObject();
		parameters.PutInt("n",int.Parse(enemyId));
		parameters.PutFloat("power",power);
		// where is left out for null or empty, and the receiving side then passes null on.
		if (where != null && where != string.Empty) {
			parameters.PutUtfString("where",where);
		}
		
		ExtensionRequest request = new ExtensionRequest("ef",parameters,SmartFoxManager.room,true);
		smartFox.Send(request);
	}
	
	/// <summary>
	/// id is the killer's user id; null sends n = -1. In all-vs-all the chat line adds the killer's
	/// "kills" variable.
	/// </summary>
	public void ParachuteExplode(string id) {
		if (!multiplayer || !smartFox.IsConnected) return;
		
		ISFSObject parameters = new SFSObject();
		if (id != null) {
			parameters.PutInt("n",int.Parse(id));
			SmartFoxManager.Log("id is:" + id);
			
			User user = smartFox.UserManager.GetUserById(int.Parse(id));
			if (user != null && !SmartFoxManager.allVsAll) {
				ChatWindow.Instance().AddSystemMessage(LanguageScript.getLanguage("BroughtDownBy") + user.Name);
			} else if (user != null) {
				ChatWindow.Instance().AddSystemMessage(LanguageScript.getLanguage("BroughtDownBy") + user.Name + " (" + user.GetVariable("kills").Value + " kills)");
			}
		} else {
			parameters.PutInt("n",-1);
		}
		ExtensionRequest request = new ExtensionRequest("pe",parameters,SmartFoxManager.room,false);
		smartFox.Send(request);
	}
	
	/// <summary>
	/// Same as ParachuteExplode but sent as "te" and without the kills suffix.
	/// </summary>
	public void TankExplode(string id) {
		if (!multiplayer || !smartFox.IsConnected) return;
				
		ISFSObject parameters = new SFSObject();
		if (id != null) {
			parameters.PutInt("n",int.Parse(id));
			SmartFoxManager.Log("id is:" + id);
			
			User user = smartFox.UserManager.GetUserById(int.Parse(id));
			if (user != null) ChatWindow.Instance().AddSystemMessage(LanguageScript.getLanguage("DestroyedBy") + user.Name);
		} else {
			parameters.PutInt("n",-1);
		}
		ExtensionRequest request = new ExtensionRequest("te",parameters,SmartFoxManager.room,false);
		smartFox.Send(request);
	}
	
	/// <summary>
	/// Unlike the parachute and tank versions, "-1" is treated like null here, so it is neither
	/// parsed nor looked up.
	/// </summary>
	public void Explode(string id) {
		if (!multiplayer || !smartFox.IsConnected) return;
		
		ISFSObject parameters = new SFSObject();
		if (id!=null && id != "-1") {
			parameters.PutInt("n",int.Parse(id));
			SmartFoxManager.Log("id is:" + id);
			
			User user = smartFox.UserManager.GetUserById(int.Parse(id));
			if (user != null && !SmartFoxManager.allVsAll) {
				ChatWindow.Instance().AddSystemMessage(LanguageScript.getLanguage("BroughtDownBy") + user.Name);
			} else if (user != null) {
				ChatWindow.Instance().AddSystemMessage(LanguageScript.getLanguage("BroughtDownBy") + user.Name + " (" + user.GetVariable("kills").Value + " kills)");
			}
		} else {
			parameters.PutInt("n",-1);
		}
		ExtensionRequest request = new ExtensionRequest("e",parameters,SmartFoxManager.room,false);
		smartFox.Send(request);
	}
	
	public void BeginSmoke() {
		if (!multiplayer || !smartFox.IsConnected) return;
		ExtensionRequest request = new ExtensionRequest("bs",new SFSObject(),SmartFoxManager.room,true);
		smartFox.Send(request);
	}
	
	/// <summary>
	/// Receivers explode the sender's tank or plane and announce a crash only if its rotor is not
	/// 0.
	/// </summary>
	public void Crash() {
		if (!multiplayer || !smartFox.IsConnected) return;
		SmartFoxManager.Log("sending crash");
		ExtensionRequest request = new ExtensionRequest("c",new SFSObject(),SmartFoxManager.room,false);
		smartFox.Send(request);
	}
	
	/// <summary>
	/// Receivers destroy every avatar of the sender and start its immunity window; FixedUpdate
	/// sends this after a restart.
	/// </summary>
	public void Restart() {
		if (!multiplayer || !smartFox.IsConnected) return;
		ExtensionRequest request = new ExtensionRequest("re",new SFSObject(),SmartFoxManager.room,false);
		smartFox.Send(request);
	}
	
	/// <summary>
	/// Re-registers the handlers only when SmartFoxManager.connectMe returns no error, then returns
	/// that error, or null on success.
	/// </summary>
	private string connectMe() {
		string error = SmartFoxManager.Instance.connectMe();
		if (error == null) {
			UnregisterSFSSceneCallbacks();
			RegisterSFSSceneCallbacks();
		}
		return error;
	}
	
	/// <summary>
	/// The prefab name is "pre" plus the plane name, so "A" becomes "preA"; the result is null when
	/// SmartFoxManager.assets is null.
	/// </summary>
	private GameObject LoadPlane( string name ) {
		if (SmartFoxManager.assets != null) {
			return (GameObject) SmartFoxManager.assets.Load("pre" + name);
		} else {
			return null;
		}
	}
	
	public GameObject InstantiateStaticAirplane( string name, Vector3 pos, Quaternion rot) {
		return (GameObject)Instantiate(LoadPlane(name), pos, rot);
	}
	/// <summary>
	/// Builds a tank marked as coming from a parachuter, with mass 1000 and every collider on layer
	/// 11 tagged "enemy", matching the setup of a tank created for a new State in "mt".
	/// </summary>
	public GameObject InstantiateStaticTank( Vector3 pos, Quaternion rot) {
		GameObject g = (GameObject)Instantiate( tanks[0], pos, rot);
		Rigidbody r = g.GetComponent<Rigidbody>();
		TankEngineManager t = g.GetComponent<TankEngineManager>();
		t.isTankFromParachuter = true;
		if (r != null) {
			r.mass = 1000.0f;
		}
		Collider[] colliders = g.GetComponentsInChildren<Collider>();
		foreach(Collider c in colliders) {
			c.gameObject.layer = 11;
			c.gameObject.tag = "enemy";
		}
		return g;
	}
	/// <summary>
	/// Dispatches each server extension command by cmd. The five movement commands ("m", "ml",
	/// "mf", "mp", "mt") share one pattern. They drop stale packets by sender timestamp, create the
	/// avatar when the user has no State or no avatar of that kind, keep it parented to the right
	/// carrier or baseGame, and store the sample for Update to apply. The other commands relay
	/// fire, bombs, explosions, smoke, restarts, the game outcome, achievements and server notices.
	/// </summary>
	private void OnExtensionResponse(BaseEvent evt) {
		string cmd = (string) evt.Params["cmd"];
		ISFSObject data = (SFSObject) evt.Params["params"];
		if (cmd == "m") {
			long timestamp = data.GetLong("t");
			
			// Strictly greater: a packet with the same or an older t than the last one accepted
			// from this sender is ignored, for instance t = 5000 arriving after 5200.
			if (timestamp > lastPackageTime.GetValueOrDefault(data.GetInt("id"))) {
				lastPackageTime[data.GetInt("id")] = timestamp;
				
				Vector3 pos = new Vector3(data.GetFloat( "x"),data.GetFloat( "y"),data.GetFloat( "z"));
				Quaternion rot = new Quaternion(data.GetFloat( "rx"),data.GetFloat( "ry"),data.GetFloat( "rz"),data.GetFloat( "rw"));
				Vector3 velocity = new Vector3(data.GetFloat( "vx"),data.GetFloat( "vy"),data.GetFloat( "vz"));
				float rotor = data.GetFloat("r");
				int id = data.GetInt( "id");
				State player = getPlayer("" + id);
				// c is optional for "m"; when it is absent, -1 means not on a carrier.
				int carrierId = data.ContainsKey("c") ? data.GetInt("c") : -1;
				// An out-of-range carrier id drops the whole packet before anything is created.
				if (carrierId != -1 && !IsCarrierIndex(carrierId)) return;
				if (player == null) {
					player = new State();
					// The sender must still be known to the connection. Its type, rankid, plane
					// and clanid are read, and clan only when clanid is not -1.
					User user = smartFox.UserManager.GetUserById(id);
					player.playerName = user.Name;
					player.team = user.GetVariable("type").GetStringValue();
					player.rankid = user.GetVariable("rankid").GetIntValue();
					int planeType = PlaneType(user);
					// An invalid plane index drops the packet without storing a State, so the next
					// packet tries again.
					if (planeType == -1) return;
					player.planeType = planeType;
					player.instanceAirplane = (GameObject) Instantiate( LoadPlane( airplanesST[player.planeType] ), pos, rot);
					player.propeller = (PropellerManager) player.instanceAirplane.GetComponent(typeof(PropellerManager));
					player.clanid = user.GetVariable("clanid").GetIntValue();
					player.clan = player.clanid!=-1?user.GetVariable("clan").GetStringValue():null;
					player.propeller.SetEnemy(!IsFriend(player.team),player.clan,user.Name,""+id);
					player.friend = IsFriend(player.team);
					// reset makes Update snap to the first sample instead of blending from the
					// spawn point.
					player.reset = true;
					// The parent is set after Instantiate, which keeps the world pose, so the
					// received local position only takes effect when Update assigns it.
					if (carrierId != -1) {
						//parented
						player.instanceAirplane.transform.parent = carriers[carrierId].transform;
					} else {
						player.instanceAirplane.transform.parent = baseGame;
					}
					// Every collider goes to layer 11 with tag "enemy", the same as every other
					// remote avatar built here.
					Collider[] colliders = player.instanceAirplane.GetComponentsInChildren<Collider>();
					foreach (Collider c in colliders) {
						c.gameObject.layer = 11;
						c.gameObject.tag = "enemy";
					}
					player.instanceAirplane.layer = 11;
					player.instanceAirplane.tag = "enemy";
					player.propeller.FadeEngine();
					player.gpsAirplane.timestamp = Environment.TickCount;
					player.gpsAirplane.pos = pos;
					player.gpsAirplane.velocity = velocity;
					player.gpsAirplane.rot = rot;
					players["" + id] = player;
				} else {
					// A State can exist without an airplane after a join, restart or expiry; the
					// airplane is then rebuilt from the user's current variables.
					if (player.instanceAirplane == null) {
						User user = smartFox.UserManager.GetUserById(id);
						player.team = user.GetVariable("type").GetStringValue();
						int planeType = PlaneType(user);
						if (planeType == -1) return;
						player.planeType = planeType;
						player.instanceAirplane = (GameObject) Instantiate(LoadPlane(airplanesST[player.planeType] ), pos, rot);
						player.propeller = (PropellerManager) player.instanceAirplane.GetComponent(typeof(PropellerManager));
						player.clanid = user.GetVariable("clanid").GetIntValue();
						player.clan = player.clanid!=-1?user.GetVariable("clan").GetStringValue():null;
						player.propeller.SetEnemy(!IsFriend(player.team),player.clan,user.Name,""+id);
						player.friend = IsFriend(player.team);
						player.reset = true;
						Collider[] colliders = player.instanceAirplane.GetComponentsInChildren<Collider>();
						foreach (Collider c in colliders) {
							c.gameObject.layer = 11;
							c.gameObject.tag = "enemy";
						}
						player.instanceAirplane.layer = 11;
						player.instanceAirplane.tag = "enemy";
						player.propeller.FadeEngine();
					}
					if (carrierId != -1) {
						if (player.instanceAirplane.transform.parent != carriers[carrierId].transform) {
							player.instanceAirplane.transform.parent = carriers[carrierId].transform;
						}
					} else {
						if (player.instanceAirplane.transform.parent != baseGame) {
							player.instanceAirplane.transform.parent = baseGame;
						}
					}
					// The arrival time, not the sender's t, goes into the sample, so Update's
					// windows measure how long ago the packet was received here.
					Data lastData;
					lastData.timestamp= Environment.TickCount;
					lastData.pos = pos;
					lastData.velocity = velocity;
					lastData.rot = rot;
					lastData.torret = Vector3.zero;
					
					player.gpsAirplane = lastData;
				}
				// Applied on every accepted packet, whether the airplane is new or existing.
				player.propeller.SetRotorSpeed(rotor);
			}
		} else if (cmd == "ml") {
			// The carrier-bound airplane form: c is required and the position is always
			// carrier-local.
			long timestamp = data.GetLong("t");
			
			if (timestamp > lastPackageTime.GetValueOrDefault(data.GetInt("id"))) {
				lastPackageTime[data.GetInt("id")] = timestamp;
				
				Vector3 pos = new Vector3(data.GetFloat( "x"),data.GetFloat( "y"),data.GetFloat( "z"));
				Quaternion rot = new Quaternion(data.GetFloat( "rx"),data.GetFloat( "ry"),data.GetFloat( "rz"),data.GetFloat( "rw"));
				Vector3 velocity = new Vector3(data.GetFloat( "vx"),data.GetFloat( "vy"),data.GetFloat( "vz"));
				float rotor = data.GetFloat("r");
				int id = data.GetInt( "id");
				State player = getPlayer("" + id);
				int carrierId = data.GetInt("c");
				// A -1 or out-of-range carrier drops the packet.
				if (!IsCarrierIndex(carrierId)) return;
				if (player == null) {
					player = new State();
					User user = smartFox.UserManager.GetUserById(id);
					player.playerName = user.Name;
					player.team = user.GetVariable("type").GetStringValue();
					player.rankid = user.GetVariable("rankid").GetIntValue();
					int planeType = PlaneType(user);
					if (planeType == -1) return;
					player.planeType = planeType;
					player.instanceAirplane = (GameObject) Instantiate( LoadPlane( airplanesST[player.planeType] ), pos, rot);
					player.propeller = (PropellerManager) player.instanceAirplane.GetComponent(typeof(PropellerManager));
					player.clanid = user.GetVariable("clanid").GetIntValue();
					player.clan = player.clanid!=-1?user.GetVariable("clan").GetStringValue():null;
					player.propeller.SetEnemy(!IsFriend(player.team),player.clan,user.Name,""+id);
					player.friend = IsFriend(player.team);
					player.reset = true;
					// Unlike "m", the local pose is applied straight after parenting.
					player.instanceAirplane.transform.parent = carriers[carrierId].transform;
					player.instanceAirplane.transform.localPosition = pos;
					player.instanceAirplane.transform.rotation = rot;
					Collider[] colliders = player.instanceAirplane.GetComponentsInChildren<Collider>();
					foreach (Collider c in colliders) {
						c.gameObject.layer = 11;
						c.gameObject.tag = "enemy";
					}
					player.instanceAirplane.layer = 11;
					player.instanceAirplane.tag = "enemy";
					player.propeller.FadeEngine();
					player.gpsAirplane.timestamp = Environment.TickCount;
					player.gpsAirplane.pos = pos;
					player.gpsAirplane.velocity = velocity;
					player.gpsAirplane.rot = rot;
					players["" + id] = player;
				} else {
					if (player.instanceAirplane == null) {
						User user = smartFox.UserManager.GetUserById(id);
						player.team = user.GetVariable("type").GetStringValue();
						int planeType = PlaneType(user);
						if (planeType == -1) return;
						player.planeType = planeType;
						player.instanceAirplane = (GameObject) Instantiate(LoadPlane(airplanesST[player.planeType] ), pos, rot);
						player.propeller = (PropellerManager) player.instanceAirplane.GetComponent(typeof(PropellerManager));
						player.clanid = user.GetVariable("clanid").GetIntValue();
						player.clan = player.clanid!=-1?user.GetVariable("clan").GetStringValue():null;
						player.propeller.SetEnemy(!IsFriend(player.team),player.clan,user.Name,""+id);
						player.friend = IsFriend(player.team);
						player.reset = true;
						player.instanceAirplane.transform.parent = carriers[carrierId].transform;
						Collider[] colliders = player.instanceAirplane.GetComponentsInChildren<Collider>();
						foreach (Collider c in colliders) {
							c.gameObject.layer = 11;
							c.gameObject.tag = "enemy";
						}
						player.instanceAirplane.layer = 11;
						player.instanceAirplane.tag = "enemy";
						player.propeller.FadeEngine();
					}
					// Moves the airplane onto the carrier only from baseGame; one already on
					// another carrier stays there.
					if (player.instanceAirplane.transform.parent == baseGame) {
						player.instanceAirplane.transform.parent = carriers[carrierId].transform;
					}
					Data lastData;
					lastData.timestamp= Environment.TickCount;
					lastData.pos = pos;
					lastData.velocity = velocity;
					lastData.rot = rot;
					lastData.torret = Vector3.zero;
					
					player.gpsAirplane = lastData;
					
				}
				player.propeller.SetRotorSpeed(rotor);
			}
		} else if (cmd == "mf") {
			// Walking soldier movement; the sample goes into gpsParachuter.
			long timestamp = data.GetLong("t");
			
			if (timestamp > lastPackageTime.GetValueOrDefault(data.GetInt("id"))) {
				lastPackageTime[data.GetInt("id")] = timestamp;
				
				Vector3 pos = new Vector3(data.GetFloat( "x"),data.GetFloat( "y"),data.GetFloat( "z"));
				Quaternion rot = new Quaternion(data.GetFloat( "rx"),data.GetFloat( "ry"),data.GetFloat( "rz"),data.GetFloat( "rw"));
				Quaternion rot2 = new Quaternion(data.GetFloat("tx"),data.GetFloat("ty"),data.GetFloat("tz"),data.GetFloat("tw"));
				Vector3 velocity = new Vector3(data.GetFloat( "vx"),data.GetFloat( "vy"),data.GetFloat( "vz"));
				int id = data.GetInt( "id");
				State player = getPlayer("" + id);
				int carrierId = data.ContainsKey("c") ? data.GetInt("c") : -1;
				if (carrierId != -1 && !IsCarrierIndex(carrierId)) return;
				// Carrier-local positions are turned into world space here, because soldiers,
				// parachuters and tanks are driven by rigidbody world positions in Update.
				if (carrierId != -1) pos = carriers[carrierId].transform.TransformPoint(pos);
				if (player == null) {
					player = new State();
					User user = smartFox.UserManager.GetUserById(id);
					player.playerName = user.Name;
					player.team = user.GetVariable("type").GetStringValue();
					player.rankid = user.GetVariable("rankid").GetIntValue();
					// Stored only; soldiers, parachuters and tanks take their prefab from
					// parachutes[0] or tanks[0], not from this index.
					player.planeType = int.Parse(user.GetVariable("plane").GetStringValue());
					// A soldier is the parachuter prefab with isFPS set, the animation controller
					// on and its parachute object destroyed.
					player.instanceFPS = (GameObject) Instantiate( parachutes[0], pos, rot);
					player.parachuteMovement = player.instanceFPS.GetComponent<ParachuteMovement>();
					player.parachuteMovement.isFPS = true;
					AnimationController ac = player.instanceFPS.GetComponent<AnimationController>();
					ac.enabled = true;
					Destroy(player.parachuteMovement.parachute.gameObject);
					player.clanid = user.GetVariable("clanid").GetIntValue();
					player.clan = player.clanid!=-1?user.GetVariable("clan").GetStringValue():null;
					player.parachuteMovement.SetEnemy(!IsFriend(player.team),player.clan,user.Name,""+id);
					player.friend = IsFriend(player.team);
					player.reset = true;
					if (carrierId != -1) {
						//parented
						player.instanceFPS.transform.parent = carriers[carrierId].transform;
					} else {
						player.instanceFPS.transform.parent = baseGame;
					}
					Collider[] colliders = player.instanceFPS.GetComponentsInChildren<Collider>();
					foreach (Collider c in colliders) {
						c.gameObject.layer = 11;
						c.gameObject.tag = "enemy";
					}
					player.instanceFPS.layer = 11;
					player.instanceFPS.tag = "enemy";
					player.gpsParachuter.timestamp = Environment.TickCount;
					player.gpsParachuter.pos = pos;
					player.gpsParachuter.velocity = velocity;
					player.gpsParachuter.rot = rot;
					player.parachuteMovement.ActivateNetworkPlayer();
					players["" + id] = player;
				} else {
					if (player.instanceFPS == null) {
						User user = smartFox.UserManager.GetUserById(id);
						player.team = user.GetVariable("type").GetStringValue();
						player.planeType = int.Parse(user.GetVariable("plane").GetStringValue());
						// Switching to walking destroys any parachuter avatar and takes the
						// airplane off the enemy list. The airplane object itself is left for
						// Update's expiry.
						if (player.instanceParachuter!=null) {
							movingAirplane.enemies.Remove(player.instanceParachuter);
							Destroy(player.instanceParachuter);
							player.instanceParachuter = null;
						}
						if (player.instanceAirplane!=null) {
							movingAirplane.enemies.Remove(player.instanceAirplane);
						}
						player.instanceFPS = (GameObject) Instantiate(parachutes[0], pos, rot);
						player.parachuteMovement = player.instanceFPS.GetComponent<ParachuteMovement>();
						player.parachuteMovement.isFPS = true;
						AnimationController ac = player.instanceFPS.GetComponent<AnimationController>();
						ac.enabled = true;
						Destroy(player.parachuteMovement.parachute.gameObject);
						player.clanid = user.GetVariable("clanid").GetIntValue();
						player.clan = player.clanid!=-1?user.GetVariable("clan").GetStringValue():null;
						player.parachuteMovement.SetEnemy(!IsFriend(player.team),player.clan,user.Name,""+id);
						player.friend = IsFriend(player.team);
						Collider[] colliders = player.instanceFPS.GetComponentsInChildren<Collider>();
						foreach (Collider c in colliders) {
							c.gameObject.layer = 11;
							c.gameObject.tag = "enemy";
						}
						player.instanceFPS.layer = 11;
						player.instanceFPS.tag = "enemy";
						player.parachuteMovement.ActivateNetworkPlayer();
					}
					if (carrierId != -1) {
						if (player.instanceFPS.transform.parent != carriers[carrierId].transform) {
							player.instanceFPS.transform.parent = carriers[carrierId].transform;
						}
					} else {
						if (player.instanceFPS.transform.parent != baseGame) {
							player.instanceFPS.transform.parent = baseGame;
						}
					}
					// The top-part rotation is applied immediately, without blending, and only for
					// a State that already existed.
					player.parachuteMovement.toppart.transform.rotation = rot2;
					Data lastData;
					lastData.timestamp= Environment.TickCount;
					lastData.pos = pos;
					lastData.velocity = velocity;
					lastData.rot = rot;
					lastData.torret = Vector3.zero;
					
					player.gpsParachuter = lastData;
				}
			}
		} else if (cmd == "mp") {
			// Parachuter movement; the sample goes into gpsParachuter.
			long timestamp = data.GetLong("t");
			
			if (timestamp > lastPackageTime.GetValueOrDefault(data.GetInt("id"))) {
				lastPackageTime[data.GetInt("id")] = timestamp;
				
				Vector3 pos = new Vector3(data.GetFloat( "x"),data.GetFloat( "y"),data.GetFloat( "z"));
				Quaternion rot = new Quaternion(data.GetFloat( "rx"),data.GetFloat( "ry"),data.GetFloat( "rz"),data.GetFloat( "rw"));
				Vector3 velocity = new Vector3(data.GetFloat( "vx"),data.GetFloat( "vy"),data.GetFloat( "vz"));
				int id = data.GetInt( "id");
				State player = getPlayer("" + id);
				int carrierId = data.ContainsKey("c") ? data.GetInt("c") : -1;
				if (carrierId != -1 && !IsCarrierIndex(carrierId)) return;
				if (carrierId != -1) pos = carriers[carrierId].transform.TransformPoint(pos);
				if (player == null) {
					player = new State();
					User user = smartFox.UserManager.GetUserById(id);
					player.playerName = user.Name;
					player.team = user.GetVariable("type").GetStringValue();
					player.rankid = user.GetVariable("rankid").GetIntValue();
					player.planeType = int.Parse(user.GetVariable("plane").GetStringValue());
					player.instanceParachuter = (GameObject) Instantiate( parachutes[0], pos, rot);
					player.parachuteMovement = player.instanceParachuter.GetComponent<ParachuteMovement>();
					player.clanid = user.GetVariable("clanid").GetIntValue();
					player.clan = player.clanid!=-1?user.GetVariable("clan").GetStringValue():null;
					player.parachuteMovement.SetEnemy(!IsFriend(player.team),player.clan,user.Name,""+id);
					player.friend = IsFriend(player.team);
					player.reset = true;
					if (carrierId != -1) {
						//parented
						player.instanceParachuter.transform.parent = carriers[carrierId].transform;
					} else {
						player.instanceParachuter.transform.parent = baseGame;
					}
					Collider[] colliders = player.instanceParachuter.GetComponentsInChildren<Collider>();
					foreach (Collider c in colliders) {
						c.gameObject.layer = 11;
						c.gameObject.tag = "enemy";
					}
					player.instanceParachuter.layer = 11;
					player.instanceParachuter.tag = "enemy";
					player.gpsParachuter.timestamp = Environment.TickCount;
					player.gpsParachuter.pos = pos;
					player.gpsParachuter.velocity = velocity;
					player.gpsParachuter.rot = rot;
					player.parachuteMovement.ActivateNetworkPlayer();
					players["" + id] = player;
				} else {
					if (player.instanceParachuter == null) {
						User user = smartFox.UserManager.GetUserById(id);
						player.team = user.GetVariable("type").GetStringValue();
						player.planeType = int.Parse(user.GetVariable("plane").GetStringValue());
						// Bailing out takes the airplane off the enemy list, while the airplane
						// object is left to expire.
						if (player.instanceAirplane!=null) {
							movingAirplane.enemies.Remove(player.instanceAirplane);
						}
						player.instanceParachuter = (GameObject) Instantiate(parachutes[0], pos, rot);
						player.parachuteMovement = player.instanceParachuter.GetComponent<ParachuteMovement>();
						player.clanid = user.GetVariable("clanid").GetIntValue();
						player.clan = player.clanid!=-1?user.GetVariable("clan").GetStringValue():null;
						player.parachuteMovement.SetEnemy(!IsFriend(player.team),player.clan,user.Name,""+id);
						player.friend = IsFriend(player.team);
						Collider[] colliders = player.instanceParachuter.GetComponentsInChildren<Collider>();
						foreach (Collider c in colliders) {
							c.gameObject.layer = 11;
							c.gameObject.tag = "enemy";
						}
						player.instanceParachuter.layer = 11;
						player.instanceParachuter.tag = "enemy";
						player.parachuteMovement.ActivateNetworkPlayer();
					}
					if (carrierId != -1) {
						if (player.instanceParachuter.transform.parent != carriers[carrierId].transform) {
							player.instanceParachuter.transform.parent = carriers[carrierId].transform;
						}
					} else {
						if (player.instanceParachuter.transform.parent != baseGame) {
							player.instanceParachuter.transform.parent = baseGame;
						}
					}
					Data lastData;
					lastData.timestamp= Environment.TickCount;
					lastData.pos = pos;
					lastData.velocity = velocity;
					lastData.rot = rot;
					lastData.torret = Vector3.zero;
					
					player.gpsParachuter = lastData;
				}
			}
		} else if (cmd == "mt") {
			long timestamp = data.GetLong("t");
			
			if (timestamp > lastPackageTime.GetValueOrDefault(data.GetInt("id"))) {
				lastPackageTime[data.GetInt("id")] = timestamp;
				
				Vector3 pos = new Vector3(data.GetFloat( "x"),data.GetFloat( "y"),data.GetFloat( "z"));
				Quaternion rot = new Quaternion(data.GetFloat( "rx"),data.GetFloat( "ry"),data.GetFloat( "rz"),data.GetFloat( "rw"));
				// tx becomes the turret's x euler angle and ty its y; z is always 0.
				Vector3 torret = new Vector3(data.GetFloat( "tx"),data.GetFloat( "ty"),0f);
				Vector3 velocity = new Vector3(data.GetFloat( "vx"),data.GetFloat( "vy"),data.GetFloat( "vz"));
				float rotor = data.GetFloat("r");
				
				int id = data.GetInt( "id");
				State player = getPlayer("" + id);
				int carrierId = data.ContainsKey("c") ? data.GetInt("c") : -1;
				if (carrierId != -1 && !IsCarrierIndex(carrierId)) return;
				if (carrierId != -1) pos = carriers[carrierId].transform.TransformPoint(pos);
				if (player == null) {
					player = new State();
					User user = smartFox.UserManager.GetUserById(id);
					player.playerName = user.Name;
					player.team = user.GetVariable("type").GetStringValue();
					player.rankid = user.GetVariable("rankid").GetIntValue();
					player.planeType = int.Parse(user.GetVariable("plane").GetStringValue());
					player.instanceTank = (GameObject) Instantiate( tanks[0], pos, rot);
					// Mass 1000 is set only for a tank created with a new State, not for one
					// rebuilt for an existing State.
					Rigidbody r = player.instanceTank.GetComponent<Rigidbody>();
					if (r != null) {
						r.mass = 1000.0f;
					}
					player.tankEngine = player.instanceTank.GetComponent<TankEngineManager>();
					player.tankEngine.SetRotorSpeed(rotor);
					player.clanid = user.GetVariable("clanid").GetIntValue();
					player.clan = player.clanid!=-1?user.GetVariable("clan").GetStringValue():null;
					player.tankEngine.SetEnemy(!IsFriend(player.team),player.clan,user.Name,""+id);
					player.friend = IsFriend(player.team);
					player.reset = true;
					if (carrierId != -1) {
						//parented
						player.instanceTank.transform.parent = carriers[carrierId].transform;
					} else {
						player.instanceTank.transform.parent = baseGame;
					}
					Collider[] colliders = player.instanceTank.GetComponentsInChildren<Collider>();
					foreach (Collider c in colliders) {
						c.gameObject.layer = 11;
						c.gameObject.tag = "enemy";
					}
					player.instanceTank.layer = 11;
					player.instanceTank.tag = "enemy";
					player.tankEngine.torret.localEulerAngles = torret;
					
					player.gpsTank.timestamp = Environment.TickCount;
					player.gpsTank.pos = pos;
					player.gpsTank.velocity = velocity;
					player.gpsTank.rot = rot;
					player.gpsTank.torret = torret;
					player.tankEngine.FadeEngine();
					players["" + id] = player;
				} else {
					if (player.instanceTank == null) {
						User user = smartFox.UserManager.GetUserById(id);
						player.team = user.GetVariable("type").GetStringValue();
						player.planeType = int.Parse(user.GetVariable("plane").GetStringValue());
						player.instanceTank = (GameObject) Instantiate(tanks[0], pos, rot);
						player.tankEngine = player.instanceTank.GetComponent<TankEngineManager>();
						player.clanid = user.GetVariable("clanid").GetIntValue();
						player.clan = player.clanid!=-1?user.GetVariable("clan").GetStringValue():null;
						player.tankEngine.SetEnemy(!IsFriend(player.team),player.clan,user.Name,""+id);
						player.friend = IsFriend(player.team);
						Collider[] colliders = player.instanceTank.GetComponentsInChildren<Collider>();
						foreach (Collider c in colliders) {
							c.gameObject.layer = 11;
							c.gameObject.tag = "enemy";
						}
						player.instanceTank.layer = 11;
						player.instanceTank.tag = "enemy";
						player.tankEngine.FadeEngine();
					}
					if (carrierId != -1) {
						if (player.instanceTank.transform.parent != carriers[carrierId].transform) {
							player.instanceTank.transform.parent = carriers[carrierId].transform;
						}
					} else {
						if (player.instanceTank.transform.parent != baseGame) {
							player.instanceTank.transform.parent = baseGame;
						}
					}
					// Turret angles and engine speed are applied on arrival, not blended.
					player.tankEngine.torret.localEulerAngles = torret;
					player.tankEngine.SetRotorSpeed(rotor);
					Data lastData;
					lastData.timestamp= Environment.TickCount;
					lastData.pos = pos;
					lastData.velocity = velocity;
					lastData.rot = rot;
					lastData.torret = torret;
			
					player.gpsTank = lastData;
				}
			}
		} else if (cmd == "f") {
			Vector3 dir = new Vector3(data.GetFloat( "dx"),data.GetFloat( "dy"),data.GetFloat( "dz"));
			
			int id = data.GetInt( "id");
			
			State player = getPlayer("" + id);
			if (player != null) {
				// Fires from the soldier or parachuter if the sender has one, otherwise from the
				// airplane; the packet's x/y/z is not read.
				if (player.parachuteMovement != null) {
					player.parachuteMovement.FireBullet(player.parachuteMovement.transform.position,dir);
				} else if (player.propeller != null) {
					player.propeller.FireBullet(player.propeller.transform.position,dir);
				}
			}
		} else if (cmd == "ft") {
			Vector3 dir = new Vector3(data.GetFloat( "dx"),data.GetFloat( "dy"),data.GetFloat( "dz"));
			
			int id = data.GetInt( "id");
			
			State player = getPlayer("" + id);
			if (player != null) {
				if (player.tankEngine != null) {
					// Muzzle point 3 units along the canon's local z axis.
					Vector3 pos = player.tankEngine.canon.TransformPoint(0, 0, 3);
					player.tankEngine.FireBullet(pos,dir,"" + id);
				}
			}
		} else if (cmd == "b") {
			Vector3 pos = new Vector3(data.GetFloat( "x"),data.GetFloat( "y"),data.GetFloat( "z"));
			Vector3 velocity = new Vector3(data.GetFloat("vx"),data.GetFloat("vy"),data.GetFloat("vz"));
			Quaternion rot = new Quaternion( data.GetFloat( "dx"),data.GetFloat( "dy"),data.GetFloat( "dz"),data.GetFloat( "dw"));
			
			int id = data.GetInt( "id");
			// Every "b" spawns a bomb, including one whose id is the local user's.
			GameObject tBomb = (GameObject) Instantiate( bomb, pos, rot);
			BombTrajectory tBombTraj = (BombTrajectory)tBomb.GetComponent(typeof(BombTrajectory));
			tBombTraj.rigidbody.isKinematic = false;
			tBombTraj.rigidbody.velocity = velocity;
			tBombTraj.bombEnabled = true;
			// The bomb keeps the dropper's id as a string.
			tBombTraj.playerId = "" + id;
			SmartFoxManager.Log("dropping bomb from:" + id + " and I am:" + (SmartFoxManager.Connection.MySelf.Id) + " or:" + smartFox.MySelf.Id);
			tBombTraj.ignoreCollision = "enemy";
			// Removed after 15 seconds, whether or not it hit anything.
			Destroy(tBomb, 15);
		} else if (cmd == "maxMission") {
			SmartFoxManager.maxMission = data.GetInt("mission");
		} else if (cmd == "ec") {
			// A who of -1 means no credited bomber, and nothing is shown.
			int p = data.GetInt( "who");
			SmartFoxManager.Log("carrier bombed by:" + p + " I am:" + smartFox.MySelf.Id);
			if (p!=-1) {
				User user = smartFox.UserManager.GetUserById(p);
				ChatWindow.Instance().AddSystemIdentityMessage(user.Name, IsFriend(user.GetVariable("type").GetStringValue()), LanguageScript.getLanguage("CarrierBombedBy"));
			}
			
		} else if (cmd == "eo") {
			// When the local user destroyed the hangar, an achievement is unlocked and their
			// airplane is repaired before the chat line is posted.
			int n = data.GetInt("id");
			SmartFoxManager.Log("hangar bombed by:" + n + " I am:" + smartFox.MySelf.Id);
			if (n != -1) {
				User user = smartFox.UserManager.GetUserById(n);
				if (user.Id == smartFox.MySelf.Id) {
					SmartFoxManager.UnlockAchievement(873852,"First hangar destroyed");	
					SmartFoxManager.Log("bomber repair");
					movingAirplane.RepairAirplane(LanguageScript.getLanguage("Bomber"));
				}
				ChatWindow.Instance().AddSystemIdentityMessage(user.Name, IsFriend(user.GetVariable("type").GetStringValue()), LanguageScript.getLanguage("HangarBombedBy"));
			}
		} else if (cmd == "ac") {
			// Achievements granted by the server are unlocked with the id and text it sends.
			int aid = data.GetInt("aid");
			string smsg = data.GetUtfString("smsg");
			SmartFoxManager.UnlockAchievement(aid,smsg);
			
		} else if (cmd == "e" || cmd == "pe" || cmd == "te") {
			// id is the player who went down, and n is whoever brought them down, or -1. Only "e"
			// explodes an airplane and only "te" explodes a tank; "pe" only reports.
			int id = data.GetInt("id");
			int n = data.GetInt("n");
			State player = getPlayer("" + id);
			SmartFoxManager.Log("because of e");
			if (player != null) {
				if (player.propeller!=null && cmd=="e") {
					player.propeller.Explode();
				} else if (player.tankEngine!=null && cmd=="te") {
					player.tankEngine.Explode();
				}
				if (n != -1) {
					User by = smartFox.UserManager.GetUserById(n);
					if (cmd == "e") {
						// In all-vs-all the killer's "kills" variable is appended in parentheses;
						// otherwise the suffix is empty.
						ChatWindow.Instance().AddSystemDualIdentityMessage(player.playerName, by.Name, IsFriend(player.team), IsFriend(by.GetVariable("type").GetStringValue()), LanguageScript.getLanguage("PilotBroughtDownBy"), (SmartFoxManager.allVsAll == false) ? string.Empty : " (" + by.GetVariable("kills").Value + " kills)");
						if (by.Id == smartFox.MySelf.Id) {
							SmartFoxManager.UnlockAchievement(873832,"First airplane down");
						}
					} else if (cmd == "pe") {
						ChatWindow.Instance().AddSystemDualIdentityMessage(player.playerName, by.Name, IsFriend(player.team), IsFriend(by.GetVariable("type").GetStringValue()), LanguageScript.getLanguage("PilotShotParachuteBy"), (SmartFoxManager.allVsAll == false) ? string.Empty : " (" + by.GetVariable("kills").Value + " kills)");
					} else if (cmd == "te") {
						ChatWindow.Instance().AddSystemDualIdentityMessage(player.playerName, by.Name, IsFriend(player.team), IsFriend(by.GetVariable("type").GetStringValue()), LanguageScript.getLanguage("PilotSDestroyedBy"), (SmartFoxManager.allVsAll == false) ? string.Empty : " (" + by.GetVariable("kills").Value + " kills)");
					}
				} else {
					ChatWindow.Instance().AddSystemMessage(player.playerName + LanguageScript.getLanguage("IsDown"));
				}
			} else {
				SmartFoxManager.Log("it didn't find player to bring down, error?");
			}
		} else if (cmd == "ef") {
			// The local player was hit by user id. power and the optional where go to the main
			// camera's SetScreen, which is looked up once and cached.
			int id = data.GetInt("id");
			float power = data.GetFloat("power");
			string where = null;
			if (data.ContainsKey("where")) {
				where = data.GetUtfString("where");
			}
			if (mycamara == null) {
				mycamara = (SetScreen)Camera.main.GetComponent(typeof(SetScreen));
			}
			User by = smartFox.UserManager.GetUserById(id);
			SmartFoxManager.Log("you were hit by " + by.Name + " in " + where);
			mycamara.gotHit(power,"" + id,by.Name,where);
		} else if (cmd == "bs") {
			int id = data.GetInt("id");
			State player = getPlayer("" + id);
			if (player != null) {
				// A State with both a propeller and a tank engine makes the tank smoke.
				if (player.propeller != null && player.tankEngine == null) {
					player.propeller.BeginSmoke();
				} else if (player.tankEngine != null) {
					player.tankEngine.BeginSmoke();
				}
			} else {
				SmartFoxManager.Log("it didn't find player to begin smoke, error?");	
			}
		} else if (cmd == "ss") {
			int id = data.GetInt("id");
			State player = getPlayer("" + id);
			if (player != null) {
				if (player.propeller != null)
					player.propeller.StopSmoke();
				else {
					SmartFoxManager.Log("ss found instance but no propeller, error?");
					SmartFoxManager.Log("ss player was" + player.playerName + ", error?");
				}
			} else {
				SmartFoxManager.Log("it didn't find player to stop smoke, error?");	
			}
		} else if (cmd == "c") {
			SmartFoxManager.Log("got crash");
			int id = data.GetInt("id");
			State player = getPlayer("" + id);
			if (player != null) {
				if (player.tankEngine != null) {
					// A crash is announced only if the engine's rotor is not 0; the avatar
					// explodes either way.
					if (player.tankEngine.rotor != 0) {
						ChatWindow.Instance().AddSystemMessage(player.playerName + LanguageScript.getLanguage("Crashed"));
					}
					player.tankEngine.Explode();
				} else if (player.propeller != null) {
					if (player.propeller.rotor != 0) {
						ChatWindow.Instance().AddSystemMessage(player.playerName + LanguageScript.getLanguage("Crashed"));
					}
					player.propeller.Explode();
				}
			}
		} else if (cmd == "boughtPoints") {
			if (data.ContainsKey("points")) {
				// Server-reported points are subtracted from the stored bought points.
				SmartFoxManager.boughtPoints -= data.GetInt("points");
			}
		} else if (cmd == "gameBegins") {
			// The value is logged as milliseconds since the game began and moves the cloud
			// generator forward by the same amount.
			int gameBeginsCalled = data.GetInt("gameBegins");
			SmartFoxManager.gameBegins = gameBeginsCalled;
			SmartFoxManager.Log("Server says game began " + gameBeginsCalled + " milliseconds ago.");
			
			GameObject cloudRoot = GameObject.Find("Cloud_Generator");
			if (cloudRoot != null)
			{
				CloudC clouds = cloudRoot.GetComponent<CloudC>();
				clouds.MoveTimeForward(gameBeginsCalled);
			}
			else
			{
				Debug.Log ("Cloud not found");
			}
		} else if (cmd == "info") {
			string msg = data.GetUtfString("msg");
			ChatWindow.Instance().AddPromotionMessage(msg);
		} else if (cmd == "game") {
			string game = data.GetUtfString("game");
			// "a" means team 0 wins; any other value means team 1 wins, and the local player's
			// team picks win or game over.
			if (game == "a") {
				if (SmartFoxManager.getAirplaneTeam(airplayer.indexPlane) == 0) {
					missionManager.MultiplayerWin();
					ChatWindow.Instance().AddSystemMessage(LanguageScript.getLanguage("YouWin"));
				} else {
					missionManager.MultiplayerGameOver();
					ChatWindow.Instance().AddSystemMessage(LanguageScript.getLanguage("YouLose"));
				}
			} else {
				if (SmartFoxManager.getAirplaneTeam(airplayer.indexPlane) == 1) {
					missionManager.MultiplayerWin();
					ChatWindow.Instance().AddSystemMessage(LanguageScript.getLanguage("YouWin"));
				} else {
					missionManager.MultiplayerGameOver();
					ChatWindow.Instance().AddSystemMessage(LanguageScript.getLanguage("YouLose"));
				}
			}
		} else if (cmd == "quit") {
			// The server ends the session: back to the main menu, then disconnect.
			gameManager.DisplayMainMenu();
			SmartFoxManager.Instance.Disconnect();
		} else if (cmd == "re") {
			// Destroys every avatar of the restarting player, and the next movement packet
			// rebuilds the right one. Until m_Immunity ms pass, EnemyFired treats the player as
			// immune if their rank is below 4.
			int id = data.GetInt("id");
			State player = getPlayer("" + id);
			if (player != null) {
				player.propeller = null;
				player.parachuteMovement = null;
				player.tankEngine = null;
				if (player.instanceAirplane!=null) {
					movingAirplane.enemies.Remove(player.instanceAirplane);
					Destroy(player.instanceAirplane);
				}
				if (player.instanceParachuter!=null) {
					movingAirplane.enemies.Remove(player.instanceParachuter);
					Destroy(player.instanceParachuter);
				}
				if (player.instanceFPS!=null) {
					movingAirplane.enemies.Remove(player.instanceFPS);
					Destroy(player.instanceFPS);
				}
				if (player.instanceTank!=null) {
					movingAirplane.enemies.Remove(player.instanceTank);
					Destroy(player.instanceTank);
				}
				player.instanceAirplane = null;
				player.instanceParachuter = null;
				player.instanceFPS = null;
				player.instanceTank = null;
				// For example, TickCount 50000 makes the player immune until 65000.
				player.resettimestamp = Environment.TickCount + m_Immunity;
				player.reset = true;
			}
		} else if (cmd == "msg") {
			ChatWindow.Instance().AddSystemMessage(data.GetUtfString("msg"));
		} else if (cmd == "server") {
			// The new address is stored before disconnecting, so the next connect uses it.
			SmartFoxManager.Instance.ConnectionIP = data.GetUtfString("server");
			ChatWindow.Instance().AddSystemMessage(LanguageScript.getLanguage("ChangingServer"));
			gameManager.DisplayMainMenu();
			SmartFoxManager.Instance.Disconnect();
		} else if (cmd == "reg") {
			Debug.Log ("recibi reg");
			// Leaves trial mode and records the registration, plus the optional subscription key
			// and value, in PlayerPrefs.
			SmartFoxManager.setTrialMode(false, null);
			PlayerPrefs.SetString("dogfightregistration", "yes");
			if (data.ContainsKey("subscription")) {
				PlayerPrefs.SetString(data.GetUtfString("subscription"), data.GetUtfString("value"));
			}
			PlayerPrefs.Save();
		} else if (cmd == "restore") {
			//recheck server subscription info on iap
			SmartFoxManager.Instance.InitPurchases();
			// RestorePurchases runs 15 seconds later, invoked by method name.
			Invoke("RestorePurchases",15);
		}
	}
	public void RestorePurchases() {
		Debug.Log("restoring purchases");
		SmartFoxManager.Instance.RestorePurchases();
	}
	
	/// <summary>
	/// Only an explicit success of false counts as failure. "NF" becomes the localized
	/// account-not-found text, any other error is kept as it is, and the connection is closed.
	/// </summary>
	public void OnLogin(BaseEvent evt) {
		try {
			string error = null;
			if (evt.Params.ContainsKey("success") && !(bool) evt.Params["success"]) {
				error = (string) evt.Params["errorMessage"];
				if (error == "NF") {
					showAlert = LanguageScript.getLanguage("AccountNotFound");
				} else {
					showAlert = error;
				}
				SmartFoxManager.Log("Login failed: " + error);
				smartFox.Disconnect();
				return;
			} else {
				SmartFoxManager.Log("Logged");
			}
		} catch (Exception exc) {
			SmartFoxManager.Log("Exception handling login request: " + exc.Message + " " + exc.StackTrace);
		}
	}
	
	private void OnLogout(BaseEvent evt) {
		SmartFoxManager.Log("nLog out");
		// After logout, no handler in this class stays registered.
		UnregisterSFSSceneCallbacks();
	}
	
	private void OnRoomList(Hashtable roomList) {
		SmartFoxManager.Log("Received roomlist");
		
		UnregisterSFSSceneCallbacks();
	}
	
	private void OnPublicMessage(BaseEvent evt) {
		string message = (string) evt.Params["message"];
		User sender = (User) evt.Params["sender"];
		// The chat line is flagged friendly or not through IsFriend on the sender's type.
		ChatWindow.Instance().AddChatMessage(sender.Name, IsFriend(sender.GetVariable("type").GetStringValue()), message);
		SmartFoxManager.Log("User " + sender.Name + " said: " + message);
	}
	/// <summary>
	/// For game rooms only, creates or resets a State for every other user. Unlike BeginNetwork it
	/// posts no chat lines.
	/// </summary>
	public void OnJoinRoom(BaseEvent evt) {
		Room room = (Room) evt.Params["room"];
		SmartFoxManager.Log("NetworkAirplane: Joining game room");
		if (room.IsGame) {
			
			
			SmartFoxManager.Log("Joining game room " + room.Name);
			foreach (User user in room.UserList) {
				if (smartFox.MySelf.Id != user.Id) {
					SmartFoxManager.Log("On user enter roomid:" + room.Id + " user:" + user.Name + " userid:" + user.Id + " type:" + user.GetVariable("type").Value);
					State state = getPlayer("" + user.Id);
					if (state == null) {
						state = new State();
					}
					state.team = user.GetVariable("type").GetStringValue();
					state.rankid = user.GetVariable("rankid").GetIntValue();
					state.friend = IsFriend(state.team);
					state.playerName = user.Name;
					state.propeller = null;
					state.instanceAirplane = null;
					state.parachuteMovement = null;
					state.instanceParachuter = null;
					state.instanceFPS = null;
					state.tankEngine = null;
					state.instanceTank = null;
					players["" + user.Id] = state;
				}
			}
		}
	}
	public void OnCreateRoomError(BaseEvent evt) {
		string error = (string) evt.Params["errorMessage"];
		SmartFoxManager.Log("Room creation error; the following error occurred: " + error);
	}
	/// <summary>
	/// Resets the joining user's State, dropping references to earlier avatars without destroying
	/// them, and posts a join line.
	/// </summary>
	public void OnUserEnterRoom(BaseEvent evt) {
		User user = (User) evt.Params["user"];
		Room room = (Room) evt.Params["room"];
		SmartFoxManager.Log("On user enter roomid:" + room.Id + " user:" + user.Name + " userid:" + user.Id + " type:" + user.GetVariable("type").Value);
		State state = getPlayer("" + user.Id);
		if (state == null) {
			state = new State();
		}
		state.team = user.GetVariable("type").GetStringValue();
		state.rankid = user.GetVariable("rankid").GetIntValue();
		state.friend = IsFriend(state.team);
		state.playerName = user.Name;
		state.propeller = null;
		state.instanceAirplane = null;
		state.parachuteMovement = null;
		state.instanceParachuter = null;
		state.instanceFPS = null;
		state.tankEngine = null;
		state.instanceTank = null;
		players["" + user.Id] = state;
		ChatWindow.Instance().AddPlayerJoinMessage(user.Name, state.friend, LanguageScript.getLanguage("Joined"));
	}
	
	/// <summary>
	/// Removes the State from players first, then destroys each avatar and takes it off the enemy
	/// list, so HandleEnemyDots stops reporting it.
	/// </summary>
	private void OnUserLeaveRoom(BaseEvent evt) {
		User user = (User) evt.Params["user"];
		Room room = (Room) evt.Params["room"];
		string userIdString = "" + user.Id;
		
		SmartFoxManager.Log("On user leave roomid:" + room.Id + " user:" + user.Name + " userid:" + user.Id);
		State state = getPlayer(userIdString);
		players.Remove(userIdString);
		if (state != null) {
			
			ChatWindow.Instance().AddPlayerLeftMessage(user.Name,state.friend, LanguageScript.getLanguage("Left"));
			state.propeller = null;
			state.parachuteMovement = null;
			state.tankEngine = null;
			if (state.instanceAirplane!=null) {
				movingAirplane.enemies.Remove(state.instanceAirplane);
				Destroy(state.instanceAirplane);
			}
			state.instanceAirplane = null;
			if (state.instanceParachuter!=null) {
				movingAirplane.enemies.Remove(state.instanceParachuter);
				Destroy(state.instanceParachuter);
			}
			state.instanceParachuter = null;
			if (state.instanceFPS!=null) {
				movingAirplane.enemies.Remove(state.instanceFPS);
				Destroy(state.instanceFPS);
			}
			state.instanceFPS = null;
			if (state.instanceTank!=null) {
				movingAirplane.enemies.Remove(state.instanceTank);
				Destroy(state.instanceTank);
			}
			state.instanceTank = null;
		}
		state = null;
	}
	
	/// <summary>
	/// Looks up the "Level" object's LevelBar on first use and caches it.
	/// </summary>
	private LevelBar levelBar {
		get {
			if (level == null) level = GameObject.Find("Level").GetComponent<LevelBar>();
			return level;
		}
	}
	
	/// <summary>
	/// For the local user with a non-empty change list, it picks the send rate from "speed" (true
	/// gives 0.2 s, false 1.0 s). It also copies points and savings into the level bar and
	/// announces a rankid that differs from SmartFoxManager.rankId. For other users only a changed
	/// "rankid" is handled, and it is announced when it differs from the stored one.
	/// </summary>
	public void OnUserVariablesUpdate(BaseEvent evt) {
		
		User user = (User) evt.Params["user"];
		
		ArrayList changedVars = (ArrayList) evt.Params["changedVars"];
		
		if (smartFox.MySelf.Id == user.Id && changedVars != null && changedVars.Count > 0) {
			float newRateMovement = user.GetVariable("speed").GetBoolValue() ? 0.2f : 1.0f;
			if (newRateMovement != movementRate) {
				movementRate = newRateMovement;
				SmartFoxManager.Log("changing speed to: " + movementRate);
			}
			int tempcurrentPoints = user.GetVariable("currentPoints").GetIntValue();
			int tempexperience = user.GetVariable("temppoints").GetIntValue();
			int maxexperience = user.GetVariable("requiredPoints").GetIntValue();
			int tempsavings = user.GetVariable("savings").GetIntValue();
			levelBar.savingsAmount = tempsavings;
			levelBar.currentExperience = tempcurrentPoints;
			levelBar.tempExperience = tempexperience;
			levelBar.maxExperience = maxexperience;
			int temprankid = user.GetVariable("rankid").GetIntValue();
			if (temprankid != SmartFoxManager.rankId) {
				ChatWindow.Instance().AddLevelUpMessage(user.Name, true, temprankid);
				levelBar.rankId = temprankid;
			}
		} else {
			if (changedVars.Contains("rankid")) {
				State state = getPlayer("" + user.Id);
				if (state != null && (user.GetVariable("rankid").GetIntValue() != state.rankid)) {
					state.rankid = user.GetVariable("rankid").GetIntValue();
					ChatWindow.Instance().AddLevelUpMessage(user.Name, true, state.rankid);
				}
			}
		}
	}
	/// <summary>
	/// Each listed variable is handled on its own, so one update can start several modes. zepBegins
	/// and carrierBegins act only while their SmartFoxManager value is still -1, which makes them
	/// trigger once. Dogfight and bomb carriers act only while allVsAll is false.
	/// </summary>
	public void OnRoomVariablesUpdate(BaseEvent evt) {
		Room room = (Room) evt.Params["room"];
		ArrayList changedVars = (ArrayList) evt.Params["changedVars"];
		if (changedVars.Contains("zepBegins") && SmartFoxManager.zepBegins == -1) {
			SmartFoxManager.zepBegins = room.GetVariable("zepBegins").GetIntValue();
			BeginZeppelin();
		}
		
		if (changedVars.Contains("dogfightBegins") && !SmartFoxManager.allVsAll) {
			BeginDogfight(multiplayerScript.spawns);
			if (airplayer != null) {
				// After the spawn list grows, the local plane is moved to a spawn point.
				airplayer.RelocateFromSpawns(rigidbody,false);
			}
			
		}
		if (changedVars.Contains("bombCarriersBegins") && !SmartFoxManager.allVsAll) {
			BeginBombCarriers(multiplayerScript.spawns);
			if (airplayer != null) {
				airplayer.RelocateFromSpawns(rigidbody,false);
			}
			
		}
		if (changedVars.Contains("carrierBegins") && SmartFoxManager.carrierBegins == -1) {
			SmartFoxManager.carrierBegins = room.GetVariable("carrierBegins").GetIntValue();
			BeginCarriers();
		}
		if (changedVars.Contains("carrierLife0")) {
			carriers[0].hitsLeft = (float)SmartFoxManager.room.GetVariable("carrierLife0").GetDoubleValue();
		}
		if (changedVars.Contains("carrierLife1")) {
			carriers[1].hitsLeft = (float)SmartFoxManager.room.GetVariable("carrierLife1").GetDoubleValue();
		}
		
		if (changedVars.Contains("carrier0")) {
			carriers[0].PercentageBar = room.GetVariable("carrier0").GetDoubleValue();
		}
		if (changedVars.Contains("carrier1")) {
			carriers[1].PercentageBar = room.GetVariable("carrier1").GetDoubleValue();
		}
		if (changedVars.Contains("zepFan1")) {
			zeppelin.rotorSmokes[0].hitsLeft = (float)room.GetVariable("zepFan1").GetDoubleValue();
		}
		if (changedVars.Contains("zepFan2")) {
			zeppelin.rotorSmokes[1].hitsLeft = (float)room.GetVariable("zepFan2").GetDoubleValue();
		}
		if (changedVars.Contains("zepLife")) {
			zeppelin.hitsLeft = (float)room.GetVariable("zepLife").GetDoubleValue();
		}
		if (changedVars.Contains("walkEnabled")) {
			BeginWalk();	
		}
		if (changedVars.Contains("tankEnabled")) {
			BeginTank();
		}
		// Each changed name containing "road" recalculates all roads, so two such names
		// recalculate them twice.
		foreach(string s in changedVars) {
			if (s.Contains("road")) { 
				foreach (BreakableRoad r in roads) {
					r.Recalculate();
				}
			}
		}
	}
	/// <summary>
	/// Does nothing before a connection has been taken.
	/// </summary>
	private void UnregisterSFSSceneCallbacks()
	{
		if (smartFox != null)
		{
			smartFox.RemoveEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
			
			smartFox.RemoveEventListener(SFSEvent.LOGIN, OnLogin);
			smartFox.RemoveEventListener(SFSEvent.LOGOUT, OnLogout);
			smartFox.RemoveEventListener(SFSEvent.CONNECTION, OnConnection);
			smartFox.RemoveEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
	
			smartFox.RemoveEventListener(SFSEvent.PUBLIC_MESSAGE, OnPublicMessage);
			smartFox.RemoveEventListener(SFSEvent.DEBUG_MESSAGE, OnDebugMessage);

			smartFox.RemoveEventListener(SFSEvent.ROOM_JOIN, OnJoinRoom);
			smartFox.RemoveEventListener(SFSEvent.ADMIN_MESSAGE, OnAdminMessage);
			smartFox.RemoveEventListener(SFSEvent.MODERATOR_MESSAGE, OnModeratorMessage);
			smartFox.RemoveEventListener(SFSEvent.ROOM_CREATION_ERROR, OnCreateRoomError);
			
			smartFox.RemoveEventListener(SFSEvent.USER_ENTER_ROOM, OnUserEnterRoom);
			smartFox.RemoveEventListener(SFSEvent.USER_EXIT_ROOM, OnUserLeaveRoom);
			smartFox.RemoveEventListener(SFSEvent.USER_VARIABLES_UPDATE, OnUserVariablesUpdate);
			smartFox.RemoveEventListener(SFSEvent.ROOM_VARIABLES_UPDATE, OnRoomVariablesUpdate);
		}
	}
	
	/// <summary>
	/// Needs smartFox set; BeginNetwork and connectMe call it right after unregistering.
	/// </summary>
	private void RegisterSFSSceneCallbacks()
	{
		smartFox.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
		
		smartFox.AddEventListener(SFSEvent.LOGIN, OnLogin);
		smartFox.AddEventListener(SFSEvent.LOGOUT, OnLogout);
		smartFox.AddEventListener(SFSEvent.CONNECTION, OnConnection);
		smartFox.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
		
		smartFox.AddEventListener(SFSEvent.PUBLIC_MESSAGE, OnPublicMessage);
		smartFox.AddEventListener(SFSEvent.DEBUG_MESSAGE, OnDebugMessage);

		smartFox.AddEventListener(SFSEvent.ROOM_JOIN, OnJoinRoom);
		smartFox.AddEventListener(SFSEvent.ADMIN_MESSAGE, OnAdminMessage);
		smartFox.AddEventListener(SFSEvent.MODERATOR_MESSAGE, OnModeratorMessage);
		smartFox.AddEventListener(SFSEvent.ROOM_CREATION_ERROR, OnCreateRoomError);
		
		smartFox.AddEventListener(SFSEvent.USER_ENTER_ROOM, OnUserEnterRoom);
		smartFox.AddEventListener(SFSEvent.USER_EXIT_ROOM, OnUserLeaveRoom);
		smartFox.AddEventListener(SFSEvent.USER_VARIABLES_UPDATE, OnUserVariablesUpdate);
		smartFox.AddEventListener(SFSEvent.ROOM_VARIABLES_UPDATE, OnRoomVariablesUpdate);
	}	
	
	/// <summary>
	/// On success, rebinds smartFox to the current connection; on failure, sets a fixed alert text
	/// and logs the error.
	/// </summary>
	public void OnConnection(BaseEvent evt) {
		bool success = (bool) evt.Params["success"];
		string error = (string) evt.Params["errorMessage"];
		
		if (success) {
			SmartFoxManager.Log("nConnected");
			smartFox = SmartFoxManager.Connection;
		} else {
			showAlert = "Error registering, please try later";
			SmartFoxManager.Log(error); 
		}
	}
	
	/// <summary>
	/// Stops all network work by clearing multiplayer, notifies MissionManager and removes the
	/// handlers; BeginNetwork has to run again to resume.
	/// </summary>
	private void OnConnectionLost(BaseEvent evt) {
		SmartFoxManager.Log("nConnection lost / no connection to server");
		showAlert = LanguageScript.getLanguage("ErrorConnecting"); 
		multiplayer = false;
		missionManager.OnConnectionLost();
		UnregisterSFSSceneCallbacks();
	}
	
	/// <summary>
	/// Disabling the component stops network work and removes the handlers, as a lost connection
	/// does.
	/// </summary>
	void OnDisable() {
		multiplayer = false;
		UnregisterSFSSceneCallbacks();
	}
	
	public void OnAdminMessage(BaseEvent evt) {
		string message = (string) evt.Params["message"];
		SmartFoxManager.Log("Admin said: " + message);
		
		// Admin messages always go to MovingAirplane's notification.
		movingAirplane.DisplayNotification(message);
	}
	public void OnModeratorMessage(BaseEvent evt) {
		string message = (string) evt.Params["message"];
		SmartFoxManager.Log("Moderator said: " + message);
		
		// A leading ":" marks a promotion, so ":abc" shows "abc" in chat; any other text becomes a
		// notification.
		if (message.StartsWith(":")) {
			ChatWindow.Instance().AddPromotionMessage(message.Substring(1));
		} else {
			movingAirplane.DisplayNotification(message);
		}
		
	}
	public void OnDebugMessage(BaseEvent evt) {
		string messageStr = (string) evt.Params["message"];
		SmartFoxManager.Log("n" + "[SFS DEBUG] " + messageStr);
	}
}
