/*
 * Drives both players in a two-player tennis match. Each physics step it checks whether the ball
 * is in hitting range of the side whose turn it is, picks a numbered stroke animation from the gap
 * between the bounce point and the hitter, and slides the shared moving transform toward a target
 * position. Separate coroutines run the user or the opponent across the court. Running flags kept
 * in Constant guard these coroutines, and a hit cancels them. DrawDragLine shows a fading
 * two-point line, driven by iTween callbacks that reach LineWidth and ResetHitLine by name.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Responsible for 2 player movement.
/// </summary>
public class SplitPlayerMovement : MonoBehaviour
{
    /// <summary>
    /// Awake sets this to the instance that woke last. Other scripts reach this component through
    /// it.
    /// </summary>
    public static SplitPlayerMovement Inst;
    public Transform playerTransform;
    public Transform oppTransform;
    public AnimateTrigger[] user;
    public AnimateTrigger[] opp;
    [SerializeField] private LineRenderer Hit_line;
    private float travel;
    private float _distance;
    internal Transform _movetransform;
    private IEnumerator user_coroutine;
    private IEnumerator opp_coroutine;
    /// <summary>
    /// While true, FixedUpdate checks whether the ball has reached the hitter and calls the
    /// movement animation. It is cleared as soon as a stroke is triggered, so a stroke fires once
    /// per true period.
    /// </summary>
    internal bool HitShot = true;

    private void Awake()
    {
        Inst = this;
    }
    private void FixedUpdate()
    {
        // The whole step is skipped while _destroyball is set.
        if (Constant._destroyball)
            return;

        bool inside = false;
        if (HitShot)
        {
            if (Constant.Turn)
            {
                // Constant.Turn picks the hitter: true tests the ball against the user's position,
                // false against the opponent's.
                inside = BasicStuff.findRightDistance(SplitTennisBall.Inst.transform.position, playerTransform.position);
                if (inside)
                {
                    // pitchdistance is the z gap between the bounce point and the hitter.
                    // ballHitatHeightTrriger reads it to choose the stroke number.
                    Constant.pitchdistance = Mathf.Abs(Constant.pitchpos.z - playerTransform.position.z);
                    HitShot = false;
                    SplitPlayingscript.Inst._CurrentUser.localEulerAngles = Vector3.zero;
                    ballHitatHeightTrriger(true, SplitPlayingscript.Inst._currentuser[Constant._usergender]._animator);
                }
            }
            else
            {
                inside = BasicStuff.findRightDistance(SplitTennisBall.Inst.transform.position, oppTransform.position);
                if (inside)
                {
                    Constant.pitchdistance = Mathf.Abs(Constant.pitchpos.z - oppTransform.position.z);
                    HitShot = false;
                    // The opponent is set to 180 degrees about y, the same base rotation
                    // ResetUserState restores. The user gets zero rotation.
                    oppTransform.localEulerAngles = new Vector3(0, 180f, 0);
                    ballHitatHeightTrriger(false, SplitPlayingscript.Inst._oppuser[Constant._oppgender]._animator);
                }
            }
        }
        // The slide only runs while a transform is assigned and it has not yet reached the target.
        if (_movetransform != null && _movetransform.position != Constant._targetPos)
        {
            // travel is a Lerp fraction from the current position, so each step covers that share
            // of the remaining gap. For example, speed 10 and a 0.02 s step give 0.2, which closes
            // 20% of the distance each step.
            travel = Time.deltaTime * Constant._speed;
            Constant._startPos = _movetransform.position;

            // The target z is clamped to the two baselines before any movement is applied.
            if (Constant._targetPos.z >= CourtBoundary.z_OppBaseline)
                Constant._targetPos.z = CourtBoundary.z_OppBaseline;
            else if (Constant._targetPos.z <= CourtBoundary.z_UserBaseline)
                Constant._targetPos.z = CourtBoundary.z_UserBaseline;

            if (HitShot)
            {
                if (Constant.Turn)
                {
                    BasicStuff.movementAnimation("User",
                        Constant._startPos, Constant._targetPos,
                        Constant.hit_inside_outside);
                }
                else
                {
                    BasicStuff.movementAnimation("Opp", Constant._startPos,
                        Constant._targetPos, Constant.hit_inside_outside);
                }
            }

            // Constant.wait holds the transform still until it has built up 0.1 s of delta time.
            if (Constant.wait >= 0.1f)
            {
                _movetransform.position =
                    Vector3.Lerp(Constant._startPos, Constant._targetPos, travel);
            }
            else
            {
                Constant.wait += Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// First stops any run coroutine for the hitter, so the coroutine no longer moves the player
    /// during the stroke. It then picks the stroke number by distance band. Up to 0.5, or an
    /// invalid pitch, gives 1 (forehand 1 or 2). From 2 up to 3.5 gives 2 (forehand 3). From 3.5 up
    /// to 5 gives 3 or 4 (forehand 4 or 5). 5 or more gives 5 (forehand 6). Random.Range with ints
    /// excludes its maximum. For example, 4 with "Forehand" yields Forehand4 or Forehand5.
    /// </summary>
    private void ballHitatHeightTrriger(bool isUser, Animator anim)
    {
        if (isUser)
        {
            if (Constant.user_routine_running)
                StopTranslateAnimate(true);
        }
        else
        {
            if (Constant.opp_routine_running)
                StopTranslateAnimate(false);
        }
        int _rnd_no = 1;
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
        // The digit is appended to the shared Constant string itself, and Anim_ClipTrigger reads
        // it from there.
        Constant.anim_clip_name += _rnd_no;
        Anim_ClipTrigger(anim);
    }

    private void Anim_ClipTrigger(Animator anim)
    {
        string _anim_name = Constant.anim_clip_name;
        // Any non-negative Speed leads to the PlayerMoveAnimation call with all -1 arguments, the
        // same call ResetUserState makes after a run.
        if (anim.GetFloat("Speed") >= 0f)
        {
            BasicStuff.PlayerMoveAnimation(anim, -1f, -1f, -1f);
        }
        // When Side is 1 the stroke is mirrored: a name starting with F becomes Backhand and any
        // other becomes Forehand. The last character is kept as the number, so Forehand4 becomes
        // Backhand4. This relies on the number being a single digit, which the 1 to 6 range
        // ensures.
        if (anim.GetFloat("Side") == 1f)
        {
            string suffix = _anim_name.Substring(_anim_name.Length - 1);
            _anim_name = _anim_name[0] != 'F' ? "Forehand" + suffix : "Backhand" + suffix;
        }
        // Both serve flags are cleared before the stroke trigger is set.
        anim.SetBool("Serve", false);
        anim.SetBool("Rcvserve", false);

        anim.SetTrigger(_anim_name);
    }

    /// <summary>
    /// Nudges the target z by a third less than the per-step speed distance, and the sign depends
    /// on which side of the net line the ball is on. For example, speed 3 with a 0.02 s step shifts
    /// the target by 0.04.
    /// </summary>
    public void Movement()
    {
        if (!Constant._destroyball && _movetransform != null)
        {
            Vector3 tmpPos = SplitTennisBall.Inst.transform.position;
            float dist = Time.deltaTime * Constant._speed / 1.5f;
            if (tmpPos.z > CourtBoundary.z_NetPostline)
                Constant._targetPos.z -= dist;
            else
                Constant._targetPos.z += dist;
        }
    }

    /// <summary>
    /// Ignored while the animator is already moving or a user run is active. The flag is set before
    /// starting, and the coroutine is kept so StopTranslateAnimate can stop it.
    /// </summary>
    internal void user_Animate(Vector3 target)
    {
        if (SplitPlayingscript.Inst._currentuser[Constant._usergender]._animator.GetBool("move") || Constant.user_routine_running) {
            return;
        }
        Constant.user_routine_running = true;
        user_coroutine = translate_User(playerTransform.position, target);
        StartCoroutine(user_coroutine);
    }
    internal void opp_Animate(Vector3 target)
    {
        if (SplitPlayingscript.Inst._oppuser[Constant._oppgender]._animator.GetBool("move") || Constant.opp_routine_running)
        {
            return;
        }
        Constant.opp_routine_running = true;
        opp_coroutine = translate_Opp(oppTransform.position, target);
        StartCoroutine(opp_coroutine);
    }

    /// <summary>
    /// Moves the user from start to end over get_lerp_time(dist) seconds, because rate is 1/time
    /// and i climbs to 1. A ball held in hand is hidden during the run and shown again afterwards.
    /// </summary>
    IEnumerator translate_User(Vector3 start, Vector3 end)
    {
        float angle = BasicStuff.get_re_Angle(start, end);
        float dist = Vector3.Distance(start, end);
        bool tmp_run = false;
        float i = 0, rate = 0;
        float time = BasicStuff.get_lerp_time(dist);
        Animator anim = SplitPlayingscript.Inst._currentuser[Constant._usergender]._animator;

        if (SplitPlayingscript.Inst._currentuser[Constant._usergender]._ball.activeSelf)
        {
            tmp_run = true;
            SplitPlayingscript.Inst._currentuser[Constant._usergender]._ball.SetActive(false);
        }

        // Unless help mode is on, moves whose x change is 0.3 or less are skipped. The ball is
        // restored and the flag is cleared.
        if (!GS.Inst._isHelp) {
            if ((tmp_run && start.x.Equals(end.x)) || BasicStuff.FindDifference(start.x, end.x) <= 0.3f) {
                SplitPlayingscript.Inst._currentuser[Constant._usergender]._ball.SetActive(tmp_run);
                Constant.user_routine_running = false;
                yield break;
            }
        }

        // dist is reused here as the last argument to runnigwithangle, chosen by angle band. The
        // opponent version swaps the 0.5 and 1 values.
        if (angle >= 50f && angle <= 90f)
            dist = 0.5f;
        else if (angle >= 270f && angle <= 310f)
            dist = 1;
        else
            dist = 0;
        anim.SetBool("move", true);
        anim.SetBool("Rcvserve", false);

        BasicStuff.runnigwithangle(SplitPlayingscript.Inst._CurrentUser, anim, angle, 0.01f, 1.5f, dist);
        rate = 1.0f / time;

        while (i < 1)
        {
            i += Time.deltaTime * rate;
            SplitPlayingscript.Inst._CurrentUser.position = Vector3.Lerp(start, end, i);
            yield return new WaitForFixedUpdate();
            // The loop also ends early when the flag is cleared by StopTranslateAnimate or when
            // the opponent's AnimateTrigger animator reports a nonzero Result.
            if (!Constant.user_routine_running || opp[Constant._oppgender].anim.GetInteger("Result") != 0)
                yield break;
        }
        ResetUserState("User");
        anim.SetBool("move", false);

        // A player who held the ball at the start goes back to the serve state with the ball
        // visible.
        if (tmp_run)
        {
            anim.SetBool("Serve", true);
            SplitPlayingscript.Inst._currentuser[Constant._usergender]._ball.SetActive(true);
        }
        Constant.user_routine_running = false;
    }

    /// <summary>
    /// Mirrors translate_User for the opponent. Here the short-move skip applies whatever the help
    /// mode, and the angle band values are swapped.
    /// </summary>
    IEnumerator translate_Opp(Vector3 start, Vector3 end)
    {
        float angle = BasicStuff.get_re_Angle(start, end);
        bool tmp_run = false;
        float dist = Vector3.Distance(start, end);
        float i = 0, rate = 0;
        float time = BasicStuff.get_lerp_time(dist);
        Animator anim = SplitPlayingscript.Inst._oppuser[Constant._oppgender]._animator;

        if (SplitPlayingscript.Inst._oppuser[Constant._oppgender]._ball.activeSelf)
        {
            tmp_run = true;
            SplitPlayingscript.Inst._oppuser[Constant._oppgender]._ball.SetActive(false);
        }

        if ((tmp_run && start.x.Equals(end.x)) || BasicStuff.FindDifference(start.x, end.x) <= 0.3f) {
            SplitPlayingscript.Inst._oppuser[Constant._oppgender]._ball.SetActive(tmp_run);
            Constant.opp_routine_running = false;
            yield break;
        }
        if (angle >= 50f && angle <= 90f)
            dist = 1;
        else if (angle >= 270f && angle <= 310f)
            dist = 0.5f;
        else
            dist = 0;

        anim.SetBool("move", true);
        anim.SetBool("Rcvserve", false);

        BasicStuff.runnigwithangle(SplitPlayingscript.Inst._OppUser, anim, angle, 0.01f, 1.5f, dist);
        rate = 1.0f / time;

        while (i < 1) {
            i += Time.deltaTime * rate;
            SplitPlayingscript.Inst._OppUser.position = Vector3.Lerp(start, end, i);
            yield return new WaitForFixedUpdate();
            if (!Constant.opp_routine_running || opp[Constant._oppgender].anim.GetInteger("Result") != 0) {
                yield break;
            }
        }
        ResetUserState("Opp");
        anim.SetBool("move", false);

        if (tmp_run) {
            anim.SetBool("Serve", true);
            SplitPlayingscript.Inst._oppuser[Constant._oppgender]._ball.SetActive(true);
        }
        Constant.opp_routine_running = false;
    }

    /// <summary>
    /// "User" resets the user to zero rotation. Any other name resets the opponent to 180 degrees
    /// about y.
    /// </summary>
    private void ResetUserState(string name)
    {
        if (name.Equals("User"))
        {
            SplitPlayingscript.Inst._CurrentUser.localEulerAngles = Vector3.zero;
            BasicStuff.PlayerMoveAnimation(SplitPlayingscript.Inst._currentuser[Constant._usergender]._animator, -1f, -1f, -1f);
        }
        else
        {
            SplitPlayingscript.Inst._OppUser.localEulerAngles = new Vector3(0f, 180f, 0f);
            BasicStuff.PlayerMoveAnimation(SplitPlayingscript.Inst._oppuser[Constant._oppgender]._animator, -1f, -1f, -1f);
        }
    }

    /// <summary>
    /// Clearing the running flag here lets the next user_Animate or opp_Animate call start a new
    /// run.
    /// </summary>
    internal void StopTranslateAnimate(bool isuser) {
        if (isuser)
        {
            if (user_coroutine != null) {
                StopCoroutine(user_coroutine);
                user_coroutine = null;
            }
            Constant.user_routine_running = false;
        }
        else
        {
            if (opp_coroutine != null) {
                StopCoroutine(opp_coroutine);
                opp_coroutine = null;
            }
            Constant.opp_routine_running = false;
        }
    }

    /// <summary>
    /// iTween calls this by name when the width tween completes. It empties the line and restores
    /// the width multiplier to 1.
    /// </summary>
    void ResetHitLine()
    {
        Hit_line.positionCount = 0;
        Hit_line.widthMultiplier = 1f;
    }

    internal void DrawDragLine(Vector3 startPoint, Vector3 endPoint)
    {
        Hit_line.positionCount = 2;
        Hit_line.SetPosition(0, startPoint);
        Hit_line.SetPosition(1, endPoint);
        // Tweens the width from 0.03 to 0 over one second through LineWidth, then calls
        // ResetHitLine.
        iTween.ValueTo(gameObject, iTween.Hash("time", 1f, "from", 0.03f, "to", 0f, "easetype", iTween.EaseType.easeInOutSine, "onupdate", "LineWidth", "onupdatetarget", gameObject, "oncomplete", "ResetHitLine", "oncompletetarget", gameObject));
    }

    /// <summary>
    /// This is the iTween onupdate target, and it receives each tweened width value.
    /// </summary>
    void LineWidth(float val)
    {
        Hit_line.widthMultiplier = val;
    }
}
