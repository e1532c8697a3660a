/*
 * Shows a description box; Ok plays the click, stores FriendsDescription as 1 in PlayerPrefs,
 * hides this object and asks MultiplayerScript for the next tutorial.
 */
using UnityEngine;

public class FriendsDescription : MonoBehaviour {
	public GUISkin myskin;

	public void OnGUI () {
		SmartFoxManager.BeginGUI();
		GUI.skin = myskin;
		GUI.Box(new Rect(60, 30, 360, 200), LanguageScript.getLanguage("FriendsDescription"));
		if (GUI.Button(new Rect(185, 240, 110, 40), LanguageScript.getLanguage("Ok"))) {
			GameManager.PlayClick();
			PlayerPrefs.SetInt("FriendsDescription", 1);
			PlayerPrefs.Save();
			// Hidden first, so this box is already inactive when the next tutorial is requested.
			gameObject.active = false;
			((MultiplayerScript)GameObject.Find("Multiplayer").GetComponent(typeof(MultiplayerScript))).DisplayNextTutorial();
		}
		GUI.skin = null;
		SmartFoxManager.EndGUI();
	}
}
