/*
 * Draws two semi-transparent image buttons that choose between a joystick and a cockpit control
 * scheme, and writes the chosen scheme into SmartFoxManager.Instance before switching panels. The
 * button textures are loaded from Resources when the component is enabled and dropped when it is
 * disabled. Each Save method persists the choice through SaveQuality and then opens either the
 * Menu panel, clearing askForSettings, or the Settings panel.
 */
using UnityEngine;

public class ControlsMenu : MonoBehaviour
{
	private Texture2D realistic;
	private Texture2D joystick;
	public UIPanelManager panel;
	public GameObject mypanel;
	public GameObject myjoystickpanel;
	public MainMenu mainMenu;
	public UIStateToggleBtn ycoordinate;

	private void Awake()
	{
		useGUILayout = false;
	}

	private void OnDisable()
	{
		// Replacing the loaded textures with 1x1 placeholders drops these references to the
		// Resources assets, so UnloadUnusedAssets can release them if nothing else holds them.
		if (realistic != null)
		{
			realistic = new Texture2D(1, 1);
		}
		if (joystick != null)
		{
			joystick = new Texture2D(1, 1);
		}
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}

	private void OnEnable()
	{
		realistic = (Texture2D)Resources.Load("controlpick");
		joystick = (Texture2D)Resources.Load("joystickpick");
	}

	public void OnGUI()
	{
		SmartFoxManager.BeginGUI();
		Color backgroundColor = GUI.backgroundColor;
		// Only the alpha of a copy is lowered, so the buttons draw at 0.3 background alpha and the
		// colour saved just above can be restored after them.
		Color color = GUI.backgroundColor;
		color.a = 0.3f;
		GUI.backgroundColor = color;
		if (GUI.Button(new Rect(50f, 100f, 163.636215f, 96.96963f), joystick))
		{
			SetJoystick();
		}
		else if (GUI.Button(new Rect(250f, 100f, 163.636215f, 96.96963f), realistic))
		{
			SetMovement();
		}
		GUI.backgroundColor = backgroundColor;
		SmartFoxManager.EndGUI();
	}

    public void SaveJoystick()
	{
		MainMenu.PlayClick();
		SmartFoxManager.Instance.joystick = true;
		// Toggle state 0 turns switchYCoordinate on; any other state turns it off.
		SmartFoxManager.Instance.switchYCoordinate = (ycoordinate.StateNum == 0);
		SmartFoxManager.Instance.SaveQuality();
		// When askForSettings is set, it is cleared here so that later saves return to Settings,
		// and this one save opens Menu instead.
		if (SmartFoxManager.Instance.askForSettings)
		{
			SmartFoxManager.Instance.askForSettings = false;
			panel.BringIn("Menu");
		}
		else
		{
			panel.BringIn("Settings");
		}
	}

	public void SaveSimpleCockpit()
	{
		MainMenu.PlayClick();
		SmartFoxManager.Instance.joystick = false;
		SmartFoxManager.Instance.simpleCockpit = true;
		SmartFoxManager.Instance.SaveQuality();
		if (SmartFoxManager.Instance.askForSettings)
		{
			SmartFoxManager.Instance.askForSettings = false;
			panel.BringIn("Menu");
		}
		else
		{
			panel.BringIn("Settings");
		}
		mainMenu.DisplayCalibration();
	}

	public void SaveRealisticCockpit()
	{
		MainMenu.PlayClick();
		SmartFoxManager.Instance.joystick = false;
		SmartFoxManager.Instance.simpleCockpit = false;
		SmartFoxManager.Instance.SaveQuality();
		if (SmartFoxManager.Instance.askForSettings)
		{
			SmartFoxManager.Instance.askForSettings = false;
			panel.BringIn("Menu");
		}
		else
		{
			panel.BringIn("Settings");
		}
		mainMenu.DisplayCalibration();
	}

	public void SetJoystick()
	{
		MainMenu.PlayClick();
		// The joystick flag is set in memory before the Joystick panel opens, but it is only
		// persisted when SaveJoystick calls SaveQuality.
		SmartFoxManager.Instance.joystick = true;
		panel.BringIn("Joystick");
	}

	public void SetMovement()
	{
		MainMenu.PlayClick();
		panel.BringIn("Movement");
	}
}
