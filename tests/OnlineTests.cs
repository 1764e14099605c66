// J7, J8, J10, J12: online play. The other players speak the protocol to the server stand-in (Peer).
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using TennisHost;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Drives the game through named UI actions and scripted Peer messages, then checks what the
	/// game shows, which replies the peers receive and the coins stored in the server's state.
	/// </summary>
	public class OnlineTests
	{
		/// <summary>
		/// The logged-in player's ID as the game holds it in GS.Inst.userInfo. It only has a value
		/// after GuestLogin.
		/// </summary>
		static string Me => GS.Inst.userInfo.ID;

		/// <summary>
		/// Reads from a snapshot, so the values are as of this call. Single throws if the id is
		/// missing or appears twice.
		/// </summary>
		static User UserOf(Game game, string id) => game.Server.State.UsersSnapshot().Single(u => u.Id == id);

		static void MakeFriends(Game game, Peer friend)
		{
			// Both lists change inside State.Sync, so any reader that takes the same lock sees
			// either both friendships or neither.
			lock (game.Server.State.Sync)
			{
				game.Server.State.Users[Me].Friends.Add(friend.Id);
				game.Server.State.Users[friend.Id].Friends.Add(Me);
			}
		}

		/// <summary>A live one-set match on the dashboard, the first bet (100 coins), up to the options.</summary>
		static void Bet(Game game)
		{
			game.Do("MainDashBoard.OnButtonClick OL");
			// "2,500" appearing is what marks the bets list as drawn. BtnAction 0 then picks the
			// first cell, the 100-coin bet.
			game.Until(() => game.Shows("2,500"), "the bets");
			game.Do("SelectCoinCell.BtnAction 0");
			game.Until(() => game.Shows("Select any option to play"), "the options");
		}

		/// <summary>"Glob" pairs the game with the peer; whoever wins the toss has the peer serve (or the game); both enter the match.</summary>
		static void PlayLive(Game game, Peer peer, bool gameServes = false)
		{
			Bet(game);
			// The peer asks for the same 100 coins as the game's bet before the game clicks Glob.
			peer.Send("PR", "{\"speed\":1,\"type\":\"1\",\"coins\":\"100\"}");
			game.Do("TossSelectionPool.OnButtonClick Glob");
			// TSR names who calls the toss. Whichever side it names does the calling, so the
			// helper works whichever player the server picks.
			if ((string)peer.Next("TSR")["data"]["ID"] == peer.Id) peer.Send("TSP", "{\"select\":\"head\"}");
			else
			{
				game.Until(() => game.Shows("it's your choice"), "the toss call");
				game.Do("TossSelectionPool.OnButtonClick head");
			}
			// TSPR names the toss winner. A peer that wins says "pass" when the game is to serve;
			// a game that wins clicks "service". Either way, gameServes decides who serves.
			if ((string)peer.Next("TSPR")["data"]["ID"] == peer.Id) peer.Send("FINALTABLE", gameServes ? "{\"select\":\"pass\"}" : "{\"select\":\"service\"}");
			else
			{
				game.Until(() => game.Shows("SERVICE"), "serve or pass");
				game.Do(gameServes ? "TossSelectionPool.OnButtonClick service" : "TossSelectionPool.OnButtonClick pass");
			}
			// The peer's GCR is awaited before the game's scene change, so both sides have entered
			// the match when this returns.
			peer.Next("GCR");
			game.Until(() => game.Scene == "Tennis", "the match");
		}

		/// <summary>
		/// True on the Menu when either side of a toss is shown: the caller's prompt or the waiting
		/// text.
		/// </summary>
		static bool Tossing(Game game) => game.Scene == "Menu" && (game.Shows("it's your choice") || game.Shows("is selecting the Toss"));

		/// <summary>The peer, to serve, places the players and waits for its shot clock.</summary>
		static void PlacePlayers(Peer peer)
		{
			// CLR carries both players' positions as vector strings. The peer then waits for its
			// own TIME_START.
			peer.Send("CLR", "{\"up\":\"(0.5, -4.7, 7.0)\",\"op\":\"(-1.0, -4.7, -7.0)\"}");
			peer.Next("TIME_START");
		}

		/// <summary>The peer serves and reports the point lost.</summary>
		static void LosePoint(Peer peer)
		{
			peer.Send("FT", "{\"FT\":true}");
			// In SLR, UID names the point's winner. Sending Me makes the peer the loser, and SLRR
			// is awaited so points do not overlap.
			peer.Send("SLR", "{\"UID\":\"" + Me + "\",\"data1\":{\"text\":\"OUT\",\"net\":false}}");
			peer.Next("SLRR");
		}

		/// <summary>The game serves with the README's drag from its side of the centre mark (or wide of the box), and the peer gets the serve.</summary>
		static JsonObject Serve(Game game, Peer peer, bool fault = false)
		{
			// TIME_START marks the game's turn to serve. The short wait gives the game time to
			// start taking input before the drag.
			peer.Next("TIME_START");
			game.Wait(0.3);
			bool right = Playingscript.Inst._CurrentUser.position.x > 0;
			// Positive x is the right of the centre mark. From 667 a good serve drags left to 537,
			// across into the box, and a fault drags out to 800. From the left (613) the good
			// serve goes to 743 and the fault to 480.
			game.Do(right ? (fault ? "drag 667 150 800 300" : "drag 667 150 537 300") : (fault ? "drag 613 150 480 300" : "drag 613 150 743 300"));
			JsonObject serve;
			// CLR messages without "FS" are skipped until the one carrying the served shot
			// arrives.
			while (!(serve = peer.Next("CLR")).ContainsKey("FS")) { }
			return serve;
		}

		/// <summary>
		/// UID is the point's winner, as in LosePoint.
		/// </summary>
		static void ReportPointEnd(Peer peer, string winner) => peer.Send("SLR", "{\"UID\":\"" + winner + "\",\"data1\":{\"text\":\"OUT\",\"net\":false}}");

		static void Concede(Game game, Peer peer)
		{
			// One point conceded by the peer: it places the players, lets half a second pass, then
			// reports the point lost.
			PlacePlayers(peer);
			game.Wait(0.5);
			LosePoint(peer);
		}

		[Fact]
		public void LiveMatchIsPlayedToItsResultAndARematchGoesBackToTheToss()
		{
			using var game = new Game(s => s.RobotWaitSeconds = 60);
			game.GuestLogin();
			using var peer = new Peer(game, "second-player");
			PlayLive(game, peer);
			// The overview must show the opponent's stored name and "50%" before any point is
			// played.
			game.Until(() => game.Shows(UserOf(game, peer.Id).Name) && game.Shows("50%"), "the overview");
			// Three conceded points make 40-0. The fourth is played step by step so the
			// match-point banner can be checked first.
			for (int point = 0; point < 3; point++) Concede(game, peer);
			PlacePlayers(peer);
			game.Until(() => GameHost.VisibleTexts().Contains("40") && game.Shows("MATCH POINT YOU"), "40-0 on the scoreboard");
			LosePoint(peer);
			// The match-winning point sends the peer HTHR with type "lose".
			Assert.Equal("lose", (string)peer.Next("HTHR")["data"]["type"]);
			game.Until(() => game.Shows("YOU WON") && game.Shows("REMATCH"), "the result");
			// Both accounts start at 5,000, and the 100-coin bet moves between them: 5,000 + 100 =
			// 5,100 and 5,000 − 100 = 4,900.
			Assert.Equal(5100, UserOf(game, Me).Coins);
			Assert.Equal(4900, UserOf(game, peer.Id).Coins);

			// Both sides ask for a rematch, the peer gets REMATCHR, and a new toss follows.
			game.Do("ReMatch.OnReplay BtnUserRematch");
			peer.Send("REMATCH");
			peer.Next("REMATCHR");
			game.Until(() => Tossing(game), "the rematch's toss");
		}

		[Fact]
		public void WhenTheTwoGamesCallAServeDifferentlyTheServerSettlesItAndTheMatchGoesOn()
		{
			using var game = new Game(s => s.RobotWaitSeconds = 60);
			game.GuestLogin();
			using var peer = new Peer(game, "second-player");
			PlayLive(game, peer, true);
			// The game saw its serve in and waits for a return; the peer calls a fault: the unreturned serve is the game's.
			// The peer gets the serve's velocity as the game hit it, to replay the same shot.
			Vector3 velocity = BasicStuff.getVector3fromString((string)Serve(game, peer)["vel"]);
			// The shot sent to the peer must match Constant.ballVelocity to within 1e-4 in length.
			Assert.True((velocity - Constant.ballVelocity).magnitude < 1e-4f, velocity + " against " + Constant.ballVelocity);
			peer.Send("FAULT", "{}");
			var ace = peer.Next("SLRR");
			// The server settles the call as an ACE for the game's player.
			Assert.Equal((Me, "ACE"), ((string)ace["ID"], (string)ace["data1"]["text"]));
			// The game calls a fault; the peer saw the serve in and ends the point: it is brought back to the fault, the score kept.
			Serve(game, peer, true);
			peer.Next("FAULTR");
			ReportPointEnd(peer, peer.Id);
			var fault = peer.Next("SLRR");
			// The ace counted (15) and the disputed fault point did not change the score (still
			// 15-0).
			Assert.Equal(("FAULT", 15, 0), ((string)fault["data1"]["text"], (int)fault["u_score"], (int)fault["o_score"]));
			// Three more points won by the game take it from 15 to the game, which ends the
			// one-set match as "1  -  0".
			for (int point = 0; point < 3; point++)
			{
				Serve(game, peer);
				ReportPointEnd(peer, Me);
				peer.Next("SLRR");
			}
			Assert.Equal("lose", (string)peer.Next("HTHR")["data"]["type"]);
			game.Until(() => game.Shows("YOU WON") && game.Shows("1  -  0"), "the result");
			Assert.Equal(5100, UserOf(game, Me).Coins);
		}

		[Fact]
		public void AfterLeavingAMatchTheNextMatchsResultIsShown()
		{
			using var game = new Game(s => s.RobotWaitSeconds = 60);
			game.GuestLogin();
			using var peer = new Peer(game, "second-player");
			PlayLive(game, peer);
			// Leaving through the pause menu and confirming forfeits the bet, so the Menu shows
			// 4,900.
			game.Do("HUDManager.OnOpenPauseScreen");
			game.Do("PauseScreen.OnPauseOptionSelect Menu");
			game.Do("HUDManager.OnClickAlertBtn OK");
			game.Until(() => game.Scene == "Menu" && game.Shows("4,900"), "the Menu after leaving");
			PlayLive(game, peer);
			// PRC names the peer as the leaver, so the second match ends as a win shown with
			// "LEFT".
			peer.Send("PRC", "{\"ID\":\"" + peer.Id + "\"}");
			game.Until(() => game.Shows("YOU WON") && game.Shows("LEFT"), "the result of the match the opponent left");
		}

		[Fact]
		public void AloneAgainstTheRobotTheCoinLandsOnThePickWhenTheTossIsWon()
		{
			// No peer and no long robot wait: Glob pairs the game with the robot.
			using var game = new Game();
			game.GuestLogin();
			Bet(game);
			game.Do("TossSelectionPool.OnButtonClick Glob");
			game.Until(() => game.Shows("it's your choice"), "the toss call");
			game.Do("TossSelectionPool.OnButtonClick head");
			game.Until(() => game.Shows("you won the toss") || game.Shows("is selecting for service or pass"), "the toss result");
			string face = GameObject.Find("Coin3D").GetComponent<Animator>().lastState;
			// The coin's last animator state must agree with the call of "head": "Head" when the
			// toss was won, "Tails" when it was lost.
			Assert.Equal(game.Shows("you won the toss") ? "Head" : "Tails", face);
		}

		[Fact]
		public void AFriendChallengedFromTheOnlineListDeclinesAndTheirChallengeIsAccepted()
		{
			using var game = new Game(s => s.RobotWaitSeconds = 60);
			game.GuestLogin();
			using var friend = new Peer(game, "friend");
			MakeFriends(game, friend);
			Bet(game);
			// FB opens the list of online friends, where the friend's stored name must appear.
			game.Do("TossSelectionPool.OnButtonClick FB");
			game.Until(() => game.Shows(UserOf(game, friend.Id).Name), "the online friend");
			game.Do("OnlineFrndCell.OnButtonClick");
			// The friend's FPRR carries the challenger's id in data.comp._id.
			Assert.Equal(Me, (string)friend.Next("FPRR")["data"]["comp"]["_id"]);
			friend.Send("CFPR", "{\"rUserId\":\"" + Me + "\",\"type\":\"1\"}");
			game.Until(() => game.Shows("Request Cancelled"), "the declined challenge");

			// The friend's own challenge (type "3", 500 coins) shows as "3 Set."
			friend.Send("FPR", "{\"rUserId\":\"" + Me + "\",\"type\":\"3\",\"coins\":\"500\",\"speed\":1}");
			game.Until(() => game.Shows("3 Set."), "the friend's challenge");
			// Checked before a frame passes: the server's toss start may already be waiting for the next one.
			Assert.DoesNotContain("error", game.Host.Command("FrndReqAlertBox.OnButtonCLicke Accept") ?? "");
			Assert.True(game.Shows("Waiting for opponent response"));
			friend.Next("TSR");
			// The toss that follows must show the 500-coin stake of the accepted challenge.
			game.Until(() => Tossing(game) && game.Shows("500"), "the toss of the accepted challenge");
		}

		[Fact]
		public void AChallengeDuringAMatchIsBusyForTheChallengerAndAnAlertOverTheMatch()
		{
			using var game = new Game(s => s.RobotWaitSeconds = 60);
			game.GuestLogin();
			using var peer = new Peer(game, "second-player");
			using var friend = new Peer(game, "friend");
			MakeFriends(game, friend);
			PlayLive(game, peer);
			friend.Send("FPR", "{\"rUserId\":\"" + Me + "\",\"type\":\"1\",\"coins\":\"100\",\"speed\":1}");
			// A challenge sent during a match gets BFRR naming the busy player, while the game
			// shows an alert over the match.
			Assert.Equal(Me, (string)friend.Next("BFRR")["data"]["ID"]);
			game.Until(() => game.Shows("1 Set."), "the challenge over the match");
			game.Do("AlertBox.OnAlertBtnClick Accept");
			// Accepting the alert ends the live match: the peer gets HTHR with reason "2", and the
			// toss with the friend starts.
			Assert.Equal("2", (string)peer.Next("HTHR")["data"]["reason"]);
			friend.Next("TSR");
			game.Until(() => Tossing(game), "the toss with the friend");
		}

		[Fact]
		public void TournamentRoundsAreWonToTheChampionScreen()
		{
			using var game = new Game();
			// Shortens the pause between tournament rounds so the three rounds fit within the
			// 60-second wait.
			game.Server.State.RoundPause = 0.5;
			game.GuestLogin();
			// Seven peers and the game fill an eight-player bracket. The seventh peer's name
			// appearing shows that all have joined.
			var peers = Enumerable.Range(1, 7).Select(i => new Peer(game, "tournament-player-" + i)).ToList();
			game.Do("MainDashBoard.OnButtonClick TOURNAMENT");
			foreach (Peer p in peers) p.Send("TPR");
			game.Until(() => game.Shows(UserOf(game, peers[6].Id).Name), "the bracket");
			// Each peer concedes its match against the game, and a peer facing a peer concedes to the lower id.
			var played = peers.ToDictionary(p => p, p => 0);
			bool pictureHidden = false;
			game.Until(() =>
			{
				// The bracket shows each filled slot's picture.
				Tournament bracket = Tournament.instance;
				// Checked only while the bracket is visible (x scale above 0). A slot with a name
				// but a zero-scale picture sets pictureHidden, and it stays set.
				if (bracket != null && bracket.transform.localScale.x > 0)
					pictureHidden |= Enumerable.Range(0, bracket.ProfileLoader.Length).Any(i => bracket.users[i].user_name.text != "" && bracket.ProfileLoader[i].localScale.x == 0);
				foreach (Peer p in peers)
				{
					var starts = p.Got("GCR");
					if (starts.Count <= played[p]) continue;
					var d = starts[played[p]]["data"];
					string opp = (string)d["userDetail"]["id"] == p.Id ? (string)d["compUserDetail"]["id"] : (string)d["userDetail"]["id"];
					// A start against the game is left unhandled until the game is in the Tennis
					// scene, then handled on a later pass.
					if (opp == Me && game.Scene != "Tennis") continue;
					played[p]++;
					// Between two peers only the one with the greater ordinal id concedes. For ids
					// "a" < "b", peer "a" skips and peer "b" sends four points naming "a", so
					// exactly one side reports.
					if (opp != Me && string.CompareOrdinal(p.Id, opp) < 0) continue;
					for (int point = 0; point < 4; point++)
					{
						p.Send("FT", "{\"FT\":true}");
						p.Send("SLR", "{\"UID\":\"" + opp + "\",\"data1\":{\"text\":\"OUT\",\"net\":false}}");
					}
				}
				// "5000" in the Tennis scene marks the champion screen. The wait is allowed 60
				// seconds.
				return game.Scene == "Tennis" && game.Shows("5000");
			}, "the champion screen", 60);
			Assert.False(pictureHidden);
			Assert.True(game.Shows(UserOf(game, Me).Name));
			// Winning the tournament doubles the 5,000 start to 10,000.
			Assert.Equal(10000, UserOf(game, Me).Coins);
			game.Do("Scorecard.OnTournamentBtnClicks home");
			game.Until(() => game.Scene == "Menu" && game.Shows("10,000"), "the Menu with the prize");
			// The peers are in a list rather than in using declarations, so they are disposed
			// here.
			peers.ForEach(p => p.Dispose());
		}

		[Fact]
		public void WithoutARacketTheTournamentSaysNotEnough()
		{
			using var game = new Game();
			game.GuestLogin();
			lock (game.Server.State.Sync) game.Server.State.Users[Me].Rackets = 0;
			game.Do("MainDashBoard.OnButtonClick TOURNAMENT");
			game.Until(() => game.Shows("Don't Have Enough Racket!!"), "the not-enough screen");
			// Exactly one TPR request reached the server even though the player has no racket.
			Assert.Equal(1, game.Got("TPR"));
		}

		[Fact]
		public void QuittingMidMatchAndStartingAgainRejoinsWithTheScoreKept()
		{
			using var game = new Game(s => s.RobotWaitSeconds = 60);
			game.GuestLogin();
			using var peer = new Peer(game, "second-player");
			PlayLive(game, peer);
			Concede(game, peer);
			Concede(game, peer);
			// Restarting uses the saved session and lands back in the running match.
			game.Start();
			game.Until(() => game.Scene == "Tennis" && game.Shows("Your game will resume"), "the rejoined match");
			// After the rejoin the peer receives one more SLRR.
			peer.Next("SLRR");
			PlacePlayers(peer);
			// The two points conceded before the restart still show as 30-0.
			game.Until(() => GameHost.VisibleTexts().Contains("30") && GameHost.VisibleTexts().Contains("0"), "30-0 on the scoreboard");
		}
	}
}
