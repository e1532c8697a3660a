/*
 * Shows a text in the attached GUIText and hides it after the given seconds; a new call cancels
 * the pending hide and restarts the timer.
 */
using UnityEngine;

public class PopupMessage : MonoBehaviour {
	public void setText (string text, int seconds) {
		guiText.text = text;
		guiText.enabled = true;
		CancelInvoke("Hide");
		Invoke("Hide", seconds);
	}

	public void Hide () {
		guiText.enabled = false;
	}
}
