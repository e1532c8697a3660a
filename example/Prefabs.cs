// The model prefabs of the main asset bundle: one airplane per name ("pre" + name), each with its
// PropellerManager, wheels and colliders on the player's own layer.
using UnityEngine;

public static class Prefabs {
	/// <summary>
	/// Each of these is built on its first read and cached. Unity's bool test on an Object also
	/// reads a destroyed object as false, so a destroyed prefab is rebuilt on the next read.
	/// </summary>
	private static GameObject bomb, bigBomb, enemyBomb, parachuter, tank, shell, enemyShell, flash;

	// The player's bomb is on the player's own layer, so it does not meet the airplane dropping it.
	public static GameObject Bomb {
		get { return bomb ? bomb : (bomb = Engine.BuildAsset(() => MakeBomb("bomb", LayerMask.NameToLayer("myself")))); }
	}

	// The bomb that hangs under the airplane in a multiplayer game until it is dropped.
	public static GameObject BigBomb {
		get {
			if (!bigBomb) {
				bigBomb = Engine.BuildAsset(() => MakeBomb("bigBomb", LayerMask.NameToLayer("myself")));
				// A kinematic body with bombEnabled false lets the hanging bomb ignore physics,
				// and BombTrajectory's collision handler returns without exploding.
				bigBomb.rigidbody.isKinematic = true;
				bigBomb.GetComponent<BombTrajectory>().bombEnabled = false;
			}
			return bigBomb;
		}
	}

	public static GameObject EnemyBomb {
		// Layer 0 is the default layer.
		get { return enemyBomb ? enemyBomb : (enemyBomb = Engine.BuildAsset(() => MakeBomb("enemyBomb", 0))); }
	}

	// The pilot out of his airplane: a soldier under a parachute.
	public static GameObject Parachuter {
		get { return parachuter ? parachuter : (parachuter = Engine.BuildAsset(MakeParachuter)); }
	}

	// The tank a downed pilot can drive.
	public static GameObject Tank {
		get { return tank ? tank : (tank = Engine.BuildAsset(MakeTank)); }
	}

	// A tank's shell: the player's on the player's own layer, another tank's on the default one.
	public static GameObject Shell {
		get { return shell ? shell : (shell = Engine.BuildAsset(() => MakeShell("shell", LayerMask.NameToLayer("myself")))); }
	}

	public static GameObject EnemyShell {
		get { return enemyShell ? enemyShell : (enemyShell = Engine.BuildAsset(() => MakeShell("enemyShell", 0))); }
	}

	public static GameObject Flash {
		// The flash is an empty object named tankFireShot.
		get { return flash ? flash : (flash = Engine.BuildAsset(() => new GameObject("tankFireShot"))); }
	}

	private static GameObject MakeParachuter () {
		GameObject g = new GameObject("preParachuter");
		g.layer = LayerMask.NameToLayer("myself");
		g.AddComponent<Rigidbody>().useGravity = false;
		ParachuteMovement p = g.AddComponent<ParachuteMovement>();
		GameObject body = Build.Obj("preParachuterBody", g);
		body.layer = g.layer;
		body.tag = "myself";
		// A centre at 0.9 with a height of 1.8 makes the body span from the feet at y 0 to the
		// head at y 1.8.
		body.AddComponent<BoxCollider>().center = new Vector3(0, 0.9f, 0);
		body.GetComponent<BoxCollider>().size = new Vector3(0.6f, 1.8f, 0.6f);
		p.soldier = Build.Obj("soldier", g).transform;
		p.soldier.gameObject.AddComponent<Animation>();
		p.toppart = Build.Obj("toppart", p.soldier.gameObject).transform;
		p.aim = Build.Obj("aim", p.toppart.gameObject, new Vector3(0, 1.5f, 0.5f)).transform;
		p.headTarget = Build.Obj("head", g, new Vector3(0, 1.7f, 0)).transform;
		p.parachute = Build.Obj("parachute", g, new Vector3(0, 4f, 0)).transform;
		GameObject canopy = Build.Obj("canope", p.parachute.gameObject, new Vector3(0, 4f, 0));
		canopy.layer = g.layer;
		canopy.AddComponent<BoxCollider>().size = new Vector3(5f, 1f, 5f);
		p.audioSource = new AudioSource[] { Build.Sound(g, "rifle", 0.3f, false) };
		p.pe = Build.Obj("blood", g).AddComponent<ParticleEmitter>();
		p.pe.emit = false;
		p.playerLabel = Build.Label(g, "playerLabel", "");
		AnimationController animation = g.AddComponent<AnimationController>();
		animation.toppart = p.toppart;
		// The animation controller shares the soldier's toppart but starts disabled.
		animation.enabled = false;
		return g;
	}

