// The model prefabs of the main asset bundle: one airplane per name ("pre" + name), each with its
// PropellerManager, wheels and colliders on the player's own layer.
using UnityEngine;

public static class Prefabs {
	private static GameObject bomb, enemyBomb;

	// The player's bomb is on the player's own layer, so it does not meet the airplane dropping it.
	public static GameObject Bomb {
		get { return bomb ? bomb : (bomb = Engine.BuildAsset(() => MakeBomb("bomb", LayerMask.NameToLayer("myself")))); }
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
		g.AddComponent<Rigidbody>();
		PropellerManager p = g.AddComponent<PropellerManager>();
		p.model = Build.Obj("model", g);
		p.model.AddComponent<MeshRenderer>();
		p.propeller = Build.Obj("propeller", g).transform;
		p.wheelFR = Wheel(g, "wheelFR", 0.8f, 0.6f);
		p.wheelFL = Wheel(g, "wheelFL", -0.8f, 0.6f);
		p.wheelBR = Wheel(g, "wheelBR", 0.05f, -3f);
		p.wheelBL = Wheel(g, "wheelBL", -0.05f, -3f);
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
			GameObject c = Build.Obj(part, g);
			c.layer = g.layer;
			BoxCollider box = c.AddComponent<BoxCollider>();
			box.size = part == "wings" ? new Vector3(8f, 0.3f, 1.5f) : new Vector3(1f, 1f, 5f);
		}
		return g;
	}

	private static Transform Wheel (GameObject g, string name, float x, float z) {
		GameObject w = Build.Obj(name, g);
		w.transform.localPosition = new Vector3(x, -1f, z);
		return w.transform;
	}
}
