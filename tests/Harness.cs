// Boots the game as the start does (run/'s scene builders, the engine stand-in) against the server
// stand-in on free loopback ports, and steps frames until what a player waits for shows.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using GameServer;
using TennisHost;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	public sealed class Game : IDisposable
	{
		public ServerHost Server { get; private set; }
		public GameHost Host { get; private set; }
		public string DataDir { get; }

		public Game(Action<ServerSettings> settings = null)
		{
			DataDir = Path.Combine(Path.GetTempPath(), "tennis-test-" + Guid.NewGuid().ToString("N"));
			var s = new ServerSettings { HttpPort = 0, SocketPort = 0, RobotWaitSeconds = 1 };
			s.CertFile = Environment.GetEnvironmentVariable("SSL_CERT_FILE") ?? s.CertFile;
			settings?.Invoke(s);
			Server = ServerHost.StartAsync(s).GetAwaiter().GetResult();
			Environment.SetEnvironmentVariable("TENNIS_LOCAL_SERVER", Server.BaseUrl);
			Environment.SetEnvironmentVariable("TENNIS_DATA", DataDir);
			Environment.SetEnvironmentVariable("FB_LOGIN", null);
			Start();
		}

		/// <summary>Starts the game afresh, as a player opening the app again (the data folder stays).</summary>
		public void Start()
		{
			Host = new GameHost();
			Host.Boot();
		}

		public string Scene => EngineHost.ActiveScene;
		public string Screen => string.Join("\n", GameHost.VisibleTexts());
		public bool Shows(string text) => GameHost.VisibleTexts().Any(t => t.Contains(text));
		public int Got(string en) => Server.State.ReceivedSnapshot().Count(r => r.En == en);

		/// <summary>Steps frames (a thirtieth of a second each) until the condition holds.</summary>
		public void Until(Func<bool> condition, string what, double seconds = 30)
		{
			var deadline = DateTime.UtcNow.AddSeconds(seconds);
			while (!condition())
			{
				if (DateTime.UtcNow > deadline)
					throw new Xunit.Sdk.XunitException("timed out waiting for " + what + " (scene " + Scene + ")\n" + Screen);
				Host.Step(1f / 30);
				Thread.Sleep(2);
			}
		}

		public void Wait(double seconds) { int frames = (int)(seconds * 30); for (int i = 0; i < frames; i++) { Host.Step(1f / 30); Thread.Sleep(2); } }

		public void Do(string command)
		{
			string output = Host.Command(command);
			Assert.False(output != null && output.StartsWith("error"), command + ": " + output);
			Host.Step(1f / 30);
		}

		public void GuestLogin()
		{
			Until(() => Scene == "Login", "the Login scene");
			Do("LoginScreen.GuestLogin");
			Do("LoginScreen.OnCloseFBLogin");
			Until(() => Scene == "Menu" && Shows("5,000"), "the Menu with the header");
		}

		public void Dispose()
		{
			EngineHost.Reset();
			Server.StopAsync().GetAwaiter().GetResult();
			try { Directory.Delete(DataDir, true); } catch (IOException) { }
		}
	}
}
