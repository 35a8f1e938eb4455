// Starts the game as the host would, then runs the commands read from standard input, one a line.
using System;

public static class Program
{
	public static void Main ()
	{
		Scene.Load();
		
		string Line;
		while ((Line = Console.ReadLine()) != null)
			Scene.Command(Line);
	}
}
