// J29-J32: maintenance, connection, local notification, log viewer. The server's operator commands
// (mmn, mmr, rc, co, stop-socket, start-socket) go to the stand-in as typed on its standard input.
using System;
using System.IO;
using System.Linq;
using TennisHost;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Drives maintenance, connection loss, alarms and the log viewer through operator commands to
	/// the server and host commands to the game, then checks screens, requests and console output.
	/// </summary>
	public class ServiceTests
	{
		/// <summary>What the game writes to standard output (error: standard error) while the action runs.</summary>
		static string Written(bool error, Action action)
		{
			var written = new StringWriter();
			TextWriter was = error ? Console.Error : Console.Out;
			// TextWriter.Synchronized serialises writes through one lock. The finally restores the
			// old writer even if the action throws, so later output goes to the console again.
			if (error) Console.SetError(TextWriter.Synchronized(written)); else Console.SetOut(TextWriter.Synchronized(written));
			try { action(); }
			finally { if (error) Console.SetError(was); else Console.SetOut(was); }
			return written.ToString();
		}

		/// <summary>
		/// Matches by prefix because a countdown's last digit changes every second.
		/// </summary>
		static bool ShowsStarting(string start) => GameHost.VisibleTexts().Any(t => t.StartsWith(start));

		[Fact]
		public void MaintenanceNoticeThenMaintenanceLogsOutUntilItEnds()
		{
			using var game = new Game();
			game.GuestLogin();
			// 600 seconds is 10:00, so within its first ten seconds the countdown reads "09:5x".
			game.Server.Command("mmn 600");
			game.Until(() => ShowsStarting("09:5"), "the maintenance notice's countdown on the dashboard");

			game.Server.Command("mmr 3");
			game.Until(() => game.Scene == "Login" && game.Shows("Server under maintenance") && !game.Shows("PLAY AS GUEST"), "the Maintenance screen");
			// Maintenance logs the player out: one LOGOUT request, and the saved session is
			// cleared.
			game.Until(() => game.Got("LOGOUT") == 1, "the LOGOUT request");
			Assert.Equal("", PlayerPrefs.GetString("SSN"));
			// When the countdown ends chooseServer is asked again; without a session the login goes through Wait.
			game.Until(() => game.Scene == "Wait", "chooseServer asked again");
			game.Until(() => game.Scene == "Login" && game.Shows("PLAY AS GUEST") && !game.Shows("Server under maintenance"), "the login screen");
		}

		[Fact]
		public void LostConnectionShowsTheOverlayAndReconnectingLogsInAgain()
		{
			using var game = new Game();
			game.GuestLogin();
			game.Server.Command("stop-socket");
			// Detecting the lost socket can take a while, so this wait is given 60 seconds.
			game.Until(() => game.Shows("No network connection"), "the no-connection overlay", 60);

			game.Server.Command("start-socket");
			// Reconnecting logs in again, which makes the second LOGIN.
			game.Until(() => !game.Shows("No network connection") && game.Got("LOGIN") == 2, "the reconnection and a new login");

			game.Server.Command("rc");
			// rc brings a third LOGIN, and co must then hide the loader, shown by its x scale
			// dropping to 0.
			game.Until(() => game.Got("LOGIN") == 3, "the login RC asks for");
			game.Server.Command("co");
			game.Until(() => global::Loading.Inst.transform.localScale.x == 0, "CO hiding the loader");
		}

		[Fact]
		public void InALiveMatchTheHudShowsTheNoticeAndTheSlowConnection()
		{
			using var game = new Game();
			game.Server.State.TossWait = 0.2;
			game.GuestLogin();
			game.Do("MainDashBoard.OnButtonClick OL");
			game.Until(() => game.Shows("Coins"), "the bets");
			game.Do("SelectCoinCell.BtnAction 0");
			game.Do("TossSelectionPool.OnButtonClick Glob");
			game.Until(() => game.Scene == "Tennis" && HUDManager.Inst != null, "the live match", 60);

			game.Server.Command("mmn 600");
			game.Until(() => ShowsStarting("09:5"), "the maintenance notice in the match");
			game.Server.Command("stop-socket");
			game.Until(() => game.Shows("Slow network connection"), "the slow-connection warning");
			// The pings go on missing while the server is down.
			game.Wait(7);
			Assert.True(game.Shows("Slow network connection"));
			game.Server.Command("start-socket");
			game.Until(() => !game.Shows("Slow network connection") && game.Got("LOGIN") == 2, "the connection back");
		}

		[Fact]
		public void PausingWithCoinsToCollectSetsTheAlarmUnlessNotificationsAreOff()
		{
			using var game = new Game();
			game.GuestLogin();
			var user = game.Server.State.UsersSnapshot().Single(u => u.DeviceId == SystemInfo.deviceUniqueIdentifier);
			// The coins are set under State.Sync, then the game is restarted so the Menu loads the
			// new amount.
			lock (game.Server.State.Sync) user.Coins = 500;
			game.Start();
			game.Until(() => game.Scene == "Menu" && game.Shows("500") && TimerController.Inst.GainedCoins > 0, "the Menu with 500 coins and coins to collect");

			int passed = 0;
			// PassSecond is read inside the captured action, right after pause, so 120 − passed is
			// the delay the alarm was given.
			string paused = Written(false, () => { game.Host.Command("pause"); passed = GS.Inst.PassSecond; });
			// 500 coins and 10 to collect leave one interval of 2 minutes.
			Assert.Contains("startAlarm(Tennis, Tennis, Hey! You have 1000 coins to collect.Let's play., " + (120 - passed) + ")", paused);
			Assert.Contains("stopAlarm()", Written(false, () => game.Host.Command("resume")));

			game.Do("UIHeader.OnButtonClick 7");
			game.Do("SettingScreen.OnSettingBtnClick notification");
			// The notification setting is stored as "OFF" under NOTI, and a pause then sets no
			// alarm at all.
			game.Until(() => PlayerPrefs.GetString("NOTI") == "OFF", "notifications off");
			Assert.DoesNotContain("Alarm", Written(false, () => game.Host.Command("pause")));
		}

		[Fact]
		public void TheLogViewerDrawsTheLogAndErrors()
		{
			// A version that is no float makes TennisConfig throw at the start.
			Environment.SetEnvironmentVariable("TENNIS_VERSION", "1.2.3");
			// The finally clears the variable so the bad version does not reach later tests.
			try
			{
				// The game is created and disposed inside Written, so everything it writes to
				// standard error during its life is captured.
				string drawn = Written(true, () =>
				{
					using var game = new Game();
					game.Until(() => game.Shows("Mandatory Version Update"), "the start going on");
				});
				Assert.Contains("[log viewer] Query inventory succeeded", drawn);
				Assert.Contains("[log viewer] Exception: FormatException", drawn);
			}
			finally { Environment.SetEnvironmentVariable("TENNIS_VERSION", null); }
		}
	}
}
