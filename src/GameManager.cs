/*
 * Scene-wide audio and menu helper. Awake stores the instance in a static field so the static
 * click and music methods can reach its sources, and those methods follow SmartFoxManager's sound
 * settings. Awake also loads xSaved and ySaved from PlayerPrefs, with 0 when they are absent.
 */
using UnityEngine;

public class GameManager : MonoBehaviour {
	public AudioSource clickSound;
	public AudioSource music;
	public float xSaved;
	public float ySaved;
	private static GameManager instance;

	void Awake () {
		instance = this;
		xSaved = PlayerPrefs.GetFloat("xSaved", 0f);
		ySaved = PlayerPrefs.GetFloat("ySaved", 0f);
	}

	public static void PlayClick () {
		// Calls made before any GameManager has run Awake are ignored.
		if (instance != null && SmartFoxManager.Instance.listenFX) {
			instance.clickSound.Play();
		}
	}

	public static void PlayMusic () {
		// The isPlaying check keeps a repeated call from restarting the track.
		if (instance != null && SmartFoxManager.Instance.listenMusic && !instance.music.isPlaying) {
			instance.music.Play();
		}
	}

	public static void StopMusic () {
		if (instance != null && instance.music.isPlaying) {
			instance.music.Stop();
		}
	}

	public void DisplayMainMenu () {
		// CleanUp runs before the main menu is shown.
		MissionManager missionManager = (MissionManager)GameObject.Find("MissionManager").GetComponent(typeof(MissionManager));
		missionManager.CleanUp();
		missionManager.DisplayMainMenu();
	}
}
