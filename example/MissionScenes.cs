// The mission scenes "DM1".."DM7": each mission's root ("M1".."M7") with its script, and the
// enemies, targets and waypoints that script and its enemies look up.
using UnityEngine;

/// <summary>
/// Register maps each scene name to its builder. Each builder creates a root object named after the
/// mission, adds that mission's script and fills the script's fields with the objects it builds.
/// </summary>
public static class MissionScenes {
	// Where the fighters start: within the 3 km at which they go for the player or the hangars.
	private static readonly Vector3 Enemies = BaseScene.FriendRunway + new Vector3(-500, 300, 1200);

	public static void Register () {
		Engine.RegisterScene("DM1", Mission1);
		Engine.RegisterScene("DM2", Mission2);
		Engine.RegisterScene("DM3", Mission3);
		Engine.RegisterScene("DM4", Mission4);
		Engine.RegisterScene("DM5", Mission5);
		Engine.RegisterScene("DM6", Mission6);
		Engine.RegisterScene("DM7", Mission7);
	}

	/// <summary>
	/// Builds a parent at start with count children "w0" to "w(count-1)" at start + step * i, so w0
	/// sits on the parent itself. For example, start (0,60,0), step (40,10,40) and count 4 put w3
	/// at (120,90,120). A count of 0 leaves the parent with no children.
	/// </summary>
	private static GameObject Waypoints (string name, GameObject parent, Vector3 start, Vector3 step, int count) {
		GameObject g = Build.Obj(name, parent, start);
		for (int i = 0; i < count; i++) {
			Build.Obj("w" + i, g, start + step * i);
		}
		return g;
	}

	/// <summary>
	/// Gravity is off, so physics never pulls the object down, and only the scripts move it.
	/// </summary>
	private static Rigidbody Flying (GameObject g) {
		Rigidbody body = g.AddComponent<Rigidbody>();
		body.useGravity = false;
		return body;
	}

	// An enemy fighter that seeks the player (SeekSteer), on the enemy layer.
	public static SeekSteer Enemy (string name, GameObject parent, Vector3 position) {
		GameObject g = Build.Obj(name, parent, position);
		g.tag = "enemy";
		g.layer = LayerMask.NameToLayer("enemy");
		Flying(g);
		g.AddComponent<BoxCollider>().size = new Vector3(8, 1.5f, 6);
		g.AddComponent<ParticleEmitter>().emit = false;
		SeekSteer s = g.AddComponent<SeekSteer>();
		// The spline is built through Engine.BuildAsset with no parent, so it does not sit under
		// the mission root.
		s.splineFrontal = Engine.BuildAsset(() => Waypoints("spline", null, new Vector3(0, 60, 0), new Vector3(40, 10, 40), 4));
		// The back waypoint is made under the mission root, not under the fighter, so it does not
		// move when the fighter does.
		s.backWaypoint = Build.Obj(name + "Back", parent, position).transform;
		s.bomb = Prefabs.EnemyBomb;
		s.smoke = Build.Obj("smoke", g).AddComponent<ParticleEmitter>();
		s.smoke.emit = false;
		// A fighter goes down after two hits and counts a waypoint as reached within 30 units.
		s.hitsToDie = 2;
		s.waypointRadius = 30f;
		return s;
	}

	private static void Mission1 () {
		GameObject root = Build.Obj("M1", null);
		Build.Sound(root, "ring", 0.5f, false);
		M1Script m = root.AddComponent<M1Script>();
		// Rings along the line a full-throttle take-off climbs.
		m.array = new GameObject[8];
		for (int i = 0; i < m.array.Length; i++) {
			// Ring i sits at z = 600 + 300i and y = 23 + 0.0838z. For example, ring1 is at z 600,
			// y about 73.3, and ring8 is at z 2700, y about 249.3.
			float z = 600 + i * 300;
			m.array[i] = Build.Obj("ring" + (i + 1), root, BaseScene.FriendRunway + new Vector3(0, 23 + 0.0838f * z, z));
			// Only ring1 starts active; the other seven start inactive.
			if (i > 0) {
				m.array[i].active = false;
			}
		}
		m.arrow = Build.Obj("arrow", root);
		m.guitext = Build.Text(root, "ringText", "");
		GameObject entry = Build.Obj("entryText", root, new Vector3(0.5f, 0.5f, 0));
		entry.AddComponent<GUIText>();
		m.entryText = entry.AddComponent<GUIFly>();
		// These are screen-fraction coordinates with 0.5, 0.5 at the centre, so 1.2 is above the
		// screen and -0.2 is below it.
		m.entryText.m_FromPosition = new Vector3(0.5f, 1.2f, 0);
		m.entryText.m_InPosition = new Vector3(0.5f, 0.5f, 0);
		m.entryText.m_OutPosition = new Vector3(0.5f, -0.2f, 0);
		m.s1 = Enemy("s1", root, Enemies);
	}

