// The start: builds the scenes, loads Splash and runs the frame loop in real time, taking the
// player's input as lines on standard input (see GameHost.Command).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

namespace TennisHost
{
	public static class Program
	{
		public static int Main()
		{
			var host = new GameHost();
			host.Boot();
			var lines = new BlockingCollection<string>();
			var reader = new Thread(() =>
			{
				string line;
				while ((line = Console.ReadLine()) != null) lines.Add(line);
				lines.Add("quit");
			}) { IsBackground = true };
			reader.Start();
			var clock = Stopwatch.StartNew();
			double last = 0;
			while (!EngineHost.QuitRequested)
			{
				double now = clock.Elapsed.TotalSeconds;
				host.Step((float)Math.Min(now - last, 0.1));
				last = now;
				while (lines.TryTake(out string line))
				{
					if (line.Trim() == "quit") return 0;
					string output = host.Command(line);
					if (!string.IsNullOrEmpty(output)) Console.WriteLine(output);
				}
				Thread.Sleep(Math.Max(0, (int)((last + 1.0 / 30 - clock.Elapsed.TotalSeconds) * 1000)));
			}
			return 0;
		}
	}
}
