// Stand-in for the Unity engine's object model: Object with Unity's fake null, GameObject with its
// Unity 3 active flag, components, Instantiate and Destroy, and the attributes the scripts carry.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		private static int nextId = 1;
		private readonly int id = nextId++;
		internal bool destroyed;
		private string objectName = "";

		public virtual string name { get { return objectName; } set { objectName = value; } }
		public int GetInstanceID() { return id; }

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = ReferenceEquals(a, null) || a.destroyed, bn = ReferenceEquals(b, null) || b.destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object && this == (Object)o; }
		public override int GetHashCode() { return id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object o) { Destroy(o, 0f); }
		public static void Destroy(Object o, float t)
		{
			if (o) Engine.ScheduleDestroy(o, Time.time + t);
		}
		public static void DestroyImmediate(Object o) { if (o) o.DestroyNow(); }
		internal virtual void DestroyNow() { destroyed = true; }

		public static Object Instantiate(Object original) { return Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, position, rotation); }

		private static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original is Component ? ((Component)original).gameObject : original as GameObject;
			if (source == null)
			{
				// MemberwiseClone also copies the private id, so the copy has the same
				// GetInstanceID and hash code as the original, unlike Unity, which gives every
				// copy a new instance ID. Reference fields are shared between the two objects, not
				// copied.
				Object copy = (Object)original.MemberwiseClone();
				copy.destroyed = false;
				return copy;
			}
			Engine.BeginLoad();
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = source.CloneTree(null, map);
			clone.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component) ((Component)pair.Value).CopyFrom((Component)pair.Key, map);
			foreach (Object o in map.Values)
				if (o is GameObject) Engine.Activate((GameObject)o);
			if (position.HasValue) clone.transform.position = position.Value;
			if (rotation.HasValue) clone.transform.rotation = rotation.Value;
			Engine.EndLoad();
			return original is Component ? map[original] : clone;
		}

		/// <summary>
		/// Only components are collected, so asking for typeof(GameObject) gives an empty array.
		/// Unity returns the active GameObjects.
		/// </summary>
		public static Object[] FindObjectsOfType(Type t)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject g in Engine.Objects())
				if (g.active) foreach (Component c in g.GetComponents(t)) found.Add(c);
			Array result = Array.CreateInstance(t, found.Count);
			for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
			return (Object[])result;
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isAsset;
		private bool activeSelf = true;
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			isAsset = Engine.BuildingAsset;
			components.Add(new Transform());
			components[0].Attach(this);
			if (!isAsset) Engine.Register(this);
		}
		public GameObject(string name, params Type[] types) : this(name)
		{
			foreach (Type t in types) AddComponent(t);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }

		public bool active
		{
			get { return activeSelf; }
			set
			{
				if (activeSelf == value) return;
				activeSelf = value;
				if (value) Engine.Activate(this);
				else foreach (Component c in components.ToArray()) c.Deactivate();
			}
		}
		// The whole hierarchy changes state first; then its scripts hear of it, top down.
		public void SetActiveRecursively(bool state)
		{
			List<GameObject> changed = new List<GameObject>();
			Collect(state, changed);
			foreach (GameObject g in changed)
			{
				if (g.destroyed || g.activeSelf != state) continue;
				if (state) Engine.Activate(g);
				else foreach (Component c in g.components.ToArray()) c.Deactivate();
			}
		}
		private void Collect(bool state, List<GameObject> changed)
		{
			if (activeSelf != state) { activeSelf = state; changed.Add(this); }
			foreach (Transform child in transform.children) child.gameObject.Collect(state, changed);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type t)
		{
			Component c = (Component)Activator.CreateInstance(t, true);
			c.Attach(this);
			components.Add(c);
			if (active && !isAsset) Engine.Activate(this);
			return c;
		}

		public Component GetComponent(Type t)
		{
			foreach (Component c in components) if (!c.destroyed && t.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }
		public Component GetComponent(string typeName)
		{
			foreach (Component c in components) if (!c.destroyed && c.GetType().Name == typeName) return c;
			return null;
		}
		public Component[] GetComponents(Type t) { return components.FindAll(c => !c.destroyed && t.IsInstanceOfType(c)).ToArray(); }
		public T[] GetComponents<T>() where T : class { return Array.ConvertAll(GetComponents(typeof(T)), c => c as T); }

		internal void CollectInChildren(Type t, bool includeInactive, List<Component> into)
		{
			if (!includeInactive && !active) return;
			foreach (Component c in components) if (!c.destroyed && t.IsInstanceOfType(c)) into.Add(c);
			foreach (Transform child in transform.children) child.gameObject.CollectInChildren(t, includeInactive, into);
		}
		public Component[] GetComponentsInChildren(Type t) { return GetComponentsInChildren(t, false); }
		public Component[] GetComponentsInChildren(Type t, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(t, includeInactive, list);
			return list.ToArray();
		}
		public T[] GetComponentsInChildren<T>() where T : class { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class { return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => c as T); }
		public Component GetComponentInChildren(Type t)
		{
			Component[] all = GetComponentsInChildren(t);
			return all.Length > 0 ? all[0] : null;
		}
		public T GetComponentInChildren<T>() where T : class { return GetComponentInChildren(typeof(T)) as T; }

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }

		public void SendMessage(string method) { SendMessage(method, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string method, object value) { SendMessage(method, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string method, object value, SendMessageOptions options)
		{
			if (!active) return;
			bool received = false;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour && !c.destroyed)
					received |= ((MonoBehaviour)c).Receive(method, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + method + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split(new char[] { '/' }, 2);
				foreach (GameObject g in Engine.Objects())
					if (g.active && g.name == parts[0] && g.transform.parent == null)
					{
						Transform t = g.transform.Find(parts[1]);
						if (t != null && t.gameObject.active) return t.gameObject;
					}
				return null;
			}
			foreach (GameObject g in Engine.Objects()) if (g.active && g.name == name) return g;
			return null;
		}

		internal GameObject CloneTree(Transform parent, Dictionary<Object, Object> map)
		{
			bool building = Engine.BuildingAsset;
			Engine.BuildingAsset = false;
			GameObject g = new GameObject(name);
			Engine.BuildingAsset = building;
			g.activeSelf = activeSelf;
			g.tag = tag;
			g.layer = layer;
			map[this] = g;
			map[transform] = g.transform;
			foreach (Component c in components)
				if (!(c is Transform) && !c.destroyed)
				{
					Component n = (Component)Activator.CreateInstance(c.GetType(), true);
					n.Attach(g);
					g.components.Add(n);
					map[c] = n;
				}
			if (parent != null) g.transform.SetParentLocal(parent);
			foreach (Transform child in transform.children) child.gameObject.CloneTree(g.transform, map);
			return g;
		}

		internal override void DestroyNow()
		{
			if (destroyed) return;
			Transform tr = transform;
			foreach (Transform child in tr.children.ToArray()) child.gameObject.DestroyNow();
			if (tr.parent != null) tr.parent.children.Remove(tr);
			foreach (Component c in components.ToArray()) if (c != tr) c.DestroyNow();
			tr.DestroyNow();
			base.DestroyNow();
			Engine.Unregister(this);
		}
	}

	public class Component : Object
	{
		private GameObject owner;
		internal bool awoken, live;

		internal void Attach(GameObject g) { owner = g; }
		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }
		public bool active { get { return owner.active; } set { owner.active = value; } }

		public Rigidbody rigidbody { get { return owner.rigidbody; } }
		public Collider collider { get { return owner.collider; } }
		public Renderer renderer { get { return owner.renderer; } }
		public AudioSource audio { get { return owner.audio; } }
		public Camera camera { get { return owner.camera; } }
		public Light light { get { return owner.light; } }
		public GUIText guiText { get { return owner.guiText; } }
		public GUITexture guiTexture { get { return owner.guiTexture; } }
		public ParticleEmitter particleEmitter { get { return owner.particleEmitter; } }
		public Animation animation { get { return owner.animation; } }

		public Component GetComponent(Type t) { return owner.GetComponent(t); }
		public T GetComponent<T>() where T : class { return owner.GetComponent<T>(); }
		public Component GetComponent(string t) { return owner.GetComponent(t); }
		public Component[] GetComponents(Type t) { return owner.GetComponents(t); }
		public T[] GetComponents<T>() where T : class { return owner.GetComponents<T>(); }
		public Component GetComponentInChildren(Type t) { return owner.GetComponentInChildren(t); }
		public T GetComponentInChildren<T>() where T : class { return owner.GetComponentInChildren<T>(); }
		public Component[] GetComponentsInChildren(Type t) { return owner.GetComponentsInChildren(t); }
		public Component[] GetComponentsInChildren(Type t, bool includeInactive) { return owner.GetComponentsInChildren(t, includeInactive); }
		public T[] GetComponentsInChildren<T>() where T : class { return owner.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class { return owner.GetComponentsInChildren<T>(includeInactive); }
		public void SendMessage(string method) { owner.SendMessage(method); }
		public void SendMessage(string method, object value) { owner.SendMessage(method, value); }
		public void SendMessage(string method, object value, SendMessageOptions options) { owner.SendMessage(method, value, options); }

		internal virtual bool IsEnabled { get { return true; } }
		internal bool Running { get { return live && !destroyed && owner.active; } }

		// Awake once, then OnEnable, while the object is active (and the behaviour enabled).
		internal void Activate()
		{
			if (destroyed || !owner.active || owner.isAsset) return;
			if (!awoken)
			{
				awoken = true;
				Call("Awake");
				if (destroyed || !owner.active) return;
			}
			if (!live && IsEnabled)
			{
				live = true;
				Call("OnEnable");
			}
		}
		internal void Deactivate()
		{
			if (!live) return;
			live = false;
			Call("OnDisable");
			OnStopped();
		}
		internal virtual void OnStopped() { }
		internal virtual void Call(string method) { }

		// Copies what the scene would serialize: public fields of scripts, all state of engine parts,
		// with references into the cloned hierarchy pointed at their clones.
		internal virtual void CopyFrom(Component src, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Component).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (engine || f.IsPublic || f.IsDefined(typeof(SerializeField), false))
						f.SetValue(this, Remap(f.GetValue(src), map));
			}
		}
		internal static object Remap(object v, Dictionary<Object, Object> map)
		{
			Object o = v as Object;
			if (!ReferenceEquals(o, null)) { Object m; return map.TryGetValue(o, out m) ? m : v; }
			Array a = v as Array;
			if (a != null)
			{
				Array n = (Array)a.Clone();
				for (int i = 0; i < n.Length; i++) n.SetValue(Remap(a.GetValue(i), map), i);
				return n;
			}
			IList l = v as IList;
			if (l != null && v.GetType().IsGenericType)
			{
				IList n = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in l) n.Add(Remap(e, map));
				return n;
			}
			return v;
		}

		internal override void DestroyNow()
		{
			if (destroyed) return;
			Deactivate();
			if (awoken) Call("OnDestroy");
			base.DestroyNow();
			owner.components.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		private bool enabledSelf = true;
		public bool enabled
		{
			get { return enabledSelf; }
			set
			{
				if (enabledSelf == value) return;
				enabledSelf = value;
				if (value) Activate(); else Deactivate();
			}
		}
		internal override bool IsEnabled { get { return enabledSelf; } }
	}

	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)]
	public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute { public RequireComponent(Type t) { } }
}
