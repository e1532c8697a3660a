/*
 * Sets up the tank HUD on wake: turns on the joystick overlay, and shows the enemy map only in
 * multiplayer when the local user's "type" variable is "b", otherwise the regular map.
 * setTransparent dims the target marker.
 */
using UnityEngine;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Requests;
using Sfs2X.Util;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;

public class TankHudManager : MonoBehaviour {
	
	public PackedSprite map;
	public PackedSprite mapEnemy;
	public Transform joystickHud;
	public Transform targetGUI;
	public Joystick leftJoystick;
	public Joystick rightJoystick;
	public GameObject brakeButton;

	void Awake() {
		InitHud();
	}

	public void InitHud () {
		joystickHud.gameObject.SetActiveRecursively(true);
		if (SmartFoxManager.IsMultiplayer && SmartFoxManager.Connection.MySelf.GetVariable("type").GetStringValue() == "b") {
			mapEnemy.gameObject.SetActiveRecursively(true);
			map.gameObject.SetActiveRecursively(false);
		} else {
			mapEnemy.gameObject.SetActiveRecursively(false);
			map.gameObject.SetActiveRecursively(true);
		}
	}

	public void setCloseUp(bool isCloseUp) {
	}

	public void setTransparent(bool transparent) {
		// This changes the shared material, so every object using it switches to alpha 0.4 or 1 as
		// well.
		Color c = targetGUI.renderer.sharedMaterial.color;
		c.a = transparent ? 0.4f : 1f;
		targetGUI.renderer.sharedMaterial.color = c;
	}
}
