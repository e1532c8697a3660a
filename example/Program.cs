// Starts the game the way Unity would: dotnet run --project example -- --prefs FILE [--realtime] [script]
using System;
using System.IO;
using UnityEngine;

public static class Program {
	public static int Main (string[] args) {
		string prefs = "player.prefs";
		string script = null;
		for (int i = 0; i < args.Length; i++) {
			if (args[i] == "--prefs" && i + 1 < args.Length) prefs = args[++i];
			else if (args[i] == "--realtime") Engine.Realtime = true;
			else script = args[i];
		}
		TextReader input = script != null ? new StreamReader(script) : Console.In;
		Host.Start(prefs);
		string line;
		while (!Engine.QuitRequested && (line = input.ReadLine()) != null) {
			Console.WriteLine("> " + line);
			Host.Run(line, Console.Out);
		}
		Host.Stop();
		return 0;
	}
}
