/*
 * Turns off keyboard auto-rotation on the UIManager and keeps the gui transform's x scale matched
 * to the screen's aspect ratio relative to 4:3.
 */
using UnityEngine;

public class GUIInit : MonoBehaviour
{
	public Transform gui;

	public UIManager uimanager;

	private static float standardRatio = 4f / 3f;

	private float h;
	private float w;

	private void Start()
	{
		uimanager.autoRotateKeyboardLandscapeLeft = false;
		uimanager.autoRotateKeyboardLandscapeRight = false;
		uimanager.autoRotateKeyboardPortrait = false;
		uimanager.autoRotateKeyboardPortraitUpsideDown = false;
		h = Screen.height;
		w = Screen.width;
		// For example, 1136x640 gives 1.775 / 1.333 ≈ 1.33, and any 4:3 screen gives 1.
		gui.localScale = new Vector3(w / h / standardRatio, 1f, 1f);
	}

	private void Update()
	{
		// The scale is recomputed only when the screen size changes.
		if (h != Screen.height || w != Screen.width)
		{
			h = Screen.height;
			w = Screen.width;
			gui.localScale = new Vector3(w / h / standardRatio, 1f, 1f);
		}
	}
}
