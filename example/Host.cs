// The host: does what Unity does for this game. It registers the scenes and the asset bundles,
// loads the "Menu" scene, runs frames and carries out the player's commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Stands in for the Unity player. Start sets up the engine, and each Run call carries out one text
/// command against it, writing any reply to output.
/// </summary>
public static class Host {
	/// <summary>
	/// Order matters here: the engine is reset and the prefs file set before any preference is
	/// read, and the scenes and bundles are registered before the "Menu" scene is loaded and its
	/// first frame is run.
	/// </summary>
	public static void Start (string prefsFile) {
		Engine.Reset();
		PlayerPrefs.FilePath = prefsFile;
		// The game server of this installation is on this machine.
		if (!PlayerPrefs.HasKey("serverip")) {
			// The address is set only when no value is stored yet, so a saved serverip is kept.
			PlayerPrefs.SetString("serverip", "127.0.0.1");
		}
		// The project's layer collision matrix: the player's own parts do not collide with each other.
		Physics.IgnoreLayerCollision(LayerMask.NameToLayer("myself"), LayerMask.NameToLayer("myself"));
		// Each scene name maps to the method that builds it when it is loaded.
		Engine.RegisterScene("Menu", MenuScene.Load);
		Engine.RegisterScene("BaseScene", BaseScene.Load);
		Engine.RegisterScene("Multiplayer", MultiplayerScene.Load);
		MissionScenes.Register();
		Bundles.Register();
		Application.LoadLevelAdditive("Menu");
		Engine.Step();
	}

