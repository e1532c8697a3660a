/*
 * Runs a second copy of the game as a child dotnet process on the host's assembly, so tests can
 * have two players. The constructor writes a prefs file marked with this build's version and a
 * command script. The script logs in first, then runs the caller's lines in real time. Standard
 * output is collected line by line from a callback, and Finish waits for the exit and returns all
 * of it.
 */
using System.Diagnostics;
using System.IO;
using System.Text;

// A second player: the program started as its own process, playing a script in real time.
public class OtherPlayer
{
	private readonly Process process;
	private readonly StringBuilder output = new StringBuilder();

	public OtherPlayer(int port, string email, string pilot, params string[] script)
	{
		string prefs = Start.PrefsFile();
		// Each line holds a name, a type and a value separated by tabs.
		File.WriteAllText(prefs, "version\tstring\t" + SmartFoxManager.versionString + "\nFriendsDescription\tint\t1\nHangarsDescription\tint\t1\n");
		string file = prefs + ".txt";
		// Waits 3.5 seconds for the menu, fills the login form as Net.LogIn does, then presses
		// Continue before the caller's lines.
		string login = "seconds 3.5\npress Multiplayer\ntype Email " + email + "\ntype Password secret\ntype Pilot " + pilot + "\nclick Log in\nseconds 1\npress Continue\nseconds 2\n";
		File.WriteAllText(file, login + string.Join("\n", script) + "\n");
		ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
		foreach (string a in new string[] { typeof(Host).Assembly.Location, "--prefs", prefs, "--realtime", "--debug", "--port", port.ToString(), file })
			start.ArgumentList.Add(a);
		process = Process.Start(start);
		// Lines arrive on another thread, so appends here and reads in Output share one lock.
		process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
		process.BeginOutputReadLine();
	}

	public string Output { get { lock (output) return output.ToString(); } }

	public string Finish()
	{
		// Gives the child a minute and kills it if it is still running. The second wait lets the
		// redirected output finish before it is read.
		if (!process.WaitForExit(60000)) process.Kill();
		process.WaitForExit();
		return Output;
	}
}
