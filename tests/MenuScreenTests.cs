// J17, J18, J23-J28: one player's Menu screens: leaderboards, buddies, profile, edit profile,
// settings, feedback and report, invite/share/rate/referral, more games.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Each test runs one player through the Menu screens and checks both the shown texts and the
	/// server state, reading that state through snapshots and changing it only under State.Sync.
	/// </summary>
	public class MenuScreenTests
	{
		/// <summary>
		/// The logged-in player is the server user whose DeviceId matches this device; Single
		/// throws unless exactly one user matches.
		/// </summary>
		static User Me(Game game) => game.Server.State.UsersSnapshot().Single(u => u.DeviceId == SystemInfo.deviceUniqueIdentifier);
		/// <summary>
		/// Single throws unless exactly one server user has that name.
		/// </summary>
		static User Named(Game game, string name) => game.Server.State.UsersSnapshot().Single(u => u.Name == name);
		/// <summary>
		/// Data of the most recent request with that event name; Last throws if none has arrived.
		/// </summary>
		static string LastData(Game game, string en) => game.Server.State.ReceivedSnapshot().Last(r => r.En == en).Data;

		/// <summary>A serialized field the scene fills, private ones too.</summary>
		static T Field<T>(object owner, string name) =>
			(T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);

		/// <summary>The global weekly leaderboard, then that player's row's profile button.</summary>
		static void OpenProfileFromLeaderboard(Game game, string name)
		{
			// Button 6 opens the leaderboard on the friends weekly list, which for a new player
			// holds one row.
			game.Do("UIHeader.OnButtonClick 6");
			game.Until(() => Leaderboard.Inst.isCanSwitchList && LBFriendWeekController.Inst.cells.Count == 1, "the friends rows");
			game.Do("Leaderboard.OnSwitchList glob");
			game.Until(() => Leaderboard.Inst.isCanSwitchList && LBGlobWeekController.Inst.cells.Any(c => c.Name.text == name), "the global rows");
			// Cell names carry a 1-based index after #, so FindIndex's 0-based result gets 1
			// added: a match at index 2 becomes LBGlobWeekCell#3.
			game.Do("LBGlobWeekCell#" + (LBGlobWeekController.Inst.cells.FindIndex(c => c.Name.text == name) + 1) + ".BtnAction Profile");
			game.Until(() => ProfileScreen.Inst.Name.text == name, name + "'s profile");
		}

		[Fact]
		public void LeaderboardShowsRowsAndRank()
		{
			using var game = new Game();
			game.GuestLogin();
			game.Do("UIHeader.OnButtonClick 6");
			game.Until(() => game.Shows("You") && Leaderboard.Inst.isCanSwitchList, "the friends weekly rows");
			// Position 1, as the player is the only row on the friends list.
			Assert.Equal("1", Leaderboard.Inst.PositionTxt.text);
			Assert.Contains("\"type\":\"WEEKLY\"", LastData(game, "FRIENDS"));

			game.Do("Leaderboard.OnSwitchList glob");
			game.Until(() => game.Shows("AceQueen") && Leaderboard.Inst.isCanSwitchList, "the global weekly rows");
			game.Do("Leaderboard.OnSwitchList alltime");
			// Seven all-time rows: six other players and the player, who comes last, which is why
			// Rank must be 7.
			game.Until(() => LBGlobAlltimeController.Inst.cells.Count == 7, "the global all-time rows");
			Assert.Contains("\"type\":\"ALLTIME\"", LastData(game, "GLOBAL"));
			Assert.Equal(new[] { "AceQueen", "30" }, new[] { LBGlobAlltimeController.Inst.cells[0].Name.text, LBGlobAlltimeController.Inst.cells[0].Gamewon.text });
			Assert.Equal("You", LBGlobAlltimeController.Inst.cells[6].Name.text);
			Assert.Equal(7, Leaderboard.Inst.Rank);
		}

		[Fact]
		public void BuddiesListsBlockAndUnblock()
		{
			using var game = new Game();
			game.Until(() => game.Scene == "Login", "the Login scene");
			// Facebook login instead of the guest login, so the Facebook friends list below has
			// rows to show.
			game.Do("LoginScreen.FacebookLogin");
			game.Until(() => game.Scene == "Menu" && game.Shows("5,000"), "the Menu");
			using var peer = new Peer(game, "buddy-device");
			User me = Me(game), ace = Named(game, "AceQueen");
			// Both friendships are written on both users and NetRusher is blocked directly in
			// server state, all under the Sync lock.
			lock (game.Server.State.Sync)
			{
				foreach (string friend in new[] { peer.Id, ace.Id }) { me.Friends.Add(friend); game.Server.State.Users[friend].Friends.Add(me.Id); }
				me.Blocked.Add(Named(game, "NetRusher").Id);
			}

			game.Do("UIHeader.OnButtonClick 4");
			game.Until(() => GlobBuddiesController.Inst.cells.Count == 2 && Buddies.Inst.iscanSwitchList, "the buddies rows");
			GlobBuddiesCell online = GlobBuddiesController.Inst.cells.Single(c => c.rUserID == peer.Id), offline = GlobBuddiesController.Inst.cells.Single(c => c.Name.text == "AceQueen");
			// The peer, which is connected, shows the Online colour with Play enabled; AceQueen
			// shows Offline with Play disabled.
			Assert.Equal((Buddies.Inst.Online, true, Buddies.Inst.Offline, false), (online.StatusIcon.color, online.PlayBtn.interactable, offline.StatusIcon.color, offline.PlayBtn.interactable));

			game.Do("FBBuddiesController.SetInFront");
			game.Until(() => FBBuddiesController.Inst.cells.Count == 1 && Buddies.Inst.iscanSwitchList, "the Facebook friends rows");
			// Only AceQueen appears among the Facebook friends, though the peer is a friend as
			// well.
			Assert.Equal("AceQueen", FBBuddiesController.Inst.cells[0].Name.text);
			game.Do("FBBuddiesCell.BtnAction 2");
			game.Until(() => game.Shows("Are you sure you want to block AceQueen ?"), "the block alert");
			game.Do("UIAlert.OnButtonClick OK");
			game.Until(() => FBBuddiesController.Inst.cells.Count == 0, "the blocked row to go");

			game.Do("BlockedBuddiedController.SetInFront");
			game.Until(() => BlockedBuddiedController.Inst.cells.Count == 2 && Buddies.Inst.iscanSwitchList, "the blocked rows");
			// Action 0 on a blocked row unblocks it with no confirm alert, leaving only NetRusher.
			game.Do("BlockedBuddiesCell#" + (BlockedBuddiedController.Inst.cells.FindIndex(c => c.Name.text == "AceQueen") + 1) + ".BtnAction 0");
			game.Until(() => BlockedBuddiedController.Inst.cells.Count == 1, "the unblocked row to go");
			Assert.Equal("NetRusher", BlockedBuddiedController.Inst.cells[0].Name.text);
			Assert.DoesNotContain(ace.Id, game.Server.State.FindUser(me.Id).Blocked);
		}

		[Fact]
		public void ProfileShowsStatsAndTheButtonsInforEnables()
		{
			using var game = new Game();
			game.GuestLogin();
			game.Do("UIHeader.OnButtonClick 8");
			game.Until(() => ProfileScreen.Inst.Name.text == Me(game).Name, "the own profile");
			// The own profile is asked for with an empty userId in the INFO request.
			Assert.Contains("\"userId\":\"\"", LastData(game, "INFO"));
			Assert.True(ProfileScreen.Inst.EditProfile.activeSelf);
			Assert.False(ProfileScreen.Inst.AddFrnd.gameObject.activeSelf);
			game.Do("ProfileScreen.OnButotnClick back");
			game.Until(() => game.Shows("PLAY") && ProfileScreen.Inst.transform.localScale.x == 0, "the dashboard");

			OpenProfileFromLeaderboard(game, "AceQueen");
			// AceQueen's total matches, matches won and aces.
			Assert.Equal(new[] { "40", "30", "12" }, new[] { ProfileScreen.Inst.Totalmatches.text, ProfileScreen.Inst.MatchWon.text, ProfileScreen.Inst.Ace.text });
			Button[] buttons = { ProfileScreen.Inst.AddFrnd, ProfileScreen.Inst.Message, ProfileScreen.Inst.Block, ProfileScreen.Inst.Report };
			Assert.All(buttons, b => Assert.True(b.gameObject.activeSelf && b.interactable));
			game.Do("ProfileScreen.OnButotnClick add");
			game.Until(() => Named(game, "AceQueen").Requests.Contains(Me(game).Id), "the friend request");
			game.Do("ProfileScreen.OnButotnClick back");
			game.Until(() => LBFriendWeekController.Inst.cells.Count == 1 && Leaderboard.Inst.isCanSwitchList, "the leaderboard again");
			OpenProfileFromLeaderboard(game, "AceQueen");
			// After the request, Add Friend stays visible but is disabled, while Message, Block
			// and Report stay enabled.
			Assert.Equal(new[] { false, true, true, true }, buttons.Select(b => b.interactable));
		}

		[Fact]
		public void EditProfileChoosesAnAvatarRenamesAndUploadsAPhoto()
		{
			using var game = new Game();
			game.GuestLogin();
			game.Do("UIHeader.OnButtonClick 8");
			game.Do("ProfileScreen.OnButotnClick edit");
			game.Until(() => UnityEngine.Object.FindObjectsOfType<AvatarCell>().Length == 8, "the avatar cells");
			game.Do("AvatarScreen.TxtFieldUserName = Bo");
			game.Do("AvatarScreen.OnChangeAndContinueButtonClick");
			// Bo has 2 letters, below the minimum of 4, so the alert shows and no UPDATEAPROFILE
			// is sent.
			game.Until(() => game.Shows("Name must contain minimum 4 and maximum 10 characters."), "the name alert");
			Assert.Equal(0, game.Got("UPDATEAPROFILE"));

			game.Do("AvatarCell.OnSelect");
			game.Do("AvatarScreen.TxtFieldUserName = RafaelNadal");
			game.Do("AvatarScreen.OnChangeAndContinueButtonClick");
			// RafaelNadal has 11 letters; the field keeps 10, so the saved and shown name is
			// RafaelNada.
			game.Until(() => game.Shows("RafaelNada") && game.Shows("PLAY"), "the header's new name, cut to the field's 10 letters");
			User me = Me(game);
			Assert.Equal("RafaelNada", me.Name);
			Assert.Contains("/images/avatar", me.Pp);
			Assert.Equal(me.Pp, GS.Inst.userInfo.PicUrl);
			Assert.NotNull(AvatarScreen.Inst.userpp.sprite);
			// The header's loader must show the very same sprite object as the avatar screen, not
			// merely an equal one.
			Assert.Same(AvatarScreen.Inst.userpp.sprite, Field<IMGLoader>(UIHeader.Inst, "loader").GetComponent<Image>().sprite);

			string photo = Path.Combine(game.DataDir, "photo.png");
			// A blank 4×4 texture encoded as PNG and written under game.DataDir, so the photo pick
			// has a real file to upload.
			File.WriteAllBytes(photo, new Texture2D(4, 4).EncodeToPNG());
			game.Do("UIHeader.OnButtonClick 8");
			game.Do("ProfileScreen.OnButotnClick edit");
			game.Do("AndroidNativeAccessor.OnPhotoPick " + photo);
			game.Do("AvatarScreen.OnChangeAndContinueButtonClick");
			game.Until(() => GS.Inst.userInfo.PicUrl.Contains("/uploads/"), "the uploaded photo");
			Assert.Equal(GS.Inst.userInfo.PicUrl, Me(game).Pp);
		}

		[Fact]
		public void SettingsToggleSoundNotificationsGenderAndHand()
		{
			using var game = new Game();
			game.GuestLogin();
			game.Do("UIHeader.OnButtonClick 7");
			SettingScreen s = SettingScreen.Inst;
			game.Until(() => game.Shows("MALE") && game.Shows("RIGHTY"), "the settings");
			game.Do("SettingScreen.OnSettingBtnClick sound");
			// One click leaves sound ON, and the label, the SFX pref and the unmuted SFXSource
			// must all agree.
			Assert.Equal(("ON", "ON", false), (s.btnSoundTxt.text, PlayerPrefs.GetString("SFX"), Field<AudioSource>(SoundManager.Inst, "SFXSource").mute));
			game.Do("SettingScreen.OnSettingBtnClick notification");
			game.Until(() => s.btnNotiTxt.text == "OFF", "notifications off");
			Assert.Equal("OFF", PlayerPrefs.GetString("NOTI"));
			game.Do("SettingScreen.OnSettingBtnClick handtype");
			game.Until(() => s.btnSideTxt.text == "LEFTY", "the left hand");
			game.Do("SettingScreen.OnSettingBtnClick gender");
			// btnHandTxt shows the gender and btnSideTxt the hand; choosing female sets the hand
			// back to RIGHTY and disables the hand button.
			game.Until(() => s.btnHandTxt.text == "FEMALE" && s.btnSideTxt.text == "RIGHTY", "a female player, right-handed");
			Assert.False(s.UserSideBtn.enabled);
			User me = Me(game);
			// On the server: notifications off, and Sex and Ht both 0 after these toggles.
			Assert.Equal((false, 0, 0), (me.PushFlag, me.Sex, me.Ht));
			game.Do("SettingScreen.OnSettingBtnClick privacy");
			game.Do("SettingScreen.OnSettingBtnClick terms");
			// The last two opened URLs, in click order, end in /3 for privacy and /2 for terms.
			Assert.Equal(new[] { "/3", "/2" }, Application.OpenedURLs.TakeLast(2).Select(u => u.Substring(u.Length - 2)));
		}

		[Fact]
		public void FeedbackIsCheckedAndSentAndAReportCarriesTheReason()
		{
			using var game = new Game();
			game.GuestLogin();
			game.Do("UIHeader.OnButtonClick 7");
			game.Do("SettingScreen.OnSettingBtnClick feedback");
			game.Until(() => game.Shows("FEEDBACK"), "the feedback form");
			game.Do("FeedBackScreen.EmailIDTxt = not-an-email");
			game.Do("FeedBackScreen.DescriptionTxt = Great game");
			game.Do("FeedBackScreen.OnSendButtonClick");
			// The email is checked first; the description is not looked at while the email is
			// invalid.
			Assert.True(game.Shows("Invalid Email Id"));
			game.Do("FeedBackScreen.EmailIDTxt = player@example.com");
			game.Do("FeedBackScreen.DescriptionTxt = x");
			game.Do("FeedBackScreen.OnSendButtonClick");
			// A one-letter description is refused even with a valid email.
			Assert.True(game.Shows("Enter some description"));
			game.Do("FeedBackScreen.DescriptionTxt = Great game");
			game.Do("FeedBackScreen.OnSendButtonClick");
			game.Until(() => game.Shows("Thanks for your valuable feedback, appreciated!"), "the thanks alert");
			Assert.True(GS.Inst.userInfo.isFeedBackSent);

			OpenProfileFromLeaderboard(game, "AceQueen");
			game.Do("ProfileScreen.OnButotnClick report");
			game.Until(() => game.Shows("REPORT"), "the report form");
			game.Do("FeedBackScreen.EmailIDTxt = player@example.com");
			game.Do("FeedBackScreen.OnSendButtonClick");
			game.Until(() => game.Shows("Thanks for reporting us."), "the report thanks");
			// The report carries Cheating as its reason though the test never chooses one, so this
			// is the form's preselected reason.
			Assert.Contains((Me(game).Id, "REPORT", "Cheating"), game.Server.State.Feedbacks);
			Assert.Contains("\"rUserID\":\"" + Named(game, "AceQueen").Id + "\"", LastData(game, "FEEDBACK"));
		}

		[Fact]
		public void InviteShareRateAndReferral()
		{
			using var game = new Game();
			game.GuestLogin();
			game.Do("UIHeader.OnButtonClick 5");
			Assert.True(game.Shows("Login with Facebook to invite your friends."));
			// SHARE reports itself only on the console, so Console.Out is swapped for a
			// StringWriter and restored in finally, even if Do throws.
			var printed = new StringWriter();
			TextWriter stdout = Console.Out;
			Console.SetOut(printed);
			try { game.Do("MainDashBoard.OnButtonClick SHARE"); } finally { Console.SetOut(stdout); }
			Assert.Contains("Share_call(", printed.ToString());
			Assert.Contains("referrer=" + Me(game).Id, printed.ToString());
			game.Do("MainDashBoard.OnButtonClick RT");
			Assert.Contains("details?id=com.example.tennis", Application.OpenedURLs.Last());
			// The referral credit is made on the server, and only after game.Start does the alert
			// show, with 5,000 + 500 = 5,500 coins.
			game.Server.Command("referral " + Me(game).Id);
			game.Start();
			game.Until(() => game.Shows("You got 500 coins as your referral downloaded the game!") && game.Shows("5,500"), "the referral alert");

			try
			{
				// With FB_DECLINE set to user_friends, the new Facebook login lacks the friends
				// permission and the invite asks for it; the variable is cleared in finally so it
				// cannot reach other tests.
				Environment.SetEnvironmentVariable("FB_DECLINE", "user_friends");
				game.Do("UIHeader.OnFBLoginClicked Logout");
				game.Until(() => game.Scene == "Login", "the Login scene");
				game.Do("LoginScreen.FacebookLogin");
				game.Until(() => game.Scene == "Menu" && game.Shows("5,000"), "the Menu");
				game.Do("UIHeader.OnButtonClick 5");
				game.Until(() => game.Shows("Allow access to your Facebook friends to invite them."), "the missing permission alert");
			}
			finally { Environment.SetEnvironmentVariable("FB_DECLINE", null); }
			// Allowing grants the permission, which then appears in the PER pref, and the invite
			// goes through.
			game.Do("MissingPerAlert.OnButtonClick allow");
			game.Until(() => game.Shows("Successfully invited your friends!"), "the invite");
			Assert.Contains("user_friends", PlayerPrefs.GetString("PER"));
		}

		static void ShowMoreGames(Game game)
		{
			Constant.isMoreGameShow = true; // a match has just ended
			// Reloads the Menu until the flag is cleared or 30 reloads have passed; the wait after
			// the loop then needs the three more-games cells either way.
			for (int i = 0; i < 30 && Constant.isMoreGameShow; i++)
			{
				game.Do("GS.LoadNextScene Menu");
				game.Until(() => game.Scene == "Menu" && game.Shows("5,000"), "the Menu");
				game.Wait(0.1);
			}
			game.Until(() => UnityEngine.Object.FindObjectsOfType<MoreGameCell>().Length == 3, "the more games cells");
		}

		[Fact]
		public void MoreGamesListsTheGamesAndCloses()
		{
			using var game = new Game();
			game.GuestLogin();
			ShowMoreGames(game);
			game.Until(() => game.Shows("Table Tennis Rally") && game.Shows("Squash Court"), "the titles");
			// Each cell's private Icon image must end up with a sprite.
			game.Until(() => UnityEngine.Object.FindObjectsOfType<MoreGameCell>().All(c => Field<Image>(c, "Icon").sprite != null), "the icons");
			game.Do("MoreGameCell.OnClickIcon");
			Assert.Contains("play.google.com/store/apps/details?id=com.example.", Application.OpenedURLs.Last());
			// Clicking an icon opens a store page and closes the popup.
			game.Until(() => UnityEngine.Object.FindObjectOfType<MoreGames>() == null, "the popup to close");

			// Shown a second time so that the close button can be checked on its own.
			ShowMoreGames(game);
			game.Do("MoreGames.OnClose");
			game.Until(() => UnityEngine.Object.FindObjectOfType<MoreGames>() == null, "the popup to close");
		}
	}
}
