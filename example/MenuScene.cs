// The "Menu" scene: the objects the menu scripts look up and the public fields they use, wired as
// the scene file would wire them.
using UnityEngine;

/// <summary>
/// Builds the "Menu" scene, mostly as top-level objects. Menu panels go under "UI" and "Panels",
/// and the airplane selection goes under its own camera.
/// </summary>
public static class MenuScene {
	/// <summary>
	/// Ten airplane names. The same array is given to the selection menu and to BaseScene's
	/// airplane scripts, so an index means the same airplane in both scenes.
	/// </summary>
	public static readonly string[] Airplanes = {
		"SopwithCamel", "RedBaron", "FokkerDr1", "Spad", "Nieuport17",
		"AlbatrosD3", "FokkerE3", "Nieuport11", "SE5a", "AlbatrosD5"
	};

	public static void Load () {
		GameObject gm = Build.Obj("GameManager", null);
		GameManager gameManager = gm.AddComponent<GameManager>();
		// A short click sound and 120 s of looping music, each on its own child of GameManager.
		gameManager.clickSound = Build.Sound(Build.Obj("click", gm), "click", 0.2f, false);
		gameManager.music = Build.Sound(Build.Obj("music", gm), "music", 120f, true);
		Build.Obj("AndroidButtonExit", null).AddComponent<AndroidButtonExit>();

		// The tag makes this intro camera the one Camera.main returns in the menu.
		GameObject introCamera = Build.Obj("IntroCamera", null, new Vector3(0, 5, -10));
		introCamera.tag = "MainCamera";
		introCamera.AddComponent<Camera>();

		GameObject ui = Build.Obj("UI", null);
		// The UIManager lives on its own top-level object, and GUIInit gets both it and the UI
		// transform.
		UIManager uiManager = Build.Obj("UIManager", null).AddComponent<UIManager>();
		GUIInit init = ui.AddComponent<GUIInit>();
		init.gui = ui.transform;
		init.uimanager = uiManager;
		GameObject background = Build.Obj("menuBackground", ui);
		background.AddComponent<GUITexture>();

		GameObject mm = Build.Obj("MissionManager", null);
		MissionManager missionManager = mm.AddComponent<MissionManager>();
		Build.Sound(mm, "win", 2f, false);
		missionManager.loadingText = Build.Label(mm, "loadingText", "Loading...");
		missionManager.loadingText.gameObject.active = false;
		// GUIText positions are screen fractions. This text flies from above the top (y 1.2) to y
		// 0.6 and then out below the bottom (y -0.2), and it starts inactive.
		GameObject centered = Build.Obj("centeredText", null, new Vector3(0.5f, 0.6f, 0));
		centered.AddComponent<GUIText>();
		missionManager.centeredText = centered.AddComponent<GUIFly>();
		missionManager.centeredText.m_FromPosition = new Vector3(0.5f, 1.2f, 0);
		missionManager.centeredText.m_InPosition = new Vector3(0.5f, 0.6f, 0);
		missionManager.centeredText.m_OutPosition = new Vector3(0.5f, -0.2f, 0);
		centered.active = false;
		GameObject warnings = Build.Obj("WarningMessages", null, new Vector3(0.5f, 0.7f, 0));
		warnings.AddComponent<GUIText>();
		missionManager.warnings = warnings.AddComponent<WarningMessages>();
		missionManager.introcamera = introCamera;

		GameObject intro = Build.Obj("MissionIntro", null);
		MissionIntroScript introScript = intro.AddComponent<MissionIntroScript>();
		introScript.missionManager = missionManager;
		introScript.myskin = Build.Skin();
		introScript.loading = Build.Label(intro, "loading", "Loading...");
		introScript.other = new GUIFly[8];
		// Eight pictures, m1 to m8, each 240 by 160 and centred on its position. Each flies from x
		// 1.5 on the right to the centre and out at x -0.5, with autoStop off, and starts
		// inactive.
		for (int i = 0; i < 8; i++) {
			GameObject picture = Build.Obj("m" + (i + 1) + "picture", intro);
			picture.AddComponent<GUITexture>().pixelInset = new Rect(-120, -80, 240, 160);
			GUIFly fly = picture.AddComponent<GUIFly>();
			fly.missionNumber = i + 1;
			fly.autoStop = false;
			fly.m_FromPosition = new Vector3(1.5f, 0.5f, 0);
			fly.m_InPosition = new Vector3(0.5f, 0.5f, 0);
			fly.m_OutPosition = new Vector3(-0.5f, 0.5f, 0);
			introScript.other[i] = fly;
			picture.active = false;
		}
		missionManager.missionIntro = intro;
		missionManager.introScript = introScript;
		// The whole intro tree is then deactivated.
		Build.Inactive(intro);

		GameObject menu = Build.Obj("MainMenu", ui);
		MainMenu mainMenu = menu.AddComponent<MainMenu>();
		missionManager.mainMenu = mainMenu;
		mainMenu.missionManager = missionManager;
		mainMenu.menuBackground = background;
		mainMenu.myskin = Build.Skin();
		GameObject panels = Build.Obj("Panels", ui);
		UIPanelManager panel = panels.AddComponent<UIPanelManager>();
		mainMenu.panel = panel;

		GameObject main = Build.Obj("Menu", panels);
		// Practice and Multiplayer are made with Plain, so they have no LanguageScript. The other
		// buttons use Button.
		UIButton play = Build.Plain<UIButton>(main, "Practice", mainMenu, "Practice");
		UIButton multiplayer = Build.Plain<UIButton>(main, "Multiplayer", mainMenu, "Multiplayer");
		UIButton upgradeButton = Build.Button(main, "Upgrade", mainMenu, "Upgrade");
		Build.Button(main, "Settings", mainMenu, "DisplaySettings");
		// Invokes the same Upgrade method as the big button, and its UpgradeButtonSmall refers to
		// the Multiplayer button.
		UIButton small = Build.Button(main, "UpgradeSmall", mainMenu, "Upgrade");
		small.gameObject.AddComponent<UpgradeButtonSmall>().multiplayer = multiplayer;
		// Last in the panel, so that its OnEnable hides the upgrade button after the panel shows it.
		UpgradeButton upgrade = Build.Obj("UpgradeButton", main).AddComponent<UpgradeButton>();
		// UpgradeButton gets the Practice, Multiplayer and Upgrade buttons and the background.
		upgrade.menuBackground = background;
		upgrade.playButton = play;
		upgrade.multiplayer = multiplayer;
		upgrade.upgrade = upgradeButton;

		GameObject settings = Build.Obj("Settings", panels);
		// Each settings button invokes a MainMenu method that shows another panel, and Back
		// returns to the menu.
		Build.Button(settings, "Controls", mainMenu, "DisplayControls");
		Build.Button(settings, "Graphics", mainMenu, "DisplayGraphics");
		Build.Button(settings, "Calibrate", mainMenu, "DisplayCalibration");
		Build.Button(settings, "Back", mainMenu, "DisplayMenu");

		GameObject controlsPanel = Build.Obj("Controls", panels);
		ControlsMenu controls = controlsPanel.AddComponent<ControlsMenu>();
		controls.panel = panel;
		controls.mainMenu = mainMenu;
		controls.mypanel = controlsPanel;

		GameObject joystickPanel = Build.Obj("Joystick", panels);
		JoystickScript joystick = joystickPanel.AddComponent<JoystickScript>();
		joystick.sensitivitySwitch = Build.Control<UISlider>(joystickPanel, "Sensitivity", joystick, "sensitivitySwitchChanged");
		// The YAxis toggle has no target or method set. JoystickScript and ControlsMenu both read
		// the same toggle.
		joystick.ycoordinate = Build.Control<UIStateToggleBtn>(joystickPanel, "YAxis", null, "");
		// Save invokes ControlsMenu.SaveJoystick, not a JoystickScript method.
		Build.Button(joystickPanel, "Save", controls, "SaveJoystick");
		controls.myjoystickpanel = joystickPanel;
		controls.ycoordinate = joystick.ycoordinate;

		GameObject movement = Build.Obj("Movement", panels);
		Build.Button(movement, "SimpleCockpit", controls, "SaveSimpleCockpit");
		Build.Button(movement, "RealisticCockpit", controls, "SaveRealisticCockpit");

		GameObject graphicsPanel = Build.Obj("Graphics", panels);
		GraphicsMenu graphics = graphicsPanel.AddComponent<GraphicsMenu>();
		graphics.panel = panel;
		// The four detail toggles have no methods of their own, and GraphicsMenu reads them when
		// its Save button is pressed.
		graphics.shadow = Build.Control<UIStateToggleBtn>(graphicsPanel, "Shadows", null, "");
		graphics.terrain = Build.Control<UIStateToggleBtn>(graphicsPanel, "TerrainDetail", null, "");
		graphics.plane = Build.Control<UIStateToggleBtn>(graphicsPanel, "PlaneDetail", null, "");
		graphics.clouds = Build.Control<UIStateToggleBtn>(graphicsPanel, "Clouds", null, "");
		Build.Button(graphicsPanel, "Save", graphics, "Save");

		// Calibration is top level, not under Panels. MainMenu reaches it through
		// mainMenu.calibration, and it starts inactive.
		GameObject calibration = Build.Obj("Calibration", null);
		SettingsScript calibrate = calibration.AddComponent<SettingsScript>();
		calibrate.mainMenu = mainMenu;
		calibrate.avion = Build.Obj("previewPlane", calibration).transform;
		calibrate.avion2 = Build.Obj("previewPlane2", calibration).transform;
		calibrate.mytext = Build.Label(calibration, "calibrationText", "");
		calibrate.backSettings = Build.Obj("backSettings", calibration);
		calibrate.targetGUI = Build.Obj("targetGUI", calibration);
		calibrate.sensitivitySwitch = Build.Control<UISlider>(calibration, "CalibrationSensitivity", calibrate, "sensitivitySwitchChanged");
		mainMenu.calibration = Build.Inactive(calibration);

		// Built last, with the menu objects it refers to already in place.
		mainMenu.airplaneSelection = AirplaneSelection(missionManager, mainMenu, background);
	}

