/*
 * Runs the match flow of a tennis scene. At start it shows the chosen player models, their
 * handedness and the scoreboard, using data held in GS. It then places both players for each
 * serve, runs the serve coroutine and settles each point: a possible winner swap after a net
 * touch, then a fault or point that is either sent over the socket or scored locally. After that
 * it plays gestures, removes spawned balls and runs a radial turn timer. State is shared mostly
 * through static Constant fields and the singletons GS, Scorecard, SwipeDetect, PlayerMovement and
 * TennisBall. Order: Awake hides models, Start runs ShowGameContent then Gameselection, and a
 * point ends through BeforeDestroyBall, CheckNetApproachWin, DestroyBall_Delay, DestroyBall and
 * destroyall_object, with Start_New_Set beginning the next point.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class Playingscript : MonoBehaviour {

	/// <summary>
	/// Singleton set in Awake; Start_New_Set also reads its own arrays through it.
	/// </summary>
	public static Playingscript Inst;
	public Transform _CurrentUser, _OppUser;
	public GameObject TennisBallPrefeb,PitchmarkPrefeb;
	public Transform Shot_slider;
	public Transform[] shot_Type;
	public BoxCollider NetCollider;
	//animator
	public Playerinfo[] _currentuser,_oppuser;
	public LineRenderer ballRenderdir;
	public GameObject SlowBalls;
	/// <summary>
	/// Set true by SetPlayerspositions; this class never clears it.
	/// </summary>
	internal bool user_re_pos;
	
    //radialtimer
    public GameObject TimerObj;
	public Image Filledimg1,Filledimg2;
	public Text time_txt,wait_txt;
	
	/// <summary>
	/// Filled by ResetRandomPosition and applied by SetPlayerspositions, directly offline or
	/// through Constant.liveuserpos/liveopppos in live games.
	/// </summary>
	Vector3 Current_User_Pos,Opp_User_Pos;
    /// <summary>
    /// Spawned pitch marks and rally balls, kept so Destroy_list_objects can remove them between
    /// points.
    /// </summary>
    List<GameObject> pitch_ball_list=new List<GameObject>(), tennis_ball_list = new List<GameObject>();
    internal List<GameObject> tmp_tennis_ball_list = new List<GameObject>();
    /// <summary>
    /// Result text chosen in DestroyBall_Delay, kept so DestroyBall, run later by Invoke, can pass
    /// it to scoreDisplay.
    /// </summary>
    string centertxt;
	/// <summary>
	/// _coroutine holds the running RadialProgress so StopTimer can stop it; out_coroutine holds
	/// the running CheckNetApproachWin, which uses it to stop itself.
	/// </summary>
	internal IEnumerator _coroutine,out_coroutine;
	// The point-end gestures StateEvent started, stopped when the next point starts.
	List<Coroutine> gestures = new List<Coroutine>();
	internal int collide_count;
	/// <summary>
	/// Checked by RadialProgress after each frame; showWait_Time clears it to end that loop.
	/// </summary>
	bool running;

	/// <summary>
	/// Hides both roots, both gender models per side, the shot slider and the timer;
	/// ShowGameContent re-enables only the selected model per side in Start.
	/// </summary>
	void Awake(){
		Inst = this;

		_CurrentUser.gameObject.SetActive (false);
		_OppUser.gameObject.SetActive (false);
		_currentuser [0]._animator.gameObject.SetActive(false);
		_currentuser [1]._animator.gameObject.SetActive(false);

		_oppuser[0]._animator.gameObject.SetActive(false);
		_oppuser[1]._animator.gameObject.SetActive (false);
		Shot_slider.localScale = Vector3.zero;
		TimerObj.SetActive (false);
	}
	/// <summary>
	/// Shows only shot_Type[x] by scaling every other entry to zero; x must be a valid index.
	/// </summary>
	internal void Define_Shot_Label(int x){
		for (int i = 0; i < shot_Type.Length; i++) {
			shot_Type [i].localScale = Vector3.zero;
		}
		shot_Type [x].localScale = Vector3.one;
	}
	/// <summary>
	/// A live rejoin goes straight to Play_Ready and skips both the circulating camera and
	/// Gameselection; every other path turns the rotating camera on and then calls Gameselection.
	/// </summary>
	void Start () {

		ShowGameContent ();
		if (Constant._isLive) {
			if(GS.Inst.isCanRejoin){
				Play_Ready();
				return;
			}
			BasicStuff.SetCamera ("CirculateCam");
			Constant.rotatecamera = true;

		}else {
			BasicStuff.SetCamera ("CirculateCam");
			Constant.rotatecamera = true;
		}
		Gameselection ();

	}
	internal void Circulate_Cam_Off(){
		Constant.rotatecamera = false;
		BasicStuff.SetCamera ("MainCamera");
		HUDManager.Inst.PauseBtnRect.gameObject.SetActive (true);
	}
	/// <summary>
	/// First two offline matches (offlineMatch 0 or 1) give easy. After that, two or more losses
	/// give easy and reset the loss counter; otherwise two or more wins give hard and reset the win
	/// counter; otherwise medium. Example: offlineMatch 3, losses 1, wins 2 gives hard and sets
	/// wins to 0. Losses are checked first, so with both counters at 2 the result is easy and the
	/// win counter is kept.
	/// </summary>
	SmartLevel FetchRobotSmartLevel(){
		SmartLevel _result = SmartLevel.hard_level;
		if(Constant.offlineMatch<2){
			_result = SmartLevel.easy_level;
		}else{
			if(Constant.offlineLossCount>=2){
				_result = SmartLevel.easy_level;
				Constant.offlineLossCount=0;
			}else if(Constant.offlineWinCount>=2){
				_result = SmartLevel.hard_level;
				Constant.offlineWinCount=0;
			}else{
				_result = SmartLevel.medium_level;
			}
		}
		return _result;
	}
	//first time gameshow username and other details 
	void ShowGameContent(){

		// These gender values become array indices into _currentuser and _oppuser, so they must be
		// 0 or 1.
		Constant._usergender = (int)(GS.Inst.userInfo.Gender);
		Constant._oppgender = (int)(GS.Inst.OppInfo.Gender);
		GS.Inst.gameInfo.Username = GS.Inst.userInfo.Name;
		GS.Inst.gameInfo.UserPPUrl = GS.Inst.userInfo.PicUrl;

		GS.Inst.gameInfo.Oppname = GS.Inst.OppInfo.Name;
		GS.Inst.gameInfo.OppPPUrl = GS.Inst.OppInfo.PicUrl;
		// The user is set to hard. The opponent level is taken from win probability, then replaced
		// by the robot level in offline non-help games, then by the tournament round number in
		// tournaments.
		GS.Inst.userInfo.smartness = SmartLevel.hard_level;
		GS.Inst.OppInfo.smartness = Set_Smart_Level (GS.Inst.OppInfo.overView.WinProb);
		if (!Constant._isLive && !GS.Inst._isHelp) {
			GS.Inst.OppInfo.smartness = FetchRobotSmartLevel ();
		}
		if(GS.Inst.isTournament){
			GS.Inst.OppInfo.smartness = (SmartLevel)GS.Inst.TournamentRoundNumber;
		}
		_CurrentUser.gameObject.SetActive (true);
		_OppUser.gameObject.SetActive (true);
		_currentuser [Constant._usergender]._animator.gameObject.SetActive (true);
		_oppuser[Constant._oppgender]._animator.gameObject.SetActive (true);

		// "Side" takes the numeric handedness value and "Flip" is set for lefties; the matching
		// racket is enabled below.
		_currentuser[Constant._usergender]._animator.SetFloat ("Side", (int)GS.Inst.userInfo.Side);
		_oppuser[Constant._oppgender]._animator.SetFloat ("Side", (int)GS.Inst.OppInfo.Side);
		_currentuser[Constant._usergender]._animator.SetBool ("Flip", GS.Inst.userInfo.Side == MySide.Lefty ); 
		_oppuser[Constant._oppgender]._animator.SetBool ("Flip", GS.Inst.OppInfo.Side == MySide.Lefty);
		if (GS.Inst.userInfo.Side == MySide.Lefty)
			_currentuser[Constant._usergender].LeftRacket.SetActive (true);	
		else
			_currentuser[Constant._usergender].RightRacket.SetActive (true);
		if (GS.Inst.OppInfo.Side == MySide.Lefty)
			_oppuser[Constant._oppgender].LeftRacket.SetActive(true);
		else
			_oppuser[Constant._oppgender].RightRacket.SetActive (true);
		_currentuser[Constant._usergender]._ball.SetActive (false);
		_oppuser [Constant._oppgender]._ball.SetActive (false);
		Scorecard.Inst.UserName.text = "You";
		Scorecard.Inst.OppName.text = GS.Inst.gameInfo.Oppname;
		Scorecard.Inst._userProfile.LoadIMG(GS.Inst.userInfo.PicUrl, false);
		Scorecard.Inst._oppProfile.LoadIMG(GS.Inst.OppInfo.PicUrl, false);
			// Live games load each player's flag URL; offline games load one bundled path for
			// both, with the second argument true.
			if (Constant._isLive) {
				Scorecard.Inst.userflag.LoadIMG (GS.Inst.userInfo.Country_flag, false);
				Scorecard.Inst.oppflag.LoadIMG (GS.Inst.OppInfo.Country_flag, false);
			} else {
				Scorecard.Inst.userflag.LoadIMG ("images/flag/in.png", true);
				Scorecard.Inst.oppflag.LoadIMG ("images/flag/in.png", true);
			}

		Scorecard.Inst.Show_Score_Point ("FAULT");
		Constant.time_start_stop = false;
	}
	/// <summary>
	/// An empty string gives a random 1 to 3 (the int Random.Range excludes its maximum). In live
	/// games the value is parsed and truncated: 80 and above gives 3, 40 to 79 gives 2, and below
	/// 40 gives 1. For example "65.5" becomes 65, which gives 2. Offline, a non-empty string also
	/// gives a random 1 to 3. float.Parse throws on non-numeric text.
	/// </summary>
	SmartLevel Set_Smart_Level(string probability){
		if (probability != string.Empty) {
			int val = 1;
			if (Constant._isLive) {
				val = (int)(float.Parse (probability));
				if (val >= 80) {
					val = 3;
				} else if (val >= 60) {
					val = 2;
				} else if (val >= 40) {
					val = 2;
				} else if (val >= 20) {
					val = 1;
				} else {
					val = 1;
				}
			} else {
				val = Random.Range (1, 4);
			}
			return (SmartLevel)val;
		}else{
			return (SmartLevel)Random.Range (1,4);
		}
	}
	//Game selection
	public void Gameselection(){
		// Maps live games to case 1 and offline games to case 2.
		int i=0;
		if (Constant._isLive) {
			i = 1;
		} else {
			i = 2;
		}
		switch (i) {
		case 1:
			Filledimg1.fillAmount = 0;
			Filledimg2.fillAmount = 0;
			// In live games only the first server or a robot match schedules BroadcastPositions
			// after 3 seconds; otherwise nothing further is started here.
			if (Constant.First_Service || Constant.is_Robot) {
				Invoke ("BroadcastPositions", 3f);
			}
			break;
		case 2:
			Constant.time_start_stop = true;
			if (GS.Inst._isHelp)
				Scorecard.Inst._score_board.localScale = Vector3.zero;
			else{
				// Only non-help offline games count toward offlineMatch, which
				// FetchRobotSmartLevel read earlier in ShowGameContent; help mode also hides the
				// scoreboard.
				Constant.offlineMatch++;
				Scorecard.Inst._score_board.localScale = Vector3.one;
			}
			Scorecard.Inst._bottomscore.gameObject.SetActive (false);
			Constant.First_Service = GS.Inst.curInningInfo.isMyService;
			GS.Inst.gameInfo.Gameset = GS.Inst.curInningInfo.targetSets;
			// Random.Range(1,5) returns 1 to 4, so three of four values give true.
			// ResetRandomPosition uses this value to pick sides, and Play_Ready then recomputes it
			// from the server's x position.
			Constant.Serviceside = Random.Range (1, 5) >= 2 ? true : false;
			ResetRandomPosition ();
			SetPlayerspositions(Current_User_Pos,Opp_User_Pos);
			Play_Ready ();
			// Invoke by method name, so renaming _gameStartWithServe would silently stop the serve
			// from starting.
			Invoke ("_gameStartWithServe", 2f);
			break;
		}
	}
	/// <summary>
	/// Stores fresh positions in Constant.liveuserpos and Constant.liveopppos, sends them unless
	/// the opponent is a robot, then readies and serves at once.
	/// </summary>
	void BroadcastPositions(){
		ResetRandomPosition ();
		Constant.liveuserpos = Current_User_Pos;
		Constant.liveopppos = Opp_User_Pos;
		SetPlayerspositions (Constant.liveuserpos, Constant.liveopppos);
		if (!Constant.is_Robot) {

			SocketSenderReceiver.Updateplayerposition (new JSONObject ());
		}
		Play_Ready ();
		_gameStartWithServe ();
	}
	internal void Play_Ready(){
		HUDManager.Inst.PauseBtnRect.gameObject.SetActive (true);
		BasicStuff.SetCamera ("MainCamera");
		// Serviceside becomes true when the server stands at positive x; for example a server at x
		// 0.5 gives true, which matches how ResetRandomPosition picks a positive x for that side.
		Constant.Serviceside = !Constant.First_Service ? (_OppUser.position.x > 0f) : (_CurrentUser.position.x > 0f);
		Constant.Swipe_detect = false;
		Constant.rotatecamera = false;
		// Turn and Hit both start with whoever serves.
		Constant.Turn = Constant.First_Service;
		Constant.Hit = Constant.First_Service;
	}
    internal void UpdateServiceTag(){
		Scorecard.Inst.Userserve.gameObject.SetActive(Constant.First_Service);
		Scorecard.Inst.Oppserve.gameObject.SetActive(!Constant.First_Service);
    }
	internal void _gameStartWithServe(){
		PlayerReset ();

		StartCoroutine(_gameStart());
	}
	/// <summary>
	/// Serve coroutine: it resets flags and animators and gives the ball to the server. When the
	/// user serves, it waits until FirstServe reaches 1. When the opponent serves, the wait depends
	/// on the mode: 3 to 8 s and an "FT" request for live robots, 1 to 1.2 s for live humans, until
	/// movecount exceeds 1 in help mode, and 2 to 5 s otherwise offline. After that the receiver
	/// switches to "Rcvserve". Realtime waits ignore Time.timeScale.
	/// </summary>
	internal IEnumerator _gameStart(){

		// Gestures are stopped first so a pending waitingEventTrigger cannot overwrite the
		// animator reset below.
		gestures.ForEach (StopCoroutine); gestures.Clear ();
		SoundManager.Inst.StopBG();
		Constant.FirstServe = 0;
		Constant.First_Hit = true;
		Constant._able_to_hit = true;
		Time.timeScale = 1;
		Constant.Swipe_detect = false;
		Constant.user_translate_duration = true;
		Constant.user_routine_running =Constant.opp_routine_running = false;
		ResetPlayerAnimator (true, true);
		Constant.is_userServeRun = Constant.First_Service;
		Constant.Turn = Constant.First_Service;
		Constant.Hit = Constant.First_Service;
		ResetPlayer ();
		if (Constant.First_Service) {
			_currentuser[Constant._usergender]._ball.SetActive (true);
			_currentuser[Constant._usergender]._animator.SetBool ("Serve", true);
			// Polls each frame; FirstServe is zeroed above and must be raised elsewhere, or the
			// user's serve pose stays on.
			while (Constant.FirstServe < 1) 
				yield return null;
			_currentuser[Constant._usergender]._animator.SetBool ("Serve", false);
			_oppuser[Constant._oppgender]._animator.SetBool ("Rcvserve", true);
		} else {
			_oppuser [Constant._oppgender]._ball.SetActive (true);
			_oppuser[Constant._oppgender]._animator.SetBool ("Serve", true);
			if (Constant._isLive) {
				if (Constant.is_Robot) {
					yield return new WaitForSecondsRealtime (UnityEngine.Random.Range (3f, 8f));
					SocketSenderReceiver.SentCustomRequest ("FT", GS.Inst.gameInfo.Oppid, GS.Inst.gameInfo.Userid, new JSONObject ());
					Constant.first_serve_success = true;
				} else {
					yield return new WaitForSecondsRealtime (Random.Range (1f, 1.2f));
				}
			} else {
				if (GS.Inst._isHelp) {
					// movecount is zeroed in ResetRandomPosition; this branch does the receive
					// switch itself and then yields break, skipping the shared lines below.
					while (Constant.movecount <= 1)
						yield return null;
					_oppuser [Constant._oppgender]._animator.SetBool ("Serve", false);
					_currentuser[Constant._usergender]._animator.SetBool ("Rcvserve", true);
					yield break;
				} else {
					yield return new WaitForSecondsRealtime (Random.Range (2f, 5f));
				}
			}
			_oppuser [Constant._oppgender]._animator.SetBool ("Serve", false);
			_currentuser[Constant._usergender]._animator.SetBool ("Rcvserve", true);
		}
	}


	/// <summary>
	/// Ends a point. After a net touch it waits for the first pitch record plus 0.5 s. If net_touch
	/// was cleared meanwhile, it stops itself and awards nothing. Otherwise who_out is flipped
	/// depending on where the first pitch landed. Inside the singles sidelines, a true who_out
	/// flips when z is beyond the net line and a false one flips when z is before it; outside the
	/// sidelines the tests are reversed. Example: who_out false, pitch inside the sidelines and
	/// before the net line, so who_out becomes true. A false who_out means the user won the point.
	/// </summary>
	internal IEnumerator CheckNetApproachWin(string str){
		
		if (TennisBall.Inst.net_touch) {
			while (TennisBall.Inst.ball_pitch_list.Count < 1)
				yield return null;
			yield return new WaitForSecondsRealtime (.5f);
			if (!TennisBall.Inst.net_touch) {
				// Stops this same coroutine through its stored reference; the yield break ends it
				// in any case.
				StopCoroutine (out_coroutine);
				yield break;
			}
			bool win_swap=false;
			if(TennisBall.Inst.ball_pitch_list.Count>=1){
				Vector3 list_Point = TennisBall.Inst.ball_pitch_list [0];
				if (list_Point.x >= CourtBoundary.x_LeftSinglesideline && list_Point.x <= CourtBoundary.x_RightSinglesideline) {
					if(Constant.who_out){
						if (list_Point.z > CourtBoundary.z_NetPostline) {
							win_swap = true;
						}
					}else{
						if (list_Point.z < CourtBoundary.z_NetPostline) {
							win_swap = true;
						}
					}
				} else {
					if (Constant.who_out) {
						if (list_Point.z < CourtBoundary.z_NetPostline) {
							win_swap = true;
						}
					} else {
						if (list_Point.z > CourtBoundary.z_NetPostline) {
							win_swap = true;
						}
					}
				}
			}
			if(win_swap)
				Constant.who_out = !Constant.who_out;
		}
		
		if (Constant._isLive) {
			Constant.time_start_stop = false;
		}
		Constant._destroyball = true;
		Constant.user_translate_duration = false;
		ResetPlayerAnimator (false, true);
		ballRenderdir.enabled = false;
		Time.timeScale = 1;
		Debug.Log ("<color=green>BALL DESTROY </color>" + str + " <color=red>SERVICE COUNT : </color>" + Constant.ServiceCount + " <color=orange>TURN : </color>" +Constant.Turn);
		Debug.Log ("<color=blue> " +  (!Constant.who_out ?"You": GS.Inst.gameInfo.Oppname) + " GOT POINT</color>");
		PlayerReset ();
		// An ace replaces the reason text before it is sent or shown.
		if (Constant.Ace_Check) {
			str = "ACE";
		}
		if (Constant._isLive) {

			// ServiceCount 1 marks a first fault, sent as "FAULT". Any other count broadcasts the
			// point with the winner id first and the loser id second, turning "FAULT" into "DOUBLE
			// FAULT".
			if (Constant.ServiceCount != 1) {
				Time.timeScale = 1;
				SocketSenderReceiver.BroadcastOut (!Constant.who_out?GS.Inst.gameInfo.Userid:GS.Inst.gameInfo.Oppid,!Constant.who_out?GS.Inst.gameInfo.Oppid : GS.Inst.gameInfo.Userid, !str.Equals("FAULT")?str:"DOUBLE FAULT",TennisBall.Inst.net_touch);
			} else {
				SocketSenderReceiver.sent_Data ("FAULT", !Constant.who_out?GS.Inst.gameInfo.Userid:GS.Inst.gameInfo.Oppid, !Constant.who_out?GS.Inst.gameInfo.Oppid : GS.Inst.gameInfo.Userid, new JSONObject ());
			}

		} else {
			PlayGestureAnimation ();
		}
		// Offline, every outcome is cleaned up here; in live games only a first fault is.
		if (!Constant._isLive) {
			if (Constant.ServiceCount == 1)
				DestroyBall_Delay ("FAULT", .2f);
			else
				DestroyBall_Delay (!str.Equals("FAULT")?str:"DOUBLE FAULT", .2f);
		} else {
			if(Constant.ServiceCount==1)
				DestroyBall_Delay (str, .2f);
		}
	}

	/// <summary>
	/// Zeroes every blend parameter, clears the pose bools and plays "Ideal". Whichever animator is
	/// passed, it also resets both roots to facing 0 for the user and 180 degrees for the opponent.
	/// </summary>
	private void ResetAnimator(Animator anim)
	{
		anim.enabled = true;
		anim.SetFloat ("Speed", 0f);
		anim.SetFloat ("Direction", 0f);
		anim.SetFloat ("Run", 0f);
		anim.SetFloat ("Dir_Run", 0f);
		anim.SetFloat ("Set", 0f);
		anim.SetFloat ("Walk", 0);
		anim.SetFloat ("turn", 0f);
		anim.SetInteger ("Result", 0);
		anim.SetBool ("Serve", false);
		anim.SetBool ("Rcvserve", false);
		anim.SetBool ("move", false);
		anim.Play ("Ideal");
		anim.updateMode=AnimatorUpdateMode.AnimatePhysics;
		_CurrentUser.localEulerAngles = Vector3.zero;
		_OppUser.localEulerAngles = new Vector3 (0, 180, 0);
	}
	internal void ResetPlayer(){
		_CurrentUser.localEulerAngles = Vector3.zero;
		_OppUser.localEulerAngles = new Vector3 (0, 180, 0);
	}
	/// <summary>
	/// (false,true) resets only the user and (false,false) only the opponent; with isBoth true,
	/// both are reset and the second branch then resets one of them again.
	/// </summary>
	internal void ResetPlayerAnimator(bool isBoth, bool isUser)
	{
		if (isBoth) {
			ResetAnimator (_currentuser [Constant._usergender]._animator);
			ResetAnimator (_oppuser [Constant._oppgender]._animator);
		}
		if (isUser) {
			ResetAnimator (_currentuser [Constant._usergender]._animator);
		} else {
			ResetAnimator (_oppuser [Constant._oppgender]._animator);
		}

	}
	/// <summary>
	/// Entry point for ending a point: ball following stops and the coroutine is stored so it can
	/// stop itself.
	/// </summary>
	internal void BeforeDestroyBall(string str){
		PlayerMovement.Inst.follow_ball = false;
		out_coroutine = CheckNetApproachWin (str);
		StartCoroutine (out_coroutine);
	}
	/// <summary>
	/// Clip ids come from the point winner's score through BasicStuff.GetClipId. Outside a first
	/// fault, the winner gets result 1 and the loser result 2. On a first fault, the user gets 1
	/// and the opponent 2 with Id 0, which leaves both animators disabled once waitingEventTrigger
	/// finishes.
	/// </summary>
	void PlayGestureAnimation(){
		float Id1 = BasicStuff.GetClipId (!Constant.who_out?GS.Inst.gameInfo.UserScore : GS.Inst.gameInfo.OppScore);
		float Id2 = BasicStuff.GetClipId (!Constant.who_out?GS.Inst.gameInfo.UserScore : GS.Inst.gameInfo.OppScore);
		if (Constant.ServiceCount != 1) {
			StateEvent(!Constant.who_out,1, Id1);
			StateEvent(Constant.who_out,2, Id2);
		} else {
			StateEvent (true, 1, 0);
			StateEvent (false, 2, 0);
		}
	}
	/// <summary>
	/// Refreshes the serve tags, marks the ball as gone, clears the hit and move target, stops any
	/// running translate routine and resets both animators.
	/// </summary>
	internal void PlayerReset(){
		UpdateServiceTag ();
       	Constant._destroyball =true; PlayerMovement.Inst.HitShot = false;Time.timeScale = 1;
		PlayerMovement.Inst._movetransform = null;
		if (Constant.user_routine_running) {
			SwipeDetect.Inst.StopTranslateAnimate (true);
		}
        if (Constant.opp_routine_running) {
            SwipeDetect.Inst.StopTranslateAnimate(false);
        }
		ResetPlayerAnimator (true,true);
	}
	/// <summary>
	/// Any result other than "FAULT" starts background track 2 on game point, or 1 otherwise. The
	/// method then clears hit state, hides held balls, keeps the text and runs DestroyBall after
	/// the given time. Invoke uses scaled time, and timeScale was set to 1 earlier.
	/// </summary>
	internal void DestroyBall_Delay(string str,float time){
		if (!str.Equals ("FAULT")) {
			if (GS.Inst._Gamepoint) {
				SoundManager.Inst.PlayBG (2);
			} else {
				SoundManager.Inst.PlayBG (1);
			}

		}
		if (Constant._isLive) {
			Constant.time_start_stop = false;
		}
		SwipeDetect.Inst._running = false;
		Constant._destroyball = true;
		if (Constant.user_routine_running) {
			SwipeDetect.Inst.StopTranslateAnimate (true);
		}
		if (Constant.opp_routine_running) {
			SwipeDetect.Inst.StopTranslateAnimate (false);
		}
		_currentuser[Constant._usergender]._ball.SetActive (false);
		_oppuser[Constant._oppgender]._ball.SetActive (false);
		centertxt = str;
		ballRenderdir.enabled = false;
		Constant.user_translate_duration = false;
		Constant.firstcollide = 0;
		Constant._shotType=0;
		Constant.latehit=false;
		Constant.Getdataornot = false;
		Constant._able_to_hit = false;

		Invoke ("DestroyBall", time);
	}
	/// <summary>
	/// Offline, the service side flips after anything but a first fault. For those results the
	/// point is scored offline or gets a sound in live games, and ServiceCount returns to 0. A
	/// first fault keeps its count and plays sound 8 or 9 instead.
	/// </summary>
	void DestroyBall(){
		Constant.first_serve_success = false;
		if (Constant.ServiceCount != 1 && !Constant._isLive ) {
			Constant.Serviceside = !Constant.Serviceside;
		}
		Invoke ("destroyall_object", .2f);
		SwipeDetect.Inst.dragging = false;

		if (Constant.ServiceCount != 1) {
			if (!Constant._isLive) {
				Scorecard.Inst.ScoreCalculation ();
			}else{

				SoundManager.Inst.PlaySFX (BasicStuff.FetchClipIndex());
			}
			Constant.ServiceCount = 0;
		} else {
			SoundManager.Inst.PlaySFX (Random.Range (8,10));
		}
		GS.Inst._Gamepoint = false;
		Scorecard.Inst.scoreDisplay(centertxt);
	}
	/// <summary>
	/// Runs 0.2 s after DestroyBall and removes every tracked pitch mark and ball.
	/// </summary>
	void destroyall_object(){
		Destroy_list_objects (pitch_ball_list);
		Destroy_list_objects (tennis_ball_list);
		Destroy_list_objects (tmp_tennis_ball_list);
		PlayerMovement.Inst._movetransform = null;
	}
	/// <summary>
	/// Hides both held balls, ends the serve poses, switches both players to "move" and spawns the
	/// rally ball, tracking it for cleanup; _destroyball false marks the rally as live.
	/// </summary>
	internal void instantiateTennisBallAtPosition(Vector3 position)
	{
		if (_currentuser [Constant._usergender]._ball.activeSelf) {
			_currentuser [Constant._usergender]._ball.SetActive (false);
		}
		if (_oppuser [Constant._oppgender]._ball.activeSelf) {
			_oppuser [Constant._oppgender]._ball.SetActive (false);
		}
		_currentuser [Constant._usergender]._animator.SetBool ("Serve", false);
		_oppuser [Constant._oppgender]._animator.SetBool ("Serve", false);
		_currentuser [Constant._usergender]._animator.SetBool ("Rcvserve", false);
		_oppuser [Constant._oppgender]._animator.SetBool ("Rcvserve", false);
		_currentuser [Constant._usergender]._animator.SetBool ("move", true);
		_oppuser [Constant._oppgender]._animator.SetBool ("move", true);
		GameObject ballprefeb = Instantiate (TennisBallPrefeb, position, Quaternion.identity);
		tennis_ball_list.Add (ballprefeb);

		Constant._destroyball = false;
		PlayerMovement.Inst.HitShot = false;
	}
	/// <summary>
	/// In live games against a human, the reset is skipped while the opponent still holds the ball.
	/// Live games: the first server places both players, sends the positions and serves; robot
	/// matches place both players locally; a live receiver facing a human starts nothing here.
	/// Offline games place both players and serve.
	/// </summary>
	internal void Start_New_Set(){
		if ((!Constant.is_Robot)&&Constant._isLive) {
			if (!(Inst._oppuser [Constant._oppgender]._ball.activeSelf)) {
				PlayerReset ();
			}
		} else {
			PlayerReset ();
		}
		Shot_slider.localScale = Vector3.zero;
		SwipeDetect.Inst.dragging = false;
		PlayerMovement.Inst._movetransform = null;
		ResetRandomPosition ();
		PlayerMovement.Inst.follow_ball = true;
		if (Constant._isLive) {
			if (Constant.First_Service) {
				Constant.liveuserpos = Current_User_Pos;
				Constant.liveopppos = Opp_User_Pos;
				SetPlayerspositions (Constant.liveuserpos, Constant.liveopppos);
				SocketSenderReceiver.Updateplayerposition (new JSONObject());
				_gameStartWithServe ();
			} else {
				if (Constant.is_Robot) {
					Constant.liveuserpos = Current_User_Pos;
					Constant.liveopppos = Opp_User_Pos;
					SetPlayerspositions (Constant.liveuserpos, Constant.liveopppos);
					_gameStartWithServe ();
				}
			}
		} else {
			SetPlayerspositions (Current_User_Pos, Opp_User_Pos);
			_gameStartWithServe ();
		}
	}
	/// <summary>
	/// The server stands 0.3 to 0.7 from centre, at positive x when Serviceside is true and
	/// negative x otherwise. The receiver gets a random x between one unit in from the centerline
	/// and one unit in from the opposite singles sideline. Both stand 0.45 behind their own
	/// baselines. Turnid is 1 when Serviceside and First_Service agree, and 0 when they differ.
	/// </summary>
	internal void ResetRandomPosition(){
		int Help_move_val = 0;
		Constant.movecount = 0;
		Constant.user_translate_duration = false;
		if (Constant.Serviceside) {
			if (Constant.First_Service) {
				GS.Inst.Turnid = 1;
				Current_User_Pos = new Vector3 (Random.Range (0.3f, 0.7f), CourtBoundary.y_pos, CourtBoundary.z_UserBaseline - .45f);
				Opp_User_Pos = new Vector3(Random.Range(CourtBoundary.x_Centerline-1f,CourtBoundary.x_LeftSinglesideline+1f), CourtBoundary.y_pos, CourtBoundary.z_OppBaseline + .45f);
			} else {
				GS.Inst.Turnid = 0;
				Opp_User_Pos = new Vector3 (Random.Range (0.3f, .7f), CourtBoundary.y_pos, CourtBoundary.z_OppBaseline + .45f);
				Current_User_Pos = new Vector3 (Random.Range(CourtBoundary.x_Centerline-1f,CourtBoundary.x_LeftSinglesideline+1f), CourtBoundary.y_pos, CourtBoundary.z_UserBaseline - .45f);
			}
		} else {
			Help_move_val = 2;
			if (Constant.First_Service) {
				GS.Inst.Turnid = 0;
				Current_User_Pos = new Vector3 (Random.Range(-0.3f, -.7f), CourtBoundary.y_pos, CourtBoundary.z_UserBaseline - .45f);
				Opp_User_Pos = new Vector3 (Random.Range(CourtBoundary.x_Centerline+1f ,CourtBoundary.x_RightSinglesideline-1f), CourtBoundary.y_pos, CourtBoundary.z_OppBaseline + .45f);
			} else {
				GS.Inst.Turnid = 1;
				Opp_User_Pos = new Vector3 (Random.Range(-0.3f, -.7f), CourtBoundary.y_pos, CourtBoundary.z_OppBaseline + .45f);
				Current_User_Pos = new Vector3 (Random.Range(CourtBoundary.x_Centerline+1f ,CourtBoundary.x_RightSinglesideline-1f), CourtBoundary.y_pos, CourtBoundary.z_UserBaseline - .45f);
			}
		}

		if (GS.Inst._isHelp) {
			SwipeDetect.Inst.Show_Hide_groundfocus (4);
			Vector3 temp_help_player_pos;
			Vector3 help_txt_pos = SwipeDetect.Inst.help_txt_popup.localPosition;
			Constant.time_start_stop = true;
			Constant.Help_Season_length++;
			// Mirrors the help popup to the side of centre where the user stands.
			help_txt_pos.x = Mathf.Abs (help_txt_pos.x) * (Current_User_Pos.x > 0f ? 1f : -1f);
			SwipeDetect.Inst.help_txt_popup.localPosition = help_txt_pos;
			if (Constant.First_Service) {
				temp_help_player_pos = Current_User_Pos;
				// A serving user's help target is x 2 or -2. A receiving user's target is x -0.5
				// or 0.5 at z -5.8, and its start point is that x times -2 at z -6.8. For example,
				// Serviceside true gives a target x of -0.5 and a start x of 1.0.
				temp_help_player_pos.x = Constant.Serviceside ? 2f : -2f;
				Constant.prev_pos = Current_User_Pos; 
				Constant.next_pos = temp_help_player_pos;
				SwipeDetect.Inst.help_txt_popup.gameObject.SetActive (true);
				StartCoroutine (SwipeDetect.Inst.Setup_hand (Help_move_val, "Touch any where in the highlighted area to update service start position."));
			} else {
				temp_help_player_pos = Current_User_Pos;
				temp_help_player_pos.x = Constant.Serviceside ? -.5f : .5f;
				temp_help_player_pos.z = -5.8f;
				Constant.next_pos = temp_help_player_pos;
				temp_help_player_pos = Constant.next_pos;
				temp_help_player_pos.z = -6.8f;
				temp_help_player_pos.x = temp_help_player_pos.x * -2f;
				Constant.prev_pos = temp_help_player_pos;
				StartCoroutine (SwipeDetect.Inst.Setup_hand (4, "Touch any where in the highlighted area to update your position."));
			}
		}
	}
	//Trigger clip
	internal void Anim_ClipTrigger(Animator anim){
		string Animationclip = Constant.anim_clip_name;
		anim.enabled = true;
		if (anim.GetFloat ("Speed") >= 0)
			BasicStuff.PlayerMoveAnimation (anim, -1, -1, -1);
		if (anim.GetFloat ("Side") == 1) {
			string suffix = Animationclip.Substring (Animationclip.Length - 1);
			Animationclip = ((Animationclip [0] == 'F') ? ("Backhand" + suffix) : ("Forehand" + suffix));
		}
		anim.SetTrigger (Animationclip);
	}
	/// <summary>
	/// Clears the pose bools and checks the player's x against ±2, with the direction chosen by
	/// Turnid; the opponent never counts as valid when the user served. After 0.5 s realtime it
	/// sets "turn" to Turnid for a valid opponent or 2 otherwise, and "Walk" to a random 1 or 2 for
	/// a valid opponent or 0 otherwise. It then switches to unscaled time and disables the animator
	/// when Id is 0.
	/// </summary>
	IEnumerator waitingEventTrigger(bool isUser,int resultId,float Id){
		Animator anim = isUser ? _currentuser [Constant._usergender]._animator : _oppuser [Constant._oppgender]._animator;
		if (anim.GetFloat ("Speed") >= 0)
			BasicStuff.PlayerMoveAnimation (anim, -1, -1, -1);
		anim.SetBool ("Rcvserve", false);
		anim.SetBool ("move", false);
		anim.SetBool ("Serve", false);
		bool isValidPos;

		if (isUser) {
			isValidPos = GS.Inst.Turnid == 0 ? (_CurrentUser.position.x < 2f) : (_CurrentUser.position.x > -2f);
		} else {
			isValidPos = (GS.Inst.Turnid == 0 ? (_OppUser.position.x > -2f) : (_OppUser.position.x < 2f)) && !Constant.First_Service;
		}
		yield return new WaitForSecondsRealtime (.5f);
		anim.SetFloat ("turn", !isUser ? (isValidPos?GS.Inst.Turnid:2) : 2);
		anim.SetFloat ("Set", Id);
		anim.SetInteger ("Result", resultId);
		anim.SetFloat ("Walk", (!isUser ? (isValidPos ? UnityEngine.Random.Range (1, 3) : 0) : 0));
		anim.updateMode=AnimatorUpdateMode.UnscaledTime;
		anim.enabled = Id != 0f;
	}
	internal void StateEvent(bool isUser,int resultId,float Id)
	{
		// The handle is kept so _gameStart can stop the gesture when the next point begins.
		gestures.Add (StartCoroutine (waitingEventTrigger(isUser,resultId,Id)));
	}
	internal void SetPlayerspositions(Vector3 user,Vector3 opp){
		// Resetting the animators also resets both roots' rotations before the new positions are
		// applied.
		HUDManager.Inst.FlipPlayerPositionView ();
		ResetPlayerAnimator (true, true);
		if (Constant._isLive && !Scorecard.Inst._first_lbl) {
			Scorecard.Inst.ServingTxt ();
		}
		_CurrentUser.position = user; _OppUser.position = opp;user_re_pos = true;
	}
	/// <summary>
	/// The ring is white for the user and yellow for the opponent. showWait_Time clears running
	/// before RadialProgress sets it again, so this call order matters.
	/// </summary>
	internal void StartTimerFillImg(float time,bool user){
		TimerObj.SetActive (true);
		showWait_Time(false);
		Filledimg1.fillAmount = 0;Filledimg2.fillAmount = 0;
		 Filledimg2.color =user ?Color.white: Color.yellow;
		_coroutine = RadialProgress (time);
		StartCoroutine(_coroutine);
	}
	internal void StopTimer(){
		if (_coroutine != null)
			StopCoroutine (_coroutine);
		_coroutine = null;
		showWait_Time (true);
		TimerObj.SetActive(false);
	}
	/// <summary>
	/// Fill falls from 1 to 0 at 1/time per second of scaled time. The text shows the seconds left
	/// as i/rate; for example time 10 with i 0.5 shows "05". Once less than 10% of the time
	/// remains, time_start_stop is cleared.
	/// </summary>
	private  IEnumerator RadialProgress(float time){
		float rate = 1f / time;
		float i = 1;
		running = true;
		while (i > 0) {
			i -= Time.deltaTime * rate;
			Filledimg1.fillAmount = i;Filledimg2.fillAmount = i;
			time_txt.text = (i / rate).ToString ("00");
			if (i < .1f)
				Constant.time_start_stop = false;
			yield return null;
			if (!running)
				break;
		}
	}
	internal void showWait_Time(bool show){
		if (running) {
			running = false;
		}
		Filledimg1.fillAmount = 0;Filledimg2.fillAmount = 0;
		wait_txt.gameObject.SetActive (show);
		time_txt.gameObject.SetActive (!show);
	}
    /// <summary>
    /// Spawns a mark, waits 0.5 s realtime, then removes every pitch mark in the list, not only
    /// this one.
    /// </summary>
    public IEnumerator Add_Remove_Pitch_Mark(Vector3 pitch_position){

        GameObject Pitchprefeb = Instantiate(PitchmarkPrefeb,
                        pitch_position, Quaternion.identity);
        pitch_ball_list.Add(Pitchprefeb);
        yield return new WaitForSecondsRealtime(.5f);
        Destroy_list_objects(pitch_ball_list);
    }
    /// <summary>
    /// Destroy removes objects at the end of the frame, while the list itself is emptied at once.
    /// </summary>
    internal void Destroy_list_objects(List<GameObject> _list){
        foreach (GameObject item in _list)
        {
            Destroy(item);
        }
        _list.Clear();
    }
}
