/*
 * Turns presses and swipes on the court into player moves and serves for a tennis game, and runs
 * an on-screen hand tutorial in help mode. FixedUpdate, and Update while the game is paused for
 * help, set the turn flag from shared Constant state and the ball's position. OnMouseDown uses up
 * that flag and sets dragging, and only then do the drag and release handlers act. A press on a
 * "RayCourt" collider either asks for a user move, by coroutine or socket message, or records the
 * start of a swipe. Drag and release turn the swipe into a direction, and a release during a
 * pending serve computes the serve velocity in DrawFirst. translate_User and translate_Opp move
 * the players under the Constant routine flags, which StopTranslateAnimate clears.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SwipeDetect : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; if several instances wake, the last one to do so is kept.
    /// </summary>
    public static SwipeDetect Inst;
    #region Index
    [SerializeField]
    RectTransform _canvas_rect;
    [SerializeField]
    Camera _UIcam;
    [SerializeField]
    Camera _mainCam;
    /// <summary>
    /// Minimum world distance between the press point and the current drag point before a swipe
    /// direction is recorded; shorter drags leave Constant.Swipe_detect unchanged.
    /// </summary>
    private float minSwipe = 0.05f;
    public RectTransform hand_obj;
    public RectTransform help_txt_popup;
    public GameObject[] Help_objs;
    public Material[] Help_mats;
    public GameObject hand_particle;
    /// <summary>
    /// Index handed to Show_Hide_groundfocus; any value above 3 hides every ground help object, so
    /// the default of 4 shows none.
    /// </summary>
    internal int groundshow = 4;
    private Vector3 initialPosition;
    private Vector3 lastPosition;
    private Vector3 swipeVector;
    /// <summary>
    /// Latest mouse screen position, read by isHitRayCourt; each mouse handler refreshes it before
    /// raycasting.
    /// </summary>
    private Vector3 TapVector = Vector3.one;
    // Animation translation object
    internal IEnumerator user_coroutine;
    /// <summary>
    /// Coroutine handles are kept so StopTranslateAnimate can stop the exact running instance.
    /// </summary>
    internal IEnumerator opp_coroutine;
    internal IEnumerator move_hand_routine;
    /// <summary>
    /// Help_mats index, set as x % 2 in Show_Hide_groundfocus, so only materials 0 and 1 are
    /// pulsed.
    /// </summary>
    int tmp_met;
    /// <summary>
    /// Gates OnMouseDrag and OnMouseUp; set at the end of On_MouseDown and cleared on release or on
    /// a press made while turn was false.
    /// </summary>
    internal bool dragging = false;
    /// <summary>
    /// Input-enabled flag, recomputed every FixedUpdate; a press clears it, so each enabled window
    /// accepts one press.
    /// </summary>
    internal bool turn = false;
    /// <summary>
    /// Marks a press made while the ball is destroyed (serve pending); On_MouseUp only attempts a
    /// serve when this is set.
    /// </summary>
    internal bool FT = false;
    /// <summary>
    /// Blocks further user move requests from presses until translate_User finishes or
    /// StopTranslateAnimate resets it.
    /// </summary>
    internal bool _running;
    #endregion

    void Awake()
    {
        Inst = this;
        Hand_Display(false);
    }
    void Start()
    {
        // Ground highlight objects start hidden; Show_Hide_groundfocus shows at most one later.
        for (int _i = 0; _i < Help_objs.Length; _i++)
        {
            Help_objs[_i].SetActive(false);
        }
    }

    void Update()
    {
        if (HUDManager.Inst.checkHUDstop)
        {
            return;
        }
        // FixedUpdate is not called while Time.timeScale is 0, so this keeps input enabled during
        // a frozen help step.
        if (GS.Inst._isHelp)
        {
            if (Constant.time_start_stop && Time.timeScale == 0)
            {
                turn = true;
            }           
        }
    }

    void FixedUpdate()
    {
        if (HUDManager.Inst.checkHUDstop)
        {
            return;
        }

        // During the user's positioning window a press is allowed wherever the ball is.
        if (Constant.time_start_stop && Constant.user_translate_duration)
        {
            turn = true;
        }
        else
        {
            // Otherwise a press is allowed only while the ball is live, it is the user's turn, and
            // the ball lies between the user baseline and the net. If the ball is outside that
            // span, turn keeps its previous value.
            if (Constant.time_start_stop && !Constant._destroyball && Constant.Turn)
            {
                Vector3 _tmp = TennisBall.Inst.transform.position;
                //first half of the court
                if (_tmp.z <= CourtBoundary.z_NetPostline)
                {
                    if (TennisBall.Inst.transform.position.z >= CourtBoundary.z_UserBaseline)
                    {
                        turn = true;
                    }
                }
            }
            else
            {
                turn = false;
            }
        }

    }

    /// <summary>
    /// Unity calls this for presses on this object's collider; without turn the press is ignored
    /// and any drag or release that follows is dropped.
    /// </summary>
    void OnMouseDown()
    {
        if (turn)
        {
            turn = false;
            TapVector = Input.mousePosition;
            On_MouseDown();
        }
        else
        {
            dragging = false;
        }
    }

    void OnMouseDrag()
    {
        if (!dragging) return;
        TapVector = Input.mousePosition;
        On_MouseDrag();
    }

    void OnMouseUp()
    {
        if (!dragging) return;
        TapVector = Input.mousePosition;
        On_MouseUp();
        dragging = false;
    }

    /// <summary>
    /// Raycasts from the main camera through TapVector; isHit is true only when the first collider
    /// hit is tagged "RayCourt", though hitInfo is filled for any hit.
    /// </summary>
    HitData isHitRayCourt()
    {
        HitData _res;
        _res = new HitData();
        if (Physics.Raycast(_mainCam.ScreenPointToRay(TapVector), out _res.hitInfo, Mathf.Infinity))
        {
            if (_res.hitInfo.collider.tag.Equals("RayCourt"))
            {
                _res.isHit = true;
            }
        }
        return _res;
    }

    void On_MouseDown()
    {
        // Reset first, so a press that misses the court leaves the swipe origin at zero.
        swipeVector = initialPosition = lastPosition = Vector3.zero;
        HitData hitdata = isHitRayCourt();
        if (hitdata.isHit)
        {
            initialPosition = lastPosition = hitdata.hitInfo.point;
            //Split Serve and Players==================
            bool _checker = IsValidSplitServeorRun(initialPosition);
            if (Constant.user_translate_duration)
            {
                // A positioning press turns into a move request and returns before dragging is
                // set, so its drag and release are not processed while dragging is false.
                if (!_checker)
                {
                    if (!_running)
                    {
                        _running = true;
                        // The tap point is passed through BasicStuff.ReTargetTapPoint with the
                        // user position and Constant.is_userServeRun before use.
                        Vector3 send_pos = BasicStuff.ReTargetTapPoint(Playingscript.Inst._CurrentUser.position, initialPosition, Constant.is_userServeRun);
                        if (Constant._isLive)
                        {
                            // In a live match against a human with user_re_pos set, the move goes
                            // out over the socket instead of being animated here.
                            if (!Constant.is_Robot && Playingscript.Inst.user_re_pos)
                            {
                                SocketSenderReceiver.player_translate(send_pos);
                            }
                            else
                            {
                                User_Animated_translate(send_pos, true);
                            }
                        }
                        else
                        {
                            User_Animated_translate(send_pos, true);
                        }
                    }
                    return;
                }
            }

            FT = false;
            if (!Constant._destroyball)
            {
                //shottype
                float _dist = Vector3.Distance(TennisBall.Inst.transform.position, Playingscript.Inst._CurrentUser.position);
                Constant._shotType = GetBallHitType(_dist);

                // In help mode this press ends the tutorial pause: the hand animation stops, the
                // hand hides, and time scale and animator speed return to 1.
                if(GS.Inst._isHelp)
                {
                    StopCoroutine(move_hand_routine);
                    iTween.Stop(hand_obj.gameObject);
                    Hand_Display(false);
                    Time.timeScale = 1;
                    Playingscript.Inst._currentuser[Constant._usergender]._animator.speed = 1;
                }
            }
            else
            {
                FT = true;
            }

        }
        // Reached by every press that passes turn, including one that misses the court.
        dragging = true;
    }

    void On_MouseDrag()
    {
        HitData hitdata = isHitRayCourt();
        if (hitdata.isHit)
        {
            // Measured from the press point each drag frame, so the direction reflects the total
            // swipe, not the last frame's motion.
            Vector3 _swipe = hitdata.hitInfo.point - initialPosition;
            if (_swipe.magnitude >= minSwipe)
            {
                Constant.SwipeDirection = ReCheckDirection(_swipe);
                Constant.Swipe_detect = true;
            }
            // A late hit forces shot type 4 during the drag, overriding the distance-based type.
            if (Constant.latehit)
            {
                Constant._shotType = 4;
            }
        }
    }

    void On_MouseUp()
    {
        HitData hitdata = isHitRayCourt();
        if (hitdata.isHit)
        {
            lastPosition = hitdata.hitInfo.point;
            // Swipe_detect must have been set during the drag; a release without a long enough
            // swipe does nothing.
            if (Constant.Swipe_detect)
            {
                swipeVector = lastPosition - initialPosition;
                Constant.SwipeDirection = ReCheckDirection(swipeVector);

                //Point 1.c Fault 1 Service Check
                if (FT)
                {
                    // The serve fires only if no user move is running, the ball is still destroyed
                    // and no TennisBall instance exists.
                    if (!Constant.user_routine_running)
                    {
                        if (Constant._destroyball)
                        {
                            if (!TennisBall.Inst)
                            {
                                if (GS.Inst._isHelp)
                                {
                                    // In help mode the serve is accepted only after Help_Re_run
                                    // has counted more than one move (the positioning step is
                                    // done), and the method always returns here, skipping the
                                    // live-network steps.
                                    if (Constant.movecount > 1)
                                    {
                                        FT = false;
                                        DrawFirst();
                                        Constant.FirstServe++;
                                        // Integer Random.Range excludes the upper bound, so this
                                        // yields 1 or 2.
                                        Constant._shotType = UnityEngine.Random.Range(1, 3);
                                        StopCoroutine(move_hand_routine);
                                        iTween.Stop(hand_obj.gameObject);
                                        Hand_Display(false);
                                    }
                                    return;
                                }


                                FT = false;
                                if (Constant._isLive)
                                {
                                    // In live play this stops time_start_stop so FixedUpdate no
                                    // longer enables input after the serve.
                                    Constant.time_start_stop = false;
                                }
                                DrawFirst();
                                Constant.FirstServe++;
                                Constant._shotType = UnityEngine.Random.Range(1, 3);
                                if (Constant._isLive)
                                {
                                    // Tells the server of the serve with an "FT" custom request
                                    // carrying both player ids.
                                    SocketSenderReceiver.SentCustomRequest("FT", GS.Inst.gameInfo.Userid, GS.Inst.gameInfo.Oppid, new JSONObject());
                                }

                            }
                        }
                    }

                }
            }
        }
    }

    /// <summary>
    /// Builds the serve from the swipe: target at the opponent baseline, x replaced by the swipe's
    /// x, velocity stored in Constant.ballVelocity, then a shot line drawn from the user's x to the
    /// x reached 13 units along that velocity.
    /// </summary>
    void DrawFirst()
    {
        // Closes the positioning window, so later presses no longer become move requests.
        Constant.user_translate_duration = false;
        Vector3 _target = Vector3.zero;
        _target.z = CourtBoundary.z_OppBaseline;
        Vector3 _stpos = Playingscript.Inst._CurrentUser.position;
        _target = TennisBallHitSelection.GetNewDirection(_target, _stpos);
        _target.x = Constant.SwipeDirection.x;
        // normalized times magnitude gives back _target, so _predict equals _stpos + _target.
        Vector3 _predict = _stpos + (_target.normalized * _target.magnitude);
        _predict = TennisBallHitSelection.re_Changedirectionvector(_stpos, _target, _predict.x);
        Vector3 _velocity = TennisBallHitSelection.GetBallVelocity(_predict);
       Constant.ballVelocity = _velocity;
        float _distx = _stpos.x;
        // Example: start x 1 and normalized velocity x 0.1 give an end x of 1 + 1.3 = 2.3.
        _stpos = _stpos + (_velocity.normalized * 13);
        float _distxend = _stpos.x;
        PlayerMovement.Inst.Hit_shot_line(_distx, _distxend);

    }
    /// <summary>
    /// True only with the ball destroyed, First_Service set, and the tap x within ±0.5 of the user;
    /// user x 2 accepts tap x 2.4 but not 2.6.
    /// </summary>
    bool IsValidSplitServeorRun(Vector3 temppos)
    {
        Vector3 _currentuser = Playingscript.Inst._CurrentUser.position;
        if (Constant._destroyball)
        {
            if (!Constant.First_Service)
            {
                return false;
            }
            if (temppos.x >= _currentuser.x - 0.5f && temppos.x <= _currentuser.x + 0.5f)
            {
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// Flips any vector whose z is not positive, so (0.3, 0, -1) becomes (-0.3, 0, 1) and swipes in
    /// either direction give one forward direction.
    /// </summary>
    private Vector3 ReCheckDirection(Vector3 dir)
    {
        if (dir.z <= 0)
        {
            dir *= -1;
        }
        return dir;
    }

    /// <summary>
    /// Clearing the routine flag and _running here lets the next User_Animated_translate call start
    /// a new move.
    /// </summary>
    internal void StopTranslateAnimate(bool isuser)
    {
        if (isuser)
        {
            if (user_coroutine != null)
            {
                StopCoroutine(user_coroutine);
                user_coroutine = null;
            }
            Constant.user_routine_running = false;
            _running = false;
        }
        else
        {
            if (opp_coroutine != null)
            {
                StopCoroutine(opp_coroutine);
                opp_coroutine = null;
            }
            Constant.opp_routine_running = false;
        }
    }

    /// <summary>
    /// user_type true moves the user, false the opponent; a request is ignored while that side's
    /// routine flag is set.
    /// </summary>
    internal void User_Animated_translate(Vector3 target, bool user_type)
    {
        {
            if (user_type)
            {
                if (!Constant.user_routine_running)
                {
                    Constant.user_routine_running = true;
                    user_coroutine = translate_User(Playingscript.Inst._CurrentUser.position, target);
                    StartCoroutine(user_coroutine);
                }

            }
            else
            {
                if (!Constant.opp_routine_running)
                {
                    Constant.opp_routine_running = true;
                    opp_coroutine = translate_Opp(Playingscript.Inst._OppUser.position, target);
                    StartCoroutine(opp_coroutine);
                }

            }
            return;
        }
    }

    #region User_Coroutine

    /// <summary>
    /// Lerps the user from start to end over BasicStuff.get_lerp_time(dist) seconds, with the
    /// running animation steered by the move angle.
    /// </summary>
    IEnumerator translate_User(Vector3 start, Vector3 end)
    {
        float angle = BasicStuff.get_re_Angle(start, end);
        float dist = Vector3.Distance(start, end);
        bool tmp_run = false;
        float i = 0.0f;
        float rate = 0.0f;

        float time = BasicStuff.get_lerp_time(dist);
        Animator anim = Playingscript.Inst._currentuser[Constant._usergender]._animator;
        // The ball being visible in the player's hand marks a serve-position move, and the serve
        // pose is restored afterwards.
        if (Playingscript.Inst._currentuser[Constant._usergender]._ball.activeSelf)
        {
            tmp_run = true;
        }

        if (!GS.Inst._isHelp)
        {
            // Outside help mode, tiny moves are skipped: an exact x match while holding the ball,
            // or a BasicStuff.FindDifference of x values of 0.3 or less.
            if ((tmp_run && start.x.Equals(end.x)) || BasicStuff.FindDifference(start.x, end.x) <= 0.3f)
            {
                Constant.user_routine_running = false;
                _running = false;
                yield break;
            }

        }
        else
        {
            hand_focus(false);
            Hand_Display(false);
        }
        // dist is reused as a blend value for runnigwithangle: 0.5 for angles 50–90, 1 for
        // 270–310, otherwise 0; translate_Opp swaps the first two.
        if (angle >= 50 && angle <= 90)
        {
            dist = 0.5f;
        }
        else if (angle >= 270 && angle <= 310)
        {
            dist = 1;
        }
        else
        {
            dist = 0;
        }

        if (tmp_run)
        {
            Playingscript.Inst._currentuser[Constant._usergender]._ball.SetActive(false);
        }

        anim.SetBool("move", true);
        anim.SetBool("Rcvserve", false);
        BasicStuff.runnigwithangle(Playingscript.Inst._CurrentUser, anim, angle, 0.01f, 1.5f, dist);
        // rate makes i reach 1 after time seconds; with time 0.5 and 0.02 s steps, each step adds
        // 0.04, about 25 steps.
        rate = 1.0f / time;
        while (i < 1.0f)
        {
            i += Time.deltaTime * rate;
            // Vector3.Lerp clamps i, so the last step lands exactly on end.
            Playingscript.Inst._CurrentUser.position = Vector3.Lerp(start, end, i);
            yield return new WaitForFixedUpdate();
            // Leaves early if StopTranslateAnimate cleared the flag or the opponent animator
            // reports a non-zero Result; the resets after the loop are then skipped.
            if (Constant.user_routine_running)
            {
                if (PlayerMovement.Inst.oppAnimtrigger.anim.GetInteger("Result") != 0)
                {
                    yield break;
                }
            }
            else
            {
                yield break;
            }
        }
        PlayerMovement.Inst.ResetUserState("User");
        anim.SetBool("move", false);

        if (tmp_run)
        {
                        anim.SetBool("Serve", true);
            if (!Playingscript.Inst._currentuser[Constant._usergender]._ball.activeSelf)
            {
                Playingscript.Inst._currentuser[Constant._usergender]._ball.SetActive(true);
            }
        }
        Constant.user_routine_running = false;
        _running = false;
        // A finished move in help mode, with the serve still pending, advances the tutorial.
        if (GS.Inst._isHelp && Constant._destroyball)
        {
            Help_Re_run();
        }
    }
    #endregion


    #region Opp_Coroutine

    /// <summary>
    /// Mirror of translate_User for the opponent, without help-mode handling and without touching
    /// _running.
    /// </summary>
    IEnumerator translate_Opp(Vector3 start, Vector3 end)
    {
        float angle = BasicStuff.get_re_Angle(start, end);
        float dist = Vector3.Distance(start, end);
        bool tmp_run = false;
        float i = 0.0f;
        float rate = 0.0f;

        float time = BasicStuff.get_lerp_time(dist);
        Animator anim = Playingscript.Inst._oppuser[Constant._oppgender]._animator;

        if (Playingscript.Inst._oppuser[Constant._oppgender]._ball.activeSelf)
        {

            tmp_run = true;
        }
        if ((tmp_run && start.x.Equals(end.x)) || BasicStuff.FindDifference(start.x, end.x) <= 0.3f)
        {
            Constant.opp_routine_running = false;
            yield break;
        }

        if (tmp_run)
        {
            Playingscript.Inst._oppuser[Constant._oppgender]._ball.SetActive(false);
        }




        if (angle >= 50 && angle <= 90)
        {
            dist = 1;
        }
        else if (angle >= 270 && angle <= 310)
        {
            dist = 0.5f;
        }
        else
        {
            dist = 0;
        }
        anim.SetBool("move", true);
        anim.SetBool("Rcvserve", false);
        BasicStuff.runnigwithangle(Playingscript.Inst._OppUser, anim, angle, 0.01f, 1.5f, dist);
        rate = 1.0f / time;
        while (i < 1.0f)
        {
            i += Time.deltaTime * rate;
            Playingscript.Inst._OppUser.position = Vector3.Lerp(start, end, i);
            yield return new WaitForFixedUpdate();
            if (Constant.opp_routine_running)
            {
                if (PlayerMovement.Inst.oppAnimtrigger.anim.GetInteger("Result") != 0)
                {
                    yield break;
                }
            }
            else
            {
                yield break;
            }
        }

        PlayerMovement.Inst.ResetUserState("Opp");
        anim.SetBool("move", false);

        if (tmp_run)
        {



            anim.SetBool("Serve", true);
            if (!Playingscript.Inst._oppuser[Constant._oppgender]._ball.activeSelf)
            {
                Playingscript.Inst._oppuser[Constant._oppgender]._ball.SetActive(true);
            }

        }
        Constant.opp_routine_running = false;
    }
    #endregion


    /// <summary>
    /// latehit gives 4; otherwise under 1.3 gives 1, 1.3 up to 3 gives 2, and 3 or more gives 3.
    /// </summary>
    private int GetBallHitType(float distance)
    {

        if (Constant.latehit)
        {
            return 4;
        }
        else
        {
            if (distance < 1.3f)
            {
                return 1;
            }
            else if (distance >= 1.3f && distance < 3f)
            {
                return 2;
            }
            return 3;
        }
    }

    public IEnumerator Setup_hand(int tmpval, string str)
    {
        // Realtime wait, so it still finishes while Time.timeScale is 0.
        yield return new WaitForSecondsRealtime(3);
        groundshow = tmpval;
        Hand_Display(true);
        Hand_Point_Custom_position(Constant.next_pos);
        hand_focus(true);
        Scorecard.Inst.Show_help_text.text = str;
    }
    /// <summary>
    /// The particle is only switched on here; move_handobj_routine switches it off.
    /// </summary>
    internal void Hand_Display(bool show)
    {
        hand_obj.gameObject.SetActive(show);
        help_txt_popup.gameObject.SetActive(show);
        if (show)
        {
            hand_particle.SetActive(true);
        }
    }
    /// <summary>
    /// Converts a screen point to the canvas and zeroes local z so the hand stays on the canvas
    /// plane.
    /// </summary>
    internal void Hand_Point_Mouse_position(Vector3 position)
    {
        position = BasicStuff.get_canvas_point(_canvas_rect, _UIcam, position);
        hand_obj.position = position;
        Vector3 _tmp = hand_obj.localPosition;
        _tmp.z = 0;
        hand_obj.localPosition = _tmp;
    }

    internal void Hand_Point_Custom_position(Vector3 position)
    {
        // World point to screen through Camera.main, then to the canvas as in
        // Hand_Point_Mouse_position.
        position = Camera.main.WorldToScreenPoint(position);
        position = BasicStuff.get_canvas_point(_canvas_rect, _UIcam, position);
        hand_obj.position = position;
        Vector3 _tmp = hand_obj.localPosition;
        _tmp.z = 0;
        hand_obj.localPosition = _tmp;
    }

    internal Vector3 Hand_Point_Custom_position_return(Vector3 position)
    {
        position = Camera.main.WorldToScreenPoint(position);
        position = BasicStuff.get_canvas_point(_canvas_rect, _UIcam, position);
        return position;
    }

    /// <summary>
    /// Hides all ground highlights; x above 3 stops this object's pulse loop, otherwise
    /// Help_objs[x] is shown and material x % 2 pulsed, so x 3 uses material 1.
    /// </summary>
    internal void Show_Hide_groundfocus(int x)
    {

        for (int _i = 0; _i < Help_objs.Length; _i++)
        {
            Help_objs[_i].SetActive(false);
        }
        if (x > 3)
        {
            iTween.Stop(gameObject);
        }
        else
        {
            Help_objs[x].SetActive(true);
            tmp_met = x % 2;
            focus_ground();
        }
    }
    void focus_ground()
    {
        // Alpha goes from 0.3 to 0.8 over 0.7 s ignoring time scale; oncomplete calls re_focus,
        // which restarts it, so it loops until iTween.Stop on this object.
        iTween.ValueTo(gameObject, iTween.Hash(
              "from", 0.3f,
              "to", 0.8f,
              "time", 0.7f,
              "easetype", iTween.EaseType.linear,
              "onupdate", "FocusingGroundFlip",
              "onupdatetarget", gameObject,
   "oncomplete", "re_focus",
              "oncompletetarget", gameObject,
              "ignoretimescale", true
           ));
    }
    /// <summary>
    /// Changes only the alpha of the selected material, keeping its colour.
    /// </summary>
    private void FocusingGroundFlip(float val)
    {
        Color _tmp = Help_mats[tmp_met].color;
        Color _new_col = new Color(_tmp.r, _tmp.g, _tmp.b, val);
        Help_mats[tmp_met].SetColor("_Color", _new_col);
    }
    void re_focus()
    {
        focus_ground();
    }

    /// <summary>
    /// Loops until the hand object is deactivated: each pass picks a random x between 0 and
    /// next_pos.x, eases the hand toward that point, then snaps back to the start.
    /// </summary>
    internal IEnumerator move_handobj_routine()
    {
        hand_particle.SetActive(false);
        Show_Hide_groundfocus(groundshow);
        Vector3 tmp_start = hand_obj.position;
        // Step shrinks with distance; a 200-unit gap and a fixedDeltaTime of 0.02 give 0.0001, so
        // the inner loop runs about 2000 frames before i passes 0.2.
        float step = (1 / (tmp_start - Constant.next_pos).magnitude) * Time.fixedDeltaTime;
        Vector3 target = Constant.next_pos;
        while (true)
        {
            target.x = UnityEngine.Random.Range(0, Constant.next_pos.x);
            float i = 0;
            while (i <= 0.2f)
            {

                i += step;
                hand_obj.position = Vector3.Lerp(hand_obj.position, target, i);
                Vector3 tmp = hand_obj.localPosition;
                tmp.z = 0;
                hand_obj.localPosition = tmp;
                if (!hand_obj.gameObject.activeSelf)
                {
                    yield break;
                }
                yield return null;
            }
            hand_obj.position = tmp_start;
            Vector3 tmp1 = hand_obj.localPosition;
            tmp1.z = 0;
            hand_obj.localPosition = tmp1;
        }
    }
    internal void move_handobj()
    {
        // Ping-pongs the hand to next_pos and back every 2 s, easing out.
        iTween.MoveTo(hand_obj.gameObject, iTween.Hash(
                          "position", Constant.next_pos,
                            "time", 2f,
                              "easetype", iTween.EaseType.easeOutExpo,
                            "looptype", iTween.LoopType.pingPong));
    }

    internal void hand_focus(bool check)
    {
        if (check)
        {
            // Pulses between full scale and Constant._ball_low_scale every 0.4 s; the false branch
            // stops every tween on the hand, movement ones included.
            hand_obj.localScale = Vector3.one;
            iTween.ScaleTo(hand_obj.gameObject, iTween.Hash(
                      "scale", Constant._ball_low_scale,
                      "time", 0.4f,
                      "looptype", iTween.LoopType.pingPong));
        }
        else
        {
            iTween.Stop(hand_obj.gameObject);
            hand_obj.localScale = Vector3.one;
        }
    }



    /// <summary>
    /// Moves the tutorial on one step per completed move: the first step prompts a touch in the
    /// service area, later steps on first service animate a swipe toward the serve target.
    /// </summary>
    void Help_Re_run()
    {
        Constant.movecount++;
        Hand_Display(true);
        if (Constant.movecount > 1)
        {
            hand_focus(false);
            if (Constant.First_Service)
            {
                if (Constant.Serviceside)
                {
                    // Serviceside picks the serve target side; it is then converted from a world
                    // point to a canvas point before the hand routine uses it.
                    Constant.next_pos = new Vector3(-2f, -4.7f, 0);
                }
                else
                {
                    Constant.next_pos = new Vector3(2f, -4.7f, 0);
                }
                Hand_Point_Custom_position(Playingscript.Inst._CurrentUser.position);
                Constant.prev_pos = hand_obj.position;
                Constant.next_pos = Hand_Point_Custom_position_return(Constant.next_pos);
                move_hand_routine = move_handobj_routine();
                StartCoroutine(move_hand_routine);
                Scorecard.Inst.Show_help_text.text = "Swipe in the highlighted direction to make correct service.";
            }
            else
            {
                Hand_Display(false);
            }


        }
        else
        {

            Scorecard.Inst.Show_help_text.text = "Touch any where in the highlighted area to update service start position.";
            Hand_Point_Custom_position(Constant.prev_pos);
            hand_focus(true);
        }
        // Replaces the prev_pos set above with next_pos, which on first service is already a
        // canvas point by this line.
        Constant.prev_pos = Constant.next_pos;
    }
}
