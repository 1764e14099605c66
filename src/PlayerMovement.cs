using System.Collections;
using UnityEngine;

/// <summary>
/// Moves the main match's two players (Playingscript's _CurrentUser and _OppUser): the receiver
/// chases the ball target each physics step and swings when the ball comes within reach. The
/// counterpart of SplitPlayerMovement; taps and runs are handled by SwipeDetect.
/// </summary>
public class PlayerMovement : MonoBehaviour
{
    public static PlayerMovement Inst;
    public AnimateTrigger oppAnimtrigger;
    public Transform CenterReferencePoint;
    [SerializeField] private LineRenderer Hit_line;
    private float travel;
    internal Transform _movetransform;
    internal bool HitShot = true;
    // Cleared by Playingscript once a point is decided and set again for the next one; while it is
    // false nobody chases or swings at the ball.
    internal bool follow_ball = true;

    private void Awake()
    {
        Inst = this;
    }
    private void Start()
    {
        // Only the opponent model of the opponent's gender is switched on, so the trigger whose
        // "Result" SwipeDetect reads is taken from that model, as the split version indexes
        // opp[Constant._oppgender].
        AnimateTrigger active = Playingscript.Inst._oppuser[(int)GS.Inst.OppInfo.Gender]._animator.GetComponent<AnimateTrigger>();
        if (active != null)
            oppAnimtrigger = active;
    }
    private void FixedUpdate()
    {
        if (Constant._destroyball || !follow_ball)
            return;

        Transform user = Playingscript.Inst._CurrentUser;
        Transform opp = Playingscript.Inst._OppUser;
        bool inside = false;
        // HitShot gates the hit so each shot triggers a stroke once; it is set false on contact
        // and set true again by TennisBall when the next shot is on its way.
        if (HitShot)
        {
            if (Constant.Turn)
            {
                inside = BasicStuff.findRightDistance(TennisBall.Inst.transform.position, user.position);
                if (inside)
                {
                    Constant.pitchdistance = Mathf.Abs(Constant.pitchpos.z - user.position.z);
                    HitShot = false;
                    user.localEulerAngles = Vector3.zero;
                    ballHitatHeightTrriger(true, Playingscript.Inst._currentuser[Constant._usergender]._animator);
                    if (GS.Inst._isHelp)
                        HelpSwipeHint();
                }
            }
            else
            {
                inside = BasicStuff.findRightDistance(TennisBall.Inst.transform.position, opp.position);
                if (inside)
                {
                    Constant.pitchdistance = Mathf.Abs(Constant.pitchpos.z - opp.position.z);
                    HitShot = false;
                    // The opponent faces the other way, so its rest rotation is 180 degrees around
                    // y, matching ResetUserState.
                    opp.localEulerAngles = new Vector3(0, 180f, 0);
                    ballHitatHeightTrriger(false, Playingscript.Inst._oppuser[Constant._oppgender]._animator);
                }
            }
        }
        // Only runs while a target is pending; exact vector equality stops the chase once the
        // position lands on the target.
        if (_movetransform != null && _movetransform.position != Constant._targetPos)
        {
            travel = Time.deltaTime * Constant._speed;
            Constant._startPos = _movetransform.position;

            // Clamps the target z between the two baselines so a player is never sent behind its
            // own or the opponent's baseline.
            if (Constant._targetPos.z >= CourtBoundary.z_OppBaseline)
                Constant._targetPos.z = CourtBoundary.z_OppBaseline;
            else if (Constant._targetPos.z <= CourtBoundary.z_UserBaseline)
                Constant._targetPos.z = CourtBoundary.z_UserBaseline;

            if (HitShot)
            {
                BasicStuff.movementAnimation(Constant.Turn ? "User" : "Opp",
                    Constant._startPos, Constant._targetPos, Constant.hit_inside_outside);
            }

            // Holds movement until about 0.1 seconds have accumulated in Constant.wait, giving the
            // stroke a short start delay.
            if (Constant.wait >= 0.1f)
            {
                // Eases toward the target: each step closes a fixed share of the remaining gap.
                _movetransform.position =
                    Vector3.Lerp(Constant._startPos, Constant._targetPos, travel);
            }
            else
            {
                Constant.wait += Time.deltaTime;
            }
        }
    }

