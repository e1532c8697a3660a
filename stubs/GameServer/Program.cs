// Stand-in for the game's SmartFox server; its work comes with the multiplayer jobs.
public static class Program
{
	public static int Main(string[] args)
	{
		return 0;
	}
}
