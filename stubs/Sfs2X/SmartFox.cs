// Stand-in for the SmartFox 2X client API: SmartFox talks to the server stand-in (stubs/GameServer)
// over a TCP connection, one JSON message a line; what arrives is queued and dispatched to the
// listeners by ProcessEvents(), as the real client does. InitUDP answers UDP_INIT at once and the
// "UDP" requests travel on the same connection.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Logging;
using Sfs2X.Requests;

namespace Sfs2X
{
	public class SmartFox
	{
		private readonly Dictionary<string, List<EventListenerDelegate>> listeners = new Dictionary<string, List<EventListenerDelegate>>();
		private readonly ConcurrentQueue<JsonObject> inbox = new ConcurrentQueue<JsonObject>();
		private readonly Dictionary<int, Room> rooms = new Dictionary<int, Room>();
		private readonly SFSUserManager userManager = new SFSUserManager();
		private TcpClient client;
		private StreamWriter writer;
		private volatile bool connected;
		private readonly bool debug;

		public SmartFox(bool debug) { this.debug = debug; }
		/// <summary>
		/// Only stored here; nothing in this stub reads it, whereas the real client can fall back
		/// to the BlueBox HTTP tunnel when its socket connection fails.
		/// </summary>
		public bool UseBlueBox { get; set; }
		public bool IsConnected { get { return connected; } }
		public bool UdpInited { get; private set; }
		public User MySelf { get; private set; }
		public SFSUserManager UserManager { get { return userManager; } }

		public void AddEventListener(string type, EventListenerDelegate listener)
		{
			if (!listeners.ContainsKey(type)) listeners[type] = new List<EventListenerDelegate>();
			listeners[type].Add(listener);
		}
		public void RemoveEventListener(string type, EventListenerDelegate listener)
		{
			if (listeners.ContainsKey(type)) listeners[type].Remove(listener);
		}
		/// <summary>
		/// The level argument is ignored: the listener goes on DEBUG_MESSAGE, and only when the
		/// constructor got debug true. The real client instead registers it for the log event of
		/// the given level.
		/// </summary>
		public void AddLogListener(LogLevel level, EventListenerDelegate listener) { if (debug) AddEventListener(SFSEvent.DEBUG_MESSAGE, listener); }

		public void Connect(string host, int port)
		{
			TcpClient c = new TcpClient();
			client = c;
			new Thread(() =>
			{
				bool opened = false;
				try
				{
					c.Connect(host, port);
					opened = true;
					writer = new StreamWriter(c.GetStream(), new UTF8Encoding(false)) { AutoFlush = true };
					connected = true;
					inbox.Enqueue(new JsonObject { ["t"] = "connection", ["ok"] = true });
					StreamReader reader = new StreamReader(c.GetStream(), Encoding.UTF8);
					string line;
					while ((line = reader.ReadLine()) != null) inbox.Enqueue(JsonNode.Parse(line).AsObject());
				}
				catch (Exception e)
				{
					if (!opened) { inbox.Enqueue(new JsonObject { ["t"] = "connection", ["ok"] = false, ["error"] = e.Message }); return; }
				}
				if (connected) { connected = false; inbox.Enqueue(new JsonObject { ["t"] = "lost", ["reason"] = "unknown" }); }
			}) { IsBackground = true }.Start();
		}

		public void Disconnect()
		{
			if (!connected) return;
			connected = false;
			UdpInited = false;
			try { client.Close(); } catch (Exception) { }
			inbox.Enqueue(new JsonObject { ["t"] = "lost", ["reason"] = "manual" });
		}

		public void Send(IRequest request)
		{
			if (!connected) return;
			JsonObject m = request.ToMessage();
			try { lock (writer) writer.WriteLine(m.ToJsonString()); }
			catch (Exception) { Disconnect(); }
		}

		/// <summary>
		/// Host and port are ignored; no UDP socket is opened, and UdpInited just copies whether
		/// the TCP connection is up.
		/// </summary>
		public void InitUDP(string host, int port)
		{
			UdpInited = connected;
			inbox.Enqueue(new JsonObject { ["t"] = "udp", ["ok"] = connected });
		}

