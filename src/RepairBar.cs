/*
 * Repair display meant to be called repeatedly. The first call starts the timer, and each call
 * shows the percent done. Once repairTime has passed it stops, then reloads and repairs the
 * airplane.
 */
using UnityEngine;

public class RepairBar : MonoBehaviour {
	public bool reporting = false;
	public float repairTime = 5f;
	private float begins;

	public void DoReporting () {
		if (!reporting) {
			reporting = true;
			begins = Time.time;
			guiText.enabled = true;
		}
		// Two seconds into a five-second repair shows 40%; Min holds it at 100.
		guiText.text = LanguageScript.getLanguage("Repairing") + " " + Mathf.Min(100, (int)((Time.time - begins) * 100f / repairTime)) + "%";
		if (Time.time - begins >= repairTime) {
			StopReporting();
			MovingAirplane airplane = (MovingAirplane)GameObject.Find("airplane").GetComponent(typeof(MovingAirplane));
			airplane.Reload();
			airplane.RepairAirplane(LanguageScript.getLanguage("Repaired"));
		}
	}

	public void StopReporting () {
		reporting = false;
		guiText.enabled = false;
	}
}