	private static void Mission2 () {
		// Mission 2 builds only its root and script, with no enemies or targets.
		Build.Obj("M2", null).AddComponent<M2Script>();
	}

	private static void Mission3 () {
		GameObject root = Build.Obj("M3", null);
		root.AddComponent<M3Script>().s1 = Enemy("s1", root, Enemies);
	}

	private static void Mission4 () {
		GameObject root = Build.Obj("M4", null);
		M4Script m = root.AddComponent<M4Script>();
		m.s1 = Enemy("s1", root, Enemies);
		// The second fighter starts 100 to the side of the first.
		m.s2 = Enemy("s2", root, Enemies + new Vector3(100, 0, 0));
	}

	private static void Mission5 () {
		GameObject root = Build.Obj("M5", null);
		M5Script m = root.AddComponent<M5Script>();
		m.s1 = Enemy("s1", root, Enemies);
		// Missions 5 to 7 use the same four-fighter layout: two side by side, and two more 200
		// further out and 200 to each side.
		m.s2 = Enemy("s2", root, Enemies + new Vector3(100, 0, 0));
		m.s3 = Enemy("s3", root, Enemies + new Vector3(-200, 0, 200));
		m.s4 = Enemy("s4", root, Enemies + new Vector3(200, 0, 200));
	}

	private static void Mission6 () {
		GameObject root = Build.Obj("M6", null);
		M6Script m = root.AddComponent<M6Script>();
		// The mail plane starts 150 up and 300 along the runway.
		Vector3 start = BaseScene.FriendRunway + new Vector3(0, 150, 300);
		GameObject mail = Build.Obj("mailPlane", root, start);
		Flying(mail);
		mail.AddComponent<ParticleEmitter>().emit = false;
		SeekProtection allied = mail.AddComponent<SeekProtection>();
		allied.audioRotor = Build.Sound(mail, "mailRotor", 10f, true);
		allied.splineFrontal = Engine.BuildAsset(() => Waypoints("spline", null, new Vector3(0, 60, 0), new Vector3(40, 10, 40), 4));
		allied.backWaypoint = Build.Obj("mailBack", root, start).transform;
		// The escorted plane neither follows a target nor fires, and it takes 20 hits to go down.
		allied.followTarget = false;
		allied.fireEnabled = false;
		allied.hitsToDie = 20;
		allied.waypointRadius = 30f;
		allied.smoke = Build.Obj("smoke", mail).AddComponent<ParticleEmitter>();
		allied.smoke.emit = false;
		GameObject body = Build.Obj("mailBody", mail);
		body.AddComponent<BoxCollider>().size = new Vector3(10, 2, 8);
		// Hits land on the child mailBody, whose SeekProtectionCollider passes them to the plane's
		// SeekProtection.
		body.AddComponent<SeekProtectionCollider>().protection = allied;
		// The mail route: a wide circle over the friendly airport, ending over the runway.
		GameObject route = Build.Obj("mailWayPoints", root);
		for (int i = 0; i < 8; i++) {
			// The eight points are 45 degrees apart on a radius of 800 at height 150. For example,
			// w0 is at (0,150,800) and w2 at (800,150,0), relative to the runway.
			float a = i * Mathf.PI / 4f;
			Build.Obj("w" + i, route, BaseScene.FriendRunway + new Vector3(Mathf.Sin(a) * 800, 150, Mathf.Cos(a) * 800));
		}
		route.AddComponent<mailWayPoints>().seekProtection = allied;
		m.allied = allied;
		m.s1 = Enemy("s1", root, Enemies);
		m.s2 = Enemy("s2", root, Enemies + new Vector3(100, 0, 0));
		m.s3 = Enemy("s3", root, Enemies + new Vector3(-200, 0, 200));
		m.s4 = Enemy("s4", root, Enemies + new Vector3(200, 0, 200));
		// This list can only be filled after all four fighters exist, which is why it comes last.
		allied.enemies = new GameObject[] { m.s1.gameObject, m.s2.gameObject, m.s3.gameObject, m.s4.gameObject };
	}

