// Stand-in for the game's SmartFox 2X server: connections, players, the shop and the game rooms.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

public class Player
{
	public int Id;
	public string Name;
	public StreamWriter Writer;
	public Room Room;
	public readonly Dictionary<string, object> Vars = new Dictionary<string, object>();
	public readonly Dictionary<int, Plane> Planes = new Dictionary<int, Plane>();

	public int Savings { get { return (int)Vars["savings"]; } set { Vars["savings"] = value; } }

	public JsonObject ToJson()
	{
		JsonObject vars = new JsonObject();
		foreach (KeyValuePair<string, object> kv in Vars) vars[kv.Key] = Typed.Of(kv.Value);
		return new JsonObject { ["id"] = Id, ["name"] = Name, ["vars"] = vars };
	}

	public void Send(JsonObject message)
	{
		try { lock (Writer) Writer.WriteLine(message.ToJsonString()); }
		catch (Exception) { }
	}
}

// A plane of the shop as a pilot has it: its price, the rank it needs, whether it is his, its levels.
public class Plane
{
	public int Id, Price, MinRank, Owner = -1, Speed, MaxSpeed = 4, Man, MaxMan = 4, Arm, MaxArm = 4;

	public int Level(string characteristic) { return characteristic == "speed" ? Speed : characteristic == "man" ? Man : Arm; }
	public int Max(string characteristic) { return characteristic == "speed" ? MaxSpeed : characteristic == "man" ? MaxMan : MaxArm; }
	public void Raise(string characteristic)
	{
		if (characteristic == "speed") Speed++;
		else if (characteristic == "man") Man++;
		else Arm++;
	}

	public JsonObject ToJson()
	{
		return Typed.Params("idaviones", Id, "price", Price, "minRankId", MinRank, "usuario", Owner,
			"speed", Speed, "maxspeed", MaxSpeed, "man", Man, "maxman", MaxMan, "arm", Arm, "maxarm", MaxArm);
	}
}

public class Room
{
	public int Id;
	public string Name;
	public bool Finished;
	public readonly List<Player> Players = new List<Player>();
	public readonly Dictionary<string, object> Vars = new Dictionary<string, object>();

	public JsonObject ToJson()
	{
		JsonObject vars = new JsonObject();
		foreach (KeyValuePair<string, object> kv in Vars) vars[kv.Key] = Typed.Of(kv.Value);
		return new JsonObject { ["id"] = Id, ["name"] = Name, ["game"] = true, ["vars"] = vars, ["users"] = new JsonArray(Players.Select(p => (JsonNode)p.ToJson()).ToArray()) };
	}

	public void SendAll(JsonObject message, Player except)
	{
		foreach (Player p in Players.ToArray()) if (p != except) p.Send(message);
	}
}

public partial class Server
{
	// The shop: (plane id, price, rank needed, speed, manoeuvre, armament); planes 0 and 2, the first
	// of each team, are free and every pilot's.
	private static readonly int[,] Shop = {
		{ 0, 0, 1, 2, 3, 2 }, { 2, 0, 1, 2, 3, 2 }, { 7, 2000, 1, 2, 2, 3 }, { 3, 3000, 3, 3, 2, 3 }, { 6, 3000, 3, 2, 3, 4 }, { 4, 8000, 6, 2, 3, 4 },
		{ 5, 8000, 6, 2, 3, 4 }, { 8, 15000, 10, 2, 3, 4 }, { 9, 15000, 10, 2, 3, 4 }, { 1, 20000, 20, 3, 2, 3 }
	};
	private readonly TcpListener listener;
	private readonly object gate = new object();
	private readonly List<Player> players = new List<Player>();
	private readonly List<Room> rooms = new List<Room>();
	private int nextId = 1;

	public Server(int port)
	{
		// This server listens only on the loopback address and reads and writes one JSON message
		// per line, unlike SmartFox 2X, whose clients speak its own binary protocol.
		listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		new Thread(Accept) { IsBackground = true }.Start();
	}

	public void Stop() { listener.Stop(); }

