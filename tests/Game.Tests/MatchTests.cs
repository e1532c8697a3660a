/*
 * Runs two or three clients against one local server to check what players see of each other and
 * how server commands reach the game. Join, WaitInRoom, Avatar and Pilot are shared helpers, also
 * called from the ground tests. Join brings Alpha into the game room with the tutorials marked as
 * seen. WaitInRoom blocks until the server lists another client in a room, and Avatar and Pilot
 * find a remote player's airplane in the scene. Other clients run as OtherPlayer with scripts
 * fixed at construction, and their output is read with Finish after Alpha's steps; server.Command
 * sets room and user variables and sends extension messages.
 */
using System.Diagnostics;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class MatchTests
{
	// Into the game room as the first team's or the second team's pilot, tutorials seen.
	public static Play Join(int port, string email, string pilot)
	{
		Play play = Play.Menu();
		// Marking both tutorials as seen keeps their Ok dialogs off the game screen.
		PlayerPrefs.SetInt("FriendsDescription", 1);
		PlayerPrefs.SetInt("HangarsDescription", 1);
		Net.LogIn(play, port, email, pilot);
		// The same condition as LoggedIn in the lobby tests.
		Assert.True(Net.Until(play, () => SmartFoxManager.Connection.UdpInited && SmartFoxManager.characteristics != null));
		play.Do("frames 2", "press Continue");
		Assert.True(Net.Until(play, () => GameObject.Find("Multiplayer") != null));
		// A few frames let the game scene set up before the caller goes on.
		play.Do("frames 5");
		return play;
	}

	public static void WaitInRoom(Server server, string pilot)
	{
		Stopwatch clock = Stopwatch.StartNew();
		// The dot allows any one character for the team, and "room Game" matches Game1 or Game2,
		// so "Bravo team 1 room Game1" passes; the pilot name goes into the pattern as it is. The
		// wait fails its assertion after 30 seconds and checks every 50 ms.
		while (!Regex.IsMatch(server.Command("players"), pilot + " team . room Game")) {
			Assert.True(clock.ElapsedMilliseconds < 30000);
			System.Threading.Thread.Sleep(50);
		}
	}

	public static GameObject Avatar(string name)
	{
		// Remote airplanes are clones tagged enemy; this returns the first match in scene order,
		// or null.
		foreach (GameObject g in Engine.SceneObjects()) if (g.name == name + "(Clone)" && g.tag == "enemy") return g;
		return null;
	}

	[Fact]
	public void PlayersSeeEachOtherAndChat()
	{
		int port;
		Server server = Net.Start(out port);
		// Bravo's script: wait, dump, chat, wait, dump; Finish later returns what Bravo saw.
		OtherPlayer bravo = new OtherPlayer(port, "b@example.com", "Bravo", "seconds 5", "show", "type Chat hello from Bravo", "click Send", "seconds 5", "show");
		WaitInRoom(server, "Bravo");
		Play alpha = Join(port, "a@example.com", "Alpha");
		Assert.Contains("Bravo joined", alpha.Screen());
		Assert.True(Net.Until(alpha, () => Avatar("preSopwithCamel") != null && alpha.Screen().Contains("image enemyDot(Clone)")));
		Assert.True(Net.Until(alpha, () => alpha.Screen().Contains("Bravo: hello from Bravo")));
		alpha.Do("type Chat hi Bravo", "click Send", "frames 20");
		// Alpha disconnects before Bravo finishes, so Bravo's second dump shows Alpha left.
		SmartFoxManager.Instance.Disconnect();
		string seen = bravo.Finish();
		Assert.Contains("Alpha joined", seen);
		Assert.Contains("image enemyDot(Clone)", seen);
		Assert.Contains("Alpha: hi Bravo", seen);
		Assert.Contains("Alpha left", seen);
		server.Stop();
	}

	[Fact]
	public void HitsBringThePilotDownAndRetryRespawns()
	{
		int port;
		Server server = Net.Start(out port);
		OtherPlayer bravo = new OtherPlayer(port, "b@example.com", "Bravo", "slider Speed 1", "seconds 13", "show", "click Retry", "seconds 4", "show");
		WaitInRoom(server, "Bravo");
		Play alpha = Join(port, "a@example.com", "Alpha");
		// Waits up to 15 s for Bravo's airplane to climb above 8, so the hit lands in flight.
		Assert.True(Net.Until(alpha, () => Avatar("preSopwithCamel") != null && Avatar("preSopwithCamel").transform.position.y > 8f, 15000));
		GameObject old = Avatar("preSopwithCamel");
		// Alpha's copy of Bravo's airplane takes a hit of 3 on the chasis, and both players must
		// see Bravo brought down.
		old.GetComponent<PropellerManager>().gotHit(3f, "chasis");
		Assert.True(Net.Until(alpha, () => alpha.Screen().Contains("Bravo was brought down by Alpha")));
		// The Unity-style bool conversion of the old avatar turns false once it is destroyed, so
		// this waits for that.
		Assert.True(Net.Until(alpha, () => !old, 15000));
		string seen = bravo.Finish();
		Assert.Contains("| Your airplane is on fire!", seen);
		Assert.Contains("[Jump]", seen);
		Assert.Contains("Brought down by Alpha", seen);
		Assert.Contains("Restartairplane", seen);
		server.Stop();
	}

	public static GameObject Pilot(string name)
	{
		foreach (GameObject g in Engine.SceneObjects())
			if (g.tag == "enemy" && g.GetComponent<PropellerManager>() != null && g.GetComponent<PropellerManager>().playerName == name) return g;
		return null;
	}

	[Fact]
	public void EachPlayersMovesAreOrderedByHisOwnClock()
	{
		int port;
		Server server = Net.Start(out port);
		OtherPlayer bravo = new OtherPlayer(port, "b@example.com", "Bravo", "seconds 20");
		OtherPlayer charlie = new OtherPlayer(port, "c@example.com", "Charlie", "seconds 20");
		WaitInRoom(server, "Bravo");
		WaitInRoom(server, "Charlie");
		Play alpha = Join(port, "a@example.com", "Alpha");
		Assert.True(Net.Until(alpha, () => Pilot("Bravo") != null && Pilot("Charlie") != null));
		// Charlie's machine has been running far longer than Bravo's.
		string charlieId = Regex.Match(server.Command("players"), @"(\d+) Charlie").Groups[1].Value;
		// A move for Charlie's user id with a clock value of 1e12 and a y of 50.
		server.Command("ext m id=i:" + charlieId + " t=d:1e12 y=d:50 rw=d:1");
		// The condition never holds, so this only runs Alpha for the 6000 ms timeout; the result
		// is ignored.
		Net.Until(alpha, () => false, 6000);
		// Bravo's airplane must still be there after Charlie's large clock value.
		Assert.NotNull(Pilot("Bravo"));
		bravo.Finish();
		charlie.Finish();
		server.Stop();
	}

	[Fact]
	public void BombHitsTheOtherPlayersAirplane()
	{
		int port;
		Server server = Net.Start(out port);
		OtherPlayer bravo = new OtherPlayer(port, "b@example.com", "Bravo", "seconds 12", "show");
		WaitInRoom(server, "Bravo");
		Play alpha = Join(port, "a@example.com", "Alpha");
		Assert.True(Net.Until(alpha, () => Avatar("preSopwithCamel") != null));
		alpha.BombOver(Avatar("preSopwithCamel").transform.position);
		Assert.True(Net.Until(alpha, () => alpha.Screen().Contains("Bravo was brought down by Alpha")));
		Assert.Contains("you were hit by Alpha", bravo.Finish());
		server.Stop();
	}

	[Fact]
	public void BombedHangarIsDestroyedForBothAndLandingRepairs()
	{
		int port;
		Server server = Net.Start(out port);
		OtherPlayer bravo = new OtherPlayer(port, "b@example.com", "Bravo", "seconds 12", "show");
		WaitInRoom(server, "Bravo");
		Play alpha = Join(port, "a@example.com", "Alpha");
		HangarCollider hangar = Play.Find<HangarCollider>("hf0");
		alpha.BombOver(hangar.transform.position);
		Assert.True(Net.Until(alpha, () => alpha.Screen().Contains("Hangar bombed by Alpha")));
		// The room variable for hangar hf0 reads 0 once the hangar is bombed.
		Assert.Equal("0", SmartFoxManager.room.GetVariable("hf0").GetStringValue());
		Assert.True(hangar.destroyed);

		MovingCharacter plane = Play.Player.movingCharacter;
		Rigidbody body = Play.Find("airplane").rigidbody;
		body.position = BaseScene.EnemyRunway + new Vector3(0, 80, 0);
		alpha.Do("frames 5");
		// One hit takes the hit count to 2, and landing must bring it back to 3.
		Play.Find<SetScreen>("Main Camera").gotHit(1f);
		Assert.Equal(2f, plane.hitNumber);
		// The airplane is set at rest 1.2 above the enemy runway with the spawn point's rotation
		// pitched by a fixed angle, then throttled to zero.
		body.position = BaseScene.EnemyRunway + new Vector3(0, 1.2f, 0);
		body.rotation = Play.Find("spawnEnemy").transform.rotation * Quaternion.Euler(344.2439f, 0, 0);
		body.velocity = body.angularVelocity = Vector3.zero;
		alpha.Do("slider Speed 0");
		Assert.True(Net.Until(alpha, () => plane.hitNumber == 3f));
		Assert.Contains("Airplane repaired", alpha.Screen());
		string seen = bravo.Finish();
		Assert.Contains("hangar hf0 was bombed", seen);
		// Only the part after Bravo's last "-- screen" marker is searched, so the hangar message
		// must appear exactly once on his final screen, and once on Alpha's.
		Assert.Single(Regex.Matches(seen.Substring(seen.LastIndexOf("-- screen")), "Hangar bombed by Alpha"));
		Assert.Single(Regex.Matches(alpha.Screen(), "Hangar bombed by Alpha"));
		server.Stop();
	}

	[Fact]
	public void UserVariablesUpdateTheLevelBarAndANewRankShowsLevelUp()
	{
		int port;
		Server server = Net.Start(out port);
		Play alpha = Join(port, "a@example.com", "Alpha");
		server.Command("uservar Alpha savings int 9000");
		server.Command("uservar Alpha currentPoints int 40");
		server.Command("uservar Alpha temppoints int 20");
		Assert.True(Net.Until(alpha, () => alpha.Screen().Contains("label savings: 9,000")));
		// The bar shows currentPoints plus temppoints: 40 + 20 = 60 of 100.
		Assert.True(Net.Until(alpha, () => alpha.Screen().Contains("label experience: 60 / 100")));
		server.Command("uservar Alpha rankid int 2");
		// Setting rankid to 2 changes the rank label and brings the Level Up popup and a message
		// line.
		Assert.True(Net.Until(alpha, () => alpha.Screen().Contains("label rank: Private (2)")));
		string screen = alpha.Screen();
		Assert.Contains("text popup: Level Up! / Private", screen);
		Assert.Contains("Alpha reached the rank of Private", screen);
		server.Stop();
	}

	[Fact]
	public void ServerMessagesAndRoomVariablesReachTheGame()
	{
		int port;
		Server server = Net.Start(out port);
		Play alpha = Join(port, "a@example.com", "Alpha");
		alpha.Do("seconds 6");
		float cloud = Play.Find("Cloud_Generator").transform.position.x;
		server.Command("ext gameBegins gameBegins=i:60000");
		server.Command("ext msg msg=s:Hello_pilots");
		server.Command("ext info msg=s:Double_points_tonight");
		server.Command("ext maxMission mission=i:5");
		server.Command("mod :Tournament_at_eight");
		Assert.True(Net.Until(alpha, () => alpha.Screen().Contains("Tournament_at_eight")));
		string screen = alpha.Screen();
		// Underscores in the msg and info texts come out as spaces, while the mod text keeps them.
		Assert.Contains("Hello pilots", screen);
		Assert.Contains("Double points tonight", screen);
		Assert.Equal(5, SmartFoxManager.maxMission);
		// After the gameBegins message the cloud generator's x has moved more than 100 from where
		// it was.
		Assert.True(Play.Find("Cloud_Generator").transform.position.x - cloud > 100f);
		server.Command("admin Server restarts soon");
		Assert.True(Net.Until(alpha, () => alpha.Screen().Contains("text WarningMessages: Server restarts soon")));
		server.Command("roomvar road1 int 0");
		// Setting road1 to 0 shows the broken object.
		Assert.True(Net.Until(alpha, () => Play.Find("broken").active));
		server.Command("roomvar tankEnabled int 1");
		Assert.True(Net.Until(alpha, () => alpha.Screen().Contains("Tanks are on!")));
		Assert.True(SmartFoxManager.tanksEnabled);
		server.Command("ext game game=s:b");
		// Result b ends the game with You lose for Alpha; ext quit then returns to the main menu
		// with the game scene gone.
		Assert.True(Net.Until(alpha, () => alpha.Screen().Contains("| You lose")));
		server.Command("ext quit");
		Assert.True(Net.Until(alpha, () => alpha.Screen().Contains("button Practice: Practice")));
		Assert.Null(GameObject.Find("BaseGame"));
		server.Stop();
	}

	[Fact]
	public void GameModesStartFromRoomVariables()
	{
		int port;
		Server server = Net.Start(out port);
		Play alpha = Join(port, "a@example.com", "Alpha");
		server.Command("roomvar zepBegins int 0 zepFan1 double 1.5 zepFan2 double 3 zepLife double 20");
		Assert.True(Net.Until(alpha, () => alpha.Screen().Contains("Protect the zeppelin!")));
		ZeppelinMultiplayerMove zeppelin = Play.Find<ZeppelinMultiplayerMove>("zeppelin");
		Assert.True(zeppelin.gameObject.active);
		Assert.Equal(20f, zeppelin.hitsLeft);
		// Each fan's scale is its room value divided by 3: 1.5 gives 0.5 and 3 gives 1, compared
		// to three decimals.
		Assert.Equal(0.5f, zeppelin.rotorSmokes[0].fan.localScale.x, 3);
		Assert.Equal(1f, zeppelin.rotorSmokes[1].fan.localScale.x, 3);
		server.Command("roomvar zepLife double 5");
		Assert.True(Net.Until(alpha, () => zeppelin.hitsLeft == 5f));
		// The health bar follows hitsLeft over the first zepLife: 5 / 20 gives 0.25.
		Assert.Equal(0.25f, zeppelin.healthBar.localScale.x, 3);
		server.Command("roomvar carrier0 double 0.5 carrier1 double 0 carrierBegins int 0");
		Assert.True(Net.Until(alpha, () => Play.Find("USSTarawaGameLeft").active));
		CarrierMultiplayerMove carrier = Play.Find<CarrierMultiplayerMove>("USSTarawaGameLeft");
		// A carrier0 of 0.5 shows as a PercentageBar of 0.5, with the carrier on the friendly
		// side.
		Assert.True(Net.Until(alpha, () => carrier.PercentageBar == 0.5));
		Assert.Equal(CarrierMultiplayerMove.CarrierSide.Friend, carrier.CarrierSideType);
		server.Command("roomvar dogfightBegins int 1");
		// dogfightBegins switches on the mode where every pilot fights every other.
		Assert.True(Net.Until(alpha, () => SmartFoxManager.allVsAll));
		Assert.Contains("Dogfight: every pilot for himself!", alpha.Screen());
		server.Stop();
	}

	[Fact]
	public void AfterTheGameReplayJoinsANewRoom()
	{
		int port;
		Server server = Net.Start(out port);
		Play alpha = Join(port, "a@example.com", "Alpha");
		server.Command("roomvar zepBegins int 0 zepFan1 double 3 zepFan2 double 3 zepLife double 20");
		// zepBegins must arrive before the result message, so a game is running when it ends.
		Assert.True(Net.Until(alpha, () => SmartFoxManager.zepBegins == 0));
		server.Command("ext game game=s:a");
		// Result a is a win; Play again goes back to airplane selection, and Continue joins the
		// next room, Game2.
		Assert.True(Net.Until(alpha, () => alpha.Screen().Contains("| You win!")));
		alpha.Do("click Play again", "frames 2");
		Assert.Contains("button Continue: Select", alpha.Screen());
		alpha.Do("press Continue");
		Assert.True(Net.Until(alpha, () => SmartFoxManager.room != null && SmartFoxManager.room.Name == "Game2" && GameObject.Find("Multiplayer") != null));
		alpha.Do("frames 5");
		Assert.Equal(GameTypeEnum.BombHangar, SmartFoxManager.gameType);
		Assert.True(Play.Player.movingCharacter is MovingCharacterAirplane);
		server.Stop();
	}
}
