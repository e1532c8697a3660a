/*
 * Drives the main menu through Play, which runs the game host in this process, by sending scripted
 * commands and reading the screen text. The tests then check saved preferences and the game's
 * static state. Every test starts with `new Play()`, which opens a new preferences file, so the
 * game behaves as on its first launch and asks for controls. A Play built on an earlier Play's
 * `Prefs` path behaves like a later launch. Objects are looked up by name through Play.Find.
 */
using UnityEngine;
using Xunit;

public class MenuTests
{
	[Fact]
	public void FirstStartDownloadsAndAsksForControlsThenLaterStartUsesCache()
	{
		// The Practice and Multiplayer buttons show download progress. After two simulated seconds
		// they still read 0%, and after four they show their labels.
		Play play = new Play();
		Assert.Contains("[image joystickpick]", play.Screen());
		Assert.Equal("0% ready", Play.Find<UIButton>("Practice").Text);
		play.Do("seconds 2");
		Assert.Equal("0% ready", Play.Find<UIButton>("Multiplayer").Text);
		play.Do("seconds 2");
		Assert.Equal("Practice", Play.Find<UIButton>("Practice").Text);
		Assert.Equal("Multiplayer", Play.Find<UIButton>("Multiplayer").Text);
		// Saving the controls panel closes the first-start prompt, so the menu's Practice button
		// shows.
		play.Do("click joystickpick", "press Save");
		Assert.Contains("button Practice: Practice", play.Screen());

		// A server once told of an older bundle version than this build's own.
		PlayerPrefs.SetInt("AssetVersion", SmartFoxManager.assetVersion - 1);
		// The value goes into the first Play's file, because Start.Fresh pointed
		// PlayerPrefs.FilePath at it.
		PlayerPrefs.Save();
		// Reopening the same prefs path: the test expects no controls prompt and Practice ready
		// after 1.1 seconds rather than four.
		Play later = new Play(play.Prefs);
		Assert.DoesNotContain("joystickpick", later.Screen());
		later.Do("seconds 1.1");
		Assert.Equal("Practice", Play.Find<UIButton>("Practice").Text);
	}

	[Fact]
	public void JoystickPanelSavesSensitivityAndYAxis()
	{
		Play play = new Play();
		// The panel opens with sensitivity at 1.00.
		string screen = play.Do("click joystickpick", "show");
		Assert.Contains("slider Sensitivity: 1.00", screen);
		// With the slider at 0.5, the stored sensitivity is 0.5 while RealSensitivity reads 0.65
		// to three places. Clearing YAxis stores yCoordinate as 1.
		play.Do("slider Sensitivity 0.5", "toggle YAxis 0", "press Save");
		Assert.Equal(0.65f, SmartFoxManager.RealSensitivity, 3);
		Assert.Equal(0.5f, PlayerPrefs.GetFloat("sensitivity"));
		Assert.Equal(1, PlayerPrefs.GetInt("joystick"));
		Assert.Equal(1, PlayerPrefs.GetInt("yCoordinate"));
		// Saving clears askForSettings, the flag a first launch sets.
		Assert.False(SmartFoxManager.Instance.askForSettings);
	}

	[Fact]
	public void TiltChoiceSavesCockpitAndCalibrationIsKept()
	{
		Play play = new Play();
		// Choosing the simple cockpit stores simpleCockpit 1 and joystick 0.
		play.Do("click controlpick", "press SimpleCockpit");
		Assert.Equal(1, PlayerPrefs.GetInt("simpleCockpit"));
		Assert.Equal(0, PlayerPrefs.GetInt("joystick"));
		Transform preview = Play.Find("previewPlane").transform;
		// One second of tilt turns the preview plane. Save then stores the tilt's x and y, 0.3 and
		// 0.2, as calibration.
		play.Do("tilt 0.3 0.2 -0.9", "seconds 1");
		Assert.NotEqual(Quaternion.identity, preview.rotation);
		Assert.Contains("[Save]", play.Screen());
		play.Do("click Save");
		Assert.Equal(0.3f, PlayerPrefs.GetFloat("xSaved"), 3);
		Assert.Equal(0.2f, Play.Find<GameManager>("GameManager").ySaved, 3);
		Assert.Contains("button Practice", play.Screen());
		Assert.False(Play.Find("Calibration").active);
		// Stop ends this run, so the next Play on the same file must reload xSaved and ySaved into
		// GameManager.
		Host.Stop();

		new Play(play.Prefs);
		Assert.Equal(0.3f, Play.Find<GameManager>("GameManager").xSaved, 3);
		Assert.Equal(0.2f, Play.Find<GameManager>("GameManager").ySaved, 3);
	}

	[Fact]
	public void GraphicsSaveWritesQualityAndShowsSettings()
	{
		Play play = new Play();
		play.Do("click joystickpick", "press Save", "press Settings", "press Graphics");
		Assert.Contains("toggle Clouds: Clouds (0)", play.Screen());
		play.Do("toggle Shadows 1", "toggle Clouds 1", "press Save");
		Assert.Equal(0, PlayerPrefs.GetInt("displayProjector"));
		Assert.Equal(1, PlayerPrefs.GetInt("displayTerrainDetail"));
		Assert.Equal(0, PlayerPrefs.GetInt("displayClouds"));
		Assert.Contains("button Graphics: Graphics", play.Screen());
	}

	[Fact]
	public void TextsComeFromTheLanguageFileAndMissingKeysShowTheKey()
	{
		Play play = new Play();
		play.Do("click controlpick");
		Assert.Equal("Simple cockpit", Play.Find<UIButton>("SimpleCockpit").Text);
		Assert.Equal("Mission 1: Flight school", LanguageScript.getLanguage("MissionOneTitle"));
		Assert.Equal("Brought down by ", LanguageScript.getLanguage("BroughtDownBy"));
		// A key missing from the language file comes back unchanged.
		Assert.Equal("NoSuchKey", LanguageScript.getLanguage("NoSuchKey"));
	}

	[Fact]
	public void ClickAndMusicPlayOnlyWhenAllowed()
	{
		Play play = new Play();
		// Music is playing five seconds after launch, and StopMusic silences it by the next frame.
		play.Do("seconds 5");
		Assert.Contains("playing: music", play.Screen());
		GameManager.StopMusic();
		play.Do("frames 1");
		Assert.DoesNotContain("music", play.Screen());
		play.Do("click joystickpick");
		Assert.Contains("click", play.Screen());
		// With listenFX and listenMusic off and saved, PlayMusic and PlayClick produce nothing on
		// screen.
		SmartFoxManager.Instance.listenFX = false;
		SmartFoxManager.Instance.listenMusic = false;
		play.Do("seconds 1", "press Save");
		GameManager.PlayMusic();
		MainMenu.PlayClick();
		play.Do("frames 1");
		Assert.DoesNotContain("playing", play.Screen());
	}

	[Fact]
	public void BackKeyQuitsAndGuiIsScaledAndUpgradeIsHidden()
	{
		Play play = new Play();
		// The UI root's x scale is checked to three places.
		Assert.Equal(1.125f, Play.Find("UI").transform.localScale.x, 3);
		play.Do("click joystickpick", "press Save");
		Assert.False(Play.Find("Upgrade").active);
		Assert.False(Play.Find("UpgradeSmall").active);
		play.Do("key Escape");
		Assert.True(Engine.QuitRequested);
	}
}
