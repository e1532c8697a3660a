// The "BaseScene" scene: the world every game is played in (terrain, airports, the player's
// airplane, camera and HUD), with the objects and public fields the scripts look up.
using UnityEngine;

/// <summary>
/// Builds the "BaseScene" world as one object tree under a root named "BaseGame" and fills in the
/// public fields that the game scripts read. Load is the entry point, and each private helper adds
/// one kind of object to the tree.
/// </summary>
public static class BaseScene {
	/// <summary>
	/// Centre of team a's airport. The friendly spawn, the cloud generator, the light and the road
	/// are all placed relative to this point, and the main camera starts near it.
	/// </summary>
	public static readonly Vector3 FriendRunway = new Vector3(0, 0, -5000);
	/// <summary>
	/// Centre of team b's airport. The enemy spawn sits 300 m behind it along -z, at z -2800.
	/// </summary>
	public static readonly Vector3 EnemyRunway = new Vector3(-1500, 0, -2500);
	/// <summary>
	/// Layer number given to the terrain tiles, the runway strips, the water and the carrier hulls.
	/// </summary>
	public const int Ground = 8;

	/// <summary>
	/// Creates an object at position with a box collider of size centred on it. Build.Obj applies
	/// no scale, so the size is in world metres.
	/// </summary>
	public static GameObject Box (string name, GameObject parent, Vector3 position, Vector3 size) {
		GameObject g = Build.Obj(name, parent, position);
		g.AddComponent<BoxCollider>().size = size;
		return g;
	}

	/// <summary>
	/// Creates a GUITexture object whose texture is 1 by 1 and carries the given texture name.
	/// </summary>
	private static GameObject Image (string name, GameObject parent, string texture) {
		GameObject g = Build.Obj(name, parent);
		g.AddComponent<GUITexture>().texture = new Texture2D(1, 1) { name = texture };
		return g;
	}

	/// <summary>
	/// Creates a PackedSprite of the given width and height on a new child of parent.
	/// </summary>
	private static PackedSprite Sprite (string name, GameObject parent, float width, float height) {
		PackedSprite s = Build.Obj(name, parent).AddComponent<PackedSprite>();
		s.width = width;
		s.height = height;
		return s;
	}

	/// <summary>
	/// Creates a Joystick on a new child of parent with its touchZone set to zone. The zones used
	/// below are 160 by 160 and start at x 0 for left sticks or x 320 for right sticks.
	/// </summary>
	private static Joystick Stick (string name, GameObject parent, Rect zone) {
		Joystick j = Build.Obj(name, parent).AddComponent<Joystick>();
		j.touchZone = zone;
		return j;
	}

	// An airport: its runway on the ground layer (wheels and rays meet it, its edge stops nothing)
	// and three hangars named as the game room's variables name them (prefix "hf" for team a, "he" for team b).
	public static GameObject Airport (string name, GameObject parent, Vector3 runway, string runwayName, string hangars) {
		// The airport object gets only the three hangars as children, because the strip is
		// parented to parent instead. This lets Load walk airport.transform and find exactly the
		// hangars.
		GameObject airport = Build.Obj(name, parent, runway);
		// The strip is 40 m wide, 800 m long and 0.1 m thick. It is raised by 0.05 m so that its
		// bottom sits at the runway's y and its top 0.1 m above it. For the friendly airport it
		// spans z -5400 to -4600.
		GameObject strip = Box(runwayName, parent, runway + new Vector3(0, 0.05f, 0), new Vector3(40, 0.1f, 800));
		strip.collider.isTrigger = true;
		strip.layer = Ground;
		for (int i = 0; i < 3; i++) {
			// Names become prefix plus index: hf0, hf1 and hf2, or he0, he1 and he2. Each hangar
			// sits 60 m along x from the runway centre, at z offsets -200, -100 and 0. It is
			// raised 5 m so that its 10 m high box stands on the runway's level.
			GameObject hangar = Box(hangars + i, airport, runway + new Vector3(60, 5, -200 + i * 100), new Vector3(30, 10, 40));
			// Each HangarCollider gets an empty child named "model" as its model.
			hangar.AddComponent<HangarCollider>().model = Build.Obj("model", hangar);
		}
		return airport;
	}

