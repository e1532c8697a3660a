// Stand-in for the game's SmartFox 2X server: a plain console program on this machine, not the
// game's rules. It logs players in (with the user variables the client reads), serves the planes
// table the shop reads and sells planes and upgrades against the pilot's savings, puts a player
// who picks an airplane into the open game room, relays the room's messages to the other players,
// keeps the room variables, and takes commands on its console to push what the real server would.
//   dotnet run --project stubs/GameServer -- --port P
using System;
using System.Globalization;
using System.Text.Json.Nodes;

public static class Program
{
	public static int Main(string[] args)
	{
		int port = 9933;
		for (int i = 0; i + 1 < args.Length; i++)
			if (args[i] == "--port") port = int.Parse(args[i + 1]);
		Server server = new Server(port);
		Console.WriteLine("server listening on 127.0.0.1:" + port);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (line.Trim() == "stop") break;
			Console.WriteLine(server.Command(line));
		}
		server.Stop();
		return 0;
	}
}

// A typed value as the client's SFS data carries it: [type letter, value].
public static class Typed
{
	public static JsonNode Of(object v)
	{
		if (v is int) return new JsonArray("i", (int)v);
		if (v is double) return new JsonArray("d", (double)v);
		if (v is bool) return new JsonArray("b", (bool)v);
		if (v is JsonObject) return new JsonArray("o", ((JsonObject)v).DeepClone());
		if (v is JsonArray) return new JsonArray("a", ((JsonArray)v).DeepClone());
		return new JsonArray("s", v == null ? null : v.ToString());
	}

	// "int 3", "double 0.5", "bool true", "string text" (as typed on the console).
	public static object Parse(string type, string text)
	{
		switch (type)
		{
			case "int": case "i": return int.Parse(text, CultureInfo.InvariantCulture);
			case "double": case "d": case "float": case "f": return double.Parse(text, CultureInfo.InvariantCulture);
			case "bool": case "b": return bool.Parse(text);
			default: return text;
		}
	}

	public static JsonObject Params(params object[] keyValues)
	{
		JsonObject o = new JsonObject();
		for (int i = 0; i + 1 < keyValues.Length; i += 2) o[(string)keyValues[i]] = Of(keyValues[i + 1]);
		return o;
	}

	public static int Int(JsonObject p, string key)
	{
		JsonNode n = p[key];
		return n == null ? 0 : (int)Convert.ToDouble(n[1].ToString(), CultureInfo.InvariantCulture);
	}

	public static string Text(JsonObject p, string key)
	{
		JsonNode n = p[key];
		return n == null ? null : n[1].ToString();
	}
}
