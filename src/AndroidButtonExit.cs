using UnityEngine;

/// <summary>
/// Quits when Escape, which Android's back key raises, is released.
/// </summary>
public class AndroidButtonExit : MonoBehaviour {

	public void OnGUI() {
		if(Input.GetKeyUp(KeyCode.Escape)) {
			Application.Quit();
		}
	}
}
