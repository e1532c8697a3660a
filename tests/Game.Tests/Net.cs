using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;

// The game server stand-in on a free port of this machine, and waiting for what the network brings.
public static class Net
{
	public static Server Start(out int port)
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return new Server(port);
	}

	// Runs frames until the condition holds (false after the time, fifteen seconds unless said).
	public static bool Until(Play play, Func<bool> condition, int milliseconds = 15000)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!condition())
		{
			if (clock.ElapsedMilliseconds > milliseconds) return false;
			play.Do("frames 1");
			Thread.Sleep(2);
		}
		return true;
	}

	// From the main menu through the login form.
	public static void LogIn(Play play, int port, string email, string pilot)
	{
		SmartFoxManager.Port = port;
		play.Do("press Multiplayer", "type Email " + email, "type Password secret", "type Pilot " + pilot, "click Log in");
	}
}