	// A carrier of the carrier games: its deck on the ground layer, where the airplane can land.
	private static CarrierMultiplayerMove Carrier (string name, GameObject root, int index, float side) {
		// With side -1 the carrier sits at x -2700, and with side 1 at x -300. Both sit at z
		// -4000. A y of 3 makes the 6 m high hull span y 0 to 6.
		Vector3 at = new Vector3(-1500 + side * 1200, 3, -4000);
		GameObject g = Box(name, root, at, new Vector3(30, 6, 200));
		g.layer = Ground;
		CarrierMultiplayerMove carrier = g.AddComponent<CarrierMultiplayerMove>();
		// Path point A is the start and point B lies 1500 m ahead along +z. Both are children of
		// root, not of the carrier, so moving the carrier does not move them.
		carrier.path = new Transform[] { Build.Obj(name + "A", root, at).transform, Build.Obj(name + "B", root, at + new Vector3(0, 0, 1500)).transform };
		carrier.icon = Image(name + "Icon", g, "carrierIcon");
		carrier.healthBar = Build.Obj("bar", g).transform;
		// The "parenting" trigger is centred at y 9 and is 10 m high, spanning y 4 to 14 over the
		// deck top at y 6. carrierIndex is 0 for the left carrier and 1 for the right, which
		// matches their order in moving.carriers.
		GameObject deck = Build.Obj("parenting", g, at + new Vector3(0, 6, 0));
		deck.AddComponent<BoxCollider>().size = new Vector3(30, 10, 200);
		deck.collider.isTrigger = true;
		deck.AddComponent<CarrierMultiplayerParenting>().carrierIndex = index;
		// The hull, icon, health bar and deck trigger all start inactive. The path points live
		// under root and stay active.
		Build.Inactive(g);
		return carrier;
	}

	// A road of the multiplayer map that can be broken.
	private static BreakableRoad Road (string name, GameObject root, Vector3 at) {
		// A road starts with its "intact" child active and its "broken" child inactive.
		BreakableRoad road = Build.Obj(name, root, at).AddComponent<BreakableRoad>();
		road.road = Build.Obj("intact", road.gameObject);
		road.broken = Build.Inactive(Build.Obj("broken", road.gameObject));
		return road;
	}

