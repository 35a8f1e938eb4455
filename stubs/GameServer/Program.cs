// Starts the game server stand-in on the port given on the command line, until it is stopped.
using System;
using System.Threading;

public static class Program
{
	public static void Main (string[] Arguments)
	{
		new GameServer(int.Parse(Arguments[0])).Start();
		Console.WriteLine("Game server stand-in listening on port " + Arguments[0]);
		Thread.Sleep(Timeout.Infinite);
	}
}
