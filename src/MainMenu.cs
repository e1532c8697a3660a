/*
 * Main menu controller. Its buttons bring in named panels, and Multiplayer opens an OnGUI login
 * form filled from PlayerPrefs. LogIn saves the entries, asks SmartFoxManager to connect and
 * listens for connection, login-error and room-join events; failures reopen the form. Update pumps
 * the SmartFox event queue and opens airplane selection once UDP and characteristics are ready and
 * no room is set. A room join during selection hands over to the mission manager.
 */
using UnityEngine;
using Sfs2X.Core;

public class MainMenu : MonoBehaviour {
	public UIPanelManager panel;
	public AirplaneSelectionMenu airplaneSelection;
	public MissionManager missionManager;
	public GameObject menuBackground;
	public GameObject calibration;
	public GUISkin myskin;
	private bool loginForm;
	private bool selecting;
	private string email = "";
	private string password = "";
	private string pilot = "";

	public static void PlayClick () {
		GameManager.PlayClick();
	}

	void Start () {
		// Opens on the Controls panel instead of Menu when SmartFoxManager asks for settings.
		panel.BringIn(SmartFoxManager.Instance.askForSettings ? "Controls" : "Menu");
	}

	private void HidePanels () {
		// Turns off every child panel directly, leaving none of them shown while another view
		// takes over.
		foreach (Transform p in panel.transform) {
			p.gameObject.SetActiveRecursively(false);
		}
	}

	public void Display () {
		menuBackground.SetActiveRecursively(true);
		panel.BringIn("Menu");
	}

	public void DisplayCalibration () {
		HidePanels();
		calibration.SetActiveRecursively(true);
	}

	public void Practice () {
		// Practice and Multiplayer do nothing until SmartFoxManager.assets is loaded.
		if (SmartFoxManager.assets == null) {
			return;
		}
		PlayClick();
		HidePanels();
		missionManager.LoadList();
	}

	public void DisplaySettings () {
		PlayClick();
		panel.BringIn("Settings");
	}

	public void DisplayControls () {
		PlayClick();
		panel.BringIn("Controls");
	}

	public void DisplayGraphics () {
		PlayClick();
		panel.BringIn("Graphics");
	}

	public void DisplayMenu () {
		PlayClick();
		panel.BringIn("Menu");
	}

	public void Upgrade () {
		PlayClick();
		SmartFoxManager.Instance.PurchaseUpgrade();
	}

	public void PurchasePoints () {
		PlayClick();
		SmartFoxManager.Instance.PurchasePoints(25000);
	}

	// Multiplayer: the pilot's account first, then the team's planes, then the game room.
	public void Multiplayer () {
		if (SmartFoxManager.assets == null) {
			return;
		}
		PlayClick();
		HidePanels();
		email = PlayerPrefs.GetString("email");
		password = PlayerPrefs.GetString("password");
		pilot = PlayerPrefs.GetString("gamePlayer");
		// OnGUI draws the form only while this flag is set.
		loginForm = true;
	}

	private void LogIn () {
		PlayClick();
		loginForm = false;
		SmartFoxManager manager = SmartFoxManager.Instance;
		manager.email = email;
		manager.password = password;
		manager.gamePlayer = pilot;
		PlayerPrefs.SetString("email", email);
		// The password is saved only when savePassword is on; otherwise an empty string replaces
		// it.
		PlayerPrefs.SetString("password", manager.savePassword ? password : "");
		PlayerPrefs.SetString("gamePlayer", pilot);
		PlayerPrefs.Save();
		// Clearing room and selecting lets Update open airplane selection again once the new
		// connection is ready.
		SmartFoxManager.room = null;
		selecting = false;
		// A non-null result from connectMe reopens the form, and no listeners are added.
		if (manager.connectMe() != null) {
			Multiplayer();
			return;
		}
		// Each listener is removed before it is added, so repeated log-ins leave one registration
		// per event.
		SmartFoxManager.Connection.RemoveEventListener(SFSEvent.CONNECTION, OnConnection);
		SmartFoxManager.Connection.AddEventListener(SFSEvent.CONNECTION, OnConnection);
		SmartFoxManager.Connection.RemoveEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
		SmartFoxManager.Connection.AddEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
		SmartFoxManager.Connection.RemoveEventListener(SFSEvent.ROOM_JOIN, OnJoinRoom);
		SmartFoxManager.Connection.AddEventListener(SFSEvent.ROOM_JOIN, OnJoinRoom);
	}

	public void OnConnection (BaseEvent evt) {
		// Only a failed connection reopens the form; a successful one waits for Update to start
		// selection.
		if (!(bool)evt.Params["success"]) {
			Multiplayer();
		}
	}

	public void OnLoginError (BaseEvent evt) {
		Multiplayer();
	}

	public void OnJoinRoom (BaseEvent evt) {
		// Only a room join that follows an airplane selection starts the multiplayer mission, and
		// it does so once.
		if (selecting && SmartFoxManager.room != null) {
			selecting = false;
			missionManager.Multiplayer();
		}
	}

	private void SelectAirplane () {
		selecting = true;
		// The team flag is true when the user's type variable is "a".
		airplaneSelection.ActivateWithTeam(SmartFoxManager.Connection.MySelf.GetVariable("type").GetStringValue() == "a");
	}

	public void RequestRoom () {
		SmartFoxManager.room = null;
		// Resets the shared per-game values in SmartFoxManager before selection starts again.
		SmartFoxManager.gameBegins = 0;
		SmartFoxManager.zepBegins = -1;
		SmartFoxManager.carrierBegins = -1;
		SmartFoxManager.allVsAll = false;
		SmartFoxManager.bombCarriers = false;
		SelectAirplane();
	}

	void Update () {
		if (!SmartFoxManager.IsInitialized()) {
			return;
		}
		// Queued SmartFox events are dispatched here each frame, so the listeners above run during
		// Update.
		SmartFoxManager.Connection.ProcessEvents();
		// The selecting flag keeps this from reopening selection every frame.
		if (!selecting && SmartFoxManager.room == null && SmartFoxManager.Connection.UdpInited && SmartFoxManager.characteristics != null) {
			SelectAirplane();
		}
	}

	public void OnGUI () {
		if (!loginForm) {
			return;
		}
		SmartFoxManager.BeginGUI();
		GUI.skin = myskin;
		GUI.Box(new Rect(90, 30, 300, 250), LanguageScript.getLanguage("Multiplayer"));
		GUI.Label(new Rect(110, 70, 100, 25), LanguageScript.getLanguage("Email"));
		GUI.SetNextControlName("Email");
		email = GUI.TextField(new Rect(210, 70, 160, 25), email);
		GUI.Label(new Rect(110, 110, 100, 25), LanguageScript.getLanguage("Password"));
		GUI.SetNextControlName("Password");
		password = GUI.PasswordField(new Rect(210, 110, 160, 25), password, '*');
		GUI.Label(new Rect(110, 150, 100, 25), LanguageScript.getLanguage("Pilot"));
		GUI.SetNextControlName("Pilot");
		pilot = GUI.TextField(new Rect(210, 150, 160, 25), pilot);
		// Because of the else, Back is checked only when LogIn was not pressed in the same pass.
		if (GUI.Button(new Rect(270, 220, 100, 40), LanguageScript.getLanguage("LogIn"))) {
			LogIn();
		} else if (GUI.Button(new Rect(110, 220, 100, 40), LanguageScript.getLanguage("Back"))) {
			PlayClick();
			loginForm = false;
			Display();
		}
		GUI.skin = null;
		SmartFoxManager.EndGUI();
	}
}
