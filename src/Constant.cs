using UnityEngine;

/// <summary>
/// Global match state shared by the single-player and split-screen scenes, plus a few app-wide
/// values. ResetGlobalVariable returns the match state to its start.
/// </summary>
public static class Constant {

	public static Sprite DefaultImage;
	public static Sprite DefaultCountry;
	public static string DVCInfo = string.Empty;
	public static string OSInfo = string.Empty;
	public static bool isMoreGameShow = false;

	/// <summary>
	/// Offline difficulty counters; they span matches, so ResetGlobalVariable keeps them.
	/// </summary>
	public static int offlineMatch = 0;
	public static int offlineWinCount = 0;
	public static int offlineLossCount = 0;

	/// <summary>
	/// Court surface passed to Scorecard.ground_type when no surface is saved: 1 blue, 2 clay,
	/// 3 green.
	/// </summary>
	public static int gound_type = 1;

	/// <summary>
	/// Divides the follow camera's yaw. TennisBall.Awake picks 9.5 to 10.5; the camera reads it
	/// before any ball exists, so it starts in that range.
	/// </summary>
	public static float smoothangle = 10f;

	/// <summary>
	/// The tutorial hand pulses between Vector3.one and this scale.
	/// </summary>
	public static Vector3 _ball_low_scale = new Vector3(0.8f, 0.8f, 0.8f);

	/// <summary>
	/// Animator index of each player's model: (int)MyGender, set when a match scene starts.
	/// </summary>
	public static int _usergender = (int)MyGender.Male;
	public static int _oppgender = (int)MyGender.Male;

	// Match state, put back by ResetGlobalVariable.
	public static bool _isLive = false;
	public static bool is_Robot = false;
	public static bool re_Join = false;
	public static bool win_loss = false;
	public static bool isPSO = false;
	public static int Help_Season_length = 0;

	/// <summary>
	/// True while the user serves the current game.
	/// </summary>
	public static bool First_Service = false;
	/// <summary>
	/// True when the serve goes from the right-hand half (server's x above 0).
	/// </summary>
	public static bool Serviceside = false;
	public static bool Service_Change = false;
	public static int FirstServe = 0;
	public static bool first_serve_success = false;
	/// <summary>
	/// 1 after a first-serve fault, 2 on a double fault, 0 once a point is over.
	/// </summary>
	public static int ServiceCount = 0;
	/// <summary>
	/// True until the serve of the current point has been struck.
	/// </summary>
	public static bool First_Hit = true;
	public static bool Ace_Check = false;

	/// <summary>
	/// True while the user's side is to play the ball in flight.
	/// </summary>
	public static bool Turn = false;
	public static bool Hit = false;
	/// <summary>
	/// Who lost the point: false means the user won it.
	/// </summary>
	public static bool who_out = false;

	/// <summary>
	/// True while no ball is in play.
	/// </summary>
	public static bool _destroyball = true;
	public static bool time_start_stop = false;
	public static bool user_translate_duration = false;
	public static bool is_userServeRun = false;
	public static bool user_routine_running = false;
	public static bool opp_routine_running = false;
	public static bool Getdataornot = false;
	public static bool start = false;

	public static bool Swipe_detect = false;
	public static Vector3 SwipeDirection = Vector3.zero;
	public static bool isUserValidSwipe = false;
	public static bool isOppValidSwipe = false;
	public static Vector3 userSwipe = Vector3.zero;
	public static Vector3 oppSwipe = Vector3.zero;
	public static bool latehit = false;
	public static int _shotType = 0;
	public static string anim_clip_name = "Forehand";

	public static bool _able_to_hit = false;
	/// <summary>
	/// _able_to_hit, speed and drag as received from the live opponent's hit.
	/// </summary>
	public static bool able = false;
	public static float get_speed = 0f;
	public static float _drag = 0f;
	public static float _speed = 0f;
	public static Vector3 _startPos = Vector3.zero;
	public static Vector3 _targetPos = Vector3.zero;
	public static bool hit_inside_outside = false;
	public static float z_dist = 0f;
	public static float wait = 0f;

