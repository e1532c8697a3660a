/*
 * When the language is Japanese, switches each listed SpriteText to the cinecaption font and
 * material, skipping texts already using it.
 */
using UnityEngine;

public class ChangeLanguageFont : MonoBehaviour {
	public SpriteText[] texts;

	public void Awake(){
		useGUILayout = false;
		if (LanguageScript.defaultLanguage == "jp"){
			
			for (int i = 0; i < texts.Length; i++){
				SpriteText text = texts[i];
				if (text.font.name != "cinecaptiontxt"){
					text.SetFont((TextAsset)Resources.Load("cinecaptiontxt"), (Material)Resources.Load("cinecaptionmat"));
				}
			}
		}
	}
}
