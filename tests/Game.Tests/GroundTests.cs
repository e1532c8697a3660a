/*
 * Covers what happens after a pilot bails out in a networked match: parachuting, choosing a
 * vehicle, walking as a soldier, driving the tank, and what another player sees of this. Each test
 * starts its own server with Net.Start and stops it at the end. Jumped joins through
 * MatchTests.Join, sets the airplane on fire at a chosen spot and jumps. Landed then waits for the
 * vehicle choice, so most tests call one of the two first. Checks across players run a second
 * client as an OtherPlayer with a fixed script and read its output with Finish once Alpha's steps
 * are done.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class GroundTests
{
	// A pilot downed off the runway of his airport, out with the parachute.
	private static Play Jumped(Server server, int port, Vector3 over)
	{
		Play alpha = MatchTests.Join(port, "a@example.com", "Alpha");
		// Tanks are switched on for the room before takeoff; the soldier tests later expect
		// soldier.tank to exist.
		server.Command("roomvar tankEnabled int 1");
		alpha.TakeOff();
		Rigidbody body = Play.Find("airplane").rigidbody;
		// The rigidbody is moved directly: level, at the given spot, and flying at 27 along world
		// z.
		body.position = over;
		body.rotation = Quaternion.identity;
		body.velocity = new Vector3(0, 0, 27);
		alpha.Do("frames 5");
		// One hit of strength 3 leaves the airplane on fire with a Jump offer, checked two frames
		// later.
		Play.Find<SetScreen>("Main Camera").gotHit(3f);
		Assert.Contains("| Your airplane is on fire!", alpha.Do("frames 2", "show"));
		alpha.Do("click Jump");
		// After the jump the moving character is the parachuter, while the body is still the
		// object named airplane.
		Assert.True(Play.Player.movingCharacter is MovingCharacterParachuter);
		return alpha;
	}

	// Down low, on the seam of two tiles of the terrain, where the soldier must stand and not sink.
	private static Play Landed(Server server, int port)
	{
		Play alpha = Jumped(server, port, new Vector3(-1500, 9, -4700));
		// Net.Until polls the condition for this session and returns whether it held before the
		// timeout, so each wait is wrapped in Assert.True.
		Assert.True(Net.Until(alpha, () => alpha.Screen().Contains("| Choose your vehicle")));
		return alpha;
	}

	[Fact]
	public void ParachuteDriftsDownSteersAndOffersTheVehicles()
	{
		int port;
		Server server = Net.Start(out port);
		// A spot 300 units along x from the friendly runway and 60 up; landing there offers both
		// Airplane and Walk.
		Play alpha = Jumped(server, port, BaseScene.FriendRunway + new Vector3(300, 60, 0));
		Transform body = Play.Find("airplane").transform;
		float height = body.position.y;
		float heading = body.eulerAngles.y;
		// Holding a touch at (140, 80) for one second turns the parachute more than 5 degrees
		// while it sinks between 3 and 15 units.
		alpha.Do("touch 140 80 Began", "seconds 1", "touch 140 80 Ended");
		Assert.True(height - body.position.y > 3f && height - body.position.y < 15f);
		Assert.True(Mathf.Abs(Mathf.DeltaAngle(heading, body.eulerAngles.y)) > 5f);
		Assert.True(Net.Until(alpha, () => alpha.Screen().Contains("| Choose your vehicle")));
		string choice = alpha.Screen();
		Assert.Contains("[Airplane]", choice);
		Assert.Contains("[Walk]", choice);
		alpha.Do("click Airplane");
		Assert.True(Play.Player.movingCharacter is MovingCharacterAirplane);

		// From 4000 units along x the landing counts as the enemy airport: no choice is shown and
		// the player ends up in an airplane without a click.
		Play far = Jumped(server, port, BaseScene.FriendRunway + new Vector3(4000, 60, 0));
		Assert.True(Net.Until(far, () => far.Screen().Contains("You landed at the enemy airport")));
		Assert.True(Net.Until(far, () => Play.Player.movingCharacter is MovingCharacterAirplane));
		server.Stop();
	}

	[Fact]
	public void CanopyShotThroughDropsThePilot()
	{
		int port;
		Server server = Net.Start(out port);
		Play alpha = Jumped(server, port, BaseScene.FriendRunway + new Vector3(300, 80, 0));
		SetScreen screen = Play.Find<SetScreen>("Main Camera");
		// Seven hits of 1 on the part named canope kill the pilot under the parachute, and the
		// body then has drag 0.4.
		for (int i = 0; i < 7; i++) screen.gotHit(1f, null, null, "canope");
		Assert.True(Play.Player.isDead());
		Assert.Equal(0.4f, Play.Find("airplane").rigidbody.drag);
		server.Stop();
	}

	[Fact]
	public void SoldierWalksTurnsJumpsFiresAndTakesTheTank()
	{
		int port;
		Server server = Net.Start(out port);
		Play alpha = Landed(server, port);
		alpha.Do("click Walk", "frames 5");
		// A direct cast: if Walk does not give a MovingCharacterFPS, the test stops with an
		// InvalidCastException.
		MovingCharacterFPS soldier = (MovingCharacterFPS)Play.Player.movingCharacter;
		Assert.NotNull(soldier.tank);
		// While walking, the soldier's body is still the object named airplane, so its transform
		// carries his heading and height.
		Transform body = Play.Find("airplane").transform;
		float heading = body.eulerAngles.y;
		// Holding (460, 80) turns the soldier by more than 20 degrees and keeps the aim level;
		// holding (400, 150) then lifts the aim above forward.y 0.5, about 30 degrees up.
		alpha.Do("touch 460 80 Began", "seconds 0.5", "touch 460 80 Ended", "frames 2");
		Assert.True(Mathf.Abs(Mathf.DeltaAngle(heading, body.eulerAngles.y)) > 20f);
		Assert.True(Mathf.Abs(soldier.aiming.forward.y) < 0.1f);
		alpha.Do("touch 400 150 Began", "seconds 0.5", "touch 400 150 Ended", "frames 2");
		Assert.True(soldier.aiming.forward.y > 0.5f);
		float y = body.position.y;
		// Jump held for five frames must raise the body by more than 0.2.
		alpha.Do("button Jump down", "frames 5", "button Jump up");
		Assert.True(body.position.y - y > 0.2f);
		alpha.Do("seconds 2", "press Fire", "frames 2");
		// After the two-second wait, one press of Fire leaves the personFires label at 41.
		Assert.Equal("41", Play.Find<SpriteText>("personFires").Text);
		// The tank east of the soldier, who walks into it: the tank keeps his heading.
		Transform tank = soldier.tank.transform;
		tank.position = new Vector3(body.position.x + 10, tank.position.y, body.position.z);
		// An Euler y of 90 points the body along world +x, straight at the tank 10 units away, and
		// a hold at (80, 150) moves him into it.
		body.rotation = Quaternion.Euler(0, 90, 0);
		alpha.Do("touch 80 150 Began");
		Assert.True(Net.Until(alpha, () => Play.Player.movingCharacter is MovingCharacterTank));
		// DeltaAngle wraps the difference, so this accepts headings from 85 to 95 degrees.
		Assert.InRange(Mathf.DeltaAngle(90, body.eulerAngles.y), -5f, 5f);
		server.Stop();
	}

	[Fact]
	public void TankDrivesAimsFiresAndGoesHomeOrSinks()
	{
		int port;
		Server server = Net.Start(out port);
		Play alpha = Landed(server, port);
		alpha.Do("click Walk", "frames 5");
		// InitTank puts the soldier in the tank without walking to it.
		Play.Find<SetScreen>("Main Camera").InitTank();
		alpha.Do("seconds 1");
		Assert.True(Play.Player.movingCharacter is MovingCharacterTank);
		Assert.True(Play.Find("tankHud").active);
		// Holding (80, 150) drives the tank past speed 5 in three seconds; then (440, 80) held for
		// a second turns the turret more than 10 degrees about its local y.
		alpha.Do("touch 80 150 Began", "seconds 3");
		Assert.True(Play.Player.getSpeed() > 5f);
		alpha.Do("touch 80 150 Ended", "touch 440 80 Began", "seconds 1", "touch 440 80 Ended");
		TankEngineManager tank = (TankEngineManager)Play.Player.rotor;

		Assert.True(Mathf.Abs(Mathf.DeltaAngle(0, tank.torret.localEulerAngles.y)) > 10f);

		// A box of size 4, 30 units along the barrel's local z and so in the line of fire, with a
		// TankCollider to count the hits.
		TankCollider target = BaseScene.Box("target", null, tank.canon.TransformPoint(0, 0, 30), new Vector3(4, 4, 4)).AddComponent<TankCollider>();
		alpha.Do("button Fire1 down", "frames 2", "button Fire1 up");
		// Firing starts the reload bar, and a second later the target's hitsToDie has gone below
		// 3.
		Assert.True(Play.Find<ReloadBar>("Reporting").reloading);
		alpha.Do("seconds 1");
		Assert.True(target.hitsToDie < 3f);

		// From the shore, north of the lake, driven south onto the water.
		Rigidbody body = Play.Find("airplane").rigidbody;
		body.position = new Vector3(600, 1.5f, -5380);
		body.rotation = Quaternion.Euler(0, 270, 0);
		body.velocity = Vector3.zero;
		alpha.Do("touch 80 150 Began");
		// Holding the drive zone runs the tank onto the water until the warning shows; eight
		// seconds later the player is back in an airplane.
		Assert.True(Net.Until(alpha, () => alpha.Screen().Contains("You are on the water!")));
		alpha.Do("touch 80 150 Ended", "seconds 8");
		Assert.True(Play.Player.movingCharacter is MovingCharacterAirplane);
		server.Stop();
	}

	[Fact]
	public void TankShellHitsTheOtherPlayersAirplane()
	{
		int port;
		Server server = Net.Start(out port);
		OtherPlayer bravo = new OtherPlayer(port, "b@example.com", "Bravo", "seconds 15", "show");
		MatchTests.WaitInRoom(server, "Bravo");
		// This jump is 300 units from the enemy runway, where the choice of vehicle is still
		// shown.
		Play alpha = Jumped(server, port, BaseScene.EnemyRunway + new Vector3(300, 60, 0));
		Assert.True(Net.Until(alpha, () => alpha.Screen().Contains("| Choose your vehicle")));
		alpha.Do("click Walk", "frames 5");
		Play.Find<SetScreen>("Main Camera").InitTank();
		Assert.True(Net.Until(alpha, () => MatchTests.Avatar("preSopwithCamel") != null));
		Vector3 target = MatchTests.Avatar("preSopwithCamel").transform.position;
		Rigidbody body = Play.Find("airplane").rigidbody;
		// The tank is set at rest 25 units along world -z from Bravo's airplane.
		body.position = target + new Vector3(0, 0, -25);
		body.velocity = Vector3.zero;
		alpha.Do("frames 2");
		// The shell meets the ground two metres short of the airplane.
		Transform canon = ((TankEngineManager)Play.Player.rotor).canon;
		// FromToRotation turns the barrel's current world forward onto the wanted direction, and
		// putting it in front of the body rotation turns the whole tank by that amount; the aim
		// point is 1.3 below the airplane's position and 2 short of it along z.
		body.rotation = Quaternion.FromToRotation(canon.forward, target - new Vector3(0, 1.3f, 2) - canon.position) * body.rotation;
		alpha.Do("button Fire1 down", "frames 2", "button Fire1 up");
		Assert.True(Net.Until(alpha, () => alpha.Screen().Contains("You hit Bravo")));
		// Bravo's own output must name Alpha as the shooter and chasis as the part hit.
		Assert.Contains("you were hit by Alpha in chasis", bravo.Finish());
		server.Stop();
	}

	[Fact]
	public void TankStoppedAtTheFriendlyAirportBecomesAnAirplane()
	{
		int port;
		Server server = Net.Start(out port);
		Play alpha = Landed(server, port);
		alpha.Do("click Walk", "frames 5");
		Play.Find<SetScreen>("Main Camera").InitTank();
		alpha.Do("seconds 1");
		Rigidbody body = Play.Find("airplane").rigidbody;
		// Driven slowly from the grass beside the runway over its edge: on the runway it is stopped enough.
		body.position = BaseScene.FriendRunway + new Vector3(23.5f, 0.5f, -100);
		body.rotation = Quaternion.identity;
		body.velocity = Vector3.zero;
		alpha.Do("touch 80 90 Began");
		// Once on the runway the tank becomes an airplane without any click.
		Assert.True(Net.Until(alpha, () => Play.Player.movingCharacter is MovingCharacterAirplane));
		server.Stop();
	}

	[Fact]
	public void TheOtherPlayerSeesAParachuterAndSoldierOnTheMovingCarrierWhereTheyAre()
	{
		int port;
		Server server = Net.Start(out port);
		// Forty entries alternating a two-second wait and a screen dump give 20 of Bravo's screens
		// over 40 seconds.
		string[] script = new string[40];
		for (int i = 0; i < script.Length; i += 2) { script[i] = "seconds 2"; script[i + 1] = "show"; }
		OtherPlayer bravo = new OtherPlayer(port, "b@example.com", "Bravo", script);
		MatchTests.WaitInRoom(server, "Bravo");
		Play alpha = MatchTests.Join(port, "a@example.com", "Alpha");
		// One command sets several variables given as name, type and value: the carrier game
		// starts and tanks are on, and the carrier object is then waited for until it is active.
		server.Command("roomvar carrier0 double 0.5 carrier1 double 0 carrierBegins int 0 tankEnabled int 1");
		Transform carrier = Play.Find("USSTarawaGameLeft").transform;
		Assert.True(Net.Until(alpha, () => carrier.gameObject.active));
		alpha.TakeOff();
		// Engine.Realtime is static, so the finally switches it off again even when an assertion
		// fails, and later tests run without it.
		Engine.Realtime = true;
		try
		{
			Rigidbody body = Play.Find("airplane").rigidbody;
			// Thirty units above the carrier the airplane is hit and abandoned; the body is then
			// dropped to 9 above the carrier with no speed, so the parachuter lands on the moving
			// ship.
			body.position = carrier.position + new Vector3(0, 30, 0);
			Play.Find<SetScreen>("Main Camera").gotHit(3f);
			alpha.Do("frames 2", "click Jump");
			body.position = carrier.position + new Vector3(0, 9, 0);
			body.velocity = Vector3.zero;
			Assert.True(Net.Until(alpha, () => alpha.Screen().Contains("| Choose your vehicle")));
			alpha.Do("click Walk", "seconds 6");
		}
		finally { Engine.Realtime = false; }
		// The parachuter and then the soldier, both drawn with the parachuter's model.
		MatchCollection seen = Regex.Matches(bravo.Finish(), @"enemy preParachuter\(Clone\) at \((\S+),");
		Assert.True(seen.Count >= 3);
		// InvariantCulture makes the dot parse as the decimal point on any machine; each sighting
		// must lie within 15 of the carrier's x at the end.
		Assert.All(seen, m => Assert.InRange(float.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture), carrier.position.x - 15, carrier.position.x + 15));
		server.Stop();
	}

	[Fact]
	public void TheOtherPlayerSeesTheParachuterSoldierAndTank()
	{
		int port;
		Server server = Net.Start(out port);
		// Twelve pairs of a three-second wait and a dump give 36 seconds of Bravo's time.
		string[] script = new string[24];
		for (int i = 0; i < script.Length; i += 2) { script[i] = "seconds 3"; script[i + 1] = "show"; }
		OtherPlayer bravo = new OtherPlayer(port, "b@example.com", "Bravo", script);
		MatchTests.WaitInRoom(server, "Bravo");
		Engine.Realtime = true;
		try
		{
			Play alpha = Jumped(server, port, BaseScene.FriendRunway + new Vector3(300, 40, 0));
			// With real time on, the wait for the choice gets 15000 ms.
			Assert.True(Net.Until(alpha, () => alpha.Screen().Contains("| Choose your vehicle"), 15000));
			alpha.Do("click Walk", "seconds 3");
			Play.Find<SetScreen>("Main Camera").InitTank();
			alpha.Do("seconds 4");
		}
		finally { Engine.Realtime = false; }
		string seen = bravo.Finish();
		Assert.Contains("enemy preParachuter(Clone)", seen);
		Assert.Contains("enemy preTank(Clone)", seen);
		server.Stop();
	}
}
