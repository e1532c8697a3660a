// The model prefabs of the main asset bundle: one airplane per name ("pre" + name), each with its
// PropellerManager, wheels and colliders on the player's own layer.
using UnityEngine;

public static class Prefabs {
	private static GameObject bomb, bigBomb, enemyBomb;

	// The player's bomb is on the player's own layer, so it does not meet the airplane dropping it.
	public static GameObject Bomb {
		get { return bomb ? bomb : (bomb = Engine.BuildAsset(() => MakeBomb("bomb", LayerMask.NameToLayer("myself")))); }
	}

	// The bomb that hangs under the airplane in a multiplayer game until it is dropped.
	public static GameObject BigBomb {
		get {
			if (!bigBomb) {
				bigBomb = Engine.BuildAsset(() => MakeBomb("bigBomb", LayerMask.NameToLayer("myself")));
				bigBomb.rigidbody.isKinematic = true;
				bigBomb.GetComponent<BombTrajectory>().bombEnabled = false;
			}
			return bigBomb;
		}
	}

	public static GameObject EnemyBomb {
		get { return enemyBomb ? enemyBomb : (enemyBomb = Engine.BuildAsset(() => MakeBomb("enemyBomb", 0))); }
	}

	private static GameObject MakeBomb (string name, int layer) {
		GameObject g = new GameObject(name);
		g.layer = layer;
		g.AddComponent<Rigidbody>().mass = 5f;
		g.AddComponent<SphereCollider>().radius = 0.3f;
		g.AddComponent<BombTrajectory>();
		return g;
	}

	public static void Register (AssetBundle bundle) {
		foreach (string name in MenuScene.Airplanes) {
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
			box.size = part == "wings" ? new Vector3(8f, 0.3f, 1.5f) : new Vector3(1f, 0.8f, 4f);
		}
		// The game holds the model pitched 344.24 degrees; the body turns it back level.
		body.transform.localRotation = Quaternion.Euler(360f - 344.2439f, 0, 0);
		return g;
	}

	private static Transform Wheel (GameObject g, string name, float x, float y, float z) {
		GameObject w = Build.Obj(name, g);
		w.transform.localPosition = new Vector3(x, y, z);
		return w.transform;
	}
}
