// The mission scenes "DM1".."DM7": each mission's root ("M1".."M7") with its script, and the
// enemies, targets and waypoints that script and its enemies look up.
using UnityEngine;

public static class MissionScenes {
	public static void Register () {
		Engine.RegisterScene("DM1", Mission1);
		Engine.RegisterScene("DM2", Mission2);
	}

	private static GameObject Waypoints (string name, GameObject parent, Vector3 start, Vector3 step, int count) {
		GameObject g = Build.Obj(name, parent, start);
		for (int i = 0; i < count; i++) {
			Build.Obj("w" + i, g, start + step * i);
		}
		return g;
	}

	// An enemy fighter that seeks the player (SeekSteer), on the enemy layer.
	public static SeekSteer Enemy (string name, GameObject parent, Vector3 position) {
		GameObject g = Build.Obj(name, parent, position);
		g.tag = "enemy";
		g.layer = LayerMask.NameToLayer("enemy");
		Rigidbody body = g.AddComponent<Rigidbody>();
		body.useGravity = false;
		g.AddComponent<BoxCollider>().size = new Vector3(8, 1.5f, 6);
		g.AddComponent<ParticleEmitter>().emit = false;
		SeekSteer s = g.AddComponent<SeekSteer>();
		s.splineFrontal = Engine.BuildAsset(() => Waypoints("spline", null, new Vector3(0, 60, 0), new Vector3(40, 10, 40), 4));
		s.backWaypoint = Build.Obj(name + "Back", parent, position).transform;
		s.bomb = Prefabs.EnemyBomb;
		s.smoke = Build.Obj("smoke", g).AddComponent<ParticleEmitter>();
		s.smoke.emit = false;
		s.hitsToDie = 2;
		s.waypointRadius = 30f;
		return s;
	}

	private static void Mission1 () {
		GameObject root = Build.Obj("M1", null);
		Build.Sound(root, "ring", 0.5f, false);
		M1Script m = root.AddComponent<M1Script>();
		m.array = new GameObject[8];
		for (int i = 0; i < m.array.Length; i++) {
			m.array[i] = Build.Obj("ring" + (i + 1), root, BaseScene.FriendRunway + new Vector3(0, 60 + i * 10, 400 + i * 300));
			if (i > 0) {
				m.array[i].active = false;
			}
		}
		m.arrow = Build.Obj("arrow", root);
		m.guitext = Build.Text(root, "ringText", "");
		GameObject entry = Build.Obj("entryText", root, new Vector3(0.5f, 0.5f, 0));
		entry.AddComponent<GUIText>();
		m.entryText = entry.AddComponent<GUIFly>();
		m.entryText.m_FromPosition = new Vector3(0.5f, 1.2f, 0);
		m.entryText.m_InPosition = new Vector3(0.5f, 0.5f, 0);
		m.entryText.m_OutPosition = new Vector3(0.5f, -0.2f, 0);
		m.s1 = Enemy("s1", root, new Vector3(500, 200, 2000));
	}

	private static void Mission2 () {
		Build.Obj("M2", null).AddComponent<M2Script>();
	}
}
