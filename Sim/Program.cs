// Starts the game: an optional random seed, then one command a line on standard input.
using System;

public static class Program
{
	public static void Main(string[] args)
	{
		Game game = new Game("PlayerPrefs.txt", args.Length > 0 ? int.Parse(args[0]) : (int?)null, Console.Out);
		string line;
		while(!game.Over && (line = Console.ReadLine()) != null)
		{
			game.Do(line);
		}
	}
}
