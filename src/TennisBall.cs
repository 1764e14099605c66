/*
 * Drives the ball on each physics step. It detects when the ball reaches _OppUser or _CurrentUser
 * and turns that into a return shot, judges bounces when the ball collides, and ends the rally
 * through Playingscript with a labelled DestroyBall. Almost all rally state lives in static
 * Constant fields, which Playingscript, PlayerMovement and the socket code also read. FixedUpdate
 * runs Ball_Movement, then Re_Positionusers, then the slow-motion check, while OnCollisionEnter
 * records pitches, net touches and faults between returns. After each return, AbleToHit sets where
 * and how fast the receiving player runs, and Update_Smartness may shorten that run so the
 * receiver falls short.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TennisBall : MonoBehaviour
{
    /// <summary>
    /// Set in Awake so other scripts can reach the active ball. A second TennisBall would replace
    /// it.
    /// </summary>
    public static TennisBall Inst;
    /// <summary>
    /// Counts only returns made in the _OppUser branch of Ball_Movement; the _CurrentUser branch
    /// does not add to it.
    /// </summary>
    internal int HitCount = 0;

    [SerializeField] private TrailRenderer _BallTrail;
    [SerializeField] private GameObject slowPrefeb;

    public Rigidbody BallBody;

    /// <summary>
    /// Set when the ball hits the Net collider and cleared on the next return in either branch.
    /// While it is set, collision points are added to ball_pitch_list and the in-flight FAULT check
    /// at the end of Ball_Movement is skipped.
    /// </summary>
    internal bool net_touch;
    /// <summary>
    /// Cleared on every return, so it holds only the contact points recorded since the last hit.
    /// </summary>
    internal List<Vector3> ball_pitch_list = new List<Vector3>();

    //-----------------------------------------//Private Variables //--------------------------------------------------------

    private Vector3 Set_Pos, _target_Pos, _Direction;
    /// <summary>
    /// Counts _OppUser returns. In help mode, any return after the first ends the rally as OUT.
    /// </summary>
    private int robohit_cnt = 0;
    /// <summary>
    /// True once the ball has collided with anything since the last return. If a return is judged
    /// invalid before any collision and the ball is beyond a singles sideline, Turn is flipped,
    /// which reverses who_out.
    /// </summary>
    private bool _Check_Pitch = false;
    /// <summary>
    /// Set true at the end of any collision that did not end the rally, and never reset here. It
    /// picks the higher bounce drag, skips the service-box check, and stops the velocity being
    /// divided by 1.4 when the ball target is predicted.
    /// </summary>
    private bool first_pitch = false; 

    //-----------------------------------------//Animation Variables //--------------------------------------------------------
    private Vector3 tmp_Target, tmp_Init;



    //********************************* System Function */
    private void Awake()
    {
        Inst = this;
        Constant.smoothangle = Random.Range(9.5f, 10.5f);
        // Keeps the trail's GameObject from being destroyed after the trail sits idle between
        // shots.
        _BallTrail.autodestruct = false;

    }
    private void Start()
    {
        BallBody.drag = 1;

        // Clears the end-of-rally flag, so that Ball_Movement and OnCollisionEnter act on this
        // ball.
        Constant._destroyball = false;

        _BallTrail.material.color = BasicStuff.HexToColor("FFFFFF64");
        // The net collider is enabled here and again on every return, because a net hit switches
        // it off.
        Playingscript.Inst.NetCollider.enabled = true;
    }
    private void FixedUpdate()
    {
        // Ball_Movement runs first, so a return made on this step has already set
        // Constant._targetPos and PlayerMovement's target before Re_Positionusers calls Movement.
        Ball_Movement();
        Re_Positionusers();

        if (Constant._isLive)
        {
            SlowBallWhenUserHit();
        }
    }
    void SlowBallWhenUserHit()
    {
        // A time scale that has already been lowered below 0.45 is not re-rolled on later steps.
        if (Constant.slow && !Constant.Turn && Time.timeScale >= 0.45f)
        {
            // Uses localPosition, unlike the world position used elsewhere in this class, and
            // slows only once the ball is past the net line.
            if (gameObject.transform.localPosition.z > CourtBoundary.z_NetPostline)
            {
                Time.timeScale = Random.Range(0.35f, 0.45f);
            }
        }
    }
    void Re_Positionusers()
    {
        Vector3 BallPos = transform.position;
        // Players move only while the ball is strictly between a baseline and the net line on
        // either side. With the ball exactly on the net line, or behind a baseline, Movement is
        // not called.
        if ((BallPos.z < CourtBoundary.z_NetPostline && BallPos.z > CourtBoundary.z_UserBaseline) || (BallPos.z < CourtBoundary.z_OppBaseline && BallPos.z > CourtBoundary.z_NetPostline))
        {
            PlayerMovement.Inst.Movement();
        }
    }

    private void OnCollisionEnter(Collision collisioninfo)
    {
        
        // Any collision, the net included, counts as a pitch since the last return.
        _Check_Pitch = true;
        ++Playingscript.Inst.collide_count;
        // Hides the direction line that the _CurrentUser return draws.
        Playingscript.Inst.ballRenderdir.enabled = false;

        // The net contact that first sets net_touch is not added itself, because this check runs
        // before the flag is set.
        if (net_touch)
        {
            ball_pitch_list.Add(collisioninfo.contacts[0].point);
        }

        // Once a rally has ended, collisions still update the count and the pitch list above but
        // are otherwise ignored.
        if (Constant._destroyball)
            return;

        if (collisioninfo.collider.CompareTag("Net"))
        {
            Playingscript.Inst.NetCollider.enabled = false;
            Constant.Ace_Check = false;
            net_touch = true;

            // Turn is true after an _OppUser return and false after a _CurrentUser return, so
            // who_out is true when _CurrentUser hit last. Every OUT, FAULT and WIDE in this class
            // uses the same !Turn rule.
            Constant.who_out = !Constant.Turn;
            if (Constant.who_out)
            {
                GS.Inst.gameInfo._userofflinedata.NetApproach += 1;
            }
            else
            {
                GS.Inst.gameInfo._oppofflinedata.NetApproach += 1;
            }

            DestroyBall("OUT");
            // Set after the rally is ended, so the dead ball slows with a random drag of 1 to 1.2.
            BallBody.drag = Random.Range(1f, 1.2f);
            return;
        }

        // Every non-net collision, on the court or not, gets a pitch mark at its first contact
        // point.
        StartCoroutine(Playingscript.Inst.Add_Remove_Pitch_Mark(collisioninfo.contacts[0].point));

        if (collisioninfo.collider.CompareTag("RayCourt"))
        {
            SoundManager.Inst.PlaySFX(3);
            // Bounces after the first get more drag (0.47) than the first bounce (0.17).
            BallBody.drag = first_pitch?0.47f:0.17f;

            Vector3 pos = collisioninfo.contacts[0].point;
            // Runs only on this ball's first bounce and only if the net was not touched. A bounce
            // beyond either service line, or past the centre line on the side chosen by
            // Serviceside, is a FAULT.
            if (!net_touch && !first_pitch)
            {
                if (pos.z >= CourtBoundary.z_OppServiceDeadline || pos.z <= CourtBoundary.z_UserServiceDeadline || (Constant.Serviceside ? pos.x >= CourtBoundary.x_CenterDeadline : pos.x <= -CourtBoundary.x_CenterDeadline))
                {
                    Constant.Ace_Check = false;
                    Constant.who_out = !Constant.Turn;
                    DestroyBall("FAULT");
                    return;
                }
            }

            // ServiceCount is 1 right after a return made with First_Hit set and ServiceCount at 0
            // (0 + 1), so a wide bounce off that shot is a FAULT. Off any other shot it is WIDE.
            if (pos.x <= CourtBoundary.x_LeftSinglesideDeadline || pos.x >= CourtBoundary.x_RightSinglesideDeadline)
            {
                Constant.who_out = !Constant.Turn;
                Constant.Ace_Check = false;
                // code for wide
                if (Constant.ServiceCount == 1)
                {
                    DestroyBall("FAULT");
                }
                else
                {
                    DestroyBall("WIDE");
                }
                return;
            }
        }

        if (GS.Inst._isHelp)
        {
            SwipeDetect.Inst.Show_Hide_groundfocus(4);
        }
        
        Constant.valid_pitch = true;
        Constant.pitchpos = collisioninfo.contacts[0].point;
        UpdateballCollisionangle();

        first_pitch = true; 
    }

    void UpdateballCollisionangle()
    {
        // The first bounce while firstcollide is 0 adds only 0.05 to the upward speed and sets the
        // flag; later bounces add 0.6. For example, a vertical speed of -3 becomes -2.95 on the
        // first bounce and -2.4 afterwards. firstcollide is not reset in this class.
        if (Constant.firstcollide == 0)
        {
            BallBody.velocity = new Vector3(BallBody.velocity.x, BallBody.velocity.y + 0.05f, BallBody.velocity.z);
            Constant.firstcollide = 1;
        }
        else
        {
            BallBody.velocity = new Vector3(BallBody.velocity.x, BallBody.velocity.y + 0.6f, BallBody.velocity.z);
        }

    }

    void RobotHitBallTrail()
    {
        // Each skill level speeds up the whole game with a random time scale in its own band, then
        // picks trail style 1, 2 or 3 from where the scale fell. For medium, 1.07 is at least 1.06
        // but below 1.08, so it gets style 2. Other levels leave the time scale and the trail
        // unchanged.
        if (GS.Inst.OppInfo.smartness == SmartLevel.easy_level)
        {
            Time.timeScale = Random.Range(1, 1.05f);
            BasicStuff.changeBallTrail(_BallTrail, Time.timeScale >= 1.03f ? Time.timeScale >= 1.04f ? 1 : 2 : 3);
        }
        else if (GS.Inst.OppInfo.smartness == SmartLevel.medium_level)
        {
            Time.timeScale = Random.Range(1.05f, 1.1f);
            BasicStuff.changeBallTrail(_BallTrail, Time.timeScale >= 1.06f ? Time.timeScale >= 1.08f ? 1 : 2 : 3);
        }
        else if (GS.Inst.OppInfo.smartness == SmartLevel.hard_level)
        {
            Time.timeScale = Random.Range(1.1f, 1.15f);
            BasicStuff.changeBallTrail(_BallTrail, Time.timeScale >= 1.12f ? Time.timeScale >= 1.13f ? 1 : 2 : 3);
        }
    }

    void Ball_Movement()
    {
        //--------------------------------//////////////////////////// User //////////////////////////////////////
        if (Constant._destroyball)
            return;
        Vector3 BallPos = transform.position;


        // _OppUser return: fires when the ball reaches _OppUser's z while Hit is false. Hit is set
        // true below, so this fires once per crossing, and the _CurrentUser branch then waits for
        // Hit to be true.
        if (BallPos.z >= Playingscript.Inst._OppUser.position.z && !Constant.Hit)
        {
            Playingscript.Inst.NetCollider.enabled = true;
            Playingscript.Inst.user_re_pos = true;
            Constant.user_translate_duration = false;
            //if we're in a real live game with friend
            if (Constant._isLive && !Constant.Getdataornot && !Constant.is_Robot)
            {
                // In a live game against a person, until Getdataornot is set this step only slows
                // time to 0.05–0.08 and returns. Hit stays false, so the check repeats on the next
                // step.
                Time.timeScale = Random.Range(0.05f, 0.08f);
                return;
            }
            // Adds one for a return made while First_Hit is set, and drops to 0 for any other
            // return.
            Constant.ServiceCount = Constant.First_Hit ? Constant.ServiceCount + 1 : 0;
            // Turn is set before the validity checks, so the who_out derived below refers to this
            // return unless the sideline flip reverses it.
            Constant.Hit = Constant.Turn = true;
            // In help mode, every _OppUser return after the first ends the rally as OUT.
            if (GS.Inst._isHelp && robohit_cnt >= 1)
            {
                Constant.who_out = !Constant.Turn;
                DestroyBall("OUT");
                return;
            }
            //if we're in a fake live game with bot
            if (Constant._isLive && Constant.is_Robot)
            {
                // The random third argument to InValid_Shot is 0.95–1 against a bot in live play
                // and 0.9–0.95 offline.
                if (BasicStuff.InValid_Shot(transform.position.x, Playingscript.Inst._OppUser.position.x, Random.Range(0.95f, 1f)))
                {
                    if (!_Check_Pitch)
                    {
                        if (transform.position.x <= CourtBoundary.x_LeftSinglesideDeadline || transform.position.x >= CourtBoundary.x_RightSinglesideDeadline)
                        {
                            Constant.Turn = !Constant.Turn;
                        }
                    }
                    Constant.who_out = !Constant.Turn;
                    
                    DestroyBall("OUT");
                    return;

                }
            }
            else if (!Constant._isLive)
            {
                if (BasicStuff.InValid_Shot(transform.position.x, Playingscript.Inst._OppUser.position.x, Random.Range(0.9f, 0.95f)))
                {
                    if (!_Check_Pitch)
                    {
                        if (transform.position.x <= CourtBoundary.x_LeftSinglesideDeadline || transform.position.x >= CourtBoundary.x_RightSinglesideDeadline)
                        {
                            Constant.Turn = !Constant.Turn;
                        }
                    }
                    Constant.who_out = !Constant.Turn;
                    DestroyBall("OUT");
                    return;

                }
            }
            net_touch = false;

            Constant._able_to_hit = true;

            // On a return that is not the first hit, drag is a random 0.6–0.65, or Constant._drag
            // in a live game against a person.
            if (!Constant.First_Hit)
            {
                BallBody.drag = Random.Range(0.6f, 0.65f);
                if (Constant._isLive && !Constant.is_Robot)
                {
                    BallBody.drag = Constant._drag;
                }
                Constant.Ace_Check = false;
                SoundManager.Inst.PlaySFX(Random.Range(1, 3));
            }


            

            Vector3 smart_pos = Playingscript.Inst._CurrentUser.position;
            // Aims at z = -7; y is forced to 0 just before the direction is built.
            smart_pos.z = -7;
            // On the first hit, the aim goes toward the right singles line when _OppUser's x is
            // negative and toward the left otherwise, starting 0.5 from the centre line. Otherwise
            // smart_robot picks the x after flipping the player's x with even odds, using
            // help_level in help mode.
            if (Constant.First_Hit)
            {
                if (Playingscript.Inst._OppUser.position.x < 0)
                {
                    smart_pos.x = Random.Range(CourtBoundary.x_Centerline + .5f, CourtBoundary.x_RightSinglesideline);
                }
                else
                {
                    smart_pos.x = Random.Range(CourtBoundary.x_Centerline - .5f, CourtBoundary.x_LeftSinglesideline);
                }

                BasicStuff.changeBallTrail(_BallTrail, 1);
            }
            else
            {
                smart_pos.x = smart_robot(Random.Range(0f, 1f) > .5f ? -smart_pos.x : smart_pos.x, GS.Inst._isHelp ? SmartLevel.help_level : GS.Inst.OppInfo.smartness);
            }

            smart_pos.y = 0;
            _Direction = TennisBallHitSelection.GetNewDirection(smart_pos, transform.position);

            // In a live game against a person the ball is not launched from _Direction. Its
            // position, its velocity and _OppUser's spot come from the Constant values mirrored by
            // GiveReverse, and _Direction.x is replaced to match that shot.
            if (Constant._isLive)
            {
                if (Constant.is_Robot)
                {
                    BallBody.velocity = TennisBallHitSelection.GetBallVelocity(_Direction);
                }
                else
                {
                    Playingscript.Inst._OppUser.position = BasicStuff.GiveReverse(Constant.reset_pos);
                    Constant.ball_position = BasicStuff.GiveReverse(Constant.ball_position);
                    transform.position = Constant.ball_position;
                    BallBody.velocity = BasicStuff.GiveReverse(Constant.ballVelocity);
                    if (Constant.First_Hit)
                    {
                        //if in first hit , no serve hit is always center
                        _Direction.x = -Constant.BallTargetLocation.x;
                    }
                    else
                    {
                        _Direction.x = BallBody.velocity.x;
                    }
                }
            }
            else
            {
                BallBody.velocity = TennisBallHitSelection.GetBallVelocity(_Direction);
            }

            ball_pitch_list.Clear();

            // Offline or against a bot, a non-first return also changes the time scale and trail
            // through RobotHitBallTrail. Against a person, only the trail colour and length are
            // set.
            if (!Constant.First_Hit)
            {
                if (!Constant._isLive)
                {
                    //offline
                    RobotHitBallTrail();
                }
                else
                {
                    if (Constant.is_Robot)
                    {
                        //online against robot
                        RobotHitBallTrail();
                    }
                    else
                    {
                        //online against user
                        _BallTrail.material.color = BasicStuff.HexToColor("FFFFFF64");
                        _BallTrail.time = Random.Range(0.2f, 0.22f);
                    }
                }
            }

            // Set_Pos takes _OppUser's y and z with the ball's x. _OppUser is moved after the hit
            // only offline or against a bot.
            Set_Pos = Playingscript.Inst._OppUser.position;
            Set_Pos = new Vector3(transform.position.x, Set_Pos.y, Set_Pos.z);
            if (!Constant._isLive || Constant.is_Robot)
            {
                AfterHitResetPos(Set_Pos, Playingscript.Inst._OppUser.gameObject, false);
            }

            // normalized times magnitude is just _Direction, so this is Set_Pos + _Direction. Only
            // its y survives, because ball_ani replaces the rest two lines below.
            Constant.BallTargetLocation = Set_Pos + _Direction.normalized * _Direction.magnitude;

            // Before the first bounce, the velocity is divided by 1.4 for the prediction (for
            // example 14 becomes 10). The target is taken at _CurrentUser's z.
            Vector3 ball_ani = BasicStuff.get_updated_ballTarget(transform.position, first_pitch?BallBody.velocity:BallBody.velocity/1.4f, Playingscript.Inst._CurrentUser.position.z , false);

            ball_ani.y = Constant.BallTargetLocation.y;
            Constant.BallTargetLocation = ball_ani;
            // Runs before First_Hit is cleared, because First_Hit decides whether AbleToHit cuts
            // the ball speed or rolls a miss for _CurrentUser.
            AbleToHit(Playingscript.Inst._CurrentUser.gameObject, Constant.BallTargetLocation, _Direction, true);

            SwipeDetect.Inst.dragging = false;
            Constant.Getdataornot = false;
            Constant.First_Hit = false;
            Playingscript.Inst.ballRenderdir.enabled = false;
            Constant.valid_pitch = false;
            robohit_cnt++;
            _Check_Pitch = false;
            HitCount++;
        }
        //--------------------------------//////////////////////////// User //////////////////////////////////////


        //---------------------------------//////////////////////////// Robot //////////////////////////////////////
        else if (BallPos.z <= Playingscript.Inst._CurrentUser.position.z && Constant.Hit)
        {
            // _CurrentUser return: fires when the ball reaches _CurrentUser's z after an _OppUser
            // return has set Hit.
            Playingscript.Inst.NetCollider.enabled = true;
            if (!Constant.First_Hit)
            {
                // Without a detected swipe, a non-first hit waits, flagging latehit, while the
                // ball is within 1 unit past the player's z. After that, the code below goes ahead
                // and calls OUT because Swipe_detect is still false.
                if (!Constant.Swipe_detect)
                {
                    if (transform.position.z >= Playingscript.Inst._CurrentUser.position.z - 1)
                    {
                        Constant.latehit = true;
                        return;
                    }
                }
            }
            // Hit and Turn both go false here, which re-arms the _OppUser branch and sets who_out
            // for any OUT below.
            Constant.ServiceCount = Constant.First_Hit ? Constant.ServiceCount + 1 : 0;
            Constant.Hit = Constant.Turn = false;
            // No swipe means OUT. A swipe is still OUT when InValid_Shot rejects it with a factor
            // of 0.95–1.1.
            if (!Constant.Swipe_detect || BasicStuff.InValid_Shot(transform.position.x, Playingscript.Inst._CurrentUser.position.x, Random.Range(0.95f, 1.1f)))
            {
                if (!_Check_Pitch)
                {
                    if (transform.position.x <= CourtBoundary.x_LeftSinglesideDeadline || transform.position.x >= CourtBoundary.x_RightSinglesideDeadline)
                    {
                        Constant.Turn = !Constant.Turn;
                    }
                }
                Constant.who_out = !Constant.Turn;
                Playingscript.Inst.Shot_slider.localScale = Vector3.one;
                Playingscript.Inst.Define_Shot_Label(0);
                DestroyBall("OUT");
                return;

            }
            net_touch = false;
            Constant._able_to_hit = true;
            Constant.user_translate_duration = true;
            Vector3 ball_giving_position = Vector3.zero;
            Vector3 new_bal_pos = Vector3.zero;
            // The aim point is z = 7. Its x is 0.4 or 0.2 by gender on the first hit and 0
            // otherwise, then the swipe's x replaces _Direction.x before re_Changedirectionvector
            // reshapes it.
            new_bal_pos.z = 7;


            if (Constant.Swipe_detect)
            {
                new_bal_pos.x = Constant.First_Hit ? (GS.Inst.userInfo.Gender == MyGender.Male ? .4f : .2f) : 0;
                _Direction = TennisBallHitSelection.GetNewDirection(new_bal_pos, transform.position);
                _Direction.x = Constant.SwipeDirection.x;
                Vector3 fresh_direction = transform.position + _Direction.normalized * _Direction.magnitude;
                _Direction = TennisBallHitSelection.re_Changedirectionvector(transform.position, _Direction, fresh_direction.x);
                ball_giving_position = _Direction;
                if (!Constant.First_Hit)
                {
                    // Each shot type sets a global time scale and a drag band, and may push the
                    // aim deeper in z. Type 1 runs at 1.2 with 0.52–0.56 drag and 0.5–1 extra
                    // depth, while type 4 runs at 0.95 with up to 0.5 extra. Other values leave
                    // the time scale and drag unchanged.
                    switch (Constant._shotType)
                    {
                        case 1:
                            Time.timeScale = 1.2f;
                            BallBody.drag = Random.Range(0.52f, 0.56f);
                            ball_giving_position.z += Random.Range(0.5f, 1f);
                            break;
                        case 2:
                            Time.timeScale = 1.1f;
                            BallBody.drag = Random.Range(0.56f, 0.6f);
                            break;
                        case 3:
                            Time.timeScale = 1f;
                            BallBody.drag = Random.Range(0.6f, 0.64f);
                            ball_giving_position.z += Random.Range(-0.5f, 0.2f);
                            break;
                        case 4:
                            Time.timeScale = 0.95f;
                            BallBody.drag = Random.Range(0.6f, 0.64f);
                            ball_giving_position.z += Random.Range(0f, 0.5f);
                            break;
                    }
                    Constant.Ace_Check = false;
                }
            }

            ball_pitch_list.Clear();
            Playingscript.Inst.Define_Shot_Label(Constant._shotType);
            BasicStuff.changeBallTrail(_BallTrail, Constant._shotType);
            if (!Constant.First_Hit)
            {
                SoundManager.Inst.PlaySFX(Random.Range(1, 3));
            }

            // On the first hit, the velocity is not built from the swipe; the stored
            // Constant.ballVelocity is reused.
            if (!Constant.First_Hit)
            {
                BallBody.velocity = TennisBallHitSelection.GetBallVelocity(ball_giving_position);
            }
            else
            {
                BallBody.velocity = Constant.ballVelocity;
            }

            Playingscript.Inst.Shot_slider.localScale = Vector3.one;
            // ballVelocity and reset_pos are stored for the _OppUser branch of a live game against
            // a person, which reads them mirrored.
            Constant.ballVelocity = BallBody.velocity;
            Set_Pos = Playingscript.Inst._CurrentUser.position;
            Constant.reset_pos = Set_Pos;

            Set_Pos = new Vector3(transform.position.x, Set_Pos.y, Set_Pos.z);

            // As in the _OppUser branch, only the y of this sum is kept. The prediction below uses
            // _OppUser's z and passes true.
            Constant.BallTargetLocation = Set_Pos + _Direction.normalized * _Direction.magnitude;

                Vector3 ball_ani = BasicStuff.get_updated_ballTarget(transform.position, first_pitch?BallBody.velocity:BallBody.velocity/1.4f, Playingscript.Inst._OppUser.position.z, true);
            ball_ani.y = Constant.BallTargetLocation.y;
            Constant.BallTargetLocation = ball_ani;
            AbleToHit(Playingscript.Inst._OppUser.gameObject, Constant.BallTargetLocation, _Direction, false);

            // The direction line starts in the trail's colour and ends in white, both at half
            // alpha. OnCollisionEnter hides it on the next contact.
            Color startcolor = _BallTrail.material.color;
            Color endcolor = Color.white;
            startcolor.a = endcolor.a = 0.5f;
            Playingscript.Inst.ballRenderdir.startColor = startcolor;
            Playingscript.Inst.ballRenderdir.endColor = endcolor;

            Playingscript.Inst.ballRenderdir.startWidth = 0.08f;
            Playingscript.Inst.ballRenderdir.endWidth = 0.08f;

            Playingscript.Inst.ballRenderdir.enabled = true;


            Constant.Swipe_detect = false;

            // In live play the first hit is sent as FS and clears user_re_pos; later hits go as
            // CLR. Both carry the drag and the ball position.
            if (Constant._isLive)
            {
                if (Constant.First_Hit)
                {
                    Playingscript.Inst.user_re_pos = false;
                    SocketSenderReceiver.SentCustomRequest("FS", GS.Inst.gameInfo.Userid, GS.Inst.gameInfo.Oppid, SocketSenderReceiver.BroadcastBallHitData(BallBody.drag, transform.position));
                }
                else
                {
                    //CLR is for completesession
                    SocketSenderReceiver.sent_Data("CLR", GS.Inst.gameInfo.Userid, GS.Inst.gameInfo.Oppid, SocketSenderReceiver.BroadcastBallHitData(BallBody.drag, transform.position));
                }
            }

            // Against a person, the time scale is captured for waiting before it drops to 0.04.
            // The captured value already includes the shot type's change, and it is restored after
            // 0.25 s of real time on the first hit or 0.2 s otherwise.
            if (Constant._isLive && !Constant.is_Robot)
            {
                //code to make other camera motion
                Constant.camera_slow_value = Random.Range(-.3f, .3f);
                Constant.cameraslow = true;
                // The integer Range excludes its upper bound, so dir is -1, 0 or 1.
                Constant.dir = Random.Range(-1, 2);
                StartCoroutine(waiting(Constant.First_Hit ? .25f : .2f, Time.timeScale));

                Time.timeScale = .04f;
                Constant.slow = true;

            }


            Constant.First_Hit = false;
            SwipeDetect.Inst.dragging = false;
            Constant.latehit = false; Constant.valid_pitch = false;
            _Check_Pitch = false;


        }
        else if (transform.position.y > -2 && !net_touch)
        {
            // Reached on every step where neither player's condition holds and the ball is above y
            // = -2 without a net touch. who_out follows the !Turn rule, but DestroyBall is called
            // only while ServiceCount is 1.
            Constant.who_out = !Constant.Turn;
            if (Constant.ServiceCount == 1)
            {
                DestroyBall("FAULT");
            }

        }
        //---------------------------------//////////////////////////// Robot //////////////////////////////////////
    }
    /// <summary>
    /// Every rally end in this class passes through here with one of three labels: OUT, FAULT or
    /// WIDE.
    /// </summary>
    void DestroyBall(string str)
    {
        Playingscript.Inst.BeforeDestroyBall(str);
    }

    /// <summary>
    /// Uses real time, so the wait is not stretched by the 0.04 time scale set right after it
    /// starts. It then ends the camera slow-motion, restores the scale and switches back to the
    /// main camera.
    /// </summary>
    IEnumerator waiting(float delay, float timeScale)
    {
        yield return new WaitForSecondsRealtime(delay);
        Constant.cameraslow = false;
        Time.timeScale = timeScale;
        BasicStuff.SetCamera("MainCamera");
    }


    /// <summary>
    /// Picks the target x for an _OppUser return. Easy and medium aim into the half opposite x,
    /// kept 2 or 1 units inside the doubles lines; hard stays at least 1 unit off the centre line
    /// and may reach the doubles line; help aims within 1 unit of _CurrentUser's x. Any other level
    /// returns x unchanged.
    /// </summary>
    float smart_robot(float x, SmartLevel smart)
    {
        switch (smart)
        {
            case SmartLevel.easy_level:
                {
                    if (x > CourtBoundary.x_Centerline)
                    return Random.Range(CourtBoundary.x_LeftDoublesideline + 2, CourtBoundary.x_Centerline);
                    else
                    return Random.Range(CourtBoundary.x_Centerline, CourtBoundary.x_RightDoublesideline -2);
                }
            case SmartLevel.medium_level:
                {
                    if (x > CourtBoundary.x_Centerline)
                    return Random.Range(CourtBoundary.x_LeftDoublesideline + 1, CourtBoundary.x_Centerline);
                    else
                    return Random.Range(CourtBoundary.x_Centerline, CourtBoundary.x_RightDoublesideline - 1);
                }
            case SmartLevel.hard_level:
                {
                    if (x > CourtBoundary.x_Centerline)
                    return Random.Range(CourtBoundary.x_LeftDoublesideline, CourtBoundary.x_Centerline - 1);
                    else
                    return Random.Range(CourtBoundary.x_Centerline + 1, CourtBoundary.x_RightDoublesideline);

                }
            case SmartLevel.help_level:
                {
                    float player_x = Playingscript.Inst._CurrentUser.position.x;
                    return Random.Range(player_x - 1, player_x + 1);
                }
        }
        return x;
    }

    /// <summary>
    /// Does nothing on the first hit. Random.Range(0, 10) gives 0–9, so easy moves z up to 1 unit
    /// toward the net in 4 of 10 cases (6–9), medium up to 2 units in 2 of 10 (8–9), and hard and
    /// other levels always, up to 3. The player then moves only if Pos.x lies outside the
    /// x_Min_centerpos..x_Max_centerpos band.
    /// </summary>
    void AfterHitResetPos(Vector3 Pos, GameObject obj, bool isUser)
    {
        
        if (!Constant.First_Hit)
        {
            Vector3 new_position;

            if (isUser)
            {
                Pos.z = Random.Range(CourtBoundary.z_UserBaseline + 3, CourtBoundary.z_UserBaseline);
            }
            else
            {
                int random_score = Random.Range(0, 10);
                switch (GS.Inst.OppInfo.smartness)
                {
                    case SmartLevel.easy_level:
                        {
                            if (random_score > 5)
                            {
                                Pos.z = Random.Range(CourtBoundary.z_OppBaseline - 1, CourtBoundary.z_OppBaseline);
                            }
                        }
                        break;
                    case SmartLevel.medium_level:
                        {
                            if (random_score > 7)
                            {
                                Pos.z = Random.Range(CourtBoundary.z_OppBaseline - 2, CourtBoundary.z_OppBaseline);
                            }
                        }
                        break;
                    default:
                        Pos.z = Random.Range(CourtBoundary.z_OppBaseline - 3, CourtBoundary.z_OppBaseline);
                        break;
                }
            }


            if (Pos.x <= CourtBoundary.x_Min_centerpos)
            {
                new_position = new Vector3(Random.Range(CourtBoundary.x_LeftSinglesideline + 1, CourtBoundary.x_Centerline), Pos.y, Pos.z);
                StartCoroutine(PlayerMovement.Inst.MoveObject(obj, obj.transform.position, new_position, .1f));
            }
            else if (Pos.x >= CourtBoundary.x_Max_centerpos)
            {
                new_position = new Vector3(Random.Range(CourtBoundary.x_Centerline , CourtBoundary.x_RightSinglesideline - 1), Pos.y, Pos.z);
                StartCoroutine(PlayerMovement.Inst.MoveObject(obj, obj.transform.position, new_position, .2f));
            }
        }
    }

    /// <summary>
    /// Called once per return for the receiving player, after the ball velocity is set. It fills
    /// tmp_Init and tmp_Target, which Update_Smartness reads and may shorten before the target is
    /// clamped and stored.
    /// </summary>
    void AbleToHit(GameObject targetobj, Vector3 _target, Vector3 dir, bool usertype)
    {
        tmp_Target = _target;

        tmp_Init = targetobj.transform.position;
        // ----------ANIMATION-----------
        float difference = (tmp_Init - tmp_Target).magnitude;
        float length = dir.magnitude;
        // Distance to run divided by the shot's length. For example, 6 units away with a direction
        // length of 20 gives 0.3, which falls in Update_Smartness's top band; below 0.15 no miss
        // can be rolled.
        float time = difference / length;

        if (Constant.First_Hit)
        {
            BallBody.drag = 1.1f;
            BallBody.velocity = BallBody.velocity/1.4f;
        }
        else
        {
            Update_Smartness(time, usertype);
        }

        //Fixing player target boundry
        if (tmp_Target.z < CourtBoundary.z_UserBaseline)
        {
            tmp_Target.z = CourtBoundary.z_UserBaseline;
        }
        else if (tmp_Target.z > CourtBoundary.z_OppBaseline)
        {
            tmp_Target.z = CourtBoundary.z_OppBaseline;
        }

        if (tmp_Target.x < CourtBoundary.x_LeftDoublesideline)
        {
            tmp_Target.x = CourtBoundary.x_LeftDoublesideline;
        }
        else if (tmp_Target.x > CourtBoundary.x_RightDoublesideline)
        {
            tmp_Target.x = CourtBoundary.x_RightDoublesideline;
        }
        

        // tmp_Target has been clamped between both baselines in z and the doubles lines in x,
        // after any shortening by Update_Smartness.
        Constant._targetPos = BasicStuff.target_Positionchanged(tmp_Target, tmp_Init);
        // The shot length times 3, or times 2 when a miss was rolled, divided by the ball speed.
        // With a length of 20 and a speed of 15, that is 4, or about 2.67.
        Constant._speed = length * (Constant._able_to_hit ? 3 : 2) / BallBody.velocity.magnitude;
        // When a person's shot is coming to _CurrentUser in a live game, the rolled hit flag and
        // the speed are both replaced by the values in Constant.able and Constant.get_speed.
        if (Constant._isLive && Constant.Turn && !Constant.is_Robot)
        {
            Constant._able_to_hit = Constant.able;
            Constant._speed = Constant.get_speed;
        }

        Constant.wait = 0;

        // Hands the receiver's transform to PlayerMovement, which moves it toward
        // Constant._targetPos.
        PlayerMovement.Inst.HitShot = true;
        PlayerMovement.Inst._movetransform = targetobj.transform;

        //Added for animation
        Vector3 target_pos = targetobj.transform.position;
        Constant.hit_inside_outside = !(BasicStuff.isPointInCircle(target_pos.x, target_pos.z, 2, tmp_Target.x, tmp_Target.z));
        Constant.z_dist = BasicStuff.find_Animation_Trigger_time(Mathf.Abs(BasicStuff.FindDifference(target_pos.x, tmp_Target.x)));
        //Animation End
    }


    /// <summary>
    /// May make the receiver miss. roll is from 1 to 5, and each skill level misses only inside a
    /// narrower window of it. For example, hard misses only when 2 &lt; roll &lt; 2.5, which is 1
    /// roll in 8.
    /// </summary>
    void Update_Smartness(float _time, bool usertype)
    {
        float roll = Random.Range(1f, 5f);
        SmartLevel level = !usertype ? GS.Inst.OppInfo.smartness : GS.Inst.userInfo.smartness;
        float back_len = 0;
        // Longer flight times are checked first, so a time of 0.28 lands in the 0.25 band. Easy
        // misses for half of all rolls (1–3) in the upper two bands and three quarters (1–4) in
        // the lowest.
        if (_time >= .3f)
        {
            //*********** 1
            switch (level)
            {
                case SmartLevel.easy_level:
                    {
                        if (roll > 1 && roll < 3)
                        {
                            Constant._able_to_hit = false;
                            back_len = Random.Range(.85f, .95f);
                        }
                    }
                    break;
                case SmartLevel.medium_level:
                    {
                        if (roll > 1 && roll < 2)
                        {
                            Constant._able_to_hit = false;
                            back_len = Random.Range(.7f, .8f);
                        }
                    }
                    break;
                case SmartLevel.hard_level:
                    {
                        if (roll > 2 && roll < 2.5f)
                        {
                            Constant._able_to_hit = false;
                            back_len = Random.Range(.55f, .65f);
                        }
                    }
                    break;
            }

        }
        else if (_time >= .25f)
        {
            //*************2
            switch (level)
            {
                case SmartLevel.easy_level:
                    {
                        if (roll > 1 && roll < 3)
                        {
                            Constant._able_to_hit = false;
                            back_len = Random.Range(.6f, .7f);
                        }
                    }
                    break;
                case SmartLevel.medium_level:
                    {
                        if (roll > 1 && roll < 2.5f)
                        {
                            Constant._able_to_hit = false;
                            back_len = Random.Range(.5f, .6f);
                        }
                    }
                    break;
                case SmartLevel.hard_level:
                    {
                        if (roll > 2 && roll < 2.5f)
                        {
                            Constant._able_to_hit = false;
                            back_len = Random.Range(.45f, .55f);
                        }
                    }
                    break;
            }
        }
        else if (_time >= .15f)
        {
            //**********3
            switch (level)
            {
                case SmartLevel.easy_level:
                    {
                        if (roll > 1 && roll < 4)
                        {
                            Constant._able_to_hit = false;
                            back_len = Random.Range(.5f, .6f);
                        }
                    }
                    break;
                case SmartLevel.medium_level:
                    {
                        if (roll > 2 && roll < 3)
                        {
                            Constant._able_to_hit = false;
                            back_len = Random.Range(.45f, .5f);
                        }
                    }
                    break;
                case SmartLevel.hard_level:
                    {
                        if (roll > 2 && roll < 2.5f)
                        {
                            Constant._able_to_hit = false;
                            back_len = Random.Range(.4f, .45f);
                        }
                    }
                    break;
            }
        }


        // Any miss re-rolls back_len to 0.1–0.2 and pulls tmp_Target back toward tmp_Init by that
        // much along the line between them. For example, a target 5 units away ends up about 4.85
        // away, so the receiver stops just short.
        if (!Constant._able_to_hit)
        {
            back_len = Random.Range(.1f, .2f);
            tmp_Target = tmp_Init + (tmp_Target - tmp_Init).normalized * ((tmp_Init - tmp_Target).magnitude - back_len);
        }
    }

    //********************************* System Function */


}
