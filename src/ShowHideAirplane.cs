/*
 * Builds and swaps the local player's vehicle model (airplane, tank, parachuter or on-foot figure)
 * as a child of this object, moves the airplane rig to where it should start, and manages the one
 * bomb carried under a plane. Each Init method instantiates a prefab, removes that model's
 * rigidbody, caches its EngineManager in propeller and points the shadow at it. The tank and
 * airplane paths also capture or restore the light source pose. SetLocation and SetLookAt move the
 * airplane while dragging the light and camera along. getSpawnIndex picks a spawn slot from the
 * vehicle index and game mode, and RelocateFromSpawns reuses that slot on respawn.
 */
using UnityEngine;

public class ShowHideAirplane : MonoBehaviour {

	public GameObject parachuterPre;
	public string[] airplayerST;
	public GameObject[] tankplayer;
	public GameObject currentPlane;
	public GameObject bigBombPrefab;
	/// <summary>
	/// The bomb still attached to the current model, or null when none is carried; CreateBomb only
	/// builds a new one while this is null.
	/// </summary>
	private GameObject bigBomb;
	public EngineManager propeller;
	public Transform lightSource;
	public Transform myCamera;
	public Transform airplane;
	public Transform targetTransform;
	
	private NetworkAirplane network;
	public bool display = true;
	/// <summary>
	/// Set by each Init method to the HUD kind that matches the spawned vehicle.
	/// </summary>
	private CustomHudManager.HudTypeEnum hudType;
	public Transform[] spawns;
	/// <summary>
	/// Slot indices into spawns that getSpawnIndex returns in team modes: 0 for the friendly side,
	/// 1 for the enemy side.
	/// </summary>
	private int SpawnFriendAirport = 0;
	
	private int SpawnEnemyAirport = 1;
	public bool bombEnabled = true; //For small airplanes like mossie
	
	/// <summary>
	/// Stays -1 until InitAirplane runs; CreateBomb reads it for the bomb offset and
	/// RelocateFromSpawns reads it for spawn height.
	/// </summary>
	public int indexPlane = -1;
	public int indexTank  = -1;
	
	/// <summary>
	/// Vector3.zero marks "not captured yet": the first tank or airplane Init records the light
	/// pose and later ones restore it, so the value is captured again on any call while the light
	/// sits at the origin.
	/// </summary>
	Vector3 lightPositionOrig = Vector3.zero;
	Quaternion lightRotationOrig = Quaternion.identity;
	
	int spawnNext = -1;
	/// <summary>
	/// Starts at -1, so RelocateFromSpawns with allowRandom false needs InitAirplane or an earlier
	/// random relocate to have set it before it indexes spawns.
	/// </summary>
	int currentSpawnPoint =-1;	// so it stays the same if we die, respawn, but still relocate
	
	/// <summary>
	/// Only acts when connected online; it finds the NetworkAirplane on the object named "airplane"
	/// once and caches it, because DropBomb reports every drop through it.
	/// </summary>
	public void InitBomb() {
		
		if (SmartFoxManager.IsInitialized() && SmartFoxManager.Connection.IsConnected) {
			if (network == null) {
				network = (NetworkAirplane) GameObject.Find("airplane").GetComponent(typeof(NetworkAirplane));
			}
		
			CreateBomb();	
		}
	}
	