	/// <summary>
	/// Fields are wired after the objects exist. The order of creation matters where the camera
	/// must come before the airplane.
	/// </summary>
	public static void Load () {
		GameObject root = Build.Obj("BaseGame", null);

		// Four tiles of ground, the map's area (x -5213..2220, z -6584..849) and a margin around it;
		// they overlap by 100 m, so a body is never pushed sideways off one tile's edge into a seam.
		GameObject[] terrains = new GameObject[4];
		for (int i = 0; i < 4; i++) {
			// The tile centres work out as follows: i 0 is (2500, -5, 1100), i 1 is (-5500, -5,
			// 1100), i 2 is (2500, -5, -6900) and i 3 is (-5500, -5, -6900). Each tile is 8100 m
			// wide, so in x the ranges -1550..6550 and -9550..-1450 share 100 m. The tiles are 10
			// m thick, which puts their top at y 0.
			Vector3 at = new Vector3(-1500 + (i % 2 == 0 ? 4000 : -4000), -5, -2900 + (i / 2 == 0 ? 4000 : -4000));
			terrains[i] = Box("terrain" + (i + 1), root, at, new Vector3(8100, 10, 8100));
			terrains[i].tag = "terrain";
			terrains[i].layer = Ground;
			terrains[i].AddComponent<MeshRenderer>();
		}
		// The water's top lies at y 0.1, just above the ground surface at y 0. Like the strip, it
		// is a trigger on the ground layer.
		GameObject water = Box("water", root, new Vector3(600, -4.9f, -5600), new Vector3(400, 10, 400));
		water.collider.isTrigger = true;
		water.layer = Ground;
		// waterTerrain starts inactive and is handed to SetScreen below.
		GameObject waterTerrain = Build.Inactive(Build.Obj("waterTerrain", root));
		GameObject airport = Airport("airport", root, FriendRunway, "takeoff", "hf");
		GameObject airportEnemy = Airport("airportenemy", root, EnemyRunway, "takeoffenemy", "he");
		GameObject waypoints = Build.Obj("hangarsWaypoint", root);
		// The loop visits only the airport's children, which are its three hangars. It puts one
		// waypoint 40 m above each.
		foreach (Transform hangar in airport.transform) {
			Build.Obj("waypoint", waypoints, hangar.position + Vector3.up * 40);
		}
		// Index 0 is the friendly spawn and index 1 the enemy spawn, each 1.2 m up and 300 m
		// behind its runway centre. The friendly spawn at z -5300 falls inside the strip's z
		// -5400..-4600.
		Transform[] spawns = {
			Build.Obj("spawnFriend", root, FriendRunway + new Vector3(0, 1.2f, -300)).transform,
			Build.Obj("spawnEnemy", root, EnemyRunway + new Vector3(0, 1.2f, -300)).transform
		};

		// The cloud generator sits 400 m above the friendly runway, with one child each for sun,
		// rain and snow clouds.
		GameObject cloudObject = Build.Obj("Cloud_Generator", root, FriendRunway + new Vector3(0, 400, 0));
		CloudC clouds = cloudObject.AddComponent<CloudC>();
		clouds.sunClouds = Build.Obj("sunClouds", cloudObject);
		clouds.rainClouds = Build.Obj("rainClouds", cloudObject);
		clouds.snowClouds = Build.Obj("snowClouds", cloudObject);
		GameObject light = Build.Obj("LightSource", root, FriendRunway + new Vector3(0, 100, 0));
		light.AddComponent<Light>();
		light.AddComponent<CharacterShadow>();
		GameObject trees = Build.Obj("trees", root);
		Build.Obj("Camera", root).AddComponent<Camera>();
		GameObject enemyGun = Build.Obj("enemygun", root);
		enemyGun.AddComponent<GunTrajectory>();
		Build.Sound(Build.Obj("gunSound", root), "gun", 0.3f, false);
		// GUIText reads x and y as fractions of the screen, so this text is centred horizontally
		// at 30% height. It starts disabled.
		GameObject reporting = Build.Obj("Reporting", root, new Vector3(0.5f, 0.3f, 0));
		reporting.AddComponent<GUIText>().enabled = false;
		reporting.AddComponent<RepairBar>();
		reporting.AddComponent<ReloadBar>();

		// The camera, following the airplane (before it, so that its Start comes first).
		GameObject cam = Build.Obj("Main Camera", root, spawns[0].position + new Vector3(0, 5, -10));
		// The tag makes this the camera that Camera.main returns. It is separate from the untagged
		// "Camera" object above.
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		Build.Sound(cam, "hit", 0.5f, false);
		SetScreen screen = cam.AddComponent<SetScreen>();
		screen.lightSource = light.transform;
		screen.waterTerrain = waterTerrain;

		// The player's airplane: the body, its holder of the model, the gun and the cockpit point.
		GameObject plane = Build.Obj("airplane", root, spawns[0].position);
		plane.AddComponent<Rigidbody>();
		MovingAirplane moving = plane.AddComponent<MovingAirplane>();
		NetworkAirplane network = plane.AddComponent<NetworkAirplane>();
		// The model holder is a child of the airplane and starts at the same spawn point.
		GameObject holder = Build.Obj("planeHolder", plane, spawns[0].position);
		ShowHideAirplane airplayer = holder.AddComponent<ShowHideAirplane>();
		// The cockpit point sits 0.6 m above and 0.5 m behind the spawn. It is shared with
		// SetScreen and ShowHideAirplane through the target fields.
		GameObject target = Build.Obj("targetToFollow", plane, spawns[0].position + new Vector3(0, 0.6f, -0.5f));
		GameObject gun = Build.Obj("gun", plane);
		gun.AddComponent<GunTrajectory>();
		Build.Obj("fpsGun", plane).AddComponent<GunTrajectory>().power = 1f;
		TankGunTrajectory tankGun = Build.Obj("tankGun", plane).AddComponent<TankGunTrajectory>();
		// This is the Rigidbody added to the airplane above, so the tank gun works on the
		// airplane's body.
		tankGun.tank = plane.rigidbody;
		tankGun.tankBullet = Prefabs.Shell;
		tankGun.tankFireShot = Prefabs.Flash;
		// Index 0 is the one-shot engine start and index 1 the looping engine sound.
		moving.audioSource = new AudioSource[] { Build.Sound(plane, "engineStart", 4f, false), Build.Sound(plane, "engine", 10f, true) };
		moving.spawns = spawns;
		// The array order must match carrierIndex: left is 0 and right is 1.
		moving.carriers = new CarrierMultiplayerMove[] { Carrier("USSTarawaGameLeft", root, 0, -1), Carrier("USSTarawaGameRight", root, 1, 1) };
		// An empty array, not null, so there are no distance objects.
		moving.distanceObjects = new GameObject[0];
		moving.network = network;
		moving.targetToFollow = target;
		moving.weatherFloor = Build.Inactive(Build.Obj("weatherFloor", root)).transform;
		// MovingAirplane and NetworkAirplane each hold a reference to the other, and both share
		// one carriers array.
		network.movingAirplane = moving;
		network.airplayer = airplayer;
		// The menu's airplane list, so an index means the same airplane in both scenes.
		network.airplanesST = MenuScene.Airplanes;
		network.carriers = moving.carriers;
		// The single road lies 300 m along -x from the friendly runway centre, 0.2 m up.
		network.roads = new BreakableRoad[] { Road("road1", root, FriendRunway + new Vector3(-300, 0.2f, 0)) };
		network.chatWindowGO = Build.Inactive(Build.Obj("chat", root));
		network.chatWindowGO.AddComponent<ChatWindow>();
		airplayer.airplayerST = MenuScene.Airplanes;
		airplayer.spawns = spawns;
		airplayer.airplane = plane.transform;
		airplayer.targetTransform = target.transform;
		airplayer.lightSource = light.transform;
		airplayer.bigBombPrefab = Prefabs.BigBomb;
		airplayer.parachuterPre = Prefabs.Parachuter;
		airplayer.tankplayer = new GameObject[] { Prefabs.Tank };
		network.parachutes = new GameObject[] { Prefabs.Parachuter };
		network.tanks = new GameObject[] { Prefabs.Tank };
		airplayer.myCamera = cam.transform;
		screen.movingAirplane = moving;
		screen.airplayer = airplayer;
		screen.target = target.transform;
		moving.bomb = Prefabs.Bomb;
		network.bomb = Prefabs.Bomb;

		// As children of the camera, the rain and snow follow it. Rain starts with emit off but
		// with its looping sound attached.
		GameObject rain = Build.Obj("rain", cam);
		rain.AddComponent<ParticleEmitter>().emit = false;
		Build.Sound(rain, "rain", 10f, true);
		screen.weatherParticles = new GameObject[] { rain };
		screen.snowParticles = new GameObject[] { Build.Obj("snow", cam), Build.Obj("snowFar", cam) };
		// Each snow object gets an emitter and starts inactive.
		foreach (GameObject snow in screen.snowParticles) {
			snow.AddComponent<ParticleEmitter>();
			snow.active = false;
		}
		GameObject bombCamera = Build.Obj("BombCamera", root);
		bombCamera.AddComponent<Camera>();
		moving.bombCamera = bombCamera.AddComponent<BombCamera>();

		// Top right of the screen, as fractions of width and height.
		GameObject fps = Build.Obj("HUDFPS", root, new Vector3(0.9f, 0.95f, 0));
		fps.AddComponent<GUIText>();
		HUDFPS hudfps = fps.AddComponent<HUDFPS>();
		hudfps.screenManager = screen;
		hudfps.clouds = cloudObject;
		hudfps.trees = trees;
		hudfps.shadows = light;
		hudfps.airport = airport;
		hudfps.airportEnemy = airportEnemy;

		// Hud writes into screen and moving, so both must exist first.
		Hud(root, screen, moving);
		GameObject exit = Build.Obj("ExitMenu", root);
		screen.displayMenu = exit.AddComponent<ExitMenu>();
		screen.displayMenu.myskin = Build.Skin();
	}