		private static User ReadUser(JsonObject o, User into)
		{
			into.Id = (int)o["id"];
			into.Name = (string)o["name"];
			foreach (KeyValuePair<string, object> kv in VariableWire.Decode(o["vars"] as JsonObject))
				into.variables[kv.Key] = new SFSUserVariable(kv.Key, kv.Value);
			return into;
		}
		private User UserFrom(JsonObject o)
		{
			int id = (int)o["id"];
			User u = userManager.GetUserById(id) ?? new User();
			ReadUser(o, u);
			userManager.users[id] = u;
			return u;
		}
		private Room RoomFrom(JsonObject o)
		{
			int id = (int)o["id"];
			Room r;
			if (!rooms.TryGetValue(id, out r)) rooms[id] = r = new Room();
			r.Id = id;
			r.Name = (string)o["name"];
			r.IsGame = (bool)o["game"];
			SetRoomVariables(r, o["vars"] as JsonObject);
			r.users.Clear();
			foreach (JsonNode u in o["users"].AsArray()) r.users.Add(UserFrom(u.AsObject()));
			return r;
		}
		private static ArrayList SetRoomVariables(Room r, JsonObject vars)
		{
			ArrayList changed = new ArrayList();
			foreach (KeyValuePair<string, object> kv in VariableWire.Decode(vars))
			{
				if (kv.Value == null) r.variables.Remove(kv.Key);
				else r.variables[kv.Key] = new SFSRoomVariable(kv.Key, kv.Value);
				changed.Add(kv.Key);
			}
			return changed;
		}
		private Room RoomOf(JsonObject m) { Room r; rooms.TryGetValue((int)m["room"], out r); return r; }

		// Dispatches what has arrived since the last call.
		public void ProcessEvents()
		{
			JsonObject m;
			while (inbox.TryDequeue(out m))
			{
				Dictionary<string, object> p = new Dictionary<string, object>();
				string type = null;
				switch ((string)m["t"])
				{
					case "connection":
						type = SFSEvent.CONNECTION;
						p["success"] = (bool)m["ok"];
						p["errorMessage"] = (string)m["error"] ?? "";
						break;
					case "lost":
						type = SFSEvent.CONNECTION_LOST;
						p["reason"] = (string)m["reason"];
						rooms.Clear();
						UdpInited = false;
						break;
					case "udp":
						type = SFSEvent.UDP_INIT;
						p["success"] = (bool)m["ok"];
						if (!(bool)m["ok"]) p["errorMessage"] = "not connected";
						break;
					case "login":
						if ((bool)m["ok"])
						{
							MySelf = UserFrom(m["user"].AsObject());
							type = SFSEvent.LOGIN;
							p["user"] = MySelf;
							p["data"] = SFSObject.FromJson(m["data"] as JsonObject);
						}
						else
						{
							type = SFSEvent.LOGIN_ERROR;
							p["errorMessage"] = (string)m["error"];
							// Always 0 here, where the real client passes on the error code the
							// server gave for the failed login.
							p["errorCode"] = (short)0;
						}
						break;
					case "join":
						type = SFSEvent.ROOM_JOIN;
						p["room"] = RoomFrom(m["room"].AsObject());
						break;
					case "uenter":
						{
							User u = UserFrom(m["user"].AsObject());
							Room r = RoomOf(m);
							if (r != null && !r.users.Contains(u)) r.users.Add(u);
							type = SFSEvent.USER_ENTER_ROOM;
							p["user"] = u;
							p["room"] = r;
						}
						break;
					case "uexit":
						{
							User u = userManager.GetUserById((int)m["user"]);
							Room r = RoomOf(m);
							if (r != null) r.users.Remove(u);
							type = SFSEvent.USER_EXIT_ROOM;
							p["user"] = u;
							p["room"] = r;
						}
						break;
					case "ext":
						type = SFSEvent.EXTENSION_RESPONSE;
						p["cmd"] = (string)m["cmd"];
						p["params"] = SFSObject.FromJson(m["params"] as JsonObject);
						break;
					case "pub":
						type = SFSEvent.PUBLIC_MESSAGE;
						p["room"] = RoomOf(m);
						p["sender"] = userManager.GetUserById((int)m["sender"]);
						p["message"] = (string)m["msg"];
						break;
					case "rvars":
						{
							Room r = RoomOf(m);
							if (r == null) break;
							type = SFSEvent.ROOM_VARIABLES_UPDATE;
							p["room"] = r;
							p["changedVars"] = SetRoomVariables(r, m["vars"] as JsonObject);
						}
						break;
					case "uvars":
						{
							User u = UserFrom(m["user"].AsObject());
							type = SFSEvent.USER_VARIABLES_UPDATE;
							p["user"] = u;
							p["changedVars"] = new ArrayList(m["changed"].AsArray().Select(n => (string)n).ToArray());
						}
						break;
					case "admin":
					case "mod":
						type = (string)m["t"] == "admin" ? SFSEvent.ADMIN_MESSAGE : SFSEvent.MODERATOR_MESSAGE;
						p["message"] = (string)m["msg"];
						// Set to this client's own user, unlike the real client, where the sender
						// is the administrator or moderator who sent the message.
						p["sender"] = MySelf;
						break;
				}
				if (type == null) continue;
				Dispatch(SFSEvent.DEBUG_MESSAGE, new Dictionary<string, object> { ["message"] = "event " + type });
				Dispatch(type, p);
			}
		}
		private void Dispatch(string type, Dictionary<string, object> p)
		{
			List<EventListenerDelegate> list;
			if (!listeners.TryGetValue(type, out list)) return;
			BaseEvent e = new BaseEvent(type, p);
			foreach (EventListenerDelegate l in list.ToArray()) l(e);
		}
	}
}

