// J1-J4: start-up, guest and Facebook login, log out.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Checks start-up, the version and maintenance gates, guest and Facebook logins with their
	/// saved sessions, and logging out.
	/// </summary>
	public class StartAndAccountTests
	{
		[Fact]
		public void FirstRunReachesLoginAndASavedSessionTheMenu()
		{
			using var game = new Game();
			game.Until(() => game.Scene == "Login", "the Login scene");
			Assert.True(game.Shows("PLAY AS GUEST"));
			// Nothing logs in until the guest button is used.
			Assert.Equal(0, game.Got("LOGIN"));

			game.GuestLogin();
			// Restarting with the saved session goes straight to the Menu, so exactly two LOGINs
			// reach the server.
			game.Start();
			game.Until(() => game.Scene == "Menu" && game.Shows("5,000"), "the Menu from the saved session");
			Assert.Equal(2, game.Got("LOGIN"));
		}

		[Fact]
		public void NewerServerVersionAsksToUpdate()
		{
			using var game = new Game(s => s.Version = "2.0");
			game.Until(() => game.Shows("Mandatory Version Update"), "the update prompt");
			// Without a "LATER" button the update cannot be skipped. The update button opens a
			// play.google.com address, and no login is sent.
			Assert.False(game.Shows("LATER"));
			game.Do("TennisConfig.OnButtonClick update");
			Assert.Contains(Application.OpenedURLs, u => u.Contains("play.google.com"));
			Assert.Equal(0, game.Got("LOGIN"));
		}

		[Fact]
		public void MaintenanceGoesToLoginWithTheTimer()
		{
			using var game = new Game(s => s.MaintenanceSeconds = 120);
			game.Until(() => game.Scene == "Login" && game.Shows("Server under maintenance"), "the maintenance screen");
			// 120 seconds shows as "02:00", or "01:5x" once a second has passed.
			Assert.Contains(TennisHost.GameHost.VisibleTexts(), t => t.StartsWith("01:5") || t == "02:00");
			Assert.Equal(0, game.Got("LOGIN"));
		}

		[Fact]
		public void GuestLoginShowsTheHeader()
		{
			using var game = new Game();
			game.GuestLogin();
			var user = game.Server.State.UsersSnapshot().Single(u => u.DeviceId == SystemInfo.deviceUniqueIdentifier);
			Assert.True(game.Shows(user.Name));
			Assert.True(game.Shows("5,000") && game.Shows("5"));
			// A guest login stores "GUEST" as the saved session type.
			Assert.Equal("GUEST", PlayerPrefs.GetString("SSN"));
		}

		[Fact]
		public void FacebookLoginAndARefusal()
		{
			using var game = new Game();
			game.Until(() => game.Scene == "Login", "the Login scene");
			// With FB_LOGIN set to "cancel" the Facebook login is refused. The variable is cleared
			// before the second attempt.
			Environment.SetEnvironmentVariable("FB_LOGIN", "cancel");
			game.Do("LoginScreen.FacebookLogin");
			game.Until(() => game.Shows("Facebook login was cancelled."), "the refusal alert");
			Assert.Equal(0, game.Got("LOGIN"));

			Environment.SetEnvironmentVariable("FB_LOGIN", null);
			game.Do("LoginScreen.OnButtonClick");
			game.Do("LoginScreen.FacebookLogin");
			game.Until(() => game.Scene == "Menu" && game.Shows("5,000"), "the Menu");
			Assert.Equal("FB", PlayerPrefs.GetString("SSN"));
			// The Facebook login creates a user with Ult "fb" and FbId "100001".
			Assert.Contains(game.Server.State.UsersSnapshot(), u => u.Ult == "fb" && u.FbId == "100001");

			game.Start();
			game.Until(() => game.Scene == "Menu" && game.Shows("5,000"), "the Menu from the saved Facebook session");
			// Two LOGINs carry fid "100001": the first login and the one after the restart.
			Assert.Equal(2, game.Server.State.ReceivedSnapshot().Count(r => r.En == "LOGIN" && r.Data.Contains("\"fid\":\"100001\"")));
		}

		[Fact]
		public void LogoutReturnsToLogin()
		{
			using var game = new Game();
			game.GuestLogin();
			game.Do("UIHeader.OnFBLoginClicked Logout");
			game.Until(() => game.Scene == "Login", "the Login scene");
			game.Until(() => game.Got("LOGOUT") == 1, "the LOGOUT request");
			Assert.Equal("", PlayerPrefs.GetString("SSN"));
		}

		[Fact]
		public async System.Threading.Tasks.Task AnotherLoginOfTheAccountLogsOut()
		{
			using var game = new Game();
			game.GuestLogin();
			using (var other = new System.Net.WebSockets.ClientWebSocket())
			{
				await other.ConnectAsync(new Uri("wss://127.0.0.1:" + game.Server.SocketPort + "/socket.io/?EIO=4&transport=websocket"), default);
				// Socket.IO packets: "40" connects, and "42" sends a guest LOGIN event with this
				// device's id, so the same account logs in on a second connection.
				foreach (string packet in new[] { "40", "42[\"req\",{\"en\":\"LOGIN\",\"data\":{\"ult\":\"guest\",\"did\":\"" + SystemInfo.deviceUniqueIdentifier + "\"}}]" })
					await other.SendAsync(System.Text.Encoding.UTF8.GetBytes(packet), System.Net.WebSockets.WebSocketMessageType.Text, true, default);
				game.Until(() => game.Shows("You are logged in on another device."), "the other-login alert");
				game.Until(() => game.Scene == "Login", "the Login scene");
			}
			// The game answers the other login with a LOGOUT and clears its saved session.
			game.Until(() => game.Got("LOGOUT") == 1, "the LOGOUT request");
			Assert.Equal("", PlayerPrefs.GetString("SSN"));
		}
	}
}
