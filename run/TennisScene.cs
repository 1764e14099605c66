// The Tennis and TennisSplit scenes' builders: the court, the players, the ball and the match HUD.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TennisHost
{
	public static partial class Scenes
	{
		/// <summary>The court's surface: its lines lie just above it at CourtBoundary.y_line.</summary>
		const float Ground = -5.62f;

		static void Tennis()
		{
			Transform canvas = Canvas();
			Transform game = Go("Game").transform;
			Playingscript play = game.gameObject.AddComponent<Playingscript>();
			Transform prefabs = PrefabHolder(game);
			play.TennisBallPrefeb = Ball<TennisBall>(prefabs);
			play.PitchmarkPrefeb = Go("PitchMark", prefabs);
			BoxCollider court = Court(game, out play.NetCollider);
			RuntimeAnimatorController anims = PlayerAnimations();
			play._CurrentUser = Player("User", game, CourtBoundary.z_UserBaseline - .45f, 0, anims, out play._currentuser);
			play._OppUser = Player("Opponent", game, CourtBoundary.z_OppBaseline + .45f, 180, anims, out play._oppuser);
			play.ballRenderdir = Add<LineRenderer>("BallDirection", game);
			play.Shot_slider = Go("ShotSlider", canvas).transform;
			play.shot_Type = new Transform[5];
			for (int i = 0; i < play.shot_Type.Length; i++) play.shot_Type[i] = Go("Shot" + i, play.Shot_slider).transform;
			play.TimerObj = Go("Timer", canvas);
			Transform timer = play.TimerObj.transform;
			play.Filledimg1 = Add<Image>("Fill1", timer);
			play.Filledimg2 = Add<Image>("Fill2", timer);
			play.time_txt = Add<Text>("Time", timer);
			play.wait_txt = Add<Text>("Wait", timer);

			// The broadcast view: SmoothFollow keeps it 12.3 behind and 6.6 above its target on the court.
			Transform target = Go("CameraTarget", game).transform;
			target.position = new Vector3(0, Ground, 0);
			Camera main = Cam("Main Camera", "MainCamera", game, new Vector3(0, Ground + 6.6f, -12.1f), new Vector3(0, Ground, 0.2f));
			SmoothFollow follow = main.gameObject.AddComponent<SmoothFollow>();
			Set(follow, "target", target);
			Set(follow, "Referencetarget", play._CurrentUser);
			// The camera that circles the court before play, turned by CameraMovement about the centre.
			Transform center = Go("CenterReferencePoint", game).transform;
			center.position = new Vector3(0, Ground, 0);
			Cam("Circulate Camera", "CirculateCam", center, new Vector3(0, Ground + 5, -15), center.position);

			PlayerMovement move = Add<PlayerMovement>("PlayerMovement", game);
			move.oppAnimtrigger = play._oppuser[1]._animator.GetComponent<AnimateTrigger>();
			move.CenterReferencePoint = center;
			Set(move, "Hit_line", Add<LineRenderer>("HitLine", move.transform));

			// Taps reach the court's collider, which carries the swipe input.
			SwipeDetect swipe = court.gameObject.AddComponent<SwipeDetect>();
			Set(swipe, "_canvas_rect", canvas);
			Set(swipe, "_mainCam", main);
			swipe.hand_obj = Go("Hand", canvas).transform as RectTransform;
			swipe.hand_particle = Go("HandParticle", swipe.hand_obj);
			swipe.help_txt_popup = Go("HelpPopup", canvas).transform as RectTransform;
			swipe.Help_objs = new GameObject[4];
			for (int i = 0; i < swipe.Help_objs.Length; i++) swipe.Help_objs[i] = Go("GroundFocus" + i, court.transform);
			swipe.Help_mats = new[] { new Material(), new Material() };

			Hud(Add<HUDManager>("HUD", canvas));
			Scorecard score = Add<Scorecard>("Scorecard", canvas);
			Transform s = score.transform;
			score.Show_help_text = Add<Text>("HelpText", swipe.help_txt_popup);
			RectTransform board = Part<RectTransform>(score, "_score_board", s);
			foreach (string f in new[] { "UserName", "OppName", "UserScore", "OppScore", "UserPoint", "OppPoint" }) Part<Text>(score, f, board);
			foreach (string f in new[] { "_userProfile", "_oppProfile", "userflag", "oppflag" }) Part<IMGLoader>(score, f, board);
			Part<Image>(score, "Userserve", board);
			Part<Image>(score, "Oppserve", board);
			Part<Text>(score, "_bottomscore_text", Part<RectTransform>(score, "_bottomscore", s));
			score.Centertext = Hidden(Add<TextMeshPro>("CenterText", s));
			score._centertxt = score.Centertext.gameObject;
			RectTransform tournament = Hidden(Part<RectTransform>(score, "TournamentScrn", s));
			foreach (string f in new[] { "T_UserName", "T_OppName", "T_coins_add", "T_tournament_time" }) Part<Text>(score, f, tournament);
			foreach (string f in new[] { "T_userProfile", "T_oppProfile", "T_userflag", "T_oppflag" }) Part<IMGLoader>(score, f, tournament);
			foreach (string button in new[] { "HOME", "TOURNAMENT", "SHARE" }) Label(button, tournament);

			GameResult result = Hidden(Add<GameResult>("GameResult", canvas));
			result.gameObject.AddComponent<ReMatch>();
			Btn(result, "BtnHome", "HOME");
			Btn(result, "BtnRePlay", "REPLAY");
			Btn(result, "BtnUserRematch", "REMATCH");
			Btn(result, "BtnNewMatch", "NEW MATCH");
			OverView overView = Add<OverView>("OverView", canvas);
			Set(overView, "_trans", overView.transform);
			Set(overView, "group", overView.GetComponent<CanvasGroup>());
			Add<NotificationAlert>("NotificationAlert", canvas);
			LoadingIndicator(canvas);
		}

		static void TennisSplit()
		{
			Transform canvas = Canvas();
			Transform game = Go("Game").transform;
			SplitPlayingscript play = game.gameObject.AddComponent<SplitPlayingscript>();
			Transform prefabs = PrefabHolder(game);
			play.TennisBallPrefeb = Ball<SplitTennisBall>(prefabs);
			play.PitchmarkPrefeb = Go("PitchMark", prefabs);
			Court(game, out play.NetCollider);
			RuntimeAnimatorController anims = PlayerAnimations();
			play._CurrentUser = Player("User", game, CourtBoundary.z_UserBaseline - .45f, 0, anims, out play._currentuser);
			play._OppUser = Player("Opponent", game, CourtBoundary.z_OppBaseline + .45f, 180, anims, out play._oppuser);
			play.userSP = Go("ServeSpot", play._CurrentUser).transform;
			play.OppSP = Go("ServeSpot", play._OppUser).transform;
			play.ballRenderdir = Add<LineRenderer>("BallDirection", game);
			play.Hit_line = Add<LineRenderer>("HitLine", game);
			// Each player's half of the screen looks down the court from behind that player.
			Set(play, "LeftCamObj", SplitCam("Left Camera", true, -12.3f, 0, game));
			Set(play, "RightCamObj", SplitCam("Right Camera", false, 12.3f, 180, game));

			SplitPlayerMovement move = Add<SplitPlayerMovement>("PlayerMovement", game);
			move.playerTransform = play._CurrentUser;
			move.oppTransform = play._OppUser;
			move.user = Triggers(play._currentuser);
			move.opp = Triggers(play._oppuser);
			Set(move, "Hit_line", play.Hit_line);

			Hud(Add<SplitHUDManager>("HUD", canvas));
			// A scoreboard per camera view (SplitPlayingscript.CameraNum 0-2), named with its number.
			for (int i = 0; i < 3; i++) Add<SplitScorecard>("Scorecard" + i, canvas).gameObject.AddComponent<CanvasGroup>();
			Label("HOME", Add<SplitGameResult>("GameResult", canvas).transform);
			Add<NotificationAlert>("NotificationAlert", canvas);
			LoadingIndicator(canvas);
		}

		/// <summary>The ground, tagged RayCourt, and the net across it, placed from CourtBoundary.</summary>
		static BoxCollider Court(Transform parent, out BoxCollider net)
		{
			BoxCollider ground = Add<BoxCollider>("Court", parent);
			ground.tag = "RayCourt";
			ground.center = new Vector3(0, Ground - 0.5f, 0);
			ground.size = new Vector3(2 * CourtBoundary.x_RightDoublesideline + 6, 1, 2 * CourtBoundary.z_OppBaseline + 12);
			ground.material.bounciness = 0.75f;
			net = Add<BoxCollider>("Net", parent);
			net.tag = "Net";
			net.center = new Vector3(0, Ground + 0.455f, CourtBoundary.z_NetPostline);
			net.size = new Vector3(2 * CourtBoundary.x_RightDoublesideline + 2, 0.91f, 0.05f);
			net.material.bounciness = 0.1f;
			return ground;
		}

		/// <summary>
		/// A player: the two gender models (Playerinfo indexed by MyGender), each with its animator,
		/// its AnimateTrigger for the serve clip's events, the ball in hand and both rackets off.
		/// </summary>
		static Transform Player(string name, Transform parent, float z, float yaw, RuntimeAnimatorController anims, out Playerinfo[] models)
		{
			Transform player = Go(name, parent).transform;
			player.position = new Vector3(0, CourtBoundary.y_pos, z);
			player.localEulerAngles = new Vector3(0, yaw, 0);
			models = new Playerinfo[2];
			foreach (MyGender gender in new[] { MyGender.Female, MyGender.Male })
			{
				Transform model = Go(gender.ToString(), player).transform;
				Animator anim = model.gameObject.AddComponent<Animator>();
				anim.runtimeAnimatorController = anims;
				model.gameObject.AddComponent<AnimateTrigger>();
				GameObject left = Go("LeftRacket", model), right = Go("RightRacket", model);
				left.SetActive(false);
				right.SetActive(false);
				models[(int)gender] = new Playerinfo { _animator = anim, _ball = Go("Ball", model), _ballRef = Go("BallRef", model).transform, LeftRacket = left, RightRacket = right };
			}
			return player;
		}

		/// <summary>
		/// The players' animator controller, as far as the scripts feel it: "Serve" on holds the serve
		/// stance; turned off from there it plays the serve, whose events release the ball.
		/// </summary>
		static RuntimeAnimatorController PlayerAnimations()
		{
			var anims = new RuntimeAnimatorController { defaultState = "Ideal" };
			var serve = new AnimationClip { length = 1.7f };
			foreach ((float time, string step) in new[] { (0f, "start"), (0.4f, "falldown"), (0.9f, "serve"), (1.5f, "serviceover") })
				serve.AddEvent(new AnimationEvent { time = time, functionName = "FirstService", stringParameter = step });
			anims.AddState("ServeStance", null, a => a.GetBool("Serve"));
			anims.AddState("Serve", serve, a => !a.GetBool("Serve"), "ServeStance");
			return anims;
		}

		static AnimateTrigger[] Triggers(Playerinfo[] models) =>
			new[] { models[0]._animator.GetComponent<AnimateTrigger>(), models[1]._animator.GetComponent<AnimateTrigger>() };

		/// <summary>The ball prefab: its script's body and trail are its own.</summary>
		static GameObject Ball<T>(Transform prefabs) where T : MonoBehaviour
		{
			GameObject ball = Go("TennisBall", prefabs);
			Rigidbody body = ball.AddComponent<Rigidbody>();
			TrailRenderer trail = ball.AddComponent<TrailRenderer>();
			T script = ball.AddComponent<T>();
			Set(script, "BallBody", body);
			Set(script, "_BallTrail", trail);
			return ball;
		}

		/// <summary>A camera that BasicStuff.SetCamera switches on by its tag.</summary>
		static Camera Cam(string name, string tag, Transform parent, Vector3 at, Vector3 lookAt)
		{
			GameObject go = Go(name, parent);
			go.tag = tag;
			go.transform.position = at;
			go.transform.LookAt(lookAt);
			Camera cam = go.AddComponent<Camera>();
			Set(go.AddComponent<CameraMovement>(), "Cam", cam);
			return cam;
		}

		/// <summary>A half's camera, looking down 30° from behind one end, with that half's touch input.</summary>
		static Transform SplitCam(string name, bool left, float z, float yaw, Transform parent)
		{
			GameObject go = Go(name, parent);
			go.transform.position = new Vector3(0, Ground + 6.5f, z);
			go.transform.localEulerAngles = new Vector3(30, yaw, 0);
			SplitSwipeDetect swipe = go.AddComponent<SplitSwipeDetect>();
			Set(swipe, "_camera", go.AddComponent<Camera>());
			Set(swipe, "isLeftCam", left);
			return go.transform;
		}

		/// <summary>
		/// What HUDManager and SplitHUDManager hold alike: the content group with the pause button, the
		/// pause screen, the exit alert and the closed notices.
		/// </summary>
		static void Hud(MonoBehaviour hud)
		{
			Transform h = hud.transform;
			Transform content = Part<CanvasGroup>(hud, "_contenetGroup", h).transform;
			Part<CanvasGroup>(hud, "_Flipview", content);
			Part<RectTransform>(hud, "PauseBtnRect", content);
			Part<Text>(hud, "LoadingInstruction", h);
			Label("You are logged in on another device.", Hidden(Part<RectTransform>(hud, "AnotherLogin", h)));
			Part<Text>(hud, "MMNTimer", Hidden(Part<RectTransform>(hud, "MMNTimerBox", h)));
			Label("Slow network connection", Hidden(Part<RectTransform>(hud, "NwConnectionAlert", h)));
			GameObject alert = Hidden(Go("AlertBox", h).transform).gameObject;
			Set(hud, "AlertBoxObj", alert);
			Part<Text>(hud, "AlertTitle", alert.transform);
			Part<Text>(hud, "ExitAlertMsg", alert.transform);
			Set(hud, "Ok", Label("OK", alert.transform).gameObject);
			Set(hud, "Cancel", Label("CANCEL", alert.transform).gameObject);
			Set(hud, "Play", Label("PLAY", alert.transform).gameObject);
			// The pause screen's backdrop; PauseScreen itself stays awake beside it, its options closed.
			Part<RectTransform>(hud, "PauseScreenRect", h);
			PauseScreen pause = Add<PauseScreen>("PauseScreen", h);
			pause.PauseOptionsObj = Hidden(Go("PauseOptions", pause.transform).transform).gameObject;
			Transform options = pause.PauseOptionsObj.transform;
			Set(pause, "ResumeBtn", Label("RESUME", options).gameObject);
			Set(pause, "BackBtn", Label("BACK", options).gameObject);
			Label("MENU", options);
			pause.SoundIcon = Add<Image>("Sound", options);
			Add<UITransitions>("Transitions", h);
		}

		/// <summary>A labelled button the code names by a field.</summary>
		static Button Btn(object owner, string field, string text)
		{
			Button button = Part<Button>(owner, field, ((Component)owner).transform);
			Label(text, button.transform);
			return button;
		}
	}
}
