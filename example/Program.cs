// The start: a console program that plays the engine's part; settings on the command line, commands on standard input.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

public static class Program
{
	// Frames run in real time while no command waits.
	public static void Main(string[] args)
	{
		Host.Setup(args);
		var lines = new BlockingCollection<string>();
		new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null)
				lines.Add(line);
			lines.Add("quit");
		}) { IsBackground = true }.Start();
		while (!Engine.QuitRequested)
		{
			string line;
			if (!lines.TryTake(out line, 28))
			{
				Host.Frames(1);
				continue;
			}
			try
			{
				if (!Host.Run(line))
					break;
			}
			catch (Exception e)
			{
				Console.WriteLine(e);
			}
		}
	}
}
