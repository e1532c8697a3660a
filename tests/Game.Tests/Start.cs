using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

// A new start of the program in this process: an empty engine, the preferences file, and the
// scripts' static state as a new process has it.
public static class Start
{
	private static Dictionary<FieldInfo, object> initial;

	public static string PrefsFile()
	{
		return Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N") + ".prefs");
	}

	public static void Fresh(string prefsFile)
	{
		Engine.Reset();
		if (initial == null)
		{
			PlayerPrefs.FilePath = null;
			initial = new Dictionary<FieldInfo, object>();
			foreach (Type t in typeof(SmartFoxManager).Assembly.GetTypes())
			{
				if (t.IsGenericTypeDefinition) continue;
				RuntimeHelpers.RunClassConstructor(t.TypeHandle);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
					if (!f.IsLiteral && !f.IsInitOnly) initial[f] = f.GetValue(null);
			}
		}
		foreach (KeyValuePair<FieldInfo, object> f in initial) f.Key.SetValue(null, f.Value);
		UnityEngine.Random.seed = 1;
		PlayerPrefs.FilePath = prefsFile;
	}
}
