/*
 * Moves a cloud layer along world X at speed units per second and shows only the cloud group for
 * the current weather in SmartFoxManager; MoveTimeForward jumps the drift ahead by a span given in
 * milliseconds.
 */
using UnityEngine;

public class CloudC : MonoBehaviour {
	public GameObject sunClouds;
	public GameObject rainClouds;
	public GameObject snowClouds;
	public float speed = 2f;

	public void LoadWeather () {
		sunClouds.SetActiveRecursively(SmartFoxManager.weather == WeatherType.Sun);
		rainClouds.SetActiveRecursively(SmartFoxManager.weather == WeatherType.Rain);
		snowClouds.SetActiveRecursively(SmartFoxManager.weather == WeatherType.Snow);
	}

	void Update () {
		transform.position += Vector3.right * speed * Time.deltaTime;
	}

	public void MoveTimeForward (int ms) {
		// Same step Update takes, with ms turned into seconds: speed 2 and 1500 ms moves 3 units.
		transform.position += Vector3.right * speed * ms / 1000f;
	}
}
