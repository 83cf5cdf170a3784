using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

/// <summary>
/// The start: builds the scene, runs frames in real time and carries out typed commands.
/// </summary>
public static class Program
{
	public static void Main ()
	{
		BlockingCollection<string> lines = new BlockingCollection<string> ();
		Thread reader = new Thread (() =>
		{
			string line;
			while ((line = Console.ReadLine ()) != null)
			{
				lines.Add (line);
			}
			lines.Add ("quit");
		});
		reader.IsBackground = true;
		reader.Start ();

		Player.Invoke (() => Scene.Build ());
		while (!Commands.Quit)
		{
			string command;
			if (lines.TryTake (out command))
			{
				Console.WriteLine ("> " + command);
				Console.WriteLine (Commands.Execute (command));
			}
			Commands.Tick ();
		}
	}
}
