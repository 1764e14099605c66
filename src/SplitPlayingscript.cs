/*
 * Runs a tennis match scene: it shows the two player models, places them for each serve, waits for
 * the serve swipe, then judges, scores and announces each point and clears the court for the next
 * one. Start calls ShowGameContent and then InitGame, which positions the players and runs the
 * StartGame coroutine; that coroutine hands off to StartServe once the first serve has been
 * swiped. When a point ends, BeforeDestroyBall starts CheckNetApproachWin, which may flip
 * Constant.who_out and plays gestures, then DestroyBall_Delay, DestroyBall (scoring through
 * ScoreCalculation) and destroyall_object run one after another through timed Invoke calls. State
 * is shared through the static Constant and GS.Inst fields, and other scripts learn of changes
 * through the static events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SplitPlayingscript : MonoBehaviour
{
    /// <summary>
    /// Set in Awake so other scripts can reach the scene instance; a later Awake on another
    /// instance would replace it.
    /// </summary>
    public static SplitPlayingscript Inst;
    public GameObject TennisBallPrefeb;
    public GameObject PitchmarkPrefeb;

    public BoxCollider NetCollider;

    public Transform _CurrentUser, _OppUser, userSP, OppSP;
    /// <summary>
    /// One Playerinfo per gender, indexed by Constant._usergender and Constant._oppgender; Awake
    /// reads indexes 0 and 1, so each array needs at least two entries.
    /// </summary>
    public Playerinfo[] _currentuser, _oppuser;

    [SerializeField] Transform LeftCamObj, RightCamObj;
    Vector3 Current_User_Pos, Opp_User_Pos;
    /// <summary>
    /// Spawned pitch marks and rally balls, kept so they can all be destroyed at once by
    /// destroyall_object and Add_Remove_Pitch_Mark.
    /// </summary>
    List<GameObject> pitch_ball_list = new List<GameObject>(), tennis_ball_list = new List<GameObject>();
    public LineRenderer ballRenderdir, Hit_line;
    string centertxt;

    /// <summary>
    /// /////////////////////// INT, ENUMERATOR
    /// </summary>
    internal IEnumerator _coroutine, out_coroutine;
    /// <summary>
    /// Index into LeftCam and RightCam; SwitchCamera cycles it 0, 1, 2, 0, so it stays within their
    /// three entries.
    /// </summary>
    internal int CameraNum;
    /// <summary>
    /// Target Euler angles for each camera per CameraNum. Left entries 0 and 1 are equal, so going
    /// from view 0 to 1 turns only the right camera, from (30,180,0) to (30,180,180).
    /// </summary>
    Vector3[] LeftCam = { new Vector3(30, 0, 0), new Vector3(30, 0, 0), new Vector3(30, 0,90) };
    Vector3[] RightCam = { new Vector3(30, 180, 0), new Vector3(30, 180, 180), new Vector3(30, 180, 270) };
    /// <summary>
    /// Cleared by destroyall_object along with the other ball lists.
    /// </summary>
    internal List<GameObject> tmp_tennis_ball_list = new List<GameObject>();


    /// <summary>
    /// Each event is checked for null before it is raised, so with no subscribers nothing happens.
    /// </summary>
    public static event Action OnSetupScoreBoard;
    public static event Action<bool> OnUpdateServiceTag;
    public static event Action<string> OnDisplayScore;
    public static event Action<int> OnSwitchCamera;
    public static event Action<bool> OnAnimateCenterTxt;

    void Awake()
    {
        // Both player roots and both gender models per side stay hidden until ShowGameContent
        // turns on only the ones for the chosen genders.
        Inst = this;
        _CurrentUser.gameObject.SetActive(false);
        _OppUser.gameObject.SetActive(false);
        _currentuser[0]._animator.gameObject.SetActive(false);
        _currentuser[1]._animator.gameObject.SetActive(false);
        _oppuser[0]._animator.gameObject.SetActive(false);
        _oppuser[1]._animator.gameObject.SetActive(false);


        // A screen narrower than 3:2, such as 4:3, gets the wider 77 field of view.
        if ((float)Screen.width / Screen.height < 1.5f)
        {
            LeftCamObj.GetComponent<Camera>().fieldOfView = 77;
            RightCamObj.GetComponent<Camera>().fieldOfView = 77;
        }
    }
    private void Start()
    {
        // ShowGameContent must run first because InitGame's positioning reads the Serviceside
        // value it sets.
        ShowGameContent();
        InitGame();
    }
    void ShowGameContent()
    {
        // The gender enum cast to int selects the model index in _currentuser and _oppuser.
        Constant._usergender = (int)GS.Inst.userInfo.Gender;
        Constant._oppgender = (int)GS.Inst.OppInfo.Gender;
       
        GS.Inst.gameInfo.Username = GS.Inst.userInfo.Name;
        GS.Inst.gameInfo.UserPPUrl = GS.Inst.userInfo.PicUrl;
        GS.Inst.gameInfo.Oppname = GS.Inst.OppInfo.Name;
        GS.Inst.gameInfo.OppPPUrl = GS.Inst.OppInfo.PicUrl;

        _CurrentUser.gameObject.SetActive(true);
        _OppUser.gameObject.SetActive(true);
        _currentuser[Constant._usergender]._animator.gameObject.SetActive(true);
        _oppuser[Constant._oppgender]._animator.gameObject.SetActive(true);
        // Side goes to the animator as a float, and a Lefty side also sets that animator's Flip
        // flag.
        _currentuser[Constant._usergender]._animator.SetFloat("Side", (float)GS.Inst.userInfo.Side);
        _oppuser[Constant._oppgender]._animator.SetFloat("Side", (float)GS.Inst.OppInfo.Side);
        _currentuser[Constant._usergender]._animator.SetBool("Flip", GS.Inst.userInfo.Side == MySide.Lefty);
        _oppuser[Constant._oppgender]._animator.SetBool("Flip", GS.Inst.OppInfo.Side == MySide.Lefty);

        // The serve spot's x is -0.4 for a lefty and 0.4 otherwise; its y and z keep their current
        // local values.
        Vector3 vct = userSP.localPosition;
        if (GS.Inst.userInfo.Side == MySide.Lefty)
        {
            _currentuser[Constant._usergender].LeftRacket.SetActive(true);
            vct.x = -.4f;
        }
        else
        {
            _currentuser[Constant._usergender].RightRacket.SetActive(true);
            vct.x = .4f;
        }
        userSP.localPosition = vct;
        vct = OppSP.localPosition;
        if (GS.Inst.OppInfo.Side == MySide.Lefty)
        {
            _oppuser[Constant._oppgender].LeftRacket.SetActive(true);
            vct.x = -.4f;
        }
        else
        {
            _oppuser[Constant._oppgender].RightRacket.SetActive(true);
            vct.x = .4f;
        }
        OppSP.localPosition = vct;

        // Held serve balls start hidden; StartGame shows only the server's.
        _currentuser[Constant._usergender]._ball.SetActive(false);
        _oppuser[Constant._oppgender]._ball.SetActive(false);
        if (OnSetupScoreBoard != null)
            OnSetupScoreBoard();

        // The first call moves CameraNum from 0 to 1.
        SwitchCamera();
        Constant.time_start_stop = false;
        // Integer Random.Range(1, 5) yields 1 to 4, so >= 2 gives true three times in four.
        // ResetRandomPosition in InitGame reads this value before InitGame overwrites it from the
        // server's position.
        Constant.Serviceside = UnityEngine.Random.Range(1, 5) >= 2 ? true : false;
        Constant.First_Service = GS.Inst.curInningInfo.isMyService;
    }
    /// <summary>
    /// Moves both cameras toward the angles for CameraNum. The blend factor grows by frame time, so
    /// after about one second it reaches 1 and the last step lands on the target; each pass waits
    /// for the next fixed update.
    /// </summary>
    IEnumerator LerpCameraAngle()
    {
        var i = 0.0f;
        while (i < 1.0f)
        {
            i += Time.deltaTime;
            LeftCamObj.localEulerAngles = Vector3.Lerp(LeftCamObj.localEulerAngles, LeftCam[CameraNum], i);
            RightCamObj.localEulerAngles = Vector3.Lerp(RightCamObj.localEulerAngles, RightCam[CameraNum], i);
            yield return new WaitForFixedUpdate();
        }
    }
    public void SwitchCamera()
    {
        SoundManager.Inst.PlaySFX(0);


        if (CameraNum == 0)
            CameraNum = 1;
        else if (CameraNum == 1)
            CameraNum = 2;
        else
            CameraNum = 0;

        StartCoroutine(LerpCameraAngle());


        if (OnSwitchCamera != null)
            OnSwitchCamera(CameraNum);
    }

    /// <summary>
    /// Initiates the game based on the parameter Constant.First_Service
    /// </summary>
    internal void InitGame()
    {
        print("Init Game->"+Constant.FirstServe);
        // Runs before Serviceside is recomputed below, so it uses the stored side: random at
        // startup, flipped by DestroyBall after each finished point.
        ResetRandomPosition();

        bool isLeftSidePosX;
        // The server's x sign picks the side: x > 0 gives true, matching the 0.3 to 0.7 x band
        // that ResetRandomPosition uses for a true side. Example: a server placed at x 0.5 gives
        // Serviceside true.
        if (Constant.First_Service)
            isLeftSidePosX = SplitPlayerMovement.Inst.playerTransform.position.x > 0 ? true : false;
        else
            isLeftSidePosX = SplitPlayerMovement.Inst.oppTransform.position.x > 0 ? true : false;

        
        Constant.Serviceside = isLeftSidePosX;
         
        Constant.Turn = Constant.First_Service; /// true user serving first
        Constant.Hit = Constant.First_Service;
        UpdateServiceTag();
        StartCoroutine(StartGame());
    }

    public static void AnimateCenterTxt(bool val)
    {
        if (OnAnimateCenterTxt != null)
            OnAnimateCenterTxt(val);
    }
    /// <summary>
    /// For Reset Positions
    /// </summary>
    void ResetRandomPosition()
    {
        // The server stands at x 0.3 to 0.7 (-0.3 to -0.7 when Serviceside is false), the receiver
        // in the band from one unit inside the centre line to one unit inside the left singles
        // line (the right one when false); both are 0.45 from their own baselines. Turnid becomes
        // 1 when the user serves with Serviceside true or the opponent serves with it false, else
        // 0.
        if (Constant.Serviceside)
        {
            if (Constant.First_Service)
            {
                GS.Inst.Turnid = 1;
                Current_User_Pos = new Vector3(UnityEngine.Random.Range(0.3f, 0.7f), CourtBoundary.y_pos, CourtBoundary.z_UserBaseline - .45f);
                Opp_User_Pos = new Vector3(UnityEngine.Random.Range(CourtBoundary.x_Centerline - 1, CourtBoundary.x_LeftSinglesideline + 1), CourtBoundary.y_pos, CourtBoundary.z_OppBaseline + .45f);
            }
            else
            {
                GS.Inst.Turnid = 0;
                Opp_User_Pos = new Vector3(UnityEngine.Random.Range(0.3f, 0.7f), CourtBoundary.y_pos, CourtBoundary.z_OppBaseline + .45f);
                Current_User_Pos = new Vector3(UnityEngine.Random.Range(CourtBoundary.x_Centerline - 1, CourtBoundary.x_LeftSinglesideline + 1), CourtBoundary.y_pos, CourtBoundary.z_UserBaseline - .45f);
            }
        }
        else
        {
            if (Constant.First_Service)
            {
                GS.Inst.Turnid = 0;
                Current_User_Pos = new Vector3(UnityEngine.Random.Range(-0.3f, -0.7f), CourtBoundary.y_pos, CourtBoundary.z_UserBaseline - .45f);
                Opp_User_Pos = new Vector3(UnityEngine.Random.Range(CourtBoundary.x_Centerline + 1, CourtBoundary.x_RightSinglesideline - 1), CourtBoundary.y_pos, CourtBoundary.z_OppBaseline + .45f);
            }
            else
            {
                GS.Inst.Turnid = 1;
                Opp_User_Pos = new Vector3(UnityEngine.Random.Range(-0.3f, -0.7f), CourtBoundary.y_pos, CourtBoundary.z_OppBaseline + .45f);
                Current_User_Pos = new Vector3(UnityEngine.Random.Range(CourtBoundary.x_Centerline + 1, CourtBoundary.x_RightSinglesideline - 1), CourtBoundary.y_pos, CourtBoundary.z_UserBaseline - .45f);
            }
        }
        _CurrentUser.position = Current_User_Pos;
        _OppUser.position = Opp_User_Pos;

    }

    internal void UpdateServiceTag()
    {
        if (OnUpdateServiceTag != null)
            OnUpdateServiceTag(Constant.First_Service);
    }
    
    
    
    /// <summary>
    /// Put Initial Configuration
    /// </summary>
    /// <returns></returns>
    IEnumerator StartGame()
    {
     
        //IInitial Variables  
        SoundManager.Inst.StopBG();
        // Per-point flags are reset before the serve; FirstServe starts at 0 and the loops below
        // wait until it is raised to at least 1.
        Constant.FirstServe = 0;
        Constant.First_Hit = true;
        Constant._able_to_hit = true;
        // Normal time is restored before the serve.
        Time.timeScale = 1;
        Constant.Swipe_detect = false;
        Constant.user_translate_duration = true;
        Constant.user_routine_running = Constant.opp_routine_running = false;
        ResetPlayerAnimator(true, true);
        Constant.is_userServeRun = Constant.First_Service;
        Constant.Turn = Constant.First_Service;
        Constant.Hit = Constant.First_Service;
        ResetPlayer();
        // Touch is enabled here and turned off again in DestroyBall_Delay when the point ends.
        SplitSwipeDetect.Inst.isCanTouch = true;
        /// Initiate Service
        if (Constant.First_Service)
        {
            _currentuser[Constant._usergender]._ball.SetActive(true);
            _currentuser[Constant._usergender]._animator.SetBool("Serve", true);
            // Polls each fixed update until FirstServe is at least 1 and the server's swipe flag
            // is valid; then the receiver plays its receive animation, and after 3 real seconds
            // (unaffected by timeScale) the held ball is hidden and StartWithServe takes over.
            while (true)
            {
                if (Constant.FirstServe >= 1 && Constant.isUserValidSwipe)
                {

                    Constant.user_routine_running = true;
                    Constant.opp_routine_running = true;
                    _currentuser[Constant._usergender]._animator.SetBool("Serve", false);
                    _oppuser[Constant._oppgender]._animator.SetBool("Rcvserve", true);
                    yield return new WaitForSecondsRealtime(3);
                    _currentuser[Constant._usergender]._ball.SetActive(false);
                    _oppuser[Constant._oppgender]._animator.SetBool("Rcvserve", false);
                    StartWithServe();
                    break;
                }

                yield return new WaitForFixedUpdate();
            }
        }
        else
        {
            _oppuser[Constant._oppgender]._ball.SetActive(true);
            _oppuser[Constant._oppgender]._animator.SetBool("Serve", true);
            // Same wait as the user branch, keyed on the opponent's swipe flag.
            while (true)
            {
                if (Constant.FirstServe >= 1 && Constant.isOppValidSwipe)
                {
                    Constant.user_routine_running = true;
                    Constant.opp_routine_running = true;
                    _oppuser[Constant._oppgender]._animator.SetBool("Serve", false);
                    _currentuser[Constant._usergender]._animator.SetBool("Rcvserve", true);
                    yield return new WaitForSecondsRealtime(3);
                    _oppuser[Constant._oppgender]._ball.SetActive(false);
                    _currentuser[Constant._usergender]._animator.SetBool("Rcvserve", false);
                    StartWithServe();
                    break;
                }
                yield return new WaitForFixedUpdate();
            }
        }
    }

    internal void BeforeDestroyBall(string str)
    {
        // Kept in out_coroutine so the coroutine can stop itself.
        out_coroutine = CheckNetApproachWin(str);
        StartCoroutine(out_coroutine);
    }

    /// <summary>
    ///  Waiting for Net Approach
    /// </summary>
    /// <returns></returns>
    IEnumerator CheckNetApproachWin(string str)
    {
        // Only a ball that touched the net is judged again: it waits for the first pitch to be
        // recorded and another 0.5 real seconds, and gives up if net_touch was cleared in that
        // time.
        if (SplitTennisBall.Inst.net_touch)
        {
            while (SplitTennisBall.Inst.ball_pitch_list.Count <1)
                yield return null;
            
            yield return new WaitForSecondsRealtime(0.5f);
            if(!SplitTennisBall.Inst.net_touch)
            {
                StopCoroutine(out_coroutine);
                yield break;
            }
            // The first pitch decides whether who_out flips. Inside the singles sidelines, a pitch
            // beyond the net line (greater z) flips it when who_out is true and a pitch short of
            // it flips it when false; outside the sidelines the two z tests swap. Example: who_out
            // true, pitch inside with z past the net line, so who_out becomes false.
            bool win_swap = false;
            if (SplitTennisBall.Inst.ball_pitch_list.Count >= 1)
            {
                Vector3 Pitch_Vector = SplitTennisBall.Inst.ball_pitch_list[0];

                if (Pitch_Vector.x >= CourtBoundary.x_LeftSinglesideline && Pitch_Vector.x <= CourtBoundary.x_RightSinglesideline)
                {
                    if (Constant.who_out) //-----------  Left     
                    {
                        if (Pitch_Vector.z > CourtBoundary.z_NetPostline)
                            win_swap = true;
                    }
                    else//-----------  Right  
                    {
                        if (Pitch_Vector.z < CourtBoundary.z_NetPostline)
                            win_swap = true;
                    }

                }
                else
                {
                    if (Constant.who_out) //-----------  Left    
                    {
                        if (Pitch_Vector.z < CourtBoundary.z_NetPostline)
                            win_swap = true;
                    }
                    else//-----------  Right    
                    {
                        if (Pitch_Vector.z > CourtBoundary.z_NetPostline)
                            win_swap = true;
                    }
                }
            }
            if (win_swap)
                Constant.who_out = !Constant.who_out;
        }
        Time.timeScale= 1 ;
        // who_out false credits Left, which ScoreCalculation and PlayGestureAnimation treat as the
        // user.
        Debug.Log("<color=blue> " + (!Constant.who_out ? "Left" : "Right") + " GOT POINT</color>");
        
        Constant._destroyball = true;
        Constant.user_translate_duration = false;
        
        ResetPlayerAnimator(false, true);
        PlayerReset();
        // An ace overrides the text passed in.
        if (Constant.Ace_Check)
            str = "ACE";

        PlayGestureAnimation();

        // ServiceCount 1 means the first serve failed, so only FAULT is shown; otherwise a FAULT
        // string becomes DOUBLE FAULT. Example: ServiceCount 2 with str FAULT shows DOUBLE FAULT.
        if(Constant.ServiceCount == 1)
        {
            DestroyBall_Delay("FAULT", 0.2f);
        }
        else
        {
            DestroyBall_Delay(str.Equals("FAULT")?"DOUBLE FAULT":str, 0.2f);
        }

    }

    /// <summary>
    /// Clears every movement float, the result and the serve, receive and move flags, jumps
    /// straight to the Ideal state and switches to physics-rate updates, then turns both players
    /// back to face each other.
    /// </summary>
    void ResetAnimator(Animator anim)
    {
        anim.enabled = true;
        anim.SetFloat("Speed", 0);
        anim.SetFloat("Direction", 0);
        anim.SetFloat("Run", 0);
        anim.SetFloat("Dir_Run", 0);
        anim.SetFloat("Set", 0);
        anim.SetFloat("Walk", 0);
        anim.SetFloat("turn", 0);
        anim.SetInteger("Result", 0);
        anim.SetBool("Serve", false);
        anim.SetBool("Rcvserve", false);
        anim.SetBool("move", false);
        anim.Play("Ideal");
        anim.updateMode = AnimatorUpdateMode.AnimatePhysics;
        ResetPlayer();
    }

    /// <summary>
    /// For Rotate Player
    /// </summary>
    internal void ResetPlayer()
    {
        // The user faces 0 degrees and the opponent 180 around y, so they face each other.
        _CurrentUser.localEulerAngles = Vector3.zero;
        _OppUser.localEulerAngles = new Vector3(0, 180, 0);
    }

    /// <summary>
    /// For Reset Player's status and Animators
    /// </summary>
    /// <param name="isBoth"></param>
    /// <param name="isUser"></param>
    internal void ResetPlayerAnimator(bool isBoth, bool isUser)
    {
        // isBoth resets both animators; isUser then picks one more to reset, so (false, true)
        // resets only the user's and (false, false) only the opponent's.
        if (isBoth)
        {
            ResetAnimator(_currentuser[Constant._usergender]._animator);
            ResetAnimator(_oppuser[Constant._oppgender]._animator);
        }
        if (isUser)
            ResetAnimator(_currentuser[Constant._usergender]._animator);
        else
            ResetAnimator(_oppuser[Constant._oppgender]._animator);
    }

    /// <summary>
    ///  For Instantiate Tennis Ball at given position
    /// </summary>
    /// <param name="_position"></param>
    internal void InstantiateTennisBall(Vector3 _position)
    {
        // Swaps the held serve balls for a free ball: both are hidden, serve and receive flags are
        // cleared and both animators are set to move.
        if (_currentuser[Constant._usergender]._ball.activeSelf)
            _currentuser[Constant._usergender]._ball.SetActive(false);
        if (_oppuser[Constant._oppgender]._ball.activeSelf)
            _oppuser[Constant._oppgender]._ball.SetActive(false);
        _currentuser[Constant._usergender]._animator.SetBool("Serve", false);
        _oppuser[Constant._oppgender]._animator.SetBool("Serve", false);
        _currentuser[Constant._usergender]._animator.SetBool("Rcvserve", false);
        _oppuser[Constant._oppgender]._animator.SetBool("Rcvserve", false);
        _currentuser[Constant._usergender]._animator.SetBool("move", true);
        _oppuser[Constant._oppgender]._animator.SetBool("move", true);

       

        GameObject go = Instantiate(TennisBallPrefeb, _position, Quaternion.identity);
        // Tracked so destroyall_object can remove it when the point ends; _destroyball false marks
        // a live ball.
        tennis_ball_list.Add(go);
        Constant._destroyball = false;

        SplitPlayerMovement.Inst.HitShot = false;
    }

    internal void PlayerReset()
    {
        UpdateServiceTag();

        Constant._destroyball = true;
       
        SplitPlayerMovement.Inst.HitShot = false;
        Time.timeScale = 1;
        SplitPlayerMovement.Inst._movetransform = null;
        // Each side's movement routine is stopped only if its running flag is set.
        if (Constant.user_routine_running)
            SplitSwipeDetect.Inst.StopTranslateAnimate(true);

        if (Constant.opp_routine_running)
            SplitSwipeDetect.Inst.StopTranslateAnimate(false);
        ResetPlayerAnimator(true, true);
    }
    
    /// <summary>
    /// Find Animator ID and pass to Respective players
    /// </summary>
    void PlayGestureAnimation()
    {
        // The clip id comes from the point winner's score, chosen by who_out.
        float id = BasicStuff.GetClipId(!Constant.who_out ? GS.Inst.gameInfo.UserScore : GS.Inst.gameInfo.OppScore);
        float id1 = BasicStuff.GetClipId(!Constant.who_out ? GS.Inst.gameInfo.UserScore : GS.Inst.gameInfo.OppScore);
        // After a first-serve fault (ServiceCount 1) the user always gets result 1 and the
        // opponent result 2, both with clip 0; otherwise the point winner gets result 1 and the
        // loser 2.
        if (Constant.ServiceCount != 1)
        {
            StateEvent(!Constant.who_out, 1, id);
            StateEvent(Constant.who_out, 2, id1);
        }
        else
        {
            StateEvent(true, 1, 0);
            StateEvent(false, 2, 0);
        }
    }
    internal void StateEvent(bool isUser, int resultId, float Id)
    {
    
        StartCoroutine(waitingEventTrigger(isUser, resultId, Id));
       
    }
    /// <summary>
    /// Initiate Animator coroutine
    /// </summary>
    /// <param name="isUser"></param>
    /// <param name="resultId"></param>
    /// <param name="Id"></param>
    /// <returns></returns>
    private IEnumerator waitingEventTrigger(bool isUser, int resultId, float Id)
    {
        
        // Picks the user's or opponent's animator, clears serve, receive and move, and sets Set to
        // the clip id and Result to the outcome before BasicStuff.PlayerMoveAnimation is called
        // with -1 arguments.
        Animator anim = isUser ? _currentuser[Constant._usergender]._animator : _oppuser[Constant._oppgender]._animator;
        anim.SetBool("Rcvserve", false);
        anim.SetBool("move", false);
        anim.SetBool("Serve", false);
        anim.SetFloat("Set", Id);
        anim.SetInteger("Result", resultId);
        BasicStuff.PlayerMoveAnimation(anim, -1, -1, -1);
        
        yield return new WaitForFixedUpdate();

    }

    internal void DestroyBall_Delay(string str, float time)
    {
        // Background track 2 plays on game point and track 1 otherwise, except after a first-serve
        // FAULT.
        if(!str.Equals("FAULT"))
        {
            if (GS.Inst._Gamepoint)
            {
                
                SoundManager.Inst.PlayBG(2);
               
            }
                
            else
                SoundManager.Inst.PlayBG(1);
        }

       
        // Ends the point: touch is turned off, held balls are hidden, shot and collision counters
        // are cleared and hitting is blocked.
        SplitSwipeDetect.Inst.isCanTouch = false;
        

        Constant._destroyball = true;
        _currentuser[Constant._usergender]._ball.SetActive(false);
        _oppuser[Constant._oppgender]._ball.SetActive(false);
        centertxt = str;
        Constant.firstcollide = 0;
        Constant._shotType = 0;
        Constant._able_to_hit = false;
        

        // Invoked by name, so DestroyBall must keep that name; the delay is in scaled time.
        Invoke("DestroyBall", time);
    }
    void DestroyBall()
    {
        Constant.first_serve_success = false;
        // A ServiceCount other than 1 means a finished point: the serve court alternates, the
        // score is updated and the service count cleared. A first-serve fault keeps the court and
        // plays SFX 8 or 9, since integer Range excludes 10.
        if (Constant.ServiceCount != 1)
        {
            Constant.Serviceside = !Constant.Serviceside;
            ScoreCalculation();
            Constant.ServiceCount = 0;
        }
        else
        {
            SoundManager.Inst.PlaySFX(UnityEngine.Random.Range(8, 10));
        }
        
        // Balls and marks are removed 0.2 s later; the text stored by DestroyBall_Delay is sent
        // now.
        Invoke("destroyall_object", 0.2f);
        GS.Inst._Gamepoint = false;
        if (OnDisplayScore != null)
            OnDisplayScore(centertxt);
    }
    /// <summary>
    /// To Find current online Score
    /// </summary>
    void ScoreCalculation()
    {
       
        
        // The winner's advanced score ends the game when it is 0 with the other score at 40 or
        // less, or 50 with the other below 40: the game count rises, service passes to the loser
        // and both scores reset to 0. Example: advanced 50 against 30 ends the game, 50 against 50
        // puts both at 40, and 50 against 40 just stores 50.
        if (!Constant.who_out) //Left        (Constant.who_out==false : 0-> Left Side , 1 -> Right Side)
        {
            if ((BasicStuff.ScoreAndPointUpdate(GS.Inst.gameInfo.UserScore) == 0 && GS.Inst.gameInfo.OppScore <= 40) ||
                (BasicStuff.ScoreAndPointUpdate(GS.Inst.gameInfo.UserScore) == 50 && GS.Inst.gameInfo.OppScore < 40))
            {
                GS.Inst.gameInfo.UserFinalPoint++;
                Constant.Service_Change = true;
                updateOfflineResult(GS.Inst.gameInfo._userofflinedata);

                // isMyService and First_Service both change so the next InitGame starts with the
                // other player serving.
                GS.Inst.curInningInfo.isMyService =false;
                Constant.First_Service = !Constant.First_Service;
                GS.Inst.gameInfo.UserScore = GS.Inst.gameInfo.OppScore = 0;
            }
            else
            {
                if (BasicStuff.ScoreAndPointUpdate(GS.Inst.gameInfo.UserScore) == 50 && GS.Inst.gameInfo.OppScore == 50)
                    GS.Inst.gameInfo.UserScore = GS.Inst.gameInfo.OppScore = 40;
                else
                    GS.Inst.gameInfo.UserScore = BasicStuff.ScoreAndPointUpdate(GS.Inst.gameInfo.UserScore);

                updateOfflineResult(GS.Inst.gameInfo._userofflinedata);
            }
        }
        else // Right
        {
            if ((BasicStuff.ScoreAndPointUpdate(GS.Inst.gameInfo.OppScore) == 0 && GS.Inst.gameInfo.UserScore <= 40) ||
                (BasicStuff.ScoreAndPointUpdate(GS.Inst.gameInfo.OppScore) == 50 && GS.Inst.gameInfo.UserScore < 40))
            {
                 Constant.Service_Change = true;
                GS.Inst.gameInfo.OppFinalPoint++;
                updateOfflineResult(GS.Inst.gameInfo._oppofflinedata);
                GS.Inst.curInningInfo.isMyService =true;
                Constant.First_Service = !Constant.First_Service;
                GS.Inst.gameInfo.UserScore = GS.Inst.gameInfo.OppScore = 0;
            }
            else
            {
                if (BasicStuff.ScoreAndPointUpdate(GS.Inst.gameInfo.OppScore) == 50 && GS.Inst.gameInfo.UserScore == 50)
                    GS.Inst.gameInfo.UserScore = GS.Inst.gameInfo.OppScore = 40;
                else
                    GS.Inst.gameInfo.OppScore = BasicStuff.ScoreAndPointUpdate(GS.Inst.gameInfo.OppScore);
                updateOfflineResult(GS.Inst.gameInfo._oppofflinedata);
            }
        }

        SoundManager.Inst.PlaySFX(BasicStuff.FetchClipIndex());
    }

    /// <summary>
    /// Counts into the record passed in, which is the point winner's: one point each call, an ace
    /// when Ace_Check is set, a double fault when ServiceCount is 2.
    /// </summary>
    void updateOfflineResult(offlineWindata data)
    {
        data.TotalPoints++;
        if (Constant.Ace_Check)
            data.Aces++;
        if (Constant.ServiceCount == 2)
            data.DoubleFault++;
    }
    /// <summary>
    /// For Game Reset
    /// </summary>
    void destroyall_object()
    {  
        // Called by Invoke by name; clears every spawned mark and ball so the next point starts on
        // an empty court.
        Destroy_list_objects(pitch_ball_list);
        Destroy_list_objects(tennis_ball_list);
        Destroy_list_objects(tmp_tennis_ball_list);
 
    
        SplitPlayerMovement.Inst._movetransform = null;
    }
    
    /// <summary>
    /// Start Game with UserServe
    /// </summary>
    void StartWithServe()
    {
        StartCoroutine(StartServe());
    }
    /// <summary>
    /// Shows the server's held ball and serve animation, then polls each frame until FirstServe is
    /// at least 1, when it hides the ball, clears serve and move, and puts the receiver into its
    /// receive animation. If FirstServe is still 1 or more on entry, the loop ends on its first
    /// pass.
    /// </summary>
    IEnumerator StartServe()
    {
       
        if (Constant.First_Service)
        {
            _currentuser[Constant._usergender]._ball.SetActive(true);
            _currentuser[Constant._usergender]._animator.SetBool("Serve", true);
            while (true)
            {
                if (Constant.FirstServe >= 1 )
                {
                    _currentuser[Constant._usergender]._animator.SetBool("Serve", false);
                    _currentuser[Constant._usergender]._animator.SetBool("move", false);
                    _currentuser[Constant._usergender]._ball.SetActive(false);
                    _oppuser[Constant._oppgender]._animator.SetBool("Rcvserve", true);
                    break;
                }

                yield return null;
            }
        }
        else
        {
            _oppuser[Constant._oppgender]._ball.SetActive(true);
            _oppuser[Constant._oppgender]._animator.SetBool("Serve", true);
            while (true)
            {   
                if (Constant.FirstServe >= 1 )
                {
                    _oppuser[Constant._oppgender]._animator.SetBool("Serve", false);
                    _oppuser[Constant._oppgender]._animator.SetBool("move", false);
                    _oppuser[Constant._oppgender]._ball.SetActive(false);
                    _currentuser[Constant._usergender]._animator.SetBool("Rcvserve", true);
                    break;
                }

                yield return null;
            }
        }
    }

    internal IEnumerator Add_Remove_Pitch_Mark(Vector3 pitch_position)
    {
       
        // Shows a mark at the bounce, and 0.5 real seconds later destroys every mark in the list,
        // including any added in between.
        GameObject Pitchprefeb = Instantiate(PitchmarkPrefeb, pitch_position, Quaternion.identity);
        pitch_ball_list.Add(Pitchprefeb);
        yield return new WaitForSecondsRealtime(.5f);
        Destroy_list_objects(pitch_ball_list);
    }

    internal void Destroy_list_objects(List<GameObject> _list)
    {
        // Destroy takes effect at the end of the frame; the list is cleared right away so later
        // calls skip the old references.
        foreach (GameObject go in _list)
            Destroy(go);

        _list.Clear();
    }

    internal void Hit_shot_line()
    {
        // Tweens a value from 0.03 to 0 over 1.5 seconds, feeding each step to LineWidth and
        // calling ResetHitLine at the end; both are found by name on this object, so renaming them
        // breaks the tween.
        iTween.ValueTo(gameObject, iTween.Hash("time", 1.5f, "from", 0.03f, "to", 0f, "easetype", iTween.EaseType.easeInOutSine,
            "onupdate", "LineWidth", "onupdatetarget", gameObject, "oncomplete", "ResetHitLine", "oncompletetarget", gameObject));
    }

    private void LineWidth(float val)
    {
        Hit_line.widthMultiplier = val;    
    }

    private void ResetHitLine()
    {
        // Drops the drawn points and restores the width multiplier to 1, so the next hit line
        // starts at full width.
        Hit_line.positionCount = 0;
        Hit_line.widthMultiplier = 1;
    }
}
