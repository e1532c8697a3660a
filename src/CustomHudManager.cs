/*
 * Tracks which HUD is active and turns the airplane, tank and person HUD objects on or off to
 * match. The query methods let other code branch on the view. Close-up and transparency settings
 * are passed to the tank HUD only while the tank view is active.
 */
using UnityEngine;

public class CustomHudManager : MonoBehaviour {
	public enum HudTypeEnum { airplaneHud, tankHud, fpsHud, parachuterHud }

	public AirplaneHudManager airplaneHud;
	public TankHudManager tankHud;
	public PersonHudManager personHud;
	public PackedSprite map;
	public GameObject carriersHuds;
	/// <summary>
	/// Starts as airplaneHud, so a first assignment of airplaneHud returns early and leaves the HUD
	/// objects as they are in the scene.
	/// </summary>
	private HudTypeEnum hudType = HudTypeEnum.airplaneHud;
	private bool closeUp;

	public HudTypeEnum HudType {
		get { return hudType; }
		set {
			if (hudType == value) {
				return;
			}
			hudType = value;
			airplaneHud.gameObject.SetActiveRecursively(value == HudTypeEnum.airplaneHud);
			tankHud.gameObject.SetActiveRecursively(value == HudTypeEnum.tankHud);
			// One person HUD serves both fpsHud and parachuterHud, so it stays on when switching
			// between those two.
			personHud.gameObject.SetActiveRecursively(isPersonView());
		}
	}

	public bool isPersonView () {
		return hudType == HudTypeEnum.fpsHud || hudType == HudTypeEnum.parachuterHud;
	}

	public bool isTankView () {
		return hudType == HudTypeEnum.tankHud;
	}

	public bool isParachuterView () {
		return hudType == HudTypeEnum.parachuterHud;
	}

	public bool isAirplaneCockpit () {
		return hudType == HudTypeEnum.airplaneHud && closeUp;
	}

	public void setCloseUp (bool isCloseUp) {
		// Stored in every view because isAirplaneCockpit reads it, but only the tank HUD is told
		// about the change.
		closeUp = isCloseUp;
		if (isTankView()) {
			tankHud.setCloseUp(isCloseUp);
		}
	}

	public void setTransparent (bool transparent) {
		if (isTankView()) {
			tankHud.setTransparent(transparent);
		}
	}
}