	private static GameObject MakeTank () {
		GameObject g = new GameObject("preTank");
		g.layer = LayerMask.NameToLayer("myself");
		// The kinematic body means physics forces never move the tank; only its own scripts do.
		g.AddComponent<Rigidbody>().isKinematic = true;
		g.AddComponent<BoxCollider>().size = new Vector3(3f, 1.5f, 5f);
		g.GetComponent<BoxCollider>().center = new Vector3(0, 0.9f, 0);
		TankEngineManager t = g.AddComponent<TankEngineManager>();
		t.colliders = Build.Obj("colliders", g);
		GameObject hull = Build.Obj("hull", t.colliders, new Vector3(0, 0.9f, 0));
		hull.layer = g.layer;
		hull.AddComponent<BoxCollider>().size = new Vector3(3f, 1.5f, 5f);
		hull.AddComponent<MeshRenderer>();
		t.torret = Build.Obj("torret", g, new Vector3(0, 1.6f, 0)).transform;
		t.canon = Build.Obj("canon", t.torret.gameObject, new Vector3(0, 1.7f, 1f)).transform;
		t.aiming = Build.Obj("aiming", g, new Vector3(0, 1.7f, 4f)).transform;
		t.engineCollider = Build.Obj("engineCollider", g, new Vector3(0, 1.6f, 0)).transform;
		t.targetToFollow = Build.Obj("tankView", g, new Vector3(0, 2.2f, -0.5f)).transform;
		t.wheelFR = Build.Obj("wheelFR", g, new Vector3(1.2f, 0.35f, 1.8f)).transform;
		t.wheelFL = Build.Obj("wheelFL", g, new Vector3(-1.2f, 0.35f, 1.8f)).transform;
		t.wheelBR = Build.Obj("wheelBR", g, new Vector3(1.2f, 0.35f, -1.8f)).transform;
		t.wheelBL = Build.Obj("wheelBL", g, new Vector3(-1.2f, 0.35f, -1.8f)).transform;
		t.wheels = new Transform[] { t.wheelFR, t.wheelFL, t.wheelBR, t.wheelBL };
		t.audioSource = new AudioSource[4];
		for (int i = 0; i < 4; i++) {
			// Only index 1 gets 10 and true for Build.Sound's last two arguments; the other three
			// get 1 and false.
			t.audioSource[i] = Build.Sound(g, "tank" + i, i == 1 ? 10f : 1f, i == 1);
		}
		t.pe = Build.Obj("explosion", g).AddComponent<ParticleEmitter>();
		t.pe.emit = false;
		t.smoke = Build.Obj("smoke", g).AddComponent<ParticleEmitter>();
		t.smoke.emit = false;
		t.playerLabel = Build.Label(g, "playerLabel", "");
		t.gun = Build.Obj("gun", g).AddComponent<TankGun>();
		t.gun.canon = t.canon;
		// Reading EnemyShell and Flash here builds those prefabs first if they do not exist yet.
		t.gun.tankBullet = EnemyShell;
		t.gun.tankFireShot = Flash;
		return g;
	}

	private static GameObject MakeShell (string name, int layer) {
		GameObject g = new GameObject(name);
		g.layer = layer;
		g.AddComponent<Rigidbody>().isKinematic = true;
		g.AddComponent<SphereCollider>().radius = 0.2f;
		g.AddComponent<TankBombTrajectory>();
		return g;
	}

	private static GameObject MakeBomb (string name, int layer) {
		GameObject g = new GameObject(name);
		g.layer = layer;
		// This body is not kinematic and keeps Unity's default gravity, so a dropped bomb falls.
		g.AddComponent<Rigidbody>().mass = 5f;
		g.AddComponent<SphereCollider>().radius = 0.3f;
		g.AddComponent<BombTrajectory>();
		return g;
	}

	public static void Register (AssetBundle bundle) {
		foreach (string name in MenuScene.Airplanes) {
			// Copying the name into a local means each factory lambda captures its own model name.
			// Each airplane is built only when the bundle calls its factory.
			string model = name;
			bundle.Add("pre" + model, () => Engine.BuildAsset(() => Airplane(model)));
		}
	}

	private static GameObject Airplane (string name) {
		GameObject g = new GameObject("pre" + name);
		g.layer = LayerMask.NameToLayer("myself");
		// As another player's airplane, it flies on the velocity the network reports.
		g.AddComponent<Rigidbody>().useGravity = false;
		PropellerManager p = g.AddComponent<PropellerManager>();
		GameObject body = Build.Obj("body", g);
		p.model = Build.Obj("model", body);
		p.model.AddComponent<MeshRenderer>();
		p.propeller = Build.Obj("propeller", body).transform;
		p.wheelFR = Wheel(body, "wheelFR", 0.8f, -1f, 0.6f);
		p.wheelFL = Wheel(body, "wheelFL", -0.8f, -1f, 0.6f);
		p.wheelBR = Wheel(body, "wheelBR", 0.05f, 0f, -3f);
		p.wheelBL = Wheel(body, "wheelBL", -0.05f, 0f, -3f);
		p.audioSource = new AudioSource[4];
		for (int i = 0; i < 4; i++) {
			p.audioSource[i] = Build.Sound(g, "airplane" + i, i == 1 ? 10f : 1f, i == 1);
		}
		p.pe = Build.Obj("explosion", g).AddComponent<ParticleEmitter>();
		p.pe.emit = false;
		p.smoke = Build.Obj("smoke", g).AddComponent<ParticleEmitter>();
		p.smoke.emit = false;
		p.playerLabel = Build.Label(g, "playerLabel", "");
		foreach (string part in new string[] { "chasis", "wings" }) {
			GameObject c = Build.Obj(part, body);
			c.layer = g.layer;
			c.tag = "myself";
			BoxCollider box = c.AddComponent<BoxCollider>();
			// The wings are a wide, flat 8 by 0.3 by 1.5 box; the chassis is a long 1 by 0.8 by 4
			// box.
			box.size = part == "wings" ? new Vector3(8f, 0.3f, 1.5f) : new Vector3(1f, 0.8f, 4f);
		}
		// The game holds the model pitched 344.24 degrees; the body turns it back level.
		body.transform.localRotation = Quaternion.Euler(360f - 344.2439f, 0, 0);
		return g;
	}

	private static Transform Wheel (GameObject g, string name, float x, float y, float z) {
		GameObject w = Build.Obj(name, g);
		// The position is set as localPosition, so these coordinates are relative to the body.
		w.transform.localPosition = new Vector3(x, y, z);
		return w.transform;
	}
}
