/*
 * Exercises single-player practice flights from end to end. Each test builds a session at the menu
 * with Play.Menu and drives it with scripted input strings passed to Do: presses, clicks, touches,
 * tilts, and simulated seconds or frames. It then checks the text screen dump returned by "show"
 * or Screen(), along with scene objects and static game state. Play.Mission followed by TakeOff
 * gets the airplane airborne before the flight checks. Several tests start a second session with
 * another Play.Menu call within the same test.
 */
using UnityEngine;
using Xunit;

public class FlightTests
{
	[Fact]
	public void PracticeListsUnlockedMissionsAndBackShowsMenu()
	{
		// With maxMission 2 the practice list runs to Mission 3, one past maxMission, and stops
		// before Mission 4.
		Play play = Play.Menu(maxMission: 2);
		string list = play.Do("press Practice", "show");
		Assert.Contains("[image m3screenshot]", list);
		Assert.Contains("Mission 3", list);
		Assert.DoesNotContain("Mission 4", list);
		Assert.Contains("button Practice", play.Do("click Back", "show"));
	}

	[Fact]
	public void IntroFliesInThenContinueStartsTheMission()
	{
		Play play = Play.Menu(maxMission: 1);
		// Clicking the mission 2 screenshot opens its briefing; at 1.2 s the picture is still
		// right of centre, still flying in, and by 4.2 s it rests at (0.5, 0.5).
		play.Do("press Practice", "click m2screenshot", "seconds 1.2");
		// Weather is static state on SmartFoxManager, so it can be read straight after the click.
		Assert.Equal(WeatherType.Rain, SmartFoxManager.weather);
		Assert.True(Play.Find("m2picture").transform.position.x > 0.5f);
		string briefing = play.Do("seconds 3", "show");
		Assert.Contains("image m2picture at (0.5, 0.5, 0.0)", briefing);
		Assert.Contains("| Landing.", briefing);
		play.Do("click Continue", "seconds 0.6");
		Assert.False(Play.Find("m2picture").active);
		string game = play.Do("seconds 1", "show");
		Assert.NotNull(GameObject.Find("M2"));
		Assert.Contains("Mission 2: Landing", game);
		Assert.Contains("playing: engineStart", game);
		Assert.Contains("on the ground", game);

		// The second session checks the other exit: Back from the mission 1 briefing returns to
		// the menu and leaves no BaseGame object.
		Play back = Play.Menu();
		back.Do("press Practice", "click m1screenshot", "seconds 4", "click Back", "seconds 1.5");
		Assert.Contains("button Practice", back.Screen());
		Assert.Null(GameObject.Find("BaseGame"));
	}

	[Fact]
	public void MissionsAfterThreeChooseTheAirplaneFirst()
	{
		// maxMission 3 makes mission 4 playable, and that mission shows the airplane selection
		// after the briefing.
		Play play = Play.Menu(maxMission: 3);
		string selection = play.Do("press Practice", "click m4screenshot", "seconds 4", "click Continue", "seconds 1.5", "show");
		Assert.Contains("label title: Sopwith Camel F.1", selection);
		Assert.Contains("(image goldenstar)", selection);
		Assert.Contains("label title: Red Baron (captured)", play.Do("press Next", "show"));
		play.Do("press Continue", "seconds 2");
		// Index 1 is the second airplane, the one shown after one press of Next.
		Assert.Equal(1, SmartFoxManager.airplaneIndex);
		Assert.Equal("preRedBaron(Clone)", Play.Find<ShowHideAirplane>("planeHolder").currentPlane.name);
	}

	[Fact]
	public void ThrottleTakesOffAndTiltAndJoystickSteer()
	{
		Play play = Play.Menu();
		play.Mission(1);
		play.TakeOff();
		Assert.True(Play.Player.getSpeed() > 30f);
		Transform needle = Play.Find("speedometer").transform;
		// The needle turns 360 degrees per 260 units of speed, clockwise: at speed 65 it should
		// read -90, DeltaAngle maps a stored 270 to -90, and precision 0 compares whole degrees.
		Assert.Equal(-Play.Player.getSpeed() * 360f / 260f, Mathf.DeltaAngle(0, needle.eulerAngles.z), 0);
		float pitch = Play.Find("airplane").transform.eulerAngles.x;
		// A tilt with positive x held for half a second raises eulerAngles.x by over 3 degrees;
		// the next tilt, with y set, rolls the airplane past 10 degrees.
		play.Do("tilt 0.4 0 -0.9", "seconds 0.5");
		Assert.True(Mathf.DeltaAngle(pitch, Play.Find("airplane").transform.eulerAngles.x) > 3f);
		play.Do("tilt 0 0.4 -0.9", "seconds 0.3");
		Assert.True(Mathf.Abs(Mathf.DeltaAngle(0, Play.Find("airplane").transform.eulerAngles.z)) > 10f);
		// A tap in the middle of the screen switches the camera to the chase view.
		Assert.Contains("chase view", play.Do("touch 400 300 Began", "touch 400 300 Ended", "seconds 1", "show"));

		// With the joystick option, holding a touch at (20, 80) rolls the airplane instead of a
		// device tilt.
		Play stick = Play.Menu(joystick: true);
		stick.Mission(1);
		stick.TakeOff();
		stick.Do("touch 20 80 Began", "seconds 0.3");
		Assert.True(Mathf.Abs(Mathf.DeltaAngle(0, Play.Find("airplane").transform.eulerAngles.z)) > 5f);
	}

