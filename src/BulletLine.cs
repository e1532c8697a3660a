/*
 * A GUI texture flashed for showTime seconds on each DrawBulletLine call. Each call moves it back
 * to origX, shows it and restarts the hide timer, so rapid calls keep it visible until the timer
 * of the last call runs out.
 */
using UnityEngine;

public class BulletLine : MonoBehaviour {
	public float origXStarts;
	public float origX;
	public float showTime = 0.1f;

	void Awake () {
		origXStarts = transform.localPosition.x;
		origX = origXStarts;
		guiTexture.enabled = false;
	}

	public void DrawBulletLine () {
		Vector3 pos = transform.localPosition;
		pos.x = origX;
		transform.localPosition = pos;
		guiTexture.enabled = true;
		CancelInvoke("HideBulletLine");
		Invoke("HideBulletLine", showTime);
	}

	public void HideBulletLine () {
		guiTexture.enabled = false;
	}
}
