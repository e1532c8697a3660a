using System.IO;
using UnityEngine;

// The program started as the host starts it, and the player's commands.
public class Play
{
	public readonly string Prefs;

	public Play() : this(Start.PrefsFile()) { }

	public Play(string prefs)
	{
		Prefs = prefs;
		Start.Fresh(prefs);
		Host.Start(prefs);
	}

	public string Do(params string[] commands)
	{
		StringWriter output = new StringWriter();
		foreach (string c in commands) Host.Run(c, output);
		return output.ToString();
	}

	public string Screen() { return Do("show"); }

	// A start past the first one: settings saved (realistic cockpit, unless joystick), the bundles downloaded.
	public static Play Menu(int maxMission = 0, bool joystick = false)
	{
		string prefs = Start.PrefsFile();
		PlayerPrefs.FilePath = prefs;
		PlayerPrefs.SetString("version", SmartFoxManager.versionString);
		PlayerPrefs.SetInt("joystick", joystick ? 1 : 0);
		PlayerPrefs.SetInt("MaxMission", maxMission);
		PlayerPrefs.Save();
		Play play = new Play(prefs);
		play.Do("seconds 4");
		return play;
	}

	// From the main menu into mission n, until the game has started.
	public string Mission(int n)
	{
		return Do("press Practice", "click m" + n + "screenshot", "seconds 4", "click Continue", "seconds 1.5");
	}

	public static MovingAirplane Player { get { return Find<MovingAirplane>("airplane"); } }

	// Full throttle until the airplane flies.
	public void TakeOff()
	{
		Do("slider Speed 1");
		for (int i = 0; i < 1000 && (Player.isAirplaneGrounded() || Player.movingCharacter.height < 5f); i++) Do("frames 10");
	}

	// Airborne, then still forty metres over the point, a bomb dropped.
	public void BombOver(Vector3 at)
	{
		TakeOff();
		Rigidbody body = Find("airplane").rigidbody;
		body.position = at + new Vector3(0, 40, 0);
		body.velocity = Vector3.zero;
		Do("press Bomb");
	}

	// A scene object by name, shown or not.
	public static GameObject Find(string name)
	{
		foreach (GameObject g in Engine.SceneObjects()) if (g.name == name) return g;
		return null;
	}

	public static T Find<T>(string name) where T : Component { return Find(name).GetComponent<T>(); }
}
