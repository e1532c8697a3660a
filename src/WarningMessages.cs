/*
 * Shows an on-screen message in a font chosen by language. setText cancels any pending hide, and a
 * positive t hides the message after that many seconds.
 */
using UnityEngine;

public class WarningMessages : MonoBehaviour {

	public void Awake () {
		useGUILayout = false;
		if(LanguageScript.defaultLanguage=="jp"){
			guiText.font = (Font)Resources.Load("cinecaption_Smaller");
			guiText.material = guiText.font.material;
		}else{
			guiText.font = (Font)Resources.Load("Cartoon_Regular");
			guiText.material = guiText.font.material;
		}
	}
	
	private int timeout = 0;
	public void hideMe(){
		// With timeout 0, a call leaves the message shown.
		if(timeout == 0)return;
		guiText.enabled = false;
	}

	public void setText(string text, Color c, int t) {
		CancelInvoke("hideMe");
		timeout = t;
		guiText.enabled = true;
		guiText.material.color = c;
		guiText.text = text;
		if(timeout>0){
			Invoke("hideMe",timeout);
		}
	}
	
}
