// Stand-in for the SmartFox 2X client API's data types: SFSObject/SFSArray (typed key-value data,
// written as JSON on the wire of this stand-in), users, rooms and their variables.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json.Nodes;

namespace Sfs2X.Entities.Data
{
	/// <summary>
	/// Only a subset of the real ISFSObject: there are no short, byte, array or nested-object
	/// putters, and no typed array getters.
	/// </summary>
	public interface ISFSObject
	{
		void PutInt(string key, int v);
		void PutLong(string key, long v);
		void PutFloat(string key, float v);
		void PutBool(string key, bool v);
		void PutUtfString(string key, string v);
		int GetInt(string key);
		long GetLong(string key);
		float GetFloat(string key);
		double GetDouble(string key);
		bool GetBool(string key);
		string GetUtfString(string key);
		ISFSObject GetSFSObject(string key);
		ISFSArray GetSFSArray(string key);
		bool ContainsKey(string key);
	}

	/// <summary>
	/// Read-only here, unlike the real ISFSArray: there are no Add methods, and an SFSArray gets
	/// its items only through FromJson.
	/// </summary>
	public interface ISFSArray
	{
		int Size();
		ISFSObject GetSFSObject(int index);
		int GetInt(int index);
	}

	// One typed value: its SFS type letter and the value.
	internal static class Wire
	{
		internal static JsonNode Encode(object v)
		{
			if (v == null) return new JsonArray("n", null);
			if (v is int) return new JsonArray("i", (int)v);
			if (v is long) return new JsonArray("l", (long)v);
			if (v is float) return new JsonArray("f", (float)v);
			if (v is double) return new JsonArray("d", (double)v);
			if (v is bool) return new JsonArray("b", (bool)v);
			if (v is string) return new JsonArray("s", (string)v);
			if (v is SFSObject) return new JsonArray("o", ((SFSObject)v).ToJson());
			if (v is SFSArray) return new JsonArray("a", ((SFSArray)v).ToJson());
			throw new ArgumentException("no SFS type for " + v.GetType());
		}
		internal static object Decode(JsonNode n)
		{
			JsonArray a = n.AsArray();
			JsonNode v = a[1];
			switch ((string)a[0])
			{
				case "i": return (int)v;
				case "l": return (long)v;
				case "f": return (float)v;
				case "d": return (double)v;
				case "b": return (bool)v;
				case "s": return (string)v;
				case "o": return SFSObject.FromJson(v.AsObject());
				case "a": return SFSArray.FromJson(v.AsArray());
				default: return null;
			}
		}
	}

	public class SFSObject : ISFSObject
	{
		private readonly Dictionary<string, object> data = new Dictionary<string, object>();

		public void PutInt(string key, int v) { data[key] = v; }
		public void PutLong(string key, long v) { data[key] = v; }
		public void PutFloat(string key, float v) { data[key] = v; }
		public void PutBool(string key, bool v) { data[key] = v; }
		public void PutUtfString(string key, string v) { data[key] = v; }
		private object Get(string key) { object v; return data.TryGetValue(key, out v) ? v : null; }
		public int GetInt(string key) { object v = Get(key); return v == null ? 0 : Convert.ToInt32(v, CultureInfo.InvariantCulture); }
		public long GetLong(string key) { object v = Get(key); return v == null ? 0L : Convert.ToInt64(v, CultureInfo.InvariantCulture); }
		public float GetFloat(string key) { object v = Get(key); return v == null ? 0f : Convert.ToSingle(v, CultureInfo.InvariantCulture); }
		public double GetDouble(string key) { object v = Get(key); return v == null ? 0.0 : Convert.ToDouble(v, CultureInfo.InvariantCulture); }
		public bool GetBool(string key) { object v = Get(key); return v != null && (bool)v; }
		public string GetUtfString(string key) { return (string)Get(key); }
		public ISFSObject GetSFSObject(string key) { return (ISFSObject)Get(key); }
		public ISFSArray GetSFSArray(string key) { return (ISFSArray)Get(key); }
		public bool ContainsKey(string key) { return data.ContainsKey(key); }