	[Fact]
	public void BrakeZoneTogglesBrakesOnTheGround()
	{
		Play play = Play.Menu();
		play.Mission(1);
		// The same tap on the brake zone turns the brakes on and then off again, so the label
		// appears and then goes.
		Assert.Contains("label brakesOn", play.Do("touch 150 80 Began", "touch 150 80 Ended", "show"));
		Assert.DoesNotContain("label brakesOn", play.Do("touch 150 80 Began", "touch 150 80 Ended", "show"));
	}

	[Fact]
	public void ShotsHitWhatTheyMeetAndBombsExplodeOnImpact()
	{
		Play play = Play.Menu();
		play.Mission(1);
		play.TakeOff();
		Transform plane = Play.Find("airplane").transform;
		// The point 60 units along the local z of targetToFollow, where the enemy is placed so the
		// gun fire meets it.
		Vector3 ahead = Play.Find("targetToFollow").transform.TransformPoint(0, 0, 60);
		SeekSteer target = MissionScenes.Enemy("target", null, ahead);
		// A high hit count keeps the target alive through the burst so the drop in hitsToDie can
		// be seen.
		target.hitsToDie = 100;
		Assert.Contains("image bulletLine", play.Do("button Fire1 down", "frames 3", "show"));
		play.Do("button Fire1 up", "frames 5");
		Assert.True(target.hitsToDie < 100);

		// A 40 by 4 by 80 box centred 20 units further along world z than the airplane takes the
		// bomb.
		GameObject hangar = BaseScene.Box("hangarBelow", null, new Vector3(plane.position.x, 2, plane.position.z + 20), new Vector3(40, 4, 80));
		HangarCollider h = hangar.AddComponent<HangarCollider>();
		play.Do("press Bomb");
		// The counter reads 1 after the first bomb; of the two later presses the first uses the
		// last bomb and the second reports none left.
		Assert.Equal("1", Play.Find<SpriteText>("bombs").Text);
		Assert.True(Play.Find("BombCamera").camera.enabled);
		play.Do("seconds 3");
		Assert.True(h.destroyed);
		Assert.Contains("Out of bombs!", play.Do("press Bomb", "press Bomb", "show"));
	}

	[Fact]
	public void HitsCrackTheGlassSmokeAndEndTheGame()
	{
		Play play = Play.Menu();
		play.Mission(1);
		play.TakeOff();
		SetScreen screen = Play.Find<SetScreen>("Main Camera");
		// Each gotHit(1f) goes one stage further: cracked glass, then smoke, and the third hit
		// ends the game a couple of frames later.
		screen.gotHit(1f);
		string hit = play.Screen();
		Assert.Contains("image glassShot(Clone)", hit);
		screen.gotHit(1f);
		Assert.Contains("emitting: smoke", play.Screen());
		screen.gotHit(1f);
		string over = play.Do("frames 2", "show");
		Assert.Contains("| Game Over", over);
		// Retry restarts mission 1, whose briefing text begins with Flight school.
		Assert.Contains("| Flight school.", play.Do("click Retry", "seconds 4", "show"));
	}

	[Fact]
	public void HardGroundHitCrashesAndPauseLeadsBack()
	{
		Play play = Play.Menu();
		play.Mission(1);
		play.TakeOff();
		// Ten seconds of flight, then a stronger tilt of the kind that raised pitch above, held
		// for six seconds, should end in a crash.
		play.Do("seconds 10", "tilt 0.9 0 -0.4", "seconds 6");
		Assert.Contains("| You crashed!", play.Screen());
		Assert.Contains("Mission 1", play.Do("click Missions", "show"));

		Play paused = Play.Menu();
		paused.Mission(1);
		// A tap at (330, 300) opens the pause menu, and Main menu leaves the game scene.
		Assert.Contains("| Paused", paused.Do("touch 330 300 Began", "touch 330 300 Ended", "show"));
		Assert.Contains("button Practice", paused.Do("click Main menu", "seconds 1", "show"));
		Assert.Null(GameObject.Find("BaseGame"));
	}

	[Fact]
	public void StoppingAtTheFriendlyAirportReloads()
	{
		Play play = Play.Menu();
		play.Mission(1);
		play.TakeOff();
		play.Do("seconds 3", "press Bomb", "slider Speed 0");
		// Polls in steps of 10 frames, at most 2000 frames, until the airplane is on the ground
		// after the throttle is set to zero.
		for (int i = 0; i < 200 && !Play.Player.isAirplaneGrounded(); i++) play.Do("frames 10");
		Assert.Equal("1", Play.Find<SpriteText>("bombs").Text);
		// Brakes on, then eight seconds at a near standstill at the friendly airport bring the
		// bomb count from 1 back to 2.
		play.Do("touch 150 80 Began", "touch 150 80 Ended", "seconds 8");
		Assert.True(Play.Player.getSpeed() <= 2f);
		Assert.Equal("2", Play.Find<SpriteText>("bombs").Text);
	}
}