	/// <summary>
	/// Keeps at most one bomb: it does nothing while a bomb is attached or when bombEnabled is
	/// false.
	/// </summary>
	private void CreateBomb() {
		if (bigBomb == null && bombEnabled) {
			Quaternion planeRot = transform.rotation;
			
			float addy =0;
			if (indexPlane == 2) // mossie
				addy = 0.3f;
			// The pose given here is temporary; the local rotation and position set after
			// parenting decide where the bomb hangs.
			bigBomb = (GameObject)Instantiate(bigBombPrefab,transform.position,Quaternion.Euler(270.756f + 15 + planeRot.x,planeRot.y,-180 + planeRot.z));
			// Parenting to this object first makes the local pose relative to the rig; assigning
			// the parent again to the model keeps that world pose while the bomb then moves with
			// the model.
			bigBomb.transform.parent = transform;
			bigBomb.transform.localRotation = Quaternion.Euler(270.756f + 15,180,-180);
			// For index 2 the local y becomes -0.1200539 + 0.3 = 0.1799461; all other planes use
			// -0.1200539.
			bigBomb.transform.localPosition = new Vector3(-9.022757e-07f,-.1200539f + addy,0.6065674f);
			bigBomb.transform.parent = currentPlane.transform;
		}
	}
	/// <summary>
	/// Re-arms after a drop, online only; unlike InitBomb it does not look up network, so it relies
	/// on InitBomb having done so earlier.
	/// </summary>
	public void Reload() {
		if (SmartFoxManager.IsInitialized() && SmartFoxManager.Connection.IsConnected) {
			CreateBomb();
		}
	}
	/// <summary>
	/// Destroys only the bomb still attached; a dropped bomb is no longer referenced here.
	/// </summary>
	public void RemoveBomb() {
		if (bigBomb!=null) {
			Destroy(bigBomb);
			bigBomb = null;
		}
	}
	/// <summary>
	/// Turns the attached bomb into a free physics body with the given velocity and hands the
	/// player camera to its trajectory. It then sends position, rotation and velocity through
	/// network. Clearing bigBomb afterwards means RemoveBomb and DisplayAirplane no longer touch
	/// it, and Reload can build the next one.
	/// </summary>
	public void DropBomb(BombCamera bombCamera,Vector3 velocity) {
		if (bigBomb!=null) {
			bigBomb.SetActiveRecursively(true);
			BombTrajectory bombTrajectory = bigBomb.GetComponent<BombTrajectory>();
			bigBomb.rigidbody.isKinematic = false;
			bigBomb.rigidbody.velocity = velocity;
			bombTrajectory.bombEnabled = true;
			bombTrajectory.ResetBomb(bombCamera); // assigns player camera as bombview
			network.Bomb(bigBomb.transform.position,bigBomb.transform.rotation,velocity);
			bigBomb = null;
		}
	}
	/// <summary>
	/// Takes the rotation as Euler degrees. The light and camera are parented to the airplane
	/// during the move so they travel with it and keep their offsets. Their old parents are then
	/// restored, and the light and camera keep their new world poses.
	/// </summary>
	void SetLocation(float posx, float posy, float posz,float rotx, float roty, float rotz) {
		Transform lightParent = lightSource.parent;
		Transform cameraParent = myCamera.parent;
		lightSource.parent = airplane;
		myCamera.parent = airplane;
		airplane.position = new Vector3(posx,posy,posz);
		airplane.rotation = Quaternion.Euler(rotx,roty,rotz);
		
		Debug.Log("airplane position:" + airplane.position + "airplane rotation" + airplane.eulerAngles+ " local:" + airplane.localEulerAngles);
		lightSource.parent = lightParent;
		myCamera.parent = cameraParent;
	}
	/// <summary>
	/// Uses the same temporary reparenting as SetLocation, so the light and camera turn with the
	/// airplane.
	/// </summary>
	void SetLookAt(Vector3 lookAt)
	{
		Transform lightParent = lightSource.parent;
		Transform cameraParent = myCamera.parent;
		lightSource.parent = airplane;
		myCamera.parent = airplane;
		airplane.LookAt(lookAt);
		lightSource.parent = lightParent;
		myCamera.parent = cameraParent;
	}
	
	/// <summary>
	/// Spawns the parachuter prefab at targetTransform, puts the root and every renderer's object
	/// on the "myself" layer and turns off collisions inside that layer, so the model's parts
	/// ignore each other.
	/// </summary>
	public void InitParachuter() {
		hudType = CustomHudManager.HudTypeEnum.parachuterHud;
		bigBomb = null;
		currentPlane = (GameObject) Instantiate(parachuterPre,targetTransform.position ,targetTransform.rotation);
		Destroy(currentPlane.rigidbody);
		Renderer[] list = currentPlane.GetComponentsInChildren<Renderer>();
		foreach (var child in list)
		{
			child.gameObject.layer = LayerMask.NameToLayer("myself");
		}
		currentPlane.layer = LayerMask.NameToLayer ("myself");
		currentPlane.transform.parent = transform;
		Physics.IgnoreLayerCollision(currentPlane.layer, currentPlane.layer);
		
		propeller =  (EngineManager) currentPlane.GetComponent(typeof(EngineManager));
		ActivateShadow();
	}
	/// <summary>
	/// Same setup as InitParachuter, but the model is placed at this object's position, while its
	/// rotation still comes from targetTransform.
	/// </summary>
	public void InitFPS() {
		hudType = CustomHudManager.HudTypeEnum.fpsHud;
		bigBomb = null;
		currentPlane = (GameObject) Instantiate(parachuterPre,transform.position ,targetTransform.rotation);
		Destroy(currentPlane.rigidbody);
		Renderer[] list = currentPlane.GetComponentsInChildren<Renderer>();
		foreach (var child in list)
		{
			child.gameObject.layer = LayerMask.NameToLayer("myself");
		}
		currentPlane.layer = LayerMask.NameToLayer ("myself");
		currentPlane.transform.parent = transform;
		Physics.IgnoreLayerCollision(currentPlane.layer, currentPlane.layer);
		
		propeller =  (EngineManager) currentPlane.GetComponent(typeof(EngineManager));
		ActivateShadow();
	}
	
	
	
