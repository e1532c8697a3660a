// Stand-in for the Unity engine's input and device classes: Input state that the host sets (touches,
// acceleration, buttons, keys, axes), the Unity 3 iPhoneInput/iPhoneSettings, Handheld, SystemInfo.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position, deltaPosition;
		public TouchPhase phase;
		public int tapCount;
	}

	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space, Plus, Minus, Backslash, Q, E, W, A, S, D,
		UpArrow, DownArrow, LeftArrow, RightArrow, Mouse0
	}

	public static class Input
	{
		private static readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>();
		private static readonly List<Touch> touchList = new List<Touch>();
		public static Vector3 acceleration = new Vector3(0, 0, -1);

		// Host side: press or release a button or key (by name), put a finger down. The host has no axes.
		public static void SetButton(string name, bool pressed)
		{
			if (pressed) { if (held.Add(name)) down.Add(name); }
			else if (held.Remove(name)) up.Add(name);
		}
		public static void SetTouch(int finger, Vector2 pos, TouchPhase phase)
		{
			int i = touchList.FindIndex(t => t.fingerId == finger);
			Touch old = i >= 0 ? touchList[i] : new Touch { fingerId = finger, position = pos };
			// Every touch here reports a tapCount of 1, whereas Unity counts repeated quick taps.
			Touch n = new Touch { fingerId = finger, position = pos, deltaPosition = pos - old.position, phase = phase, tapCount = 1 };
			if (i >= 0) touchList[i] = n; else touchList.Add(n);
		}
		internal static void EndFrame()
		{
			down.Clear();
			up.Clear();
			touchList.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			for (int i = 0; i < touchList.Count; i++)
			{
				Touch t = touchList[i];
				t.phase = TouchPhase.Stationary;
				t.deltaPosition = Vector2.zero;
				touchList[i] = t;
			}
		}
		internal static void Reset() { held.Clear(); down.Clear(); up.Clear(); touchList.Clear(); acceleration = new Vector3(0, 0, -1); }

		public static Touch[] touches { get { return touchList.ToArray(); } }
		public static bool GetButton(string name) { return held.Contains(name); }
		public static bool GetButtonDown(string name) { return down.Contains(name); }
		public static bool GetKey(KeyCode k) { return held.Contains(k.ToString()); }
		public static bool GetKeyDown(KeyCode k) { return down.Contains(k.ToString()); }
		public static bool GetKeyUp(KeyCode k) { return up.Contains(k.ToString()); }
		public static bool GetKey(string k) { return held.Contains(k); }
		public static bool GetKeyDown(string k) { return down.Contains(k); }
		public static bool GetMouseButton(int b) { return held.Contains("Mouse" + b); }
		/// <summary>
		/// This stub always returns 0 because the host sets no axes, whereas Unity returns the
		/// current value of a configured axis.
		/// </summary>
		public static float GetAxis(string name) { return 0f; }
	}

	public static class iPhoneInput
	{
		public static Vector3 acceleration { get { return Input.acceleration; } }
	}

	public static class iPhoneSettings
	{
		public static string uniqueIdentifier = "0000-STANDIN";
		public static bool verticalOrientation;
		public static bool screenCanDarken = true;
	}

	public static class Handheld
	{
		public static void Vibrate() { Debug.Log("Handheld.Vibrate"); }
	}

	public static class SystemInfo
	{
		public static string processorType { get { return "stand-in " + System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture; } }
	}
}
