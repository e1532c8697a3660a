using UnityEngine;

public class AnimationController : MonoBehaviour {
	public MovingCharacterFPS controller;
	public Transform toppart;
	public new Rigidbody rigidbody;
	private const float MaxTilt = 60f;
	private float tilt;

	// The soldier's upper body tilts up and down as the controller's right stick aims it.
	void LateUpdate () {
		if (controller == null) {
			return;
		}
		tilt = Mathf.Clamp(tilt + controller.rotationUpAmount * Mathf.Rad2Deg, -MaxTilt, MaxTilt);
		toppart.localRotation = Quaternion.Euler(tilt, 0f, 0f);
	}
}
