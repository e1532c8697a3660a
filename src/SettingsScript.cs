/*
 * Calibration screen for tilt control. Two preview models follow the accelerometer relative to the
 * neutral reading kept in GameManager, and Save stores the current reading as the new neutral. The
 * slider edits SmartFoxManager.ControlSensitivity.
 */
using UnityEngine;

public class SettingsScript : MonoBehaviour {
	public GameObject backSettings;
	public Transform avion;
	public Transform avion2;
	public GUIText mytext;
	private float rollT = 0;
	private float pitchT = 0;
	public UISlider sensitivitySwitch;
	public GameManager gameManager;
	public MainMenu mainMenu;
	public GameObject targetGUI;
	// Use this for initialization
	void Start() {
		this.gameManager = (GameManager)GameObject.Find("GameManager").GetComponent(typeof(GameManager));
		this.sensitivitySwitch.Value = SmartFoxManager.ControlSensitivity;
	}
	public void sensitivitySwitchChanged() {
		SmartFoxManager.ControlSensitivity = sensitivitySwitch.Value;
	}
	/// <summary>
	/// Same 480 by 320 layout scaling as in SetScreen, but computed from the current screen size on
	/// each call.
	/// </summary>
	public int CalcWidth(float width) {
		return (int)(width * Screen.width / 480.0f);
	}
	public int CalcHeight(float height) {
		return (int)(height * Screen.height / 320.0f);
	}
	private void transposeTransform(GUIText change) {
		change.pixelOffset = new Vector2(CalcWidth(change.pixelOffset.x), CalcHeight(change.pixelOffset.y));
	}
	private void transposeTransform(GUITexture change) {
		change.pixelInset = new Rect(CalcWidth(change.pixelInset.x), CalcHeight(change.pixelInset.y),
			CalcWidth(change.pixelInset.width), CalcHeight(change.pixelInset.height));
	}
	void FixedUpdate() {
		Vector3 accelerometerValue = iPhoneInput.acceleration;
		rollT = accelerometerValue.y;
		pitchT = accelerometerValue.x;
		// Offset from the saved neutral, in degrees: a y reading of 0.3 with ySaved 0.1 gives 18
		// degrees of roll. Pitch is negated.
		float currentRollT = (rollT - gameManager.ySaved) * 90f;
		float currentPitchT = -(pitchT - gameManager.xSaved) * 90f;
		avion.rotation = Quaternion.Lerp(avion.rotation, Quaternion.Euler(0, 0, currentPitchT), Time.deltaTime * SmartFoxManager.RealSensitivity);
        avion2.rotation = Quaternion.Lerp(avion2.rotation, Quaternion.Euler(currentRollT, 270, 0), Time.deltaTime * SmartFoxManager.RealSensitivity);
	}
	public void OnGUI() 
	{
		SmartFoxManager.BeginGUI();
		// Saves to GameManager for this session and to PlayerPrefs under xSaved and ySaved, then
		// hides this screen and shows the main menu.
		if(GUI.Button(new Rect(90, 220, 110, 30), LanguageScript.getLanguage("Save"))) {
			gameManager.xSaved = pitchT;
			gameManager.ySaved = rollT;
			PlayerPrefs.SetFloat("xSaved", pitchT);
			PlayerPrefs.SetFloat("ySaved", rollT);
			this.gameObject.SetActiveRecursively(false);
			this.mainMenu.Display();
		}
		SmartFoxManager.EndGUI();
	}

}
