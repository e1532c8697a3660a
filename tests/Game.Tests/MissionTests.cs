/*
 * Plays each mission from the menu to a win or a loss. Instead of flying, the tests move the
 * player's rigidbody straight to targets and call the enemies' hit and bomb handlers directly.
 * Play.Menu writes a prefs file with settings done and missions unlocked up to maxMission, and
 * Play.Mission opens one from the Practice screen. Most tests then press Continue and wait before
 * finding the mission's script object by name. Won watches the screen for the victory line, and a
 * loss shows as the "| Game Over" line.
 */
using System.Collections;
using UnityEngine;
using Xunit;

public class MissionTests
{
	private static MissionManager Missions { get { return Play.Find<MissionManager>("MissionManager"); } }

	/// <summary>
	/// Puts the airplane at a point, level, moving along +z at the given speed. Callers set the
	/// start back on z, so the target lies ahead.
	/// </summary>
	private static void Teleport(Vector3 position, float speed)
	{
		Rigidbody body = Play.Find("airplane").rigidbody;
		body.position = position;
		body.rotation = Quaternion.identity;
		body.velocity = new Vector3(0, 0, speed);
	}

	/// <summary>
	/// Checks the screen, then advances ten frames. With 100 this makes ten checks, at frames 0,
	/// 10, ..., 90, and the screen after the final ten frames is never checked.
	/// </summary>
	private static bool Won(Play play, int frames)
	{
		for (int i = 0; i < frames; i += 10)
		{
			if (play.Screen().Contains("Mission accomplished!")) return true;
			play.Do("frames 10");
		}
		return false;
	}

	/// <summary>
	/// Brings a fighter down at once through gotBombed, passing null.
	/// </summary>
	private static void Down(SeekSteer enemy) { enemy.gotBombed(null); }

	/// <summary>
	/// Walks a ToArray copy, because hangars can leave the list. The Mission7 test's myHangars
	/// count drops below 3 once the base is hit.
	/// </summary>
	private static void BombAll(ArrayList hangars)
	{
		foreach (HangarCollider h in hangars.ToArray()) h.gotBombed(null);
	}

	[Fact]
	public void Mission1RingsThenBestTimeAndTheNextIntro()
	{
		Play play = Play.Menu();
		play.Mission(1);
		Assert.True(Play.Find("arrow").active);
		play.TakeOff();
		M1Script m = Play.Find<M1Script>("M1");
		// Each ring is approached from 60 units behind at 27 per second, about 2.2 seconds, so
		// three seconds is enough to pass it.
		foreach (GameObject ring in m.array)
		{
			Teleport(ring.transform.position + new Vector3(0, 0, -60), 27f);
			play.Do("seconds 3");
			Assert.False(ring.active);
		}
		Assert.True(Won(play, 100));
		Assert.Equal(1, SmartFoxManager.maxMission);
		// The best time stored under m1t1 must be below 200.
		Assert.True(PlayerPrefs.GetInt("m1t1") < 200);
		// Twenty-four seconds later the next mission's intro shows its "Landing." line.
		Assert.Contains("| Landing.", play.Do("seconds 24", "show"));
	}

	[Fact]
	public void Mission2LandAndStopAtTheEnemyAirportThenTheList()
	{
		Play play = Play.Menu(maxMission: 3);
		play.Mission(2);
		// Starting 380 units short of the enemy runway and 6 up with the throttle cut, the plane
		// glides in. The loop waits up to 1000 frames for touchdown.
		Teleport(BaseScene.EnemyRunway + new Vector3(0, 6, -380), 20f);
		play.Do("slider Speed 0");
		for (int i = 0; i < 100 && !Play.Player.isAirplaneGrounded(); i++) play.Do("frames 10");
		Assert.Contains("Hit the brakes!", play.Do("frames 10", "show"));
		// The tap answers the "Hit the brakes!" prompt, and the stop must take under 20 by m2t1.
		play.Do("touch 150 80 Began", "touch 150 80 Ended");
		Assert.True(Won(play, 1000));
		Assert.True(PlayerPrefs.GetInt("m2t1") < 20);
		// Winning mission 2 leaves maxMission at the 3 that Menu wrote.
		Assert.Equal(3, SmartFoxManager.maxMission);
		Assert.Contains("Mission 4", play.Do("seconds 21", "show"));
	}