	/// <summary>
	/// The ray starts 4 units above the airplane and reaches 50 units down on layer 8 only. On a
	/// hit the tank uses the hit point and surface normal; otherwise it keeps the airplane position
	/// and a straight-up normal.
	/// </summary>
	public EngineManager InitTank(int index) {
		hudType = CustomHudManager.HudTypeEnum.tankHud;
		bigBomb = null;
		SetScreen setScreen = (SetScreen) GameObject.Find("Main Camera").GetComponent(typeof(SetScreen));
		bool dualGun = false;
		
		
		Vector3 posTank = airplane.position;
		Vector3 groundNormal = Vector3.up;
		RaycastHit hit;
		if (Physics.Raycast(airplane.position+Vector3.up * 4, Vector3.down, out hit, 50,1 << 8)) {
			posTank = hit.point;
			groundNormal = hit.normal;
		}

		// Places the rig 1 unit above the ground point and keeps its current Euler angles.
		SetLocation(posTank.x,posTank.y+1,posTank.z,airplane.rotation.eulerAngles.x,airplane.rotation.eulerAngles.y,airplane.rotation.eulerAngles.z);
		// Cross(right, normal) gives a heading that lies in the ground plane: on flat ground,
		// right (1,0,0) and normal (0,1,0) give (0,0,1), so the heading is unchanged, while on a
		// slope the nose tilts to follow it.
		SetLookAt(airplane.position + Vector3.Cross(airplane.right, groundNormal));
		
		Quaternion planeRot = transform.rotation;
		 
		currentPlane = (GameObject) Instantiate(tankplayer[index],new Vector3(transform.position.x,transform.position.y,transform.position.z),Quaternion.Euler(planeRot.x, -90 + planeRot.y, planeRot.z));
		
		Destroy(currentPlane.rigidbody);
		Renderer[] list = currentPlane.GetComponentsInChildren<Renderer>();
		foreach (var child in list)
		{
			child.gameObject.layer = LayerMask.NameToLayer("myself");
		}
		currentPlane.layer = LayerMask.NameToLayer ("myself");
		currentPlane.transform.parent = transform;
		Physics.IgnoreLayerCollision(currentPlane.layer, currentPlane.layer);
		setScreen.maxDistance =7;
		// These local values replace the pose given to Instantiate, so the tank sits at a fixed
		// offset under the rig.
		currentPlane.transform.localPosition = new Vector3(0,-.4064059f,-1.5f);
		currentPlane.transform.localRotation = Quaternion.Euler(0,-90,0);
		
		
		indexTank = index;
		propeller =  (EngineManager) currentPlane.GetComponent(typeof(EngineManager));
		// Tanks always get dualGun false.
		propeller.dualGun = dualGun;
		if (lightPositionOrig == Vector3.zero) {
			lightRotationOrig = lightSource.rotation;
			lightPositionOrig = lightSource.position;
		
			// The camera offset is taken only on the first capture, measured from the light to the
			// new model.
			setScreen.myOffset = lightSource.position - currentPlane.transform.position;
		} else {
			lightSource.rotation = lightRotationOrig;
			lightSource.position = lightPositionOrig;
		}
		
		ActivateShadow();
		return propeller;
	}
	
