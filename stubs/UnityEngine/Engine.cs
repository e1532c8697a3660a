// Stand-in for the Unity engine's player loop and its statics (Time, Application, Screen, Debug).
// Engine is the part the host drives: it registers scene builders, runs frames on simulated time
// and calls the scripts' callbacks in Unity's order; it is not part of Unity's API.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace UnityEngine
{
	public static class Engine
	{
		private class Invocation { public MonoBehaviour target; public string method; public float at; }

		private static readonly List<GameObject> objects = new List<GameObject>();
		private static readonly List<GameObject> pending = new List<GameObject>();
		private static readonly List<Invocation> invokes = new List<Invocation>();
		private static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
		private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		private static int loading;
		private static readonly Stopwatch clock = Stopwatch.StartNew();
		private static double idle;
		internal static bool BuildingAsset;

		public static bool Realtime;
		public static bool QuitRequested;
		public static event Action<string> LevelLoaded;

		public static void RegisterScene(string name, Action builder) { scenes[name] = builder; }

		// Objects made inside build are assets (prefabs): not in the scene until instantiated.
		public static GameObject BuildAsset(Func<GameObject> build)
		{
			BuildingAsset = true;
			try { return build(); }
			finally { BuildingAsset = false; }
		}

		internal static void Register(GameObject g) { objects.Add(g); }
		internal static void Unregister(GameObject g) { objects.Remove(g); }
		internal static List<GameObject> Objects() { return new List<GameObject>(objects); }
		public static List<GameObject> SceneObjects() { return Objects(); }

		internal static void BeginLoad() { loading++; }
		internal static void EndLoad()
		{
			if (--loading > 0) return;
			while (pending.Count > 0)
			{
				GameObject[] batch = pending.ToArray();
				pending.Clear();
				foreach (GameObject g in batch) ActivateNow(g);
			}
		}
		internal static void Activate(GameObject g)
		{
			if (g.isAsset) return;
			if (loading > 0) { if (!pending.Contains(g)) pending.Add(g); }
			else ActivateNow(g);
		}
		private static void ActivateNow(GameObject g)
		{
			foreach (Component c in g.components.ToArray()) if (g.active) c.Activate();
		}

		internal static void LoadLevel(string name)
		{
			Action builder;
			if (!scenes.TryGetValue(name, out builder))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			BeginLoad();
			try { builder(); }
			finally { EndLoad(); }
			if (LevelLoaded != null) LevelLoaded(name);
		}

		// Destroyed in the order Destroy was called, each at its time.
		internal static void ScheduleDestroy(Object o, float at)
		{
			doomed.Add(new KeyValuePair<Object, float>(o, at));
		}
		internal static void AddInvoke(MonoBehaviour m, string method, float delay)
		{
			invokes.Add(new Invocation { target = m, method = method, at = Time.time + delay });
		}
		internal static void CancelInvoke(MonoBehaviour m, string method)
		{
			invokes.RemoveAll(i => i.target == (object)m && (method == null || i.method == method));
		}

		internal static void Report(Exception e, Object where, string method)
		{
			Debug.LogError(e.GetType().Name + ": " + e.Message + " (in " + where.GetType().Name + "." + method + ")\n" + e.StackTrace);
		}

		private static MonoBehaviour[] Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject g in objects)
				if (g.active)
					foreach (Component c in g.components)
						if (c is MonoBehaviour && c.Running) list.Add((MonoBehaviour)c);
			return list.ToArray();
		}
		private static void Phase(string method)
		{
			foreach (MonoBehaviour m in Behaviours())
				if (m.Running && m.started && m.Has(method)) m.Call(method);
		}
		private static void StartPhase()
		{
			foreach (MonoBehaviour m in Behaviours())
				if (m.Running && !m.started)
				{
					m.started = true;
					m.Call("Start");
				}
		}

		// One frame of Unity's loop.
		public static void Step()
		{
			Time.frameCount++;
			Time.time += Time.deltaTime;
			if (Realtime)
			{
				double wait = Time.time * 1000.0 + idle - clock.Elapsed.TotalMilliseconds;
				// While the host waits for a command the game's time stands still: no frames run to catch up.
				if (wait < -Time.deltaTime * 1000.0) { idle -= wait; wait = 0; }
				if (wait > 0) System.Threading.Thread.Sleep((int)wait);
			}
			StartPhase();
			// FixedUpdate runs exactly once per Step here, with the same fixed time step as the
			// frame, whereas Unity runs it zero or more times per frame depending on
			// fixedDeltaTime.
			Phase("FixedUpdate");
			Physics.Simulate(Time.deltaTime);
			StartPhase();
			Phase("Update");
			foreach (Invocation i in invokes.ToArray())
			{
				if (i.at > Time.time || !invokes.Contains(i)) continue;
				invokes.Remove(i);
				if (i.target) i.target.Call(i.method);
			}
			foreach (MonoBehaviour m in Behaviours()) if (m.coroutines.Count > 0) m.RunCoroutines();
			Phase("LateUpdate");
			GUI.BeginFrame();
			Phase("OnGUI");
			GUI.EndFrame();
			foreach (KeyValuePair<Object, float> d in doomed.ToArray())
				if (d.Value <= Time.time)
				{
					doomed.Remove(d);
					if (d.Key) d.Key.DestroyNow();
				}
			AudioSource.Tick();
			Input.EndFrame();
		}

		public static void RunSeconds(float seconds)
		{
			float end = Time.time + seconds;
			while (Time.time < end - 1e-4f && !QuitRequested) Step();
		}

		// Back to an empty engine, for a new start in the same process.
		public static void Reset()
		{
			foreach (GameObject g in objects.ToArray()) if (g) g.DestroyNow();
			objects.Clear();
			pending.Clear();
			invokes.Clear();
			doomed.Clear();
			scenes.Clear();
			LevelLoaded = null;
			loading = 0;
			QuitRequested = false;
			Time.time = 0f;
			Time.frameCount = 0;
			clock.Restart();
			idle = 0;
			Input.Reset();
			GUI.Reset();
			Physics.Reset();
			WWW.Reset();
		}
	}

	public static class Time
	{
		public static float time;
		/// <summary>
		/// Every frame here advances time by this fixed step, and timeScale is never applied,
		/// whereas in Unity deltaTime varies from frame to frame and is scaled by timeScale.
		/// </summary>
		public static float deltaTime = 0.02f;
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1f;
		public static int frameCount;
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, IPhonePlayer, Android }

	public static class Application
	{
		/// <summary>
		/// This stub always reports Android and always reports that the game is playing.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isPlaying { get { return true; } }
		public static void LoadLevelAdditive(string name) { Engine.LoadLevel(name); }
		public static void Quit() { Debug.Log("Application.Quit"); Engine.QuitRequested = true; }
		/// <summary>
		/// This stub only writes the address to the console and opens no browser, unlike Unity.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
	}

	public enum SleepTimeout { NeverSleep = -1, SystemSetting = -2 }

	public static class Screen
	{
		public static int width = 480;
		public static int height = 320;
		public static int sleepTimeout;
		public static bool lockCursor;
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		/// <summary>
		/// The body is empty, so nothing is drawn, whereas Unity draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
	}
}
