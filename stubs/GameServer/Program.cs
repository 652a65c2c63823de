// Stand-in for the game server: the console start of GameServer.
// Usage: GameServer [port, default 8080] [updates folder, default "updates"]
using System;
using System.Threading;

public static class Program
{
	public static void Main(string[] p_args)
	{
		int l_port = p_args.Length > 0 ? int.Parse(p_args[0]) : 8080;
		string l_folder = p_args.Length > 1 ? p_args[1] : "updates";
		GameServer l_server = new GameServer();
		l_port = l_server.Start(l_port, l_folder);
		Console.WriteLine("[GameServer] listening on 127.0.0.1:" + l_port + ", updates from " + l_folder);
		Thread.Sleep(Timeout.Infinite);
	}
}