	// The head-up display: the airplane, tank and person HUDs, the map and the controls.
	private static void Hud (GameObject root, SetScreen screen, MovingAirplane moving) {
		// Everything in the HUD hangs under guiManager except the three dot and arrow images.
		GameObject gui = Build.Obj("guiManager", root);
		CustomHudManager hud = gui.AddComponent<CustomHudManager>();
		screen.hudManager = hud;
		moving.guiManager = gui.transform;
		GameObject panel = Build.Obj("hud", gui);
		screen.hud = panel.transform;
		// The radar is 480 by 320, and the map 100 by 100.
		moving.hud = Sprite("radar", gui, 480, 320);
		hud.map = Sprite("map", gui, 100, 100);
		moving.map = hud.map;
		moving.dotInMap = Build.Obj("dotInMap", gui).transform;
		// Built through Engine.BuildAsset with no parent, unlike every other HUD object.
		moving.enemyInMap = Engine.BuildAsset(() => Image("enemyDot", null, "enemyDot"));
		moving.friendInMap = Engine.BuildAsset(() => Image("friendDot", null, "friendDot"));
		moving.targetArrow = Engine.BuildAsset(() => Image("targetArrow", null, "targetArrow"));
		moving.heightText = Sprite("altimeter", gui, 40, 40);
		moving.altimeterSmall = Sprite("altimeterSmall", gui, 40, 40);
		moving.bombText = Build.Text(gui, "bombs", "");
		hud.carriersHuds = Build.Inactive(Build.Obj("carriersHuds", gui));

		// Airplane HUD elements are created and then shared with MovingAirplane, so both scripts
		// hold the same objects.
		AirplaneHudManager airplaneHud = Build.Obj("airplaneHud", gui).AddComponent<AirplaneHudManager>();
		hud.airplaneHud = airplaneHud;
		airplaneHud.fireText = Build.Text(airplaneHud.gameObject, "fires", "");
		airplaneHud.fireText.gameObject.active = false;
		airplaneHud.speedometer = Sprite("speedometer", airplaneHud.gameObject, 40, 40);
		airplaneHud.leftJoystick = Stick("joystick", airplaneHud.gameObject, new Rect(0, 0, 160, 160));
		airplaneHud.targetHud = Build.Obj("target", airplaneHud.gameObject);
		moving.speedText = airplaneHud.speedometer;
		moving.fireText = airplaneHud.fireText;
		moving.leftJoystick = airplaneHud.leftJoystick;
		// Plain gives these buttons no LanguageScript, so the "Fire" and "Bomb" texts set here
		// stay. Pressing them invokes the named SetScreen methods.
		Build.Plain<UIButton>(airplaneHud.gameObject, "Fire", screen, "FireButtonPress").Text = "Fire";
		Build.Plain<UIButton>(airplaneHud.gameObject, "Bomb", screen, "BombButtonPress").Text = "Bomb";
		screen.guiSpeed = Build.Plain<UISlider>(airplaneHud.gameObject, "Speed", screen, "SetSpeed");
		screen.brakeButton = Build.Obj("brakeButton", airplaneHud.gameObject);
		screen.brakeText = Build.Text(screen.brakeButton, "brakeText", "Brakes");
		// The brake button, its text and the "Brakes on" label all start inactive.
		Build.Inactive(screen.brakeButton);
		screen.breakGears = Build.Inactive(Build.Text(airplaneHud.gameObject, "brakesOn", "Brakes on").gameObject);
		screen.targetGUI = Build.Obj("targetGUI", gui);
		screen.targetGUI.AddComponent<MeshRenderer>();
		screen.joystickGUI = Build.Obj("joystickGUI", gui);
		screen.joystickGUI.AddComponent<MeshRenderer>();
		// The glass-shot array holds one inactive image.
		screen.glassShots = new GameObject[] { Build.Inactive(Image("glassShot", panel, "glassShot")) };
		screen.bulletLine = Build.Obj("bulletLine", panel).AddComponent<BulletLine>();
		// Each of the two BulletLines gets its own 1 by 1 texture named "tracer".
		screen.bulletLine.gameObject.AddComponent<GUITexture>().texture = new Texture2D(1, 1) { name = "tracer" };
		screen.bulletLine2 = Build.Obj("bulletLine2", panel).AddComponent<BulletLine>();
		screen.bulletLine2.gameObject.AddComponent<GUITexture>().texture = new Texture2D(1, 1) { name = "tracer" };

		// The tank HUD and its Fire button start inactive. Host.Control skips inactive objects, so
		// "press Fire" reaches only the Fire button of an active HUD.
		TankHudManager tankHud = Build.Obj("tankHud", gui).AddComponent<TankHudManager>();
		hud.tankHud = tankHud;
		tankHud.map = Sprite("tankMap", tankHud.gameObject, 100, 100);
		tankHud.mapEnemy = Sprite("tankMapEnemy", tankHud.gameObject, 100, 100);
		tankHud.joystickHud = Build.Obj("tankJoysticks", tankHud.gameObject).transform;
		tankHud.leftJoystick = Stick("tankLeftJoystick", tankHud.joystickHud.gameObject, new Rect(0, 0, 160, 160));
		tankHud.rightJoystick = Stick("tankRightJoystick", tankHud.joystickHud.gameObject, new Rect(320, 0, 160, 160));
		tankHud.targetGUI = Build.Obj("tankTarget", tankHud.gameObject).transform;
		tankHud.targetGUI.gameObject.AddComponent<MeshRenderer>();
		tankHud.brakeButton = Build.Obj("tankBrake", tankHud.gameObject);
		Build.Plain<UIButton>(tankHud.gameObject, "Fire", screen, "FireButtonPress").Text = "Fire";
		// The whole tank HUD is deactivated only after all its children are built.
		Build.Inactive(tankHud.gameObject);

		PersonHudManager personHud = Build.Obj("personHud", gui).AddComponent<PersonHudManager>();
		hud.personHud = personHud;
		personHud.leftJoystick = Stick("personLeftJoystick", personHud.gameObject, new Rect(0, 0, 160, 160));
		personHud.rightJoystick = Stick("personRightJoystick", personHud.gameObject, new Rect(320, 0, 160, 160));
		personHud.fireText = Build.Text(personHud.gameObject, "personFires", "");
		personHud.fireText.gameObject.active = false;
		personHud.targetHud = Build.Obj("personTarget", personHud.gameObject);
		Build.Plain<UIButton>(personHud.gameObject, "Fire", screen, "FireButtonPress").Text = "Fire";
		Build.Inactive(personHud.gameObject);
		// Only the person HUD has a right joystick. MovingAirplane and SetScreen both use it.
		moving.rightJoystick = personHud.rightJoystick;
		screen.rightJoystick = personHud.rightJoystick;
	}
}