	[Fact]
	public void Mission3BombEveryEnemyHangar()
	{
		Play play = Play.Menu(maxMission: 2);
		play.Mission(3);
		M3Script m = Play.Find<M3Script>("M3");
		Assert.Equal(3, m.hangars.Count);
		foreach (HangarCollider h in m.hangars.ToArray())
		{
			// The plane starts 25 up and 55 behind each hangar. It gets two frames before the drop
			// and three seconds for the bomb to land.
			Teleport(h.transform.position + new Vector3(0, 25, -55), 27f);
			play.Do("frames 2", "press Bomb", "seconds 3");
			Assert.True(h.destroyed);
		}
		Assert.True(Won(play, 100));
	}

	[Fact]
	public void Mission4SecondFighterComesAfterTheFirstAndBothDownWins()
	{
		Play play = Play.Menu(maxMission: 3);
		play.Mission(4);
		// Continue, two seconds and five frames start the fight. Every later mission test waits
		// the same way.
		play.Do("press Continue", "seconds 2", "frames 5");
		M4Script m = Play.Find<M4Script>("M4");
		// The second fighter stays inactive until the first is down, then appears within two
		// frames.
		Assert.False(m.s2.gameObject.active);
		Down(m.s1);
		play.Do("frames 2");
		Assert.True(m.s2.gameObject.active);
		Down(m.s2);
		Assert.True(Won(play, 100));
	}

	[Fact]
	public void Mission4LostWhenTheBaseIsDestroyed()
	{
		Play play = Play.Menu(maxMission: 3);
		play.Mission(4);
		play.Do("press Continue", "seconds 2", "frames 5");
		// Bombing every hangar in M4's hangars list ends the mission within two frames.
		BombAll(Play.Find<M4Script>("M4").hangars);
		string screen = play.Do("frames 2", "show");
		Assert.Contains("Your base was destroyed!", screen);
		Assert.Contains("| Game Over", screen);
	}

	[Fact]
	public void Mission5FightersDownAndEnemyHangarsBombedWins()
	{
		Play play = Play.Menu(maxMission: 4);
		play.Mission(5);
		play.Do("press Continue", "seconds 2", "frames 5");
		M5Script m = Play.Find<M5Script>("M5");
		Assert.Equal(3, m.hangars.Count);
		Down(m.s1);
		play.Do("frames 2");
		Down(m.s2);
		play.Do("frames 2");
		// With both fighters down but the enemy hangars standing, two checks over twenty frames
		// find no win.
		Assert.False(Won(play, 20));
		BombAll(m.hangars);
		Assert.True(Won(play, 100));
	}

	[Fact]
	public void Mission5LostWhenTheBaseIsDestroyed()
	{
		Play play = Play.Menu(maxMission: 4);
		play.Mission(5);
		play.Do("press Continue", "seconds 2", "frames 5");
		// M5 keeps the player's hangars in myHangars, separate from the enemy's hangars. Losing
		// all of them ends the game.
		BombAll(Play.Find<M5Script>("M5").myHangars);
		Assert.Contains("| Game Over", play.Do("frames 2", "show"));
	}

	[Fact]
	public void Mission6EscortedMailPlaneArrives()
	{
		Play play = Play.Menu(maxMission: 5);
		play.Mission(6);
		play.Do("press Continue", "seconds 2", "frames 5");
		M6Script m = Play.Find<M6Script>("M6");
		foreach (SeekSteer s in new SeekSteer[] { m.s1, m.s2, m.s3, m.s4 }) Down(s);
		Vector3 start = m.allied.transform.position;
		play.Do("seconds 5");
		// Five seconds after the escorts are down, the mail plane has moved over 100 units. The
		// win may take up to 15000 frames.
		Assert.True((m.allied.transform.position - start).magnitude > 100f);
		Assert.True(Won(play, 15000));
	}