namespace Sfs2X.Core
{
	public delegate void EventListenerDelegate(BaseEvent evt);

	public class BaseEvent
	{
		public string Type { get; private set; }
		public Dictionary<string, object> Params { get; private set; }
		public BaseEvent(string type, Dictionary<string, object> p) { Type = type; Params = p; }
	}

	public static class SFSEvent
	{
		public const string CONNECTION = "connection", CONNECTION_LOST = "connectionLost", CONNECTION_RETRY = "connectionRetry",
			CONNECTION_RESUME = "connectionResume", UDP_INIT = "udpInit", LOGIN = "login", LOGIN_ERROR = "loginError",
			LOGOUT = "logout", ROOM_JOIN = "roomJoin", ROOM_ADD = "roomAdd", ROOM_REMOVE = "roomRemove",
			ROOM_CREATION_ERROR = "roomCreationError", ROOM_VARIABLES_UPDATE = "roomVariablesUpdate",
			USER_ENTER_ROOM = "userEnterRoom", USER_EXIT_ROOM = "userExitRoom", USER_VARIABLES_UPDATE = "userVariablesUpdate",
			PUBLIC_MESSAGE = "publicMessage", ADMIN_MESSAGE = "adminMessage", MODERATOR_MESSAGE = "moderatorMessage",
			EXTENSION_RESPONSE = "extensionResponse", DEBUG_MESSAGE = "debugMessage";
	}
}

namespace Sfs2X.Logging
{
	public enum LogLevel { DEBUG = 100, INFO = 200, WARN = 300, ERROR = 400 }
}

namespace Sfs2X.Util
{
	// The scripts import this namespace; they use none of its types.
	public static class ClientVersion { public const string Stand = "stand-in"; }
}

namespace Sfs2X.Requests
{
	public interface IRequest
	{
		JsonObject ToMessage();
	}

	public class LoginRequest : IRequest
	{
		private readonly string user, pass, zone;
		private readonly ISFSObject data;
		public LoginRequest(string userName, string password, string zoneName, ISFSObject parameters) { user = userName; pass = password; zone = zoneName; data = parameters; }
		public JsonObject ToMessage()
		{
			return new JsonObject { ["t"] = "login", ["user"] = user, ["pass"] = pass, ["zone"] = zone, ["params"] = ((SFSObject)data ?? new SFSObject()).ToJson() };
		}
	}

	public class ExtensionRequest : IRequest
	{
		private readonly string cmd;
		private readonly ISFSObject data;
		private readonly Room room;
		private readonly bool udp;
		public ExtensionRequest(string extCmd, ISFSObject parameters) : this(extCmd, parameters, null, false) { }
		public ExtensionRequest(string extCmd, ISFSObject parameters, Room room) : this(extCmd, parameters, room, false) { }
		public ExtensionRequest(string extCmd, ISFSObject parameters, Room room, bool useUDP) { cmd = extCmd; data = parameters; this.room = room; udp = useUDP; }
		public JsonObject ToMessage()
		{
			return new JsonObject { ["t"] = "ext", ["cmd"] = cmd, ["params"] = ((SFSObject)data ?? new SFSObject()).ToJson(), ["room"] = room == null ? -1 : room.Id, ["udp"] = udp };
		}
	}

	public class PublicMessageRequest : IRequest
	{
		private readonly string message;
		private readonly Room room;
		/// <summary>
		/// The parameters argument is dropped, unlike the real request, which sends it along with
		/// the message. So no custom data reaches the server, and no PUBLIC_MESSAGE event carries
		/// any.
		/// </summary>
		public PublicMessageRequest(string message, ISFSObject parameters, Room room) { this.message = message; this.room = room; }
		public JsonObject ToMessage()
		{
			return new JsonObject { ["t"] = "pub", ["msg"] = message, ["room"] = room == null ? -1 : room.Id };
		}
	}
}