    private void ballHitatHeightTrriger(bool isUser, Animator anim)
    {
        // Stops any running sideways run before the stroke so the run doesn't keep moving the
        // player during the swing.
        if (isUser)
        {
            if (Constant.user_routine_running)
                SwipeDetect.Inst.StopTranslateAnimate(true);
        }
        else
        {
            if (Constant.opp_routine_running)
                SwipeDetect.Inst.StopTranslateAnimate(false);
        }
        int _rnd_no = 1;
        // Picks a stroke suffix from how far the bounce was from the player along z. Random.Range
        // with ints excludes the upper bound.
        if (Constant.pitchdistance <= 0.5f || !Constant.valid_pitch)
        {
            if (!Constant.anim_clip_name.Equals("Forehand"))
                 _rnd_no = 1;
            else _rnd_no = Random.Range(1, 3);
        }
        else if (Constant.pitchdistance >= 5f)
        {
            if (!Constant.anim_clip_name.Equals("Forehand"))
                _rnd_no = 5;
            else _rnd_no = 6;
        }
        else if (Constant.pitchdistance < 5f && Constant.pitchdistance >= 3.5f)
        {
            if (!Constant.anim_clip_name.Equals("Forehand"))
                _rnd_no = Random.Range(3, 5);
            else _rnd_no = Random.Range(4, 6);
        }
        else if (Constant.pitchdistance < 3.5f && Constant.pitchdistance >= 2.0f)
        {
            if (!Constant.anim_clip_name.Equals("Forehand"))
                _rnd_no = 2;
            else _rnd_no = 3;
        }
        else
        {
            if (!Constant.anim_clip_name.Equals("Forehand"))
                _rnd_no = 1;
            else _rnd_no = Random.Range(1, 3);
        }
        // Appends to the clip name in place; BasicStuff.target_Positionchanged resets it to the
        // bare stroke name for every new shot.
        Constant.anim_clip_name += _rnd_no;
        Playingscript.Inst.Anim_ClipTrigger(anim);
    }

    /// <summary>
    /// Tutorial only: freezes play at the user's stroke and shows the hand sliding toward the
    /// opponent's court. SwipeDetect's tap restores the time scale and the animator speed and stops
    /// move_hand_routine.
    /// </summary>
    private void HelpSwipeHint()
    {
        Time.timeScale = 0;
        Playingscript.Inst._currentuser[Constant._usergender]._animator.speed = 0;
        SwipeDetect swipe = SwipeDetect.Inst;
        swipe.Hand_Display(true);
        swipe.hand_focus(false);
        swipe.Hand_Point_Custom_position(Playingscript.Inst._CurrentUser.position);
        Constant.prev_pos = swipe.hand_obj.position;
        Constant.next_pos = swipe.Hand_Point_Custom_position_return(new Vector3(CourtBoundary.x_Centerline, CourtBoundary.y_pos, CourtBoundary.z_OppBaseline));
        swipe.move_hand_routine = swipe.move_handobj_routine();
        swipe.StartCoroutine(swipe.move_hand_routine);
        Scorecard.Inst.Show_help_text.text = "Swipe toward the opponent's court to return the ball.";
    }

    /// <summary>
    /// Called by TennisBall each step while the ball is over the court.
    /// </summary>
    public void Movement()
    {
        if (!Constant._destroyball && follow_ball && _movetransform != null)
        {
            Vector3 tmpPos = TennisBall.Inst.transform.position;
            // Nudges the target z toward the net, by two thirds of a normal step, on whichever
            // side the ball currently is.
            float dist = Time.deltaTime * Constant._speed / 1.5f;
            if (tmpPos.z > CourtBoundary.z_NetPostline)
                Constant._targetPos.z -= dist;
            else
                Constant._targetPos.z += dist;
        }
    }

    /// <summary>
    /// Linear move of obj from start to end over time seconds.
    /// </summary>
    internal IEnumerator MoveObject(GameObject obj, Vector3 start, Vector3 end, float time)
    {
        float i = 0;
        float rate = 1.0f / time;
        while (i < 1)
        {
            i += Time.deltaTime * rate;
            obj.transform.position = Vector3.Lerp(start, end, i);
            yield return null;
        }
    }

    internal void ResetUserState(string name)
    {
        if (name.Equals("User"))
        {
            Playingscript.Inst._CurrentUser.localEulerAngles = Vector3.zero;
            BasicStuff.PlayerMoveAnimation(Playingscript.Inst._currentuser[Constant._usergender]._animator, -1f, -1f, -1f);
        }
        else
        {
            Playingscript.Inst._OppUser.localEulerAngles = new Vector3(0f, 180f, 0f);
            BasicStuff.PlayerMoveAnimation(Playingscript.Inst._oppuser[Constant._oppgender]._animator, -1f, -1f, -1f);
        }
    }

    /// <summary>
    /// Draws the serve aim line on the court from x startX at the user's end to x endX at the
    /// opponent's end, then fades it out over one second.
    /// </summary>
    internal void Hit_shot_line(float startX, float endX)
    {
        Hit_line.positionCount = 2;
        Hit_line.SetPosition(0, new Vector3(startX, CourtBoundary.y_line, -CourtBoundary.z_line));
        Hit_line.SetPosition(1, new Vector3(endX, CourtBoundary.y_line, CourtBoundary.z_line));
        LineWidth(0.03f);
        // The callbacks are found by name on this GameObject, so LineWidth and ResetHitLine must
        // keep these names.
        iTween.ValueTo(gameObject, iTween.Hash("time", 1f, "from", 0.03f, "to", 0f, "easetype", iTween.EaseType.easeInOutSine, "onupdate", "LineWidth", "onupdatetarget", gameObject, "oncomplete", "ResetHitLine", "oncompletetarget", gameObject));
    }

    void LineWidth(float val)
    {
        Hit_line.startWidth = val;
        Hit_line.endWidth = val;
    }

    void ResetHitLine()
    {
        Hit_line.positionCount = 0;
    }
}