	[Fact]
	public void Mission6LostWhenTheMailPlaneIsDownOrLeftBehind()
	{
		Play play = Play.Menu(maxMission: 5);
		play.Mission(6);
		play.Do("press Continue", "seconds 2", "frames 5");
		Play.Find<M6Script>("M6").allied.gotBombed(null);
		Assert.Contains("| Game Over", play.Do("frames 2", "show"));

		// A second Play in the same test resets the shared engine, so later lookups find the new
		// scene.
		Play far = Play.Menu(maxMission: 5);
		far.Mission(6);
		far.Do("press Continue", "seconds 2", "frames 5");
		// 2000 units behind the friendly runway the game only warns. At 3000 the mission ends.
		Teleport(BaseScene.FriendRunway + new Vector3(0, 300, -2000), 27f);
		Assert.Contains("too far from the mail plane", far.Do("frames 2", "show"));
		Teleport(BaseScene.FriendRunway + new Vector3(0, 300, -3000), 27f);
		Assert.Contains("| Game Over", far.Do("frames 2", "show"));
	}

	[Fact]
	public void Mission7ZeppelinAndFightersDownWins()
	{
		Play play = Play.Menu(maxMission: 6);
		play.Mission(7);
		play.Do("press Continue", "seconds 2", "frames 5");
		M7Script m = Play.Find<M7Script>("M7");
		foreach (SeekSteer s in new SeekSteer[] { m.s1, m.s2, m.s3, m.s4 }) Down(s);
		Colisionable hull = Play.Find<ZepellinCollider>("hull");
		// With the rotors untouched, a 50 hit leaves the zeppelin flying. After each rotor smoke
		// takes 5, another 50 brings it down.
		hull.gotHit(50f);
		Assert.False(m.zeppelin.crashed);
		foreach (Healthbar rotor in m.zeppelin.rotorSmokes) rotor.gotHit(5f);
		hull.gotHit(50f);
		Assert.True(m.zeppelin.crashed);
		Assert.True(Won(play, 100));
	}

	[Fact]
	public void Mission7ZeppelinBombsTheBaseAndTanksShootThePlayer()
	{
		Play play = Play.Menu(maxMission: 6);
		play.Mission(7);
		play.Do("press Continue", "seconds 2", "frames 5");
		M7Script m = Play.Find<M7Script>("M7");
		// The fighters are deactivated rather than downed, so the mission keeps running without
		// their fire.
		foreach (SeekSteer s in new SeekSteer[] { m.s1, m.s2, m.s3, m.s4 }) s.gameObject.SetActiveRecursively(false);
		MovingCharacter player = Play.Player.movingCharacter;
		float health = player.hitNumber;
		play.Do("seconds 45");
		Assert.True(player.hitNumber < health);
		// Bombed, the tanks stop shooting.
		foreach (string tank in new string[] { "enemyTank0", "enemyTank1" }) Play.Find<TankCollider>(tank).gotBombed(null);
		health = player.hitNumber;
		play.Do("seconds 60");
		Assert.Equal(health, player.hitNumber);
		// Waits up to 150 seconds, five at a time, for a hangar to leave myHangars.
		for (int i = 0; i < 30 && m.myHangars.Count == 3; i++) play.Do("seconds 5");
		Assert.True(m.myHangars.Count < 3);
		BombAll(m.myHangars);
		Assert.Contains("| Game Over", play.Do("frames 2", "show"));
	}

	[Fact]
	public void BaseSceneDressesTheMissionAndLowersQualityWhenSlow()
	{
		Play play = Play.Menu(maxMission: 4);
		play.Mission(5);
		play.Do("press Continue", "seconds 2", "frames 5");
		// Mission 5's scene uses the snow terrain texture and snow clouds.
		Assert.Equal("terrain_snow_x1y1", Play.Find("terrain1").renderer.sharedMaterial.mainTexture.name);
		Assert.True(Play.Find("snowClouds").active);
		Assert.False(Play.Find("sunClouds").active);
		// At the 0.02-second frame step the HUD reads 50 FPS. Eleven seconds of 0.1-second frames
		// make the scene turn its trees off, and the step is then restored.
		Assert.Contains("text HUDFPS: 50.00 FPS", play.Screen());
		Time.deltaTime = 0.1f;
		play.Do("seconds 11");
		Time.deltaTime = 0.02f;
		Assert.False(Play.Find("trees").active);
	}
}
