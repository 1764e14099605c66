// J5, J6, J9, J11, J13: matches on one device (against the computer, the tutorial, split screen),
// pausing and leaving them, and resuming a saved practice match; and the scoring rules they rest on.
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class OneDeviceMatchTests
	{
		/// <summary>From the Menu: a ONE set practice match for the first bet, heads; a won toss passes the serve.</summary>
		static void StartPractice(Game game)
		{
			game.Do("MainDashBoard.OnButtonClick ONE");
			game.Until(() => game.Shows("10,000"), "the bet list");
			// A quick second tap before the server answers asks for nothing more.
			game.Host.Command("SelectCoinCell.BtnAction 0");
			game.Do("SelectCoinCell.BtnAction 0");
			game.Until(() => game.Shows("select head or tails"), "the toss");
			game.Do("TossSelectionPool.OnButtonClick head");
			game.Until(() => game.Shows("you won the toss") || game.Shows("You lose the toss"), "the toss result");
			if (game.Shows("you won the toss"))
			{
				game.Wait(1.5);
				game.Do("TossSelectionPool.OnButtonClick pass");
			}
			game.Until(() => game.Scene == "Tennis" && Scorecard.Inst != null, "the Tennis scene");
		}

		/// <summary>A finger dragged between two points of the court, as the player sees them through that camera.</summary>
		static void Drag(Game game, Camera cam, Vector3 from, Vector3 to)
		{
			from.y = to.y = CourtBoundary.y_line;
			Vector3 a = cam.WorldToScreenPoint(from), b = cam.WorldToScreenPoint(to);
			game.Do($"drag {a.x:F0} {a.y:F0} {b.x:F0} {b.y:F0}");
		}

		static float Side(float x) => x > 0 ? 1 : -1;

		/// <summary>A player who lost the toss and must serve sends each serve into their own half: a fault every time.</summary>
		static bool FaultServe(Game game)
		{
			Vector3 user = Playingscript.Inst._CurrentUser.position;
			if (Constant.First_Service && Constant._destroyball && Constant.FirstServe == 0 && SwipeDetect.Inst.turn)
			{
				Drag(game, Camera.main, user, user + new Vector3(Side(user.x) * 1.5f, 0, 5));
				game.Wait(1);
			}
			return true;
		}

		[Fact]
		public void PracticeMatchThatThePlayerNeverReturnsIsWonByTheComputer()
		{
			using var game = new Game();
			game.GuestLogin();
			StartPractice(game);
			Assert.Equal(1, game.Got("CHECKCOINS"));
			Assert.Contains(game.Server.State.TrackReports, r => r.Data.Contains("\"end\":0"));
			game.Until(() => FaultServe(game) && game.Shows(" WON"), "the result", 120);
			Assert.True(game.Shows(GS.Inst.OppInfo.Name + " WON") && game.Shows("0  -  1"));
			game.Until(() => game.Server.State.TrackReports.Any(r => r.Data.Contains("\"res\":\"olose\"")), "the end report");

			game.Do("GameResult.OnHomeBtnClick");
			game.Until(() => game.Scene == "Menu" && game.Shows("4,900"), "the Menu with the bet lost");
			// The next match starts from no games.
			StartPractice(game);
			game.Wait(0.5);
			Assert.Equal(("0", "0"), (Scorecard.Inst.UserPoint.text, Scorecard.Inst.OppPoint.text));
		}

		[Fact]
		public void ScoringDeuceAdvantageTheMatchTargetAndTheRobotLevel()
		{
			using var game = new Game();
			game.GuestLogin();
			// A loss, then two wins: the win streak counts two and the next robot plays hard.
			Constant.offlineMatch = 2;
			foreach (bool won in new[] { false, true, true })
			{
				Constant.win_loss = won;
				BasicStuff.GettempdataOffline();
			}
			GS.Inst.StartNewMatch(GameMode.Practice, 3, 100);
			GS.Inst.LoadNextScene("Tennis");
			game.Until(() => Scorecard.Inst != null && GS.Inst.gameInfo.Gameset == 3, "the Tennis scene");
			Assert.Equal(SmartLevel.hard_level, GS.Inst.OppInfo.smartness);

			Scorecard score = Scorecard.Inst;
			GameInfo info = GS.Inst.gameInfo;
			void Points(bool user, int n)
			{
				for (int i = 0; i < n; i++)
				{
					Constant.who_out = !user;
					score.ScoreCalculation();
					score.Show_Score_Point("OUT");
				}
			}
			Points(true, 3);
			Assert.Equal((40, 0, "GAME POINT YOU"), (info.UserScore, info.OppScore, score._bottomscore_text.text));
			Points(false, 3);
			Assert.Equal("DEUCE", score._bottomscore_text.text);
			Points(true, 1);
			Assert.Equal(("AD", "40"), (score.UserScore.text, score.OppScore.text));
			Points(false, 1);
			Assert.Equal((40, 40), (info.UserScore, info.OppScore));
			Points(false, 2);
			Assert.Equal((0, 0, 0, 1), (info.UserScore, info.OppScore, info.UserFinalPoint, info.OppFinalPoint));

			// A THREE match is won with two games: the next game point is match point, and that game ends it.
			Points(true, 4);
			Points(true, 3);
			Assert.Equal("MATCH POINT YOU", score._bottomscore_text.text);
			Points(true, 1);
			score.initiate_Ball();
			game.Until(() => game.Shows("YOU WON"), "the result");
			Assert.True(game.Shows("2  -  1"));
		}

		[Fact]
		public void AShotFromTheLeftHalfAimedPastTheDoublesLineGoesWide()
		{
			// The ball at x -1 is sent to the right (direction x 0.5) toward x 5, past the doubles line.
			Vector3 shot = TennisBallHitSelection.re_Changedirectionvector(new Vector3(-1, 0, 0), new Vector3(0.5f, 0, 10), 5);
			Assert.InRange(shot.x, CourtBoundary.x_RightDoublesideline, CourtBoundary.x_RightDoublesideline + 1);
		}

		[Fact]
		public void TutorialEndsWithTheCompleteAlert()
		{
			using var game = new Game();
			game.GuestLogin();
			game.Do("MainDashBoard.OnHelpClick");
			// The player follows the hand: taps beside the player, serves toward the far court, returns;
			// the player runs there upright.
			float tilt = 0;
			void Watch()
			{
				for (int frame = 0; frame < 30; frame++, game.Host.Step(1f / 30))
					tilt = Mathf.Max(tilt, Mathf.Abs(Mathf.DeltaAngle(0, Playingscript.Inst._CurrentUser.localEulerAngles.z)));
			}
			game.Until(() =>
			{
				string hint = Scorecard.Inst != null && SwipeDetect.Inst.hand_obj.gameObject.activeSelf ? Scorecard.Inst.Show_help_text.text : "";
				Vector3 user = Playingscript.Inst != null ? Playingscript.Inst._CurrentUser.position : Vector3.zero;
				Vector3 beside = user + new Vector3(Side(user.x) * 1.5f, 0, 0);
				if (hint.Contains("update") && !Constant.user_routine_running) Drag(game, Camera.main, beside, beside);
				else if (hint.Contains("Swipe in the highlighted")) Drag(game, Camera.main, user, user + new Vector3(-Side(user.x) * 1.5f, 0, 5));
				else if (hint.Contains("return the ball")) Drag(game, Camera.main, user + new Vector3(0, 0, 2), user + new Vector3(0, 0, 5));
				else return game.Shows("Tutorial Complete");
				Watch();
				return false;
			}, "the tutorial-complete alert", 90);
			Assert.True(tilt < 1, "tilted by " + tilt);
			game.Do("HUDManager.OnClickAlertBtn Play");
			game.Until(() => game.Scene == "Menu", "the Menu");
		}

		[Fact]
		public void SplitScreenPlayersServeAndReturnOnTheirOwnHalves()
		{
			using var game = new Game();
			game.GuestLogin();
			game.Do("MainDashBoard.OnButtonClick SPLIT");
			game.Do("MainDashBoard.OnButtonClick SPLTS1");
			game.Until(() => game.Scene == "TennisSplit" && SplitPlayingscript.Inst != null, "the split screen");
			game.Wait(1);
			game.Do("SplitHUDManager.OnOpenPauseScreen");
			game.Until(() => game.Shows("RESUME"), "the pause screen");
			Assert.Equal(0, Time.timeScale);
			game.Do("PauseScreen.OnPauseOptionSelect Resume");
			game.Until(() => !game.Shows("RESUME"), "the pause screen to close");
			// The app sent to the background and back (the first return after the start is not counted) pauses the match.
			foreach (string app in new[] { "pause", "resume", "pause", "resume" }) game.Do(app);
			game.Until(() => game.Shows("RESUME"), "the pause screen after the app came back");
			game.Do("PauseScreen.OnPauseOptionSelect Resume");
			// Two switches bring the views round to the third: the scoreboard numbered 0 comes to the front.
			game.Do("SplitPlayingscript.SwitchCamera");
			game.Do("SplitPlayingscript.SwitchCamera");
			game.Wait(1.5);
			Assert.Equal("Scorecard0", Object.FindObjectsOfType<SplitScorecard>().Single(c => c.GetComponent<CanvasGroup>().alpha == 1).name);

			Camera Half(bool left) => Object.FindObjectsOfType<SplitSwipeDetect>().Select(d => d.GetComponent<Camera>()).Single(c => (c.rect.x == 0) == left);
			bool cameBack = false;
			game.Until(() =>
			{
				SplitPlayingscript play = SplitPlayingscript.Inst;
				bool left = Constant.First_Service;
				Transform server = left ? play._CurrentUser : play._OppUser, receiver = left ? play._OppUser : play._CurrentUser;
				Vector3 ball = SplitTennisBall.Inst ? SplitTennisBall.Inst.transform.position : Vector3.zero;
				cameBack |= !Constant._destroyball && !Constant.First_Hit && Constant.Hit == left && ball.z * server.position.z > 0;
				if (Constant._destroyball && Constant.FirstServe == 0 && (left ? play._currentuser[Constant._usergender] : play._oppuser[Constant._oppgender])._ball.activeSelf)
				{
					Drag(game, Half(left), server.position, server.position + new Vector3(-Side(server.position.x) * 1.5f, 0, -Side(server.position.z) * 4));
					game.Wait(1);
				}
				// The receiver returns the serves on their own half until one crosses the net back.
				else if (!cameBack && !Constant._destroyball && Constant.Hit != left && ball.z * receiver.position.z > 4 && !(left ? Constant.isOppValidSwipe : Constant.isUserValidSwipe))
					Drag(game, Half(!left), receiver.position, receiver.position + new Vector3(0, 0, -Side(receiver.position.z) * 4));
				return game.Shows(" WON");
			}, "the result", 120);
			Assert.True(cameBack);
			Assert.Equal(1, GS.Inst.gameInfo.UserFinalPoint + GS.Inst.gameInfo.OppFinalPoint);
			Assert.All(Object.FindObjectsOfType<SplitScorecard>(), c => Assert.Equal("1", GS.Inst.gameInfo.UserFinalPoint == 1 ? c.leftSide.Point.text : c.rightSide.Point.text));
			game.Do("SplitGameResult.OnHomeBtnClick");
			game.Until(() => game.Scene == "Menu", "the Menu");
		}

		[Fact]
		public void PauseResumeAndLeaveAMatchThenExitFromTheDashboard()
		{
			using var game = new Game();
			game.GuestLogin();
			StartPractice(game);
			game.Wait(1);
			game.Do("HUDManager.OnOpenPauseScreen");
			game.Until(() => game.Shows("RESUME"), "the pause screen");
			Assert.Equal(0, Time.timeScale);
			string sound = PlayerPrefs.GetString("SFX");
			game.Do("PauseScreen.OnPauseOptionSelect sound");
			Assert.NotEqual(sound, PlayerPrefs.GetString("SFX"));
			game.Do("PauseScreen.OnPauseOptionSelect Resume");
			Assert.Equal(1, Time.timeScale);

			game.Do("HUDManager.OnOpenPauseScreen");
			game.Do("PauseScreen.OnPauseOptionSelect Menu");
			game.Until(() => game.Shows("You will lose 100 coins if you exit this match."), "the exit alert");
			game.Do("HUDManager.OnClickAlertBtn OK");
			game.Until(() => game.Scene == "Menu" && game.Shows("PLAY"), "the Menu");
			Assert.Equal(1, Time.timeScale);

			game.Do("back");
			game.Until(() => game.Shows("Are you sure you want to exit this game?"), "the exit question");
			game.Do("BackToLobby.OnAlertBtnClick OK");
			Assert.True(EngineHost.QuitRequested);
		}

		[Fact]
		public void APracticeMatchSavedOnPauseIsOfferedAndResumedOnTheNextStart()
		{
			using var game = new Game();
			game.GuestLogin();
			StartPractice(game);
			game.Until(() => FaultServe(game) && GS.Inst.gameInfo.UserScore + GS.Inst.gameInfo.OppScore > 0, "a point", 60);
			(int user, int opp) score = (GS.Inst.gameInfo.UserScore, GS.Inst.gameInfo.OppScore);
			game.Do("pause");

			game.Start();
			game.Until(() => game.Scene == "Menu" && game.Shows("Resume your unfinished Quick Play match?"), "the offer");
			game.Do("MainDashBoard.OnOfflineGameState yes");
			game.Until(() => game.Scene == "Tennis" && Scorecard.Inst != null, "the Tennis scene");
			game.Wait(0.5);
			Assert.Equal(score, (GS.Inst.gameInfo.UserScore, GS.Inst.gameInfo.OppScore));
			Assert.Equal((score.user.ToString(), score.opp.ToString()), (Scorecard.Inst.UserScore.text, Scorecard.Inst.OppScore.text));
			Assert.False(PlayerPrefs.HasKey("practice"));
		}
	}
}