	// Unity writes the preferences when the application quits.
	public static void Stop () {
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Parses with the invariant culture, so the decimal point is "." whatever the machine's
	/// locale.
	/// </summary>
	private static float Number (string s) {
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Returns the first active object whose control matches by object name or by displayed text,
	/// or null when there is none. Inactive objects are skipped, so among several "Fire" buttons
	/// only one on a shown HUD is found.
	/// </summary>
	private static AutoSpriteControlBase Control (string name) {
		foreach (GameObject g in Engine.SceneObjects()) {
			AutoSpriteControlBase c = g.GetComponent<AutoSpriteControlBase>();
			if (g.active && c != null && (g.name == name || c.Text == name)) return c;
		}
		return null;
	}

	// Carries out one command line; false when the program is to end.
	public static bool Run (string line, TextWriter output) {
		// The line is split at the first space into the command word and the rest, and the rest is
		// split again on spaces with empty entries dropped. For example, "touch 100 200 began"
		// gives "touch", "100 200 began" and three args.
		string[] words = line.Trim().Split(new char[] { ' ' }, 2);
		string rest = words.Length > 1 ? words[1].Trim() : "";
		string[] args = rest.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		switch (words[0]) {
			// A comment line needs a space after "#". Otherwise the whole word is the command, and
			// it is unknown.
			case "":
			case "#":
				break;
			case "frames":
				// Stops early once a frame has asked to quit.
				for (int i = int.Parse(rest); i > 0 && !Engine.QuitRequested; i--) Engine.Step();
				break;
			case "seconds":
				Engine.RunSeconds(Number(rest));
				break;
			case "click":
				// One frame lets the GUI act on the click. If the click is still pending
				// afterwards, nothing took it, so it is cancelled before it can fire later. The
				// second frame lets any effect show.
				GUI.Click(rest);
				Engine.Step();
				if (GUI.ClickPending) {
					GUI.CancelClick();
					output.WriteLine("no button \"" + rest + "\" on the screen");
				}
				Engine.Step();
				break;
			case "press":
			case "slider":
			case "toggle": {
				// For slider and toggle, the last word is the value and everything before the last
				// space is the name. For example, "slider Sensitivity 0.5" gives the name
				// "Sensitivity" and the value 0.5.
				string name = words[0] == "press" ? rest : rest.Substring(0, rest.LastIndexOf(' '));
				AutoSpriteControlBase c = Control(name);
				if (c == null) {
					output.WriteLine("no control \"" + name + "\"");
				} else if (words[0] == "press") {
					c.Press();
				} else if (words[0] == "slider" && c is UISlider) {
					((UISlider)c).Slide(Number(args[args.Length - 1]));
				} else if (c is UIStateToggleBtn) {
					((UIStateToggleBtn)c).Toggle(int.Parse(args[args.Length - 1]));
				}
				// Two frames let the control's invoked method run and its effect show.
				Engine.Step();
				Engine.Step();
				break;
			}
			case "touch":
				// Arguments are x, y and the phase. The phase is matched to a TouchPhase name
				// without regard to case, so "began" works.
				Input.SetTouch(0, new Vector2(Number(args[0]), Number(args[1])), (TouchPhase)Enum.Parse(typeof(TouchPhase), args[2], true));
				Engine.Step();
				break;
			case "type":
				// The first word is the field, and the rest, with its spaces kept, is the text
				// typed into it.
				GUI.Type(args[0], rest.Substring(args[0].Length).Trim());
				Engine.Step();
				break;
			case "tilt":
				// The tilt is set without running a frame and holds until the next tilt.
				Input.acceleration = new Vector3(Number(args[0]), Number(args[1]), Number(args[2]));
				break;
			case "button":
				Input.SetButton(args[0], args[1] == "down");
				break;
			case "key":
				// The key is held for exactly one frame and then released for one.
				Input.SetButton(rest, true);
				Engine.Step();
				Input.SetButton(rest, false);
				Engine.Step();
				break;
			case "show":
				Show(output);
				break;
			case "prefs":
				foreach (KeyValuePair<string, object> kv in PlayerPrefs.All) {
					output.WriteLine(kv.Key + " = " + kv.Value);
				}
				break;
			case "quit":
				Engine.QuitRequested = true;
				break;
			default:
				output.WriteLine("unknown command: " + line);
				break;
		}
		// Returns false once quit has been requested, by the "quit" command or by the game.
		return !Engine.QuitRequested;
	}

	// What the player sees: the GUI drawn in the last frame, the texts on screen, the sounds playing.
	public static void Show (TextWriter output) {
		// Time is printed with two decimals, for example "-- screen at 3.50 s".
		output.WriteLine("-- screen at " + Time.time.ToString("F2", CultureInfo.InvariantCulture) + " s");
		foreach (string s in GUI.Screen) {
			output.WriteLine(s);
		}
		List<string> playing = new List<string>(), emitting = new List<string>();
		foreach (GameObject g in Engine.SceneObjects()) {
			if (!g.active) continue;
			GUITexture image = g.guiTexture;
			// An image is listed only when it is enabled and has a texture.
			if (image != null && image.enabled && image.texture != null) output.WriteLine("image " + g.name + " at " + g.transform.position);
			GUIText t = g.guiText;
			if (t != null && t.enabled && t.text != "") output.WriteLine("text " + g.name + ": " + t.text.Replace("\n", " / "));
			AutoSpriteControlBase c = g.GetComponent<AutoSpriteControlBase>();
			if (c is UIStateToggleBtn) output.WriteLine("toggle " + g.name + ": " + c.Text + " (" + ((UIStateToggleBtn)c).StateNum + ")");
			else if (c is UISlider) output.WriteLine("slider " + g.name + ": " + ((UISlider)c).Value.ToString("F2", CultureInfo.InvariantCulture));
			else if (c != null) output.WriteLine("button " + g.name + ": " + c.Text);
			SpriteText st = g.GetComponent<SpriteText>();
			// A SpriteText is listed as a label only when it is not a control and not a control's
			// text child. Controls are already listed with their text above.
			if (st != null && st.Text != "" && g.GetComponent<AutoSpriteControlBase>() == null && (g.transform.parent == null || g.transform.parent.GetComponent<AutoSpriteControlBase>() == null)) {
				output.WriteLine("label " + g.name + ": " + st.Text.Replace("\n", " / "));
			}
			// Only spawned copies count as enemies, told apart by Unity's "(Clone)" name suffix.
			if (g.tag == "enemy" && g.name.EndsWith("(Clone)")) output.WriteLine("enemy " + g.name + " at " + g.transform.position);
			ParticleEmitter particles = g.particleEmitter;
			if (particles != null && particles.emit) emitting.Add(g.name);
			foreach (AudioSource a in g.GetComponents<AudioSource>()) {
				// Each playing source is named by its clip, or by its object when it has no clip.
				if (a.isPlaying) playing.Add(a.clip != null ? a.clip.name : g.name);
			}
		}
		if (playing.Count > 0) output.WriteLine("playing: " + string.Join(", ", playing.ToArray()));
		if (emitting.Count > 0) output.WriteLine("emitting: " + string.Join(", ", emitting.ToArray()));
		GameObject plane = GameObject.Find("airplane");
		MovingAirplane player = plane != null ? plane.GetComponent<MovingAirplane>() : null;
		// The player line is written only when an "airplane" object has a MovingAirplane with a
		// movingCharacter.
		if (player != null && player.movingCharacter != null) {
			output.WriteLine(string.Format(CultureInfo.InvariantCulture, "player: at {0} speed {1:F0} km/h height {2:F0} m{3}{4}",
				plane.transform.position, player.getSpeed(), player.movingCharacter.height,
				player.closeUp ? ", cockpit view" : ", chase view", player.isAirplaneGrounded() ? ", on the ground" : ""));
		}
	}
}
