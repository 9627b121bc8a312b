using System;
using System.IO;

// The start: runs the game from scene 0 and plays a command script (a file, or standard input).
public static class Program
{
	public static int Main(string[] args)
	{
		if (Environment.GetEnvironmentVariable("GAME_NET_ADDRESS") == null)
			Environment.SetEnvironmentVariable("GAME_NET_ADDRESS", "127.0.0.1");
		PlayerCommands.RealTime = true;
		using (TextReader script = args.Length > 0 ? File.OpenText(args[0]) : Console.In)
			PlayerCommands.Run(script, Console.Out);
		return 0;
	}
}