	/// <summary>
	/// In allVsAll mode any spawn may come back. spawnNext is private and stays -1, so every call
	/// reseeds Random from the current millisecond. With bombCarriers and more than three spawns,
	/// indices 0,3,4,7,8 go to slot 3 and all others to slot 2. Otherwise those five indices go to
	/// the friendly slot, index 1 goes to the enemy slot online and the friendly slot offline, and
	/// all remaining indices go to the enemy slot; for example, index 5 gives 1.
	/// </summary>
	int getSpawnIndex(int index) {
		if (SmartFoxManager.allVsAll) {
			
			if (spawnNext == -1) {
				Random.seed=System.DateTime.Now.Millisecond;
				
			}
			return Random.Range(0,spawns.Length);
		}
		
		if (SmartFoxManager.bombCarriers && spawns.Length > 3) {  // third spawn for bomb carriers/blenheims (spawn0 = axis only, spawn1 = allied only, spawn2 = bombers, spawn3 = allied fighters
			if (index == 0 || index == 3 || index == 4 || index == 7 ||index == 8) {
				return 3;
			}
			return 2;
		}
		if (index == 0 || index == 3 || index == 4 || index == 7 || index == 8) {
			return SpawnFriendAirport;
		} 
		
		if (index == 1) {
			if (SmartFoxManager.IsInitialized() && SmartFoxManager.Connection.IsConnected) {
				return SpawnEnemyAirport;
			} else {
				return SpawnFriendAirport;   // offline
			}
		}
		
		
		return SpawnEnemyAirport;
		
	}
	/// <summary>
	/// Loads the prefab named "pre" followed by the given name from the asset bundle, and returns
	/// null when no bundle is loaded.
	/// </summary>
	private GameObject LoadPlane(string name) {
		if (SmartFoxManager.assets!=null) {
			return (GameObject) SmartFoxManager.assets.Load("pre"+name);
		}
		return null;
	}
	
	
	/// <summary>
	/// With allowRandom the spawn slot is picked again; without it the stored slot is reused.
	/// Position and rotation go through the rigidbody, and only the spawn's yaw is kept. Index 6 is
	/// raised 0.5, matching InitAirplane.
	/// </summary>
	public void RelocateFromSpawns(Rigidbody rb,bool allowRandom) {
		SmartFoxManager.Log("relocating from spawns");
		if (allowRandom) {
			currentSpawnPoint =	getSpawnIndex(indexPlane);
		}
		
		Transform spawn = spawns[currentSpawnPoint];
		if (indexPlane == 5 || indexPlane == 9 || indexPlane == 2 || indexPlane == 6) {
			if (indexPlane == 6) {
				rb.MovePosition(spawn.position + Vector3.up * 0.5f);
			} else {
				rb.MovePosition(spawn.position);
			}
			rb.MoveRotation(Quaternion.Euler( 0, spawn.eulerAngles.y, 0 ));
		} else {
			rb.MovePosition(spawn.position);
			rb.MoveRotation(Quaternion.Euler( 0, spawn.eulerAngles.y, 0 ));
		}
	}
	