	private static AirplaneSelectionMenu AirplaneSelection (MissionManager missionManager, MainMenu mainMenu, GameObject background) {
		// The selection menu is a child of its own camera at (0, 2, -6), and the whole tree starts
		// inactive.
		GameObject rotating = Build.Obj("RotatingCamera", null, new Vector3(0, 2, -6));
		rotating.AddComponent<Camera>();
		GameObject g = Build.Obj("AirplaneSelection", rotating);
		AirplaneSelectionMenu s = g.AddComponent<AirplaneSelectionMenu>();
		s.menuBackground = background;
		// The same background object fills both fields.
		s.backgroundToKill = background;
		s.myskin = Build.Skin();
		s.requiredColor = Color.red;
		s.okColor = Color.white;
		s.rotationCamera = rotating;
		s.mmanager = missionManager;
		s.airplanesST = Airplanes;
		// The preview platform is at the world origin.
		s.platform = Build.Obj("platform", rotating, Vector3.zero).transform;
		s.lockedLabel = Build.Text(g, "Locked", "Locked").gameObject;
		// With no parent, this loading text is outside the rotating tree, so the Build.Inactive
		// call at the end does not reach it. That is why it is hidden separately.
		s.loading = Build.Label(null, "loadingmsg", "Loading...");
		s.loading.gameObject.active = false;
		// Most value and background text pairs start empty, and only the "Requires" pair has text.
		s.title = Build.Text(g, "title", "");
		s.titlebg = Build.Text(g, "titlebg", "");
		s.typetl = Build.Text(g, "typetl", "");
		s.typebgtl = Build.Text(g, "typebgtl", "");
		s.type = Build.Text(g, "type", "");
		s.typebg = Build.Text(g, "typebg", "");
		s.maxSpeed = Build.Text(g, "maxSpeed", "");
		s.maxSpeedbg = Build.Text(g, "maxSpeedbg", "");
		s.endurance = Build.Text(g, "endurance", "");
		s.endurancebg = Build.Text(g, "endurancebg", "");
		s.ammo = Build.Text(g, "ammo", "");
		s.ammobg = Build.Text(g, "ammobg", "");
		s.price = Build.Text(g, "price", "");
		s.pricebg = Build.Text(g, "pricebg", "");
		s.youhave = Build.Text(g, "youhave", "");
		s.youhavebg = Build.Text(g, "youhavebg", "");
		s.youhavelb = Build.Text(g, "youhavelb", "");
		s.youhavelbbg = Build.Text(g, "youhavelbbg", "");
		s.pricelb = Build.Text(g, "pricelb", "");
		s.pricelbbg = Build.Text(g, "pricelbbg", "");
		s.requires = Build.Text(g, "requires", "Requires");
		s.requiresbg = Build.Text(g, "requiresbg", "Requires");
		s.requireslb = Build.Text(g, "requireslb", "");
		s.requireslbbg = Build.Text(g, "requireslbbg", "");
		s.left = Build.Button(g, "Prev", s, "PrevButton");
		s.right = Build.Button(g, "Next", s, "NextButton");
		s.continueButton = Build.Button(g, "Continue", s, "ContinueButtonPressed");
		// BuyPoints invokes MainMenu.PurchasePoints rather than a method of the selection menu.
		s.purchaseButton = Build.Button(g, "BuyPoints", mainMenu, "PurchasePoints");
		// Deactivates the camera, the menu and all their children.
		Build.Inactive(rotating);
		return s;
	}
}
