// Stand-in for the Unity engine's visual and sound components: a perspective Camera for projections,
// renderers with materials, GUIText/GUITexture, particle emitters and AudioSources that know whether
// they are playing. Nothing is drawn; the host prints what is shown.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f;
		/// <summary>
		/// Here the aspect is read-only and always comes from the Screen size, whereas Unity also
		/// lets scripts set a camera's aspect.
		/// </summary>
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		public static Camera main
		{
			get
			{
				foreach (GameObject g in Engine.Objects())
					if (g.active && g.tag == "MainCamera")
					{
						Camera c = g.GetComponent<Camera>();
						if (c && c.enabled) return c;
					}
				return null;
			}
		}
		public static Camera mainCamera { get { return main; } }

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 l = transform.InverseTransformDirection(p - transform.position);
			float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float z = Mathf.Abs(l.z) < 1e-6f ? 1e-6f : l.z;
			return new Vector3((l.x / (z * t * aspect) + 1f) * 0.5f, (l.y / (z * t) + 1f) * 0.5f, l.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = WorldToViewportPoint(p);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
	}

	public static class GeometryUtility
	{
		// The six frustum planes (left, right, bottom, top, near, far), normals pointing inside.
		public static Plane[] CalculateFrustumPlanes(Camera c)
		{
			Transform t = c.transform;
			float v = c.fieldOfView * 0.5f * Mathf.Deg2Rad;
			float h = Mathf.Atan(Mathf.Tan(v) * c.aspect);
			Vector3 p = t.position, f = t.forward, u = t.up, r = t.right;
			return new Plane[]
			{
				new Plane(Quaternion.AngleAxis(-h * Mathf.Rad2Deg, u) * r, p),
				new Plane(Quaternion.AngleAxis(h * Mathf.Rad2Deg, u) * -r, p),
				new Plane(Quaternion.AngleAxis(v * Mathf.Rad2Deg, r) * u, p),
				new Plane(Quaternion.AngleAxis(-v * Mathf.Rad2Deg, r) * -u, p),
				new Plane(f, p + f * c.nearClipPlane),
				new Plane(-f, p + f * c.farClipPlane)
			};
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		private Material shared;
		private Material own;
		public Material sharedMaterial
		{
			get { if (shared == null) shared = new Material(); return shared; }
			set { shared = value; own = null; }
		}
		public Material material
		{
			get { if (own == null) { own = new Material(sharedMaterial); shared = own; } return own; }
			set { own = value; shared = value; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class Light : Behaviour
	{
		public Color color = Color.white;
	}

	public class GUIText : Behaviour
	{
		public string text = "";
		public Font font;
		public Material material = new Material();
		public Vector2 pixelOffset;
	}

	public class GUITexture : Behaviour
	{
		public Texture texture;
		public Rect pixelInset;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public bool enabled = true;
		public float minEmission = 50f, maxEmission = 50f;
		/// <summary>
		/// The body is empty and there are no particles, so nothing is cleared, whereas Unity's
		/// emitter removes its live particles.
		/// </summary>
		public void ClearParticles() { }
	}

	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public class Animation : Behaviour
	{
		public WrapMode wrapMode;
		/// <summary>
		/// These Play and Stop methods do nothing and return no value, whereas Unity's
		/// Animation.Play runs the clip and returns a bool.
		/// </summary>
		public void Play() { }
		public void Play(string name) { }
		public void Stop() { }
	}

	public class AudioSource : Behaviour
	{
		private static readonly List<AudioSource> playing = new List<AudioSource>();
		public AudioClip clip;
		public bool loop, mute;
		public float pitch = 1f;
		private float endsAt;
		private bool isOn;

		public bool isPlaying { get { return isOn; } }
		public void Play()
		{
			isOn = true;
			endsAt = Time.time + (clip != null ? clip.length : 1f) / Mathf.Max(0.01f, Mathf.Abs(pitch));
			if (!playing.Contains(this)) playing.Add(this);
		}
		public void Stop() { isOn = false; playing.Remove(this); }

		// A sound that does not loop stops when its clip has played.
		internal static void Tick()
		{
			foreach (AudioSource a in playing.ToArray())
				if (!a || (!a.loop && Time.time >= a.endsAt) || !a.gameObject.active) a.Stop();
		}
	}
}
