using UnityEngine;

/// <summary>
/// On-screen stick. Each frame it claims the first touch that begins inside touchZone and follows
/// that finger. It maps the finger to -1..1 on each axis around the zone's centre and returns to
/// zero when the touch ends or the component is disabled. The first Joystick to start gathers all
/// of them into the static joysticks array.
/// </summary>
public class Joystick : MonoBehaviour {
	public static Joystick[] joysticks;
	public static bool enumeratedJoysticks = false;

	public Rect touchZone;
	public Vector2 position = Vector2.zero;
	/// <summary>
	/// -1 means no finger owns the stick.
	/// </summary>
	private int finger = -1;

	void Start () {
		if (!enumeratedJoysticks) {
			joysticks = (Joystick[])GameObject.FindObjectsOfType(typeof(Joystick));
			enumeratedJoysticks = true;
		}
	}

	public bool IsFingerDown () {
		return finger != -1;
	}

	void OnDisable () {
		finger = -1;
		position = Vector2.zero;
	}

	void Update () {
		foreach (Touch touch in Input.touches) {
			if (finger == -1 && touch.phase == TouchPhase.Began && touchZone.Contains(touch.position)) {
				finger = touch.fingerId;
			}
			if (touch.fingerId != finger) {
				continue;
			}
			if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
				finger = -1;
				position = Vector2.zero;
			} else {
				// With zone x 0 and width 200, a touch at x 150 gives (150 - 0 - 100) / 100 = 0.5;
				// touches past the zone edge clamp to ±1.
				position.x = Mathf.Clamp((touch.position.x - touchZone.x - touchZone.width / 2f) / (touchZone.width / 2f), -1f, 1f);
				position.y = Mathf.Clamp((touch.position.y - touchZone.y - touchZone.height / 2f) / (touchZone.height / 2f), -1f, 1f);
			}
		}
	}
}
