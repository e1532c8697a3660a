// Starts the game the way Unity would: dotnet run --project example -- --prefs FILE [--realtime] [--port P] [--debug] [script]
// (--port: the game server's port; --debug: the game's own log, SmartFoxManager.Log, is printed)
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
			else if (args[i] == "--debug") SmartFoxManager.debug = true;
			else if (args[i] == "--port" && i + 1 < args.Length) SmartFoxManager.Port = int.Parse(args[++i]);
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
