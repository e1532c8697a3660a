// The "Multiplayer" scene: what a multiplayer game adds to BaseScene (the game script, the level
// bar, the tutorials, the zeppelin of the zeppelin game).
using UnityEngine;

public static class MultiplayerScene {
	/// <summary>
	/// Builds the "Multiplayer" root and its MultiplayerScript, then fills the script's zeppelin,
	/// level bar and tutorial fields.
	/// </summary>
	public static void Load () {
		GameObject root = Build.Obj("Multiplayer", null);
		MultiplayerScript game = root.AddComponent<MultiplayerScript>();
		GameObject holder = Build.Obj("zeppelinHolder", root, BaseScene.EnemyRunway + new Vector3(0, 250, 0));
		GameObject zeppelin = Build.Obj("zeppelin", holder, holder.transform.position);
		zeppelin.AddComponent<Rigidbody>().useGravity = false;
		zeppelin.AddComponent<BoxCollider>().size = new Vector3(20, 20, 80);
		game.zeppelin = zeppelin.AddComponent<ZeppelinMultiplayerMove>();
		game.zeppelin.healthBar = Build.Obj("zepLifeBar", zeppelin).transform;
		// The zeppelin's path is a single point, the same one over the friendly runway that
		// mission 7 ends on.
		game.zeppelin.path = new Transform[] { Build.Obj("zepTarget", holder, BaseScene.FriendRunway + new Vector3(60, 150, -100)).transform };
		game.zeppelin.rotorSmokes = new Healthbar[2];
		for (int i = 0; i < 2; i++) {
			// The rotors are named zepFan1 and zepFan2 and sit 14 to each side and 30 toward the
			// tail.
			GameObject rotor = Build.Obj("zepFan" + (i + 1), zeppelin, zeppelin.transform.position + new Vector3(i == 0 ? -14 : 14, 0, -30));
			rotor.AddComponent<BoxCollider>().size = new Vector3(4, 4, 4);
			Healthbar fan = rotor.AddComponent<Healthbar>();
			fan.fan = Build.Obj("fanBar", rotor).transform;
			fan.propeller = Build.Obj("propeller", rotor).transform;
			game.zeppelin.rotorSmokes[i] = fan;
		}
		// The holder goes through Build.Inactive only after the zeppelin and both rotors have been
		// attached to it.
		Build.Inactive(holder);

		GameObject level = Build.Obj("Level", root);
		Build.Sound(level, "levelUp", 2f, false);
		LevelBar bar = level.AddComponent<LevelBar>();
		bar.innerTexture = new Texture2D(1, 1) { name = "experience" };
		bar.outerTexture = new Texture2D(1, 1) { name = "pending" };
		bar.title = Build.Text(level, "experience", "");
		bar.rankName = Build.Text(level, "rank", "");
		bar.savings = Build.Text(level, "savings", "");
		GameObject popup = Build.Obj("popup", level, new Vector3(0.5f, 0.5f, 0));
		// The popup's text starts disabled.
		popup.AddComponent<GUIText>().enabled = false;
		bar.popup = popup.AddComponent<PopupMessage>();

		game.friendsDescription = Tutorial<FriendsDescription>(root);
		game.hangarsDescription = Tutorial<HangarsDescription>(root);
		game.carriersDescription = Tutorial<CarriersDescription>(root);
		game.bombCarriersDescription = Tutorial<BombCarriersDescription>(root);
		game.zepDescription = Tutorial<ZepDescription>(root);
		game.dogfightDescription = Tutorial<DogfightDescription>(root);
	}

	/// <summary>
	/// Names the object after the component type and deactivates it right after adding the
	/// component, so the tutorial draws nothing until the object is activated.
	/// </summary>
	private static T Tutorial<T> (GameObject root) where T : MonoBehaviour {
		GameObject g = Build.Obj(typeof(T).Name, root);
		T tutorial = g.AddComponent<T>();
		g.active = false;
		return tutorial;
	}
}