	/// <summary>
	/// Picks a spawn, moves the rig there, and instantiates airplayerST[index] from the bundle as a
	/// child with a local pitch of 344.2439 (that is, -15.7561) degrees. The rig is pitched the
	/// same way for indices 0,1,3,4,7,8 and kept level for 2,5,6,9. dualGun is true for index 1
	/// online and for 3,4,5,7,8,9.
	/// </summary>
	public EngineManager InitAirplane(int index) {
		hudType = CustomHudManager.HudTypeEnum.airplaneHud;
		SetScreen setScreen = (SetScreen) GameObject.Find("Main Camera").GetComponent(typeof(SetScreen));
		bool dualGun = false;
		
		indexPlane = index;
		
		currentSpawnPoint =	getSpawnIndex(index);
		int spawn=currentSpawnPoint;
		
		
		Quaternion planeRot = transform.rotation;
	
		if (index == 0) {
			SetLocation(spawns[spawn].position.x,spawns[spawn].position.y,spawns[spawn].position.z, 344.2439f, spawns[spawn].eulerAngles.y,0);
			currentPlane = (GameObject) Instantiate(LoadPlane(airplayerST[index]),transform.position,Quaternion.Euler(344.2439f + planeRot.x, 0,0));
			setScreen.maxDistance =5;
		
			currentPlane.transform.parent = transform;
			currentPlane.transform.localRotation = Quaternion.Euler(344.2439f,0,0);
		
		} else if (index == 1) {
			if (SmartFoxManager.IsInitialized() && SmartFoxManager.Connection.IsConnected) {  // online play
				
				SetLocation(spawns[spawn].position.x,spawns[spawn].position.y,spawns[spawn].position.z, 344.2439f, spawns[spawn].eulerAngles.y,0);
				
				// Online index 1 uses a local pitch of 344.5 instead of 344.2439.
				currentPlane = (GameObject) Instantiate(LoadPlane(airplayerST[index]),transform.position,Quaternion.Euler(344.5f + planeRot.x, 0, 0 + planeRot.z));
				currentPlane.transform.parent = transform;
				currentPlane.transform.localRotation = Quaternion.Euler(344.5f,0,0);
				setScreen.maxDistance =5;
				dualGun = true;
			
			} else { // demo play
			
				SetLocation(spawns[spawn].position.x,spawns[spawn].position.y,spawns[spawn].position.z, 344.2439f, spawns[spawn].eulerAngles.y,0);
				currentPlane = (GameObject) Instantiate(LoadPlane(airplayerST[index]),transform.position,Quaternion.Euler(344.2439f + planeRot.x, 0, 0 + planeRot.z));
				currentPlane.transform.parent = transform;
				currentPlane.transform.localRotation = Quaternion.Euler(344.2439f,0,0);
				setScreen.maxDistance =5;
			}
		} else if (index == 5) {
			SetLocation(spawns[spawn].position.x,spawns[spawn].position.y,spawns[spawn].position.z, 0, spawns[spawn].eulerAngles.y,0);
			currentPlane = (GameObject) Instantiate(LoadPlane(airplayerST[index]),transform.position,Quaternion.Euler(344.2439f + planeRot.x,0,0 + planeRot.z));
			currentPlane.transform.parent = transform;
			currentPlane.transform.localRotation = Quaternion.Euler(344.2439f,0,0);
			setScreen.maxDistance =5;
			dualGun = true;
		} else if (index == 9) {
			SetLocation(spawns[spawn].position.x,spawns[spawn].position.y,spawns[spawn].position.z, 0, spawns[spawn].eulerAngles.y,0);
			currentPlane = (GameObject) Instantiate(LoadPlane(airplayerST[index]),transform.position,Quaternion.Euler(344.2439f + planeRot.x,0,0 + planeRot.z));
			currentPlane.transform.parent = transform;
			currentPlane.transform.localRotation = Quaternion.Euler(344.2439f,0,0);
			setScreen.maxDistance =5;
			dualGun = true;
			// For rank 31 the texture swap is delayed one second through Invoke.
			if (SmartFoxManager.rankId == 31) {
				Invoke("ChangeTexture",1);
			}
		} else if (index == 2) {
			SetLocation(spawns[spawn].position.x,spawns[spawn].position.y,spawns[spawn].position.z, 0, spawns[spawn].eulerAngles.y,0);
			currentPlane = (GameObject) Instantiate(LoadPlane(airplayerST[index]),transform.position,Quaternion.Euler(344.2439f + planeRot.x,0,0 + planeRot.z));
			currentPlane.transform.parent = transform;
			currentPlane.transform.localRotation = Quaternion.Euler(344.2439f,0,0);
			
			setScreen.maxDistance =5;
		} else if (index == 6) {
			// Index 6 starts 0.5 above its spawn point, the same lift RelocateFromSpawns applies.
			SetLocation(spawns[spawn].position.x,spawns[spawn].position.y+.5f,spawns[spawn].position.z, 0, spawns[spawn].eulerAngles.y,0);
			currentPlane = (GameObject) Instantiate(LoadPlane(airplayerST[index]),transform.position,Quaternion.Euler(344.2439f + planeRot.x,0,0));
			currentPlane.transform.parent = transform;
			currentPlane.transform.localRotation = Quaternion.Euler(344.2439f,0,0);
			
			setScreen.maxDistance =5;
		} else if (index == 3) {
			SetLocation(spawns[spawn].position.x,spawns[spawn].position.y,spawns[spawn].position.z, 344.2439f, spawns[spawn].eulerAngles.y,0);
			currentPlane = (GameObject) Instantiate(LoadPlane(airplayerST[index]),transform.position,Quaternion.Euler(344.2439f + planeRot.x,0,0 + planeRot.z));
			currentPlane.transform.parent = transform;
			currentPlane.transform.localRotation = Quaternion.Euler(344.2439f,0,0);
			
			setScreen.maxDistance =5;
			dualGun = true;
		} else if (index == 4) {
			SetLocation(spawns[spawn].position.x,spawns[spawn].position.y,spawns[spawn].position.z, 344.2439f, spawns[spawn].eulerAngles.y,0);
			currentPlane = (GameObject) Instantiate(LoadPlane(airplayerST[index]),transform.position,Quaternion.Euler(344.2439f + planeRot.x,0,0 + planeRot.z));
			currentPlane.transform.parent = transform;
			currentPlane.transform.localRotation = Quaternion.Euler(344.2439f,0,0);
			
			setScreen.maxDistance =5;
			dualGun = true;
		} else if (index == 7) {
			SetLocation(spawns[spawn].position.x,spawns[spawn].position.y,spawns[spawn].position.z, 344.2439f, spawns[spawn].eulerAngles.y,0);
			currentPlane = (GameObject) Instantiate(LoadPlane(airplayerST[index]),transform.position,Quaternion.Euler(344.2439f + planeRot.x,0,0 + planeRot.z));
			currentPlane.transform.parent = transform;
			currentPlane.transform.localRotation = Quaternion.Euler(344.2439f,0,0);
			
			setScreen.maxDistance =5;
			dualGun = true;
		} else if (index == 8) {
			SetLocation(spawns[spawn].position.x,spawns[spawn].position.y,spawns[spawn].position.z, 344.2439f, spawns[spawn].eulerAngles.y,0);
			currentPlane = (GameObject) Instantiate(LoadPlane(airplayerST[index]),transform.position,Quaternion.Euler(344.2439f + planeRot.x,0,0 + planeRot.z));
			currentPlane.transform.parent = transform;
			currentPlane.transform.localRotation = Quaternion.Euler(344.2439f,0,0);	
			
			setScreen.maxDistance =5;
			dualGun = true;
		}
		
		
		// The model's own rigidbody is removed, as in the other Init methods.
		Destroy(currentPlane.rigidbody);
		
		indexPlane = index;
		// indexPlane must be set first because CreateBomb reads it for the bomb offset; bigBomb is
		// not cleared here, so a bomb still attached stops a new one from being built.
		InitBomb();
		indexPlane = index;
		
		
		propeller =  (EngineManager) currentPlane.GetComponent(typeof(EngineManager));
		propeller.dualGun = dualGun;
		
		if (lightPositionOrig == Vector3.zero) {
			lightRotationOrig = lightSource.rotation;
			lightPositionOrig = lightSource.position;
		
			setScreen.myOffset = lightSource.position - currentPlane.transform.position;
		} else {
			lightSource.rotation = lightRotationOrig;
			lightSource.position = lightPositionOrig;
		}
		
		ActivateShadow();
		return propeller;
	}
	
