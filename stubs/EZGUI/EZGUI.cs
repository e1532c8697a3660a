// Stand-in for the EZ GUI package the scripts use (sprites, sprite text, buttons, toggles, sliders,
// panel manager). Controls hold their text and state; a press, toggle or slide (made by the host)
// calls the method named by methodToInvoke on scriptWithMethodToInvoke, as EZ GUI does. Nothing is drawn.
using UnityEngine;

public class SpriteRoot : MonoBehaviour
{
	public float width = 1f, height = 1f;
	public Color color = Color.white;
	public Color Color { get { return color; } set { color = value; } }
	public void SetColor(Color c) { color = c; }
	public Vector3 TopLeft { get { return new Vector3(-width / 2f, height / 2f, 0f); } }
	public Vector3 BottomRight { get { return new Vector3(width / 2f, -height / 2f, 0f); } }
}

public class PackedSprite : SpriteRoot { }

public class SpriteText : MonoBehaviour
{
	public string text = "";
	public TextAsset font = new TextAsset { name = "Cartoon" };
	public Material fontMaterial;
	public float characterSize = 24f;
	public float maxWidth;
	public Color color = Color.white;

	public string Text { get { return text; } set { text = value ?? ""; } }
	public Color Color { get { return color; } set { color = value; } }
	public void SetColor(Color c) { color = c; }
	public void SetFont(TextAsset fontDef, Material mat) { if (fontDef != null) font = fontDef; fontMaterial = mat; }
	public void SetCharacterSize(float size) { characterSize = size; }
	public void SetCamera(Camera c) { }
	// Lines the text takes at half a character size per character within maxWidth.
	public int GetDisplayLineCount()
	{
		if (maxWidth <= 0f || characterSize <= 0f) return text.Split('\n').Length;
		int perLine = Mathf.Max(1, (int)(maxWidth / (characterSize * 0.5f)));
		int lines = 0;
		foreach (string l in text.Split('\n')) lines += Mathf.Max(1, (l.Length + perLine - 1) / perLine);
		return lines;
	}
	public Vector3 TopLeft { get { return new Vector3(0f, 0f, 0f); } }
	public Vector3 BottomRight { get { return new Vector3(text.Length * characterSize * 0.5f, -characterSize, 0f); } }
}

public class AutoSpriteControlBase : SpriteRoot
{
	public SpriteText spriteText;
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";

	public string Text
	{
		get { return spriteText == null ? "" : spriteText.Text; }
		set { if (spriteText != null) spriteText.Text = value; }
	}
	protected void InvokeMethod()
	{
		if (scriptWithMethodToInvoke != null && methodToInvoke != "") scriptWithMethodToInvoke.Call(methodToInvoke);
	}
	// Host side: the player taps the control.
	public virtual void Press() { InvokeMethod(); }
}

public class UIButton : AutoSpriteControlBase { }

public class UIStateToggleBtn : AutoSpriteControlBase
{
	public string[] states = { "On", "Off" };
	private int state;
	public int StateNum { get { return state; } }
	public void SetToggleState(int s) { state = Mathf.Clamp(s, 0, states.Length - 1); }
	public override void Press()
	{
		state = (state + 1) % states.Length;
		InvokeMethod();
	}
	// Host side: the player flips the toggle to a state.
	public void Toggle(int s)
	{
		SetToggleState(s);
		InvokeMethod();
	}
}

public class UISlider : AutoSpriteControlBase
{
	private float value;
	public float Value { get { return value; } set { this.value = Mathf.Clamp01(value); } }
	// Host side: the player drags the slider to a value.
	public void Slide(float v)
	{
		Value = v;
		InvokeMethod();
	}
}

// Shows one child panel (by name) of this object and hides the others.
public class UIPanelManager : MonoBehaviour
{
	public void BringIn(string panelName)
	{
		foreach (Transform child in transform)
			if (child.name != panelName && child.gameObject.active) child.gameObject.SetActiveRecursively(false);
		Transform panel = transform.Find(panelName);
		if (panel != null && !panel.gameObject.active) panel.gameObject.SetActiveRecursively(true);
	}
}

public class UIManager : MonoBehaviour
{
	public bool autoRotateKeyboardLandscapeLeft = true, autoRotateKeyboardLandscapeRight = true;
	public bool autoRotateKeyboardPortrait = true, autoRotateKeyboardPortraitUpsideDown = true;
}
