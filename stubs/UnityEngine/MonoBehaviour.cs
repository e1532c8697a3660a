// Stand-in for the Unity engine's MonoBehaviour: engine callbacks and SendMessage found by name
// (private methods too), Invoke, and coroutines (yield null, WaitForSeconds, nested coroutines).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }

	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class WaitForFixedUpdate : YieldInstruction { }

	public class Coroutine : YieldInstruction
	{
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal readonly MonoBehaviour owner;
		internal float resumeAt;
		internal object waitingFor;
		internal bool done;
		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }

		// Runs until the next yield; false once finished.
		internal bool Step()
		{
			while (stack.Count > 0)
			{
				IEnumerator top = stack.Peek();
				if (!top.MoveNext()) { stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator) { stack.Push((IEnumerator)y); continue; }
				if (y is WaitForSeconds) resumeAt = Time.time + ((WaitForSeconds)y).seconds;
				else if (y is Coroutine || y is WWW) waitingFor = y;
				return true;
			}
			done = true;
			return false;
		}
		internal bool Ready
		{
			get
			{
				if (Time.time < resumeAt) return false;
				if (waitingFor is Coroutine && !((Coroutine)waitingFor).done) return false;
				if (waitingFor is WWW && !((WWW)waitingFor).isDone) return false;
				waitingFor = null;
				return true;
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal bool started;
		public bool useGUILayout = true;

		internal static MethodInfo Find(Type t, string name)
		{
			string key = t.FullName + ":" + name;
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type k = t; k != null && m == null; k = k.BaseType)
				foreach (MethodInfo mi in k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && mi.GetParameters().Length <= 1) { m = mi; if (mi.GetParameters().Length == 0) break; }
			methods[key] = m;
			return m;
		}
		internal bool Has(string method) { return Find(GetType(), method) != null; }

		internal override void Call(string method) { Receive(method, null); }
		internal void Call(string method, object arg) { Receive(method, arg); }

		// Calls the method by name with the argument where it takes one; an IEnumerator result runs as a coroutine.
		internal bool Receive(string method, object arg)
		{
			MethodInfo m = Find(GetType(), method);
			if (m == null) return false;
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { arg };
			object result;
			try { result = m.Invoke(this, args); }
			catch (TargetInvocationException e) { Engine.Report(e.InnerException, this, method); return true; }
			if (result is IEnumerator) StartCoroutine((IEnumerator)result);
			return true;
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine(this, routine);
			try { if (!c.Step()) return c; }
			catch (Exception e) { Engine.Report(e, this, "coroutine"); c.done = true; return c; }
			coroutines.Add(c);
			return c;
		}
		public Coroutine StartCoroutine(string method) { return StartCoroutine(method, null); }
		/// <summary>
		/// A method name with no match leaves m null, so this throws NullReferenceException. Unity
		/// logs an error instead.
		/// </summary>
		public Coroutine StartCoroutine(string method, object value)
		{
			MethodInfo m = Find(GetType(), method);
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
			return StartCoroutine((IEnumerator)m.Invoke(this, args));
		}
		internal override void OnStopped() { coroutines.Clear(); }

		internal void RunCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (!Running) return;
				if (c.done || !coroutines.Contains(c) || !c.Ready) continue;
				bool more;
				try { more = c.Step(); }
				catch (Exception e) { Engine.Report(e, this, "coroutine"); more = false; c.done = true; }
				if (!more) coroutines.Remove(c);
			}
		}

		public void Invoke(string method, float time) { Engine.AddInvoke(this, method, time); }
		public void CancelInvoke() { Engine.CancelInvoke(this, null); }
		public void CancelInvoke(string method) { Engine.CancelInvoke(this, method); }
	}
}
