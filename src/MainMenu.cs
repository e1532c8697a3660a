using UnityEngine;

public class MainMenu : MonoBehaviour {
	public UIPanelManager panel;
	public AirplaneSelectionMenu airplaneSelection;
	public MissionManager missionManager;
	public GameObject menuBackground;
	public GameObject calibration;

	public static void PlayClick () {
		GameManager.PlayClick();
	}

	void Start () {
		panel.BringIn(SmartFoxManager.Instance.askForSettings ? "Controls" : "Menu");
	}

	private void HidePanels () {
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

	public void RequestRoom () {
	}
}
