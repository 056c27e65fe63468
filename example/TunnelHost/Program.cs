// The host program: starts the game as the phone would and reads the player's commands, one a line.
using System;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		string scene = args.Length == 2 && args[0] == "--scene" ? args[1] : "main";
		Engine.Echo = true;
		Host host = new Host();
		host.Start(scene);
		host.Run(1f);
		Console.Write(host.Show());
		host.Changes();
		while (true)
		{
			if (!Console.IsInputRedirected)
			{
				Console.Write("> ");
			}
			string line = Console.ReadLine();
			if (line == null || line.Trim() == "quit")
			{
				return;
			}
			if (Console.IsInputRedirected)
			{
				Console.WriteLine("> " + line);
			}
			Console.Write(host.Execute(line));
		}
	}
}