	/// <summary>
	/// Runs after the delay, so it checks the rank again and confirms the model and its
	/// PropellerManager still exist.
	/// </summary>
	public void ChangeTexture()
	{
		if(SmartFoxManager.rankId == 31 && currentPlane != null && currentPlane.GetComponent<PropellerManager>() != null)
			currentPlane.GetComponent<PropellerManager>().ChangeTexture();
	}
	
	/// <summary>
	/// Only acts when the projector shadow is on; if "LightSource" or its CharacterShadow is
	/// missing, nothing happens, and otherwise the shadow follows the current model.
	/// </summary>
	private void ActivateShadow() {
		if (SmartFoxManager.Instance.displayProjector) {
			GameObject light = GameObject.Find("LightSource");
			if (light != null) {
				CharacterShadow shadow = (CharacterShadow) light.GetComponent(typeof(CharacterShadow));
				if (shadow != null) {
					shadow.target = currentPlane;
					shadow.enabled = true;
				}
			}
		}
	}
	
	/// <summary>
	/// Stores the flag, forwards it to the engine and shows or hides the attached bomb; bombs
	/// already dropped are not affected because bigBomb no longer refers to them.
	/// </summary>
	public void DisplayAirplane(bool show) {
		display = show;
		if (propeller!=null) propeller.DisplayAirplane(show);
		if (bigBomb!=null) bigBomb.SetActiveRecursively(show);
		ActivateShadow();
	}
	
	
}
