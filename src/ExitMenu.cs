/*
 * Modal in-game menu. Each public display method sets a message and a list of choice keys, then
 * enables the component so OnGUI draws a box with one button per choice. A press, or the deadline
 * of the airplane-fire prompt, goes to Choose. Choose closes the menu and sends the key to the
 * mission manager, the camera's SetScreen or the main menu. Buttons show translated labels, while
 * Choose compares the raw keys.
 */
using UnityEngine;

public class ExitMenu : MonoBehaviour {
	public GUISkin myskin;
	private MissionManager missionManager;
	private string message;
	private string[] keys;
	private string[] labels;
	/// <summary>
	/// Negative means no countdown; otherwise it holds the Time.time deadline at which keys[0] is
	/// chosen.
	/// </summary>
	private float timeOut = -1f;

	void Awake () {
		useGUILayout = false;
		// Stays off until a display method runs, so OnGUI and Update never read keys before they
		// are set.
		enabled = false;
		missionManager = (MissionManager)GameObject.Find("MissionManager").GetComponent(typeof(MissionManager));
	}

	private void Show (string text, params string[] choices) {
		message = text;
		keys = choices;
		// Keys stay untranslated for Choose; only the button labels go through getLanguage.
		labels = System.Array.ConvertAll(choices, LanguageScript.getLanguage);
		timeOut = -1f;
		enabled = true;
	}

	private string BackChoice () {
		return SmartFoxManager.IsConnected() ? "Quit" : "Missions";
	}

	public void Display (string text) {
		Show(text, "Retry", BackChoice(), "MainMenu");
	}

	public void GameOver (string text) {
		Show(text, "Retry", BackChoice(), "MainMenu");
	}

	public void DisplayExit () {
		Show(LanguageScript.getLanguage("Paused"), "Continue", BackChoice(), "MainMenu");
	}

	public void DisplayNetwork () {
		Show(LanguageScript.getLanguage("ConnectionLost"), "MainMenu");
	}

	public void DisplayAdminMessage (string text) {
		Show(text, "Ok");
	}

	public void MultiplayerGameOver () {
		Show(LanguageScript.getLanguage("YouLose"), "Replay", "MainMenu");
	}

	public void MultiplayerWin () {
		Show(LanguageScript.getLanguage("YouWin"), "Replay", "MainMenu");
	}

	public void MultiplayerAirplaneFire (string msg, string left, string right, float timeOut) {
		message = msg;
		// Here keys and labels are the same caller strings, which is why Choose also matches the
		// translated Retry, Airplane, Jump, Walk and Tank.
		keys = labels = new string[] { left, right };
		// Kept as an absolute deadline: with timeOut 5 at Time.time 100, the left choice is taken
		// once Time.time reaches 105.
		this.timeOut = Time.time + timeOut;
		enabled = true;
	}

	private SetScreen screenManager {
		get { return (SetScreen)GameObject.Find("Main Camera").GetComponent(typeof(SetScreen)); }
	}

	private void Choose (string choice) {
		enabled = false;
		GameManager.PlayClick();
		// The menu is disabled before dispatch; Continue and Ok do nothing more than close it.
		if (choice == "Continue" || choice == "Ok") {
			return;
		} else if (choice == "Retry" || choice == LanguageScript.getLanguage("Retry") || choice == LanguageScript.getLanguage("Airplane")) {
			missionManager.Retry();
		} else if (choice == LanguageScript.getLanguage("Jump")) {
			screenManager.InitParachuter();
		} else if (choice == LanguageScript.getLanguage("Walk")) {
			screenManager.InitFPS();
		} else if (choice == LanguageScript.getLanguage("Tank")) {
			screenManager.InitTank();
		} else if (choice == "Missions") {
			missionManager.LoadList();
		} else if (choice == "Replay") {
			missionManager.MultiplayerReplay();
		} else if (choice == "MainMenu" || choice == "Quit") {
			SmartFoxManager.Instance.Disconnect();
			((GameManager)GameObject.Find("GameManager").GetComponent(typeof(GameManager))).DisplayMainMenu();
		}
	}

	void Update () {
		if (timeOut > 0f && Time.time >= timeOut) {
			Choose(keys[0]);
		}
	}

	public void OnGUI () {
		SmartFoxManager.BeginGUI();
		GUI.skin = myskin;
		string text = message;
		if (timeOut > 0f) {
			// Adds the whole seconds left, rounded up, so 2.3 seconds left shows 3.
			text += "\n" + Mathf.CeilToInt(timeOut - Time.time);
		}
		GUI.Box(new Rect(90, 60, 300, 200), text);
		for (int i = 0; i < keys.Length; i++) {
			// Buttons step 95 pixels from x 100, so a third one spans 290 to 380 inside the box,
			// which spans 90 to 390.
			if (GUI.Button(new Rect(100 + i * 95, 210, 90, 40), labels[i])) {
				Choose(keys[i]);
			}
		}
		GUI.skin = null;
		SmartFoxManager.EndGUI();
	}
}
