/*
 * Holds the person-view HUD parts: two joysticks, the fire text and the target HUD.
 */
using UnityEngine;

public class PersonHudManager : MonoBehaviour {
	public Joystick leftJoystick;
	public Joystick rightJoystick;
	public SpriteText fireText;
	public GameObject targetHud;
}
