// Stand-in for the game's SmartFox 2X server: what it does with the players' requests, and the
// console commands that push what the real server would push.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

public partial class Server
{
	private void Handle(Player me, JsonObject m)
	{
		if ((string)m["t"] == "pub")
		{
			if (me.Room != null) me.Room.SendAll(new JsonObject { ["t"] = "pub", ["room"] = me.Room.Id, ["sender"] = me.Id, ["msg"] = (string)m["msg"] }, null);
			return;
		}
		string cmd = (string)m["cmd"];
		JsonObject data = m["params"].AsObject();
		m.Remove("params");
		switch (cmd)
		{
			case "buy":
				Buy(me, Typed.Int(data, "idaviones"));
				return;
			case "buyCharacteristic":
				Upgrade(me, Typed.Int(data, "idaviones"), Typed.Text(data, "characteristic"));
				return;
			case "airplane":
				SetUserVars(me, "plane", Typed.Text(data, "o"));
				Join(me, OpenRoom());
				return;
		}
		if (me.Room == null) return;
		data["id"] = Typed.Of(me.Id);
		switch (cmd)
		{
			case "ef":
				// A hit goes to the player hit, from the one who fired.
				Player target = me.Room.Players.FirstOrDefault(p => p.Id == Typed.Int(data, "n"));
				if (target != null) target.Send(Ext("ef", data));
				break;
			case "eo":
				// A hangar bombed: the room variable says so and everybody hears who did it, once.
				string hangar = Typed.Text(data, "n");
				int who = Typed.Int(data, "who");
				if (hangar == null || !me.Room.Vars.ContainsKey(hangar) || (string)me.Room.Vars[hangar] != "1") break;
				SetRoomVars(me.Room, hangar, "0");
				me.Room.SendAll(Ext("eo", Typed.Params("id", who)), null);
				break;
			default:
				me.Room.SendAll(Ext(cmd, data), me);
				break;
		}
	}

	private void Buy(Player me, int id)
	{
		Plane plane;
		if (me.Planes.TryGetValue(id, out plane) && plane.Owner == -1 && plane.Price <= me.Savings && plane.MinRank <= (int)me.Vars["rankid"])
		{
			plane.Owner = me.Id;
			SetUserVars(me, "savings", me.Savings - plane.Price);
			Console.WriteLine("player " + me.Id + " bought plane " + id);
		}
		SendPlanes(me, "buy");
	}

	private void Upgrade(Player me, int id, string characteristic)
	{
		Plane plane;
		if (me.Planes.TryGetValue(id, out plane) && plane.Owner == me.Id && plane.Level(characteristic) < plane.Max(characteristic))
		{
			int cost = (int)Math.Round(plane.Price / 2.5);
			if (cost <= me.Savings)
			{
				plane.Raise(characteristic);
				SetUserVars(me, "savings", me.Savings - cost);
				Console.WriteLine("player " + me.Id + " raised " + characteristic + " of plane " + id);
			}
		}
		SendPlanes(me, "buyCharacteristic");
	}

	// The console: roomvar NAME TYPE VALUE [NAME TYPE VALUE ...] | uservar PLAYER NAME TYPE VALUE | ext CMD [KEY=TYPE:VALUE ...]
	// | admin TEXT | mod TEXT | players.
	public string Command(string line)
	{
		string[] w = line.Trim().Split(' ');
		lock (gate)
		{
			Room room = rooms.LastOrDefault(r => !r.Finished && r.Players.Count > 0) ?? rooms.LastOrDefault();
			switch (w[0])
			{
				case "roomvar":
					if (room == null || w.Length < 4 || (w.Length - 1) % 3 != 0) return "no room or usage: roomvar NAME TYPE VALUE [NAME TYPE VALUE ...]";
					List<object> vars = new List<object>();
					List<string> shown = new List<string>();
					for (int i = 1; i + 2 < w.Length; i += 3)
					{
						vars.Add(w[i]);
						vars.Add(Typed.Parse(w[i + 1], w[i + 2]));
						shown.Add(w[i] + " = " + vars[vars.Count - 1]);
					}
					SetRoomVars(room, vars.ToArray());
					return "room " + room.Name + ": " + string.Join(", ", shown);
				case "uservar":
					Player p = players.FirstOrDefault(o => o.Id.ToString() == w[1] || o.Name == w[1]);
					if (p == null || w.Length < 5) return "no player or usage: uservar PLAYER NAME TYPE VALUE";
					SetUserVars(p, w[2], Typed.Parse(w[3], string.Join(" ", w.Skip(4))));
					return "player " + p.Id + ": " + w[2] + " = " + p.Vars[w[2]];
				case "ext":
					if (room == null || w.Length < 2) return "no room or usage: ext CMD [KEY=TYPE:VALUE ...]";
					JsonObject data = new JsonObject();
					foreach (string kv in w.Skip(2))
					{
						int eq = kv.IndexOf('='), colon = kv.IndexOf(':', eq + 1);
						data[kv.Substring(0, eq)] = Typed.Of(Typed.Parse(kv.Substring(eq + 1, colon - eq - 1), kv.Substring(colon + 1).Replace('_', ' ')));
					}
					room.SendAll(Ext(w[1], data), null);
					if (w[1] == "game") room.Finished = true;
					return "sent " + w[1] + " to room " + room.Name;
				case "admin":
				case "mod":
					string text = line.Trim().Substring(w[0].Length).Trim();
					foreach (Player o in players) o.Send(new JsonObject { ["t"] = w[0], ["msg"] = text });
					return "sent to " + players.Count + " players";
				case "players":
					return string.Join("\n", players.Select(o => o.Id + " " + o.Name + " team " + o.Vars["type"] + " room " + (o.Room == null ? "-" : o.Room.Name)));
				default:
					return "commands: roomvar, uservar, ext, admin, mod, players, stop";
			}
		}
	}
}
