// Stand-in for the Unity engine's assets and storage: PlayerPrefs kept in a file, Resources read from
// the Resources folder beside the program (src/Resources), and the downloadable asset bundles
// (WWW.LoadFromCacheOrDownload, AssetBundle, Caching) served from bundles the host registers,
// finishing after a short simulated download.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private static Dictionary<string, object> values;
		private static string path;

		// Where the preferences live; set by the host before the first use.
		public static string FilePath
		{
			get { return path; }
			set { path = value; values = null; }
		}
		private static Dictionary<string, object> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, object>();
				if (path != null && File.Exists(path))
					foreach (string line in File.ReadAllLines(path))
					{
						string[] p = line.Split(new char[] { '\t' }, 3);
						if (p.Length < 3) continue;
						if (p[1] == "int") values[p[0]] = int.Parse(p[2], CultureInfo.InvariantCulture);
						else if (p[1] == "float") values[p[0]] = float.Parse(p[2], CultureInfo.InvariantCulture);
						else values[p[0]] = p[2].Replace("\\n", "\n").Replace("\\t", "\t");
					}
				return values;
			}
		}
		// Host side: what is stored now.
		public static Dictionary<string, object> All { get { return new Dictionary<string, object>(Values); } }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void SetInt(string key, int v) { Values[key] = v; }
		public static void SetFloat(string key, float v) { Values[key] = v; }
		public static void SetString(string key, string v) { Values[key] = v; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int d) { object v; return Values.TryGetValue(key, out v) && v is int ? (int)v : d; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float d) { object v; return Values.TryGetValue(key, out v) && v is float ? (float)v : d; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string d) { object v; return Values.TryGetValue(key, out v) && v is string ? (string)v : d; }
		/// <summary>
		/// Unlike Unity, which saves to the platform's own preference storage, this stub writes a
		/// tab-separated text file at FilePath and does nothing while FilePath is null.
		/// </summary>
		public static void Save()
		{
			if (path == null) return;
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, object> kv in Values)
			{
				string type = kv.Value is int ? "int" : kv.Value is float ? "float" : "string";
				string text = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture)
					: kv.Value.ToString().Replace("\t", "\\t").Replace("\n", "\\n");
				lines.Add(kv.Key + "\t" + type + "\t" + text);
			}
			File.WriteAllLines(path, lines);
		}
	}

	public class TextAsset : Object
	{
		public string text = "";
		public override string ToString() { return text; }
	}

	public class Texture : Object
	{
		public int width = 1, height = 1;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Shader : Object
	{
		/// <summary>
		/// This stub always returns a new shader with the given name, whereas Unity returns null
		/// when no shader of that name exists.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		public Shader shader;
		public Material() { }
		public Material(Material source) { name = source.name; color = source.color; mainTexture = source.mainTexture; shader = source.shader; }
	}

	public class Font : Object
	{
		public Material material = new Material();
	}

	public class AudioClip : Object
	{
		public float length = 1f;
	}

	public static class Resources
	{
		// A file of the Resources folder, typed by its extension as Unity imports it.
		public static Object Load(string path)
		{
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(dir)) return null;
			foreach (string file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
			{
				if (Path.GetFileNameWithoutExtension(file) != Path.GetFileName(path)) continue;
				string name = Path.GetFileName(path);
				// This stub only recognises files ending in .txt, .png, .ttf or .wav and gives
				// null for any other file type, whereas Unity loads many more asset types.
				switch (Path.GetExtension(file).ToLowerInvariant())
				{
					case ".txt": return new TextAsset { name = name, text = File.ReadAllText(file) };
					case ".png": return ReadPng(name, File.ReadAllBytes(file));
					case ".ttf": return new Font { name = name };
					case ".wav": return new AudioClip { name = name };
				}
			}
			return null;
		}
		private static Texture2D ReadPng(string name, byte[] data)
		{
			Texture2D t = new Texture2D(1, 1) { name = name };
			// Only the width and height are read from the file here; no pixel data is loaded,
			// unlike a texture that Unity imports.
			if (data.Length >= 24)
			{
				t.width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
				t.height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			}
			return t;
		}
		/// <summary>
		/// The body is empty in this stub, so nothing is freed; Unity's version unloads unused
		/// assets and returns an AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets() { }
	}

	public class AssetBundle : Object
	{
		private readonly Dictionary<string, Func<Object>> assets = new Dictionary<string, Func<Object>>();
		private readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		// Host side: what the bundle holds, made on first load.
		public void Add(string assetName, Func<Object> make) { assets[assetName] = make; }
		public bool Contains(string assetName) { return assets.ContainsKey(assetName); }
		public Object Load(string assetName)
		{
			Object o;
			if (loaded.TryGetValue(assetName, out o) && o) return o;
			Func<Object> make;
			if (!assets.TryGetValue(assetName, out make)) return null;
			o = make();
			o.name = assetName;
			loaded[assetName] = o;
			return o;
		}
	}

	public static class Caching
	{
		// The list of cached bundles, kept in a file beside the preferences so a later start finds them.
		private static string CacheFile { get { return PlayerPrefs.FilePath == null ? null : PlayerPrefs.FilePath + ".cache"; } }
		private static readonly HashSet<string> memory = new HashSet<string>();
		private static string Key(string url, int version) { return url + "#" + version; }
		public static bool IsVersionCached(string url, int version)
		{
			string key = Key(url, version);
			if (memory.Contains(key)) return true;
			return CacheFile != null && File.Exists(CacheFile) && Array.IndexOf(File.ReadAllLines(CacheFile), key) >= 0;
		}
		internal static void Store(string url, int version)
		{
			memory.Add(Key(url, version));
			if (CacheFile != null) File.AppendAllLines(CacheFile, new string[] { Key(url, version) });
		}
		internal static void Reset() { memory.Clear(); }
	}

	public class WWW
	{
		private static readonly Dictionary<string, AssetBundle> bundles = new Dictionary<string, AssetBundle>();
		public static float DownloadSeconds = 3f;
		private readonly string url;
		private readonly int version;
		private readonly float started, seconds;
		private bool stored;

		// Host side: the bundle served at an address.
		public static void Register(string url, AssetBundle bundle) { bundles[url] = bundle; }
		internal static void Reset() { bundles.Clear(); Caching.Reset(); }

		private WWW(string url, int version, float seconds)
		{
			this.url = url;
			this.version = version;
			this.seconds = seconds;
			started = Time.time;
		}
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			return new WWW(url, version, Caching.IsVersionCached(url, version) ? 0f : DownloadSeconds);
		}
		public float progress { get { return seconds <= 0f ? 1f : Mathf.Clamp01((Time.time - started) / seconds); } }
		public string error { get { return bundles.ContainsKey(url) ? null : "Couldn't resolve host " + url; } }
		public bool isDone
		{
			get
			{
				if (error != null) return true;
				if (progress < 1f) return false;
				if (!stored && seconds > 0f) Caching.Store(url, version);
				stored = true;
				return true;
			}
		}
		public AssetBundle assetBundle
		{
			get
			{
				AssetBundle b;
				return isDone && bundles.TryGetValue(url, out b) ? b : null;
			}
		}
	}
}
