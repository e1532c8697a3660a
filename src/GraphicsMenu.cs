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
		shadow.SetToggleState((!SmartFoxManager.Instance.displayProjector) ? 1 : 0);
		terrain.SetToggleState((!SmartFoxManager.Instance.displayTerrainDetail) ? 1 : 0);
		clouds.SetToggleState((!SmartFoxManager.Instance.displayClouds) ? 1 : 0);
	}

	public void Save()
	{
		MainMenu.PlayClick();
		SmartFoxManager.Instance.displayProjector = (shadow.StateNum == 0);
		SmartFoxManager.Instance.displayTerrainDetail = (terrain.StateNum == 0);
		SmartFoxManager.Instance.displayClouds = (clouds.StateNum == 0);
		SmartFoxManager.Instance.SaveQuality();
		panel.BringIn("Settings");
	}
}