	private void Accept()
	{
		try
		{
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				new Thread(() => Serve(client)) { IsBackground = true }.Start();
			}
		}
		catch (Exception) { }
	}

	private void Serve(TcpClient client)
	{
		Player me = null;
		StreamWriter writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true };
		try
		{
			StreamReader reader = new StreamReader(client.GetStream(), Encoding.UTF8);
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				JsonObject m = JsonNode.Parse(line).AsObject();
				lock (gate)
				{
					if ((string)m["t"] == "login") me = Login(m, writer);
					else if (me != null) Handle(me, m);
				}
			}
		}
		catch (Exception e) { Console.WriteLine("connection ended: " + e.Message); }
		lock (gate)
		{
			if (me != null)
			{
				Leave(me);
				players.Remove(me);
				Console.WriteLine("player " + me.Id + " (" + me.Name + ") left");
			}
		}
		client.Close();
	}

	private Player Login(JsonObject m, StreamWriter writer)
	{
		string email = (string)m["user"];
		JsonObject data = m["params"].AsObject();
		if (string.IsNullOrEmpty(email))
		{
			writer.WriteLine(new JsonObject { ["t"] = "login", ["ok"] = false, ["error"] = "NF" }.ToJsonString());
			Console.WriteLine("login refused: no account for an empty email");
			return null;
		}
		Player p = new Player { Id = nextId++, Writer = writer };
		string name = Typed.Text(data, "gamePlayer");
		p.Name = string.IsNullOrEmpty(name) ? email : name;
		p.Vars["plane"] = "0";
		p.Vars["type"] = players.Count(o => (string)o.Vars["type"] == "a") <= players.Count(o => (string)o.Vars["type"] == "b") ? "a" : "b";
		p.Vars["rankid"] = 1;
		p.Vars["clanid"] = -1;
		p.Vars["clan"] = "";
		p.Vars["kills"] = 0;
		p.Vars["points"] = 0;
		p.Vars["currentPoints"] = 0;
		p.Vars["temppoints"] = 0;
		p.Vars["requiredPoints"] = 100;
		p.Vars["savings"] = 5000;
		p.Vars["speed"] = false;
		for (int i = 0; i < Shop.GetLength(0); i++)
			p.Planes[Shop[i, 0]] = new Plane { Id = Shop[i, 0], Price = Shop[i, 1], MinRank = Shop[i, 2], Speed = Shop[i, 3], Man = Shop[i, 4], Arm = Shop[i, 5], Owner = Shop[i, 1] == 0 ? p.Id : -1 };
		players.Add(p);
		p.Send(new JsonObject { ["t"] = "login", ["ok"] = true, ["user"] = p.ToJson() });
		SendPlanes(p, "planes");
		Console.WriteLine("player " + p.Id + " (" + p.Name + ") logged in, team " + p.Vars["type"]);
		return p;
	}

	private void SendPlanes(Player p, string cmd)
	{
		JsonArray planes = new JsonArray(p.Planes.Values.Select(o => Typed.Of(o.ToJson())).ToArray());
		p.Send(Ext(cmd, new JsonObject { ["planes"] = new JsonArray("a", planes), ["savings"] = Typed.Of(p.Savings) }));
	}

	public static JsonObject Ext(string cmd, JsonObject data)
	{
		return new JsonObject { ["t"] = "ext", ["cmd"] = cmd, ["params"] = data };
	}

	private void SetUserVars(Player p, params object[] keyValues)
	{
		List<string> changed = new List<string>();
		for (int i = 0; i + 1 < keyValues.Length; i += 2)
		{
			p.Vars[(string)keyValues[i]] = keyValues[i + 1];
			changed.Add((string)keyValues[i]);
		}
		JsonObject m = new JsonObject { ["t"] = "uvars", ["user"] = p.ToJson(), ["changed"] = new JsonArray(changed.Select(c => (JsonNode)c).ToArray()) };
		if (p.Room != null) p.Room.SendAll(m, p);
		p.Send(m);
	}

	// Variables set together reach the clients in one update.
	public void SetRoomVars(Room room, params object[] keyValues)
	{
		JsonObject vars = new JsonObject();
		for (int i = 0; i + 1 < keyValues.Length; i += 2)
		{
			string name = (string)keyValues[i];
			room.Vars[name] = keyValues[i + 1];
			vars[name] = Typed.Of(keyValues[i + 1]);
		}
		room.SendAll(new JsonObject { ["t"] = "rvars", ["room"] = room.Id, ["vars"] = vars }, null);
	}

	private Room OpenRoom()
	{
		Room room = rooms.FirstOrDefault(r => !r.Finished);
		if (room != null) return room;
		room = new Room { Id = rooms.Count + 1, Name = "Game" + (rooms.Count + 1) };
		for (int i = 0; i < 3; i++)
		{
			room.Vars["hf" + i] = "1";
			room.Vars["he" + i] = "1";
		}
		rooms.Add(room);
		return room;
	}

	private void Join(Player p, Room room)
	{
		Leave(p);
		p.Room = room;
		room.Players.Add(p);
		p.Send(new JsonObject { ["t"] = "join", ["room"] = room.ToJson() });
		room.SendAll(new JsonObject { ["t"] = "uenter", ["room"] = room.Id, ["user"] = p.ToJson() }, p);
		Console.WriteLine("player " + p.Id + " joined room " + room.Name + " with plane " + p.Vars["plane"]);
	}

	private void Leave(Player p)
	{
		if (p.Room == null) return;
		Room room = p.Room;
		room.Players.Remove(p);
		p.Room = null;
		room.SendAll(new JsonObject { ["t"] = "uexit", ["room"] = room.Id, ["user"] = p.Id }, null);
	}
}
