/*
 * Holds references to the airplane HUD's fire text, speedometer, left joystick and target HUD, and
 * has no logic of its own.
 */
using UnityEngine;

public class AirplaneHudManager : MonoBehaviour {
	public SpriteText fireText;
	public PackedSprite speedometer;
	public Joystick leftJoystick;
	public GameObject targetHud;
}