	private static void Mission7 () {
		GameObject root = Build.Obj("M7", null);
		M7Script m = root.AddComponent<M7Script>();
		m.s1 = Enemy("s1", root, Enemies);
		m.s2 = Enemy("s2", root, Enemies + new Vector3(100, 0, 0));
		m.s3 = Enemy("s3", root, Enemies + new Vector3(-200, 0, 200));
		m.s4 = Enemy("s4", root, Enemies + new Vector3(200, 0, 200));
		m.zeppelin = Zeppelin(root);
		for (int i = 0; i < 2; i++) {
			// The two tanks stand 150 to the side of the runway, at z -100 and z +100.
			GameObject tank = Build.Obj("enemyTank" + i, root, BaseScene.FriendRunway + new Vector3(-150, 1, -100 + i * 200));
			tank.AddComponent<BoxCollider>().size = new Vector3(3, 2, 5);
			TankRotate rotate = tank.AddComponent<TankRotate>();
			rotate.tankc = tank.AddComponent<TankCollider>();
			rotate.canon = Build.Obj("canon", tank, tank.transform.position + Vector3.up).transform;
			// An object named "enemygun" with a GunTrajectory must already exist when Mission 7 is
			// built; otherwise Find returns null and GetComponent throws.
			rotate.bullet = GameObject.Find("enemygun").GetComponent<GunTrajectory>();
		}
	}

	// The zeppelin: a hull moving along zepWayPoints to the friendly base, two rotors that must
	// come down before the hull takes damage.
	private static ZepellinWay Zeppelin (GameObject root) {
		GameObject holder = Build.Obj("zeppelinHolder", root);
		// The zeppelin starts 250 above the enemy runway.
		Vector3 start = BaseScene.EnemyRunway + new Vector3(0, 250, 0);
		GameObject g = Build.Obj("zeppelin", holder, start);
		g.tag = "enemy";
		Flying(g);
		ZepellinWay zeppelin = g.AddComponent<ZepellinWay>();
		zeppelin.bomb = Prefabs.EnemyBomb;
		zeppelin.hitsToDie = 20;
		zeppelin.waypointRadius = 20f;
		zeppelin.bombsToDrop = 40;
		zeppelin.fan = Build.Obj("lifeBar", g).transform;
		zeppelin.mySmokes = new ParticleEmitter[] { Build.Obj("hullSmoke", g).AddComponent<ParticleEmitter>() };
		zeppelin.mySmokes[0].emit = false;
		// Each blast index owns both an emitter and a sound, at z -30, 0 and +30 along the hull.
		zeppelin.myExplotions = new ParticleEmitter[3];
		zeppelin.audios = new AudioSource[3];
		for (int i = 0; i < 3; i++) {
			GameObject blast = Build.Obj("blast" + i, g, start + new Vector3(0, 0, -30 + i * 30));
			zeppelin.myExplotions[i] = blast.AddComponent<ParticleEmitter>();
			zeppelin.myExplotions[i].emit = false;
			zeppelin.audios[i] = Build.Sound(blast, "blast", 2f, false);
		}
		GameObject hull = Build.Obj("hull", g, start);
		hull.tag = "enemy";
		// Hull hits go through the ZepellinCollider on this 20 by 20 by 80 box, which links back
		// to the zeppelin.
		hull.AddComponent<BoxCollider>().size = new Vector3(20, 20, 80);
		hull.AddComponent<ZepellinCollider>().protection = zeppelin;
		zeppelin.rotorSmokes = new Healthbar[2];
		for (int i = 0; i < 2; i++) {
			// The two rotors sit 14 to each side and 30 toward the tail, and each takes 3 hits.
			GameObject rotor = Build.Obj("rotor" + i, g, start + new Vector3(i == 0 ? -14 : 14, 0, -30));
			rotor.tag = "enemy";
			rotor.AddComponent<BoxCollider>().size = new Vector3(4, 4, 4);
			Healthbar bar = rotor.AddComponent<Healthbar>();
			bar.hitsToDie = 3;
			bar.fan = Build.Obj("rotorBar", rotor).transform;
			bar.propeller = Build.Obj("propeller", rotor).transform;
			bar.smoke = Build.Obj("rotorSmoke", rotor).AddComponent<ParticleEmitter>();
			bar.smoke.emit = false;
			zeppelin.rotorSmokes[i] = bar;
		}
		GameObject route = Build.Obj("zepWayPoints", root);
		Vector3 over = BaseScene.FriendRunway + new Vector3(60, 150, -100);
		for (int i = 0; i < 5; i++) {
			// The five points sit at t = 0.2, 0.4, 0.6, 0.8 and 1.0, so the start itself is not a
			// waypoint and w4 lies exactly on the target point over the friendly runway.
			Build.Obj("w" + i, route, Vector3.Lerp(start, over, (i + 1) / 5f));
		}
		route.AddComponent<zepWayPoints>().seekProtection = zeppelin;
		return zeppelin;
	}
}
