/*
 * Checks how the game saves and loads settings at launch. A new prefs file makes it ask for
 * settings and write defaults, and a prepared file is loaded into SmartFoxManager. Parallel tests
 * are turned off for the whole assembly, because every Play drives one static engine and the
 * scripts' static fields.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SettingsTests
{
	[Fact]
	public void FirstStartAsksForSettingsAndSavesDefaults()
	{
		Play play = new Play();
		Assert.True(SmartFoxManager.Instance.askForSettings);
		// Reads back what the game stored in the new file.
		PlayerPrefs.FilePath = play.Prefs;
		Assert.Equal(SmartFoxManager.versionString, PlayerPrefs.GetString("version"));
		Assert.Equal(1, PlayerPrefs.GetInt("displayClouds"));
	}

	[Fact]
	public void SavedSettingsLoadAtStart()
	{
		string prefs = Start.PrefsFile();
		PlayerPrefs.FilePath = prefs;
		// A version other than this build's is stored, yet askForSettings stays false.
		PlayerPrefs.SetString("version", "4.4.5");
		PlayerPrefs.SetFloat("sensitivity", 0.5f);
		PlayerPrefs.SetInt("joystick", 1);
		PlayerPrefs.SetInt("displayClouds", 0);
		PlayerPrefs.SetInt("MaxMission", 3);
		PlayerPrefs.SetString("serverip", "127.0.0.1");
		PlayerPrefs.Save();
		new Play(prefs);
		SmartFoxManager settings = SmartFoxManager.Instance;
		Assert.False(settings.askForSettings);
		// A stored sensitivity of 0.5 reads back as RealSensitivity 0.65, as in the joystick panel
		// test.
		Assert.Equal(0.65f, SmartFoxManager.RealSensitivity, 3);
		Assert.True(settings.joystick);
		Assert.False(settings.displayClouds);
		Assert.Equal(3, SmartFoxManager.maxMission);
		Assert.Equal("127.0.0.1", settings.ConnectionIP);
	}
}
