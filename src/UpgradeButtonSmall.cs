/*
 * Shows its object only in trial mode, re-checking on wake and each time it is enabled.
 */
using UnityEngine;

public class UpgradeButtonSmall : MonoBehaviour {
	
	public UIButton multiplayer;
	
	void Awake () {
		this.gameObject.SetActiveRecursively(SmartFoxManager.trialMode);
	}
	
	void OnEnable () {
		this.gameObject.SetActiveRecursively(SmartFoxManager.trialMode);
	}
}
