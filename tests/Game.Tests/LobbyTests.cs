/*
 * Checks the lobby against a local server: login, the airplane shop with its prices, ranks and
 * upgrades, entering the game room, and buying points. Each test starts a server with Net.Start,
 * logs in through Net.LogIn, waits on LoggedIn and stops the server at the end. Results are read
 * from the text screen and from static SmartFoxManager and PlayerPrefs values.
 */
using UnityEngine;
using Xunit;

public class LobbyTests
{
	/// <summary>
	/// Login counts as done only when the UDP channel is up and the player's characteristics have
	/// arrived.
	/// </summary>
	private static bool LoggedIn() { return SmartFoxManager.Connection.UdpInited && SmartFoxManager.characteristics != null; }

	[Fact]
	public void EmptyEmailIsRefusedThenLoginShowsTheTeamsPlanes()
	{
		int port;
		Server server = Net.Start(out port);
		Play play = Play.Menu();
		// An email saved before a login with an empty address is refused and cleared, so the field
		// shows empty.
		PlayerPrefs.SetString("email", "old@example.com");
		Net.LogIn(play, port, "", "Nobody");
		Assert.True(Net.Until(play, () => play.Screen().Contains("[Email: ]")));
		Assert.Equal("", PlayerPrefs.GetString("email"));
		Net.LogIn(play, port, "pilot@example.com", "Biggles");
		Assert.True(Net.Until(play, LoggedIn));
		Assert.Equal("Biggles", SmartFoxManager.Connection.MySelf.Name);
		Assert.Equal("pilot@example.com", PlayerPrefs.GetString("email"));
		// A new pilot starts with 5000 in savings.
		Assert.Equal(5000, SmartFoxManager.savings);
		play.Do("frames 2");
		Assert.Contains("label title: Sopwith Camel F.1", play.Screen());
		server.Stop();
	}

	[Fact]
	public void ShopShowsServerDataAndRanks()
	{
		int port;
		Server server = Net.Start(out port);
		Play play = Play.Menu();
		Net.LogIn(play, port, "pilot@example.com", "Biggles");
		Assert.True(Net.Until(play, LoggedIn));
		// The second airplane costs 2,000; the third needs rank 3 and stays locked, shown with
		// eight golden stars.
		string nieport = play.Do("frames 2", "press Next", "show");
		Assert.Contains("label pricelb: 2,000", nieport);
		Assert.Contains("button Continue: Buy", nieport);
		string spad = play.Do("press Next", "show");
		Assert.Contains("label requireslb: Private First Class (3)", spad);
		Assert.True(Play.Find("Locked").active);
		Assert.Equal(8, System.Text.RegularExpressions.Regex.Matches(spad, "goldenstar").Count);
		server.Stop();
	}

	[Fact]
	public void BuyingAndUpgradingSpendSavings()
	{
		int port;
		Server server = Net.Start(out port);
		Play play = Play.Menu();
		Net.LogIn(play, port, "pilot@example.com", "Biggles");
		Assert.True(Net.Until(play, LoggedIn));
		// Buying the second airplane takes savings from 5000 to 3000, and one Up upgrade brings
		// its speed to 3 for another 800, leaving 2200.
		play.Do("frames 2", "press Next", "press Continue", "click Ok");
		Assert.True(Net.Until(play, () => play.Screen().Contains("button Continue: Select")));
		Assert.Equal(3000, SmartFoxManager.savings);
		Assert.Contains("label pricelb: In hangar", play.Screen());
		play.Do("click Up", "click Ok");
		Assert.True(Net.Until(play, () => AirplaneSelectionMenu.airplane.speed == 3));
		Assert.Equal(2200, SmartFoxManager.savings);

		AirplaneSelectionMenu menu = Play.Find<AirplaneSelectionMenu>("AirplaneSelection");
		// Three more presses of Next reach the SE5a, where youhavelb takes requiredColor, Continue
		// opens no cost question, and the bought entry for id 8 is -1.
		play.Do("press Next", "press Next", "press Next");
		Assert.Contains("label title: SE5a", play.Screen());
		Assert.Equal(menu.requiredColor, menu.youhavelb.Color);
		play.Do("press Continue", "frames 2");
		Assert.DoesNotContain("It will cost", play.Screen());
		Assert.Equal(-1, SmartFoxManager.bought[SmartFoxManager.findIndex(8)]);
		server.Stop();
	}

	[Fact]
	public void ContinueJoinsTheGameRoomAndTutorialsShowOnce()
	{
		int port;
		Server server = Net.Start(out port);
		Play play = Play.Menu();
		Net.LogIn(play, port, "pilot@example.com", "Biggles");
		Assert.True(Net.Until(play, LoggedIn));
		play.Do("frames 2", "press Continue");
		Assert.True(Net.Until(play, () => GameObject.Find("Multiplayer") != null));
		Assert.Equal("Game1", SmartFoxManager.room.Name);
		Assert.Equal(GameTypeEnum.BombHangar, SmartFoxManager.gameType);
		string game = play.Do("frames 2", "show");
		Assert.Contains("Biggles joined", game);
		Assert.Contains("| Blue names are your friends,", game);
		Assert.Contains("| Hangars: bomb the enemy hangars", play.Do("click Ok", "show"));
		// Each Ok closes one tutorial and stores its flag in PlayerPrefs, so no Ok button is left
		// afterwards.
		play.Do("click Ok");
		Assert.Equal(1, PlayerPrefs.GetInt("FriendsDescription"));
		Assert.Equal(1, PlayerPrefs.GetInt("HangarsDescription"));
		Assert.DoesNotContain("[Ok]", play.Do("frames 2", "show"));
		server.Stop();
	}

	[Fact]
	public void BuyingPointsAsksTheStoreForTwentyFiveThousandAndCreditsNothing()
	{
		int port;
		Server server = Net.Start(out port);
		Play play = Play.Menu();
		Net.LogIn(play, port, "pilot@example.com", "Biggles");
		Assert.True(Net.Until(play, LoggedIn));
		// Console output is captured to read the store call, and the finally restores it even if
		// the steps throw.
		System.IO.TextWriter console = System.Console.Out;
		System.IO.StringWriter log = new System.IO.StringWriter();
		System.Console.SetOut(log);
		try { play.Do("frames 2", "press BuyPoints", "frames 2"); }
		finally { System.Console.SetOut(console); }
		Assert.Contains("IABAndroid.purchaseProduct 25kdc: unpaid", log.ToString());
		// The purchase is not paid, so savings stay at 5,000.
		Assert.Contains("label youhavelb: 5,000", play.Screen());
		server.Stop();
	}
}
