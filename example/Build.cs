// Helpers for the scene builders: they make objects and wire fields the way a scene file would.
using UnityEngine;

public static class Build {
	public static GameObject Obj (string name, GameObject parent) {
		GameObject g = new GameObject(name);
		if (parent != null) {
			g.transform.parent = parent.transform;
		}
		return g;
	}

	public static GameObject Obj (string name, GameObject parent, Vector3 position) {
		GameObject g = Obj(name, parent);
		g.transform.position = position;
		return g;
	}

	public static GameObject Inactive (GameObject g) {
		g.SetActiveRecursively(false);
		return g;
	}

	// An EZ GUI control with its text child and a LanguageScript that fills the text from its name.
	public static T Control<T> (GameObject parent, string name, MonoBehaviour target, string method) where T : AutoSpriteControlBase {
		T control = Plain<T>(parent, name, target, method);
		control.gameObject.AddComponent<LanguageScript>();
		return control;
	}

	// An EZ GUI control whose text a script sets.
	public static T Plain<T> (GameObject parent, string name, MonoBehaviour target, string method) where T : AutoSpriteControlBase {
		GameObject g = Obj(name, parent);
		T control = g.AddComponent<T>();
		control.width = 120f;
		control.height = 30f;
		control.spriteText = Obj(name + "Text", g).AddComponent<SpriteText>();
		control.scriptWithMethodToInvoke = target;
		control.methodToInvoke = method;
		return control;
	}

	public static UIButton Button (GameObject parent, string name, MonoBehaviour target, string method) {
		return Control<UIButton>(parent, name, target, method);
	}

	public static SpriteText Text (GameObject parent, string name, string text) {
		SpriteText t = Obj(name, parent).AddComponent<SpriteText>();
		t.Text = text;
		return t;
	}

	public static GUIText Label (GameObject parent, string name, string text) {
		GUIText t = Obj(name, parent).AddComponent<GUIText>();
		t.text = text;
		return t;
	}

	public static AudioSource Sound (GameObject g, string clip, float seconds, bool loop) {
		AudioSource a = g.AddComponent<AudioSource>();
		a.clip = new AudioClip { name = clip, length = seconds };
		a.loop = loop;
		return a;
	}

	public static GUISkin Skin () {
		GUISkin skin = new GUISkin();
		skin.font = (Font)Resources.Load("Cartoon_Regular");
		return skin;
	}
}
