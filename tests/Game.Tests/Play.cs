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

	// A scene object by name, shown or not.
	public static GameObject Find(string name)
	{
		foreach (GameObject g in Engine.SceneObjects()) if (g.name == name) return g;
		return null;
	}

	public static T Find<T>(string name) where T : Component { return Find(name).GetComponent<T>(); }
}