	public static Vector3 ballVelocity = Vector3.zero;
	public static Vector3 ball_position = Vector3.zero;
	public static Vector3 reset_pos = Vector3.zero;
	public static Vector3 BallTargetLocation = Vector3.zero;
	public static Vector3 liveuserpos = Vector3.zero;
	public static Vector3 liveopppos = Vector3.zero;

	public static int firstcollide = 0;
	public static bool valid_pitch = false;
	public static Vector3 pitchpos = Vector3.zero;
	public static float pitchdistance = 0f;

	public static bool rotatecamera = false;
	/// <summary>
	/// Sway direction of the circling camera: -1, 0 or 1.
	/// </summary>
	public static int dir = 1;
	public static bool slow = false;
	public static bool cameraslow = false;
	public static float camera_slow_value = 0f;

	public static int movecount = 0;
	public static Vector3 prev_pos = Vector3.zero;
	public static Vector3 next_pos = Vector3.zero;

	/// <summary>
	/// Puts the match state back to its start for a new match. App-wide values, the offline
	/// difficulty counters and the player model indexes are kept.
	/// </summary>
	public static void ResetGlobalVariable() {
		_isLive = false;
		is_Robot = false;
		re_Join = false;
		win_loss = false;
		isPSO = false;
		Help_Season_length = 0;

		First_Service = false;
		Serviceside = false;
		Service_Change = false;
		FirstServe = 0;
		first_serve_success = false;
		ServiceCount = 0;
		First_Hit = true;
		Ace_Check = false;

		Turn = false;
		Hit = false;
		who_out = false;

		_destroyball = true;
		time_start_stop = false;
		user_translate_duration = false;
		is_userServeRun = false;
		user_routine_running = false;
		opp_routine_running = false;
		Getdataornot = false;
		start = false;

		Swipe_detect = false;
		SwipeDirection = Vector3.zero;
		isUserValidSwipe = false;
		isOppValidSwipe = false;
		userSwipe = Vector3.zero;
		oppSwipe = Vector3.zero;
		latehit = false;
		_shotType = 0;
		anim_clip_name = "Forehand";

		_able_to_hit = false;
		able = false;
		get_speed = 0f;
		_drag = 0f;
		_speed = 0f;
		_startPos = Vector3.zero;
		_targetPos = Vector3.zero;
		hit_inside_outside = false;
		z_dist = 0f;
		wait = 0f;

		ballVelocity = Vector3.zero;
		ball_position = Vector3.zero;
		reset_pos = Vector3.zero;
		BallTargetLocation = Vector3.zero;
		liveuserpos = Vector3.zero;
		liveopppos = Vector3.zero;

		firstcollide = 0;
		valid_pitch = false;
		pitchpos = Vector3.zero;
		pitchdistance = 0f;

		rotatecamera = false;
		dir = 1;
		slow = false;
		cameraslow = false;
		camera_slow_value = 0f;

		movecount = 0;
		prev_pos = Vector3.zero;
		next_pos = Vector3.zero;

		// The score, games and statistics of a match on this device are kept in GS's gameInfo.
		GS.Inst.gameInfo = new GameInfo();
	}

	/// <summary>
	/// One of the server's eight robot pictures, robot1.png to robot8.png.
	/// </summary>
	public static string GetRobotPicUrl() {
		return TennisConfig.Inst.S3URL + "robot" + Random.Range(1, 9) + ".png";
	}

	/// <summary>
	/// The label's text is passed on to AvatarScreen's name field, which can be saved back as the
	/// user's name, so a name is only trimmed (null gives an empty label), never shortened.
	/// </summary>
	public static string FilterTxt(string name) {
		return name == null ? string.Empty : name.Trim();
	}
}
