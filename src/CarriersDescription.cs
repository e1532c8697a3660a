/*
 * A one-time tutorial box. Pressing Ok plays a click, stores CarriersDescription = 1 in
 * PlayerPrefs and saves it, then deactivates the object, so OnGUI stops drawing the box.
 */
using UnityEngine;

public class CarriersDescription : MonoBehaviour {
	public GUISkin myskin;

	public void OnGUI () {
		SmartFoxManager.BeginGUI();
		GUI.skin = myskin;
		GUI.Box(new Rect(60, 30, 360, 200), LanguageScript.getLanguage("CarriersDescription"));
		if (GUI.Button(new Rect(185, 240, 110, 40), LanguageScript.getLanguage("Ok"))) {
			GameManager.PlayClick();
			PlayerPrefs.SetInt("CarriersDescription", 1);
			PlayerPrefs.Save();
			gameObject.active = false;
		}
		GUI.skin = null;
		SmartFoxManager.EndGUI();
	}
}
