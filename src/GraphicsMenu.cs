/*
 * Copies three SmartFoxManager display flags onto toggle buttons at start and writes them back on
 * Save. Toggle state 0 means on.
 */
using UnityEngine;

public class GraphicsMenu : MonoBehaviour
{
	public UIPanelManager panel;
	public UIStateToggleBtn shadow;
	public UIStateToggleBtn terrain;
	public UIStateToggleBtn plane;
	public UIStateToggleBtn clouds;

	private void Start()
	{
		shadow.SetToggleState(SmartFoxManager.Instance.displayProjector ? 0 : 1);
		terrain.SetToggleState(SmartFoxManager.Instance.displayTerrainDetail ? 0 : 1);
		clouds.SetToggleState(SmartFoxManager.Instance.displayClouds ? 0 : 1);
	}

	public void Save()
	{
		MainMenu.PlayClick();
		SmartFoxManager.Instance.displayProjector = (shadow.StateNum == 0);
		SmartFoxManager.Instance.displayTerrainDetail = (terrain.StateNum == 0);
		SmartFoxManager.Instance.displayClouds = (clouds.StateNum == 0);
		// The flags are persisted before returning to the Settings panel.
		SmartFoxManager.Instance.SaveQuality();
		panel.BringIn("Settings");
	}
}