		public JsonObject ToJson()
		{
			JsonObject o = new JsonObject();
			foreach (KeyValuePair<string, object> kv in data) o[kv.Key] = Wire.Encode(kv.Value);
			return o;
		}
		public static SFSObject FromJson(JsonObject o)
		{
			SFSObject s = new SFSObject();
			if (o != null) foreach (KeyValuePair<string, JsonNode> kv in o) s.data[kv.Key] = Wire.Decode(kv.Value);
			return s;
		}
		public override string ToString() { return ToJson().ToJsonString(); }
	}

	public class SFSArray : ISFSArray
	{
		private readonly List<object> items = new List<object>();
		public int Size() { return items.Count; }
		public ISFSObject GetSFSObject(int index) { return (ISFSObject)items[index]; }
		public int GetInt(int index) { return Convert.ToInt32(items[index], CultureInfo.InvariantCulture); }
		public JsonArray ToJson()
		{
			JsonArray a = new JsonArray();
			foreach (object v in items) a.Add(Wire.Encode(v));
			return a;
		}
		public static SFSArray FromJson(JsonArray a)
		{
			SFSArray s = new SFSArray();
			foreach (JsonNode n in a) s.items.Add(Wire.Decode(n));
			return s;
		}
	}
}

namespace Sfs2X.Entities.Variables
{
	using Sfs2X.Entities.Data;

	public interface UserVariable
	{
		string Name { get; }
		object Value { get; }
		int GetIntValue();
		double GetDoubleValue();
		bool GetBoolValue();
		string GetStringValue();
	}

	public interface RoomVariable : UserVariable { }

	public class SFSUserVariable : UserVariable
	{
		private readonly string name;
		private readonly object val;
		public SFSUserVariable(string name, object val) { this.name = name; this.val = val; }
		public string Name { get { return name; } }
		public object Value { get { return val; } }
		public int GetIntValue() { return (int)val; }
		public double GetDoubleValue() { return Convert.ToDouble(val, CultureInfo.InvariantCulture); }
		public bool GetBoolValue() { return (bool)val; }
		public string GetStringValue() { return (string)val; }
		public override string ToString() { return name + "=" + val; }
	}

	public class SFSRoomVariable : SFSUserVariable, RoomVariable
	{
		public SFSRoomVariable(string name, object val) : base(name, val) { }
	}

	internal static class VariableWire
	{
		internal static Dictionary<string, object> Decode(JsonObject o)
		{
			Dictionary<string, object> d = new Dictionary<string, object>();
			if (o != null) foreach (KeyValuePair<string, JsonNode> kv in o) d[kv.Key] = Wire.Decode(kv.Value);
			return d;
		}
	}
}

namespace Sfs2X.Entities
{
	using Sfs2X.Entities.Variables;

	public class User
	{
		internal readonly Dictionary<string, UserVariable> variables = new Dictionary<string, UserVariable>();
		public int Id { get; internal set; }
		public string Name { get; internal set; }
		public UserVariable GetVariable(string name) { UserVariable v; return variables.TryGetValue(name, out v) ? v : null; }
		public bool ContainsVariable(string name) { return variables.ContainsKey(name); }
		public List<UserVariable> GetVariables() { return new List<UserVariable>(variables.Values); }
	}

	public class Room
	{
		internal readonly Dictionary<string, RoomVariable> variables = new Dictionary<string, RoomVariable>();
		internal readonly List<User> users = new List<User>();
		public int Id { get; internal set; }
		public string Name { get; internal set; }
		public bool IsGame { get; internal set; }
		public RoomVariable GetVariable(string name) { RoomVariable v; return variables.TryGetValue(name, out v) ? v : null; }
		public bool ContainsVariable(string name) { return variables.ContainsKey(name); }
		public List<RoomVariable> GetVariables() { return new List<RoomVariable>(variables.Values); }
		public List<User> UserList { get { return new List<User>(users); } }
	}

	public class SFSUserManager
	{
		internal readonly Dictionary<int, User> users = new Dictionary<int, User>();
		public User GetUserById(int id) { User u; return users.TryGetValue(id, out u) ? u : null; }
	}
}
