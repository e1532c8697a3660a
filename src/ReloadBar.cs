/*
 * While reloading, shows the translated Reloading text for reloadTime seconds, then clears both
 * the flag and the text.
 */
using UnityEngine;

public class ReloadBar : MonoBehaviour {
	public bool reloading = false;
	public float reloadTime = 3f;

	public void BegingReloading () {
		reloading = true;
		guiText.enabled = true;
		guiText.text = LanguageScript.getLanguage("Reloading");
		Invoke("Reloaded", reloadTime);
	}

	public void Reloaded () {
		reloading = false;
		guiText.enabled = false;
	}
}
