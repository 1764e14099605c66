/*
 * Reacts to named events from a serve animation and drives the serve: "start" resets per-serve
 * state, "serve" spawns a ball beside the server and slides them forward, and "serviceover" either
 * waits for the ball to cross z = 0 or records a fault and passes the turn. Normal and split modes
 * run parallel handlers, chosen by FirstService, that use Playingscript/SwipeDetect or
 * SplitPlayingscript/SplitSwipeDetect. InitBall carries state from "serve" to "serviceover", so a
 * clip must raise "serve" before "serviceover" for the serve to count. Most results are written to
 * static Constant flags.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimateTrigger : MonoBehaviour {
    internal Animator anim;
    /// <summary>
    /// True only between a "serve" event that spawned a ball and the next "serviceover"; it decides
    /// between waiting for the ball and a fault.
    /// </summary>
    bool InitBall = false;
    /// <summary>
    /// Keeps the running Enable_Touch instance so the coroutine can stop itself by reference.
    /// </summary>
    IEnumerator enable_disable_Touch;
    // Use this for initialization
    void Start() {
        anim = GetComponent<Animator>();
    }
    /// <summary>
    /// Receives the event name as a string and routes it by game mode; both handlers match the
    /// names exactly and log any other name.
    /// </summary>
    public void FirstService(string anim_clip) {
        if (GS.Inst.gameMode != GameMode.SpliteMode) {
            OnFirstService(anim_clip);
        } else {
            OnFirstServiceSplit(anim_clip);
        }
    }
    /// <summary>
    /// Resets the player animators of whichever playing script exists, then disables this Animator
    /// so its pose stays frozen.
    /// </summary>
    public void ChangeObjectRotation() {
        if (SplitPlayingscript.Inst != null) {
            SplitPlayingscript.Inst.ResetPlayerAnimator(true, true);
        }
        if (Playingscript.Inst != null) {
            Playingscript.Inst.ResetPlayerAnimator(true, true);
        }
        anim.enabled = false;
    }
    /// <summary>
    /// The int is passed straight to PlaySFX as a clip index; background music stops afterwards.
    /// </summary>
    public void Serve_warming(int x) {
        SoundManager.Inst.PlaySFX(x);
        SoundManager.Inst.StopBG();
    }
    void OnFirstService(string anim_clip) {
        // Without a swipe detector the event is dropped before any state changes, so background
        // music keeps playing and Ace_Check is left alone.
        if (SwipeDetect.Inst == null) {
            return;
        }
        SoundManager.Inst.StopBG();
        Constant.Ace_Check = true;
        if (Constant._isLive && Playingscript.Inst != null) {
            Playingscript.Inst.StopTimer();
        }
        switch (anim_clip) {
            case "start":
                InitBall = false;
                Scorecard.Inst.TextAnimate(false);
                if (Constant.First_Service) {
                    Constant.start = true;
                }
                break;

            case "falldown":
                break;

            case "serve":
                // First_Service true means the current user serves, so their held ball is hidden;
                // otherwise the opponent's is hidden.
                if (Constant.First_Service) {
                    Playingscript.Inst._currentuser[Constant._usergender]._ball.SetActive(false);
                } else {
                    Playingscript.Inst._oppuser[Constant._oppgender]._ball.SetActive(false);
                }

                // A user serve spawns a ball only when FirstServe > 0 and a swipe was detected.
                // Otherwise it returns early with InitBall still false, so the later "serviceover"
                // counts a fault. In live mode first_serve_success records the result, and an
                // opponent serve returns early while that flag is false.
                if (Constant.First_Service) {
                    if (Constant.FirstServe>0 && Constant.Swipe_detect) {
                        if (Constant._isLive) {
                            Constant.first_serve_success = true;
                        }
                    } else {
                        if (Constant._isLive) {
                            Constant.first_serve_success = false;
                        }
                        return;
                    }

                } else {
                    if (Constant._isLive && !Constant.first_serve_success) {
                        return;
                    }
                }
                InitBall = true;
                // Clears leftover balls so only the new one is in play.
                Playingscript.Inst.Destroy_list_objects(Playingscript.Inst.tmp_tennis_ball_list);
                SoundManager.Inst.PlaySFX((int)MyAudioClip.serve_ball);
                bool _Flip = anim.GetBool("Flip");
                if (Constant.First_Service) {
                    // Offset from the server: a male user with Flip false gets (+0.4, 0.9, 0), and
                    // a female user with Flip true gets (-0.2, 0.8, 0). The opponent branch
                    // mirrors the x sign.
                    float ballHeight = GS.Inst.userInfo.Gender == MyGender.Male ? .9f : .8f;
                    float _correction_val = GS.Inst.userInfo.Gender == MyGender.Male ? .4f : .2f;
                    Vector3 _temppos = Playingscript.Inst._CurrentUser.position + new Vector3(_Flip ? -_correction_val : _correction_val, ballHeight, 0.0f);
                    Playingscript.Inst.instantiateTennisBallAtPosition(_temppos);
                    Vector3 _Start_Pos = new Vector3(Playingscript.Inst._CurrentUser.position.x, Playingscript.Inst._CurrentUser.position.y, Playingscript.Inst._CurrentUser.position.z + 0.5f);
                    // Slides the user 0.5 units along +z over 0.25 s; the opponent branch slides
                    // the other way, along -z.
                    StartCoroutine(moveObject(Playingscript.Inst._CurrentUser, _Start_Pos, 0.25f));
                } else {
                    float ballHeight = GS.Inst.OppInfo.Gender == MyGender.Male ? .9f : .8f;
                    float _correction_val = GS.Inst.OppInfo.Gender == MyGender.Male ? .4f : .2f;
                    Vector3 _temppos = Playingscript.Inst._OppUser.position + new Vector3(_Flip ? _correction_val : -_correction_val, ballHeight, 0.0f);
                    Playingscript.Inst.instantiateTennisBallAtPosition(_temppos);
                    Vector3 _Start_Pos = new Vector3(Playingscript.Inst._OppUser.position.x, Playingscript.Inst._OppUser.position.y, Playingscript.Inst._OppUser.position.z - 0.5f);
                    StartCoroutine(moveObject(Playingscript.Inst._OppUser, _Start_Pos, 0.25f));
                }
                break;

            case "serviceover":
                Constant.is_userServeRun = false;
                // A spawned ball starts the wait for it to cross the net. With no ball, the turn
                // flips, who_out becomes the opposite of the new Turn, ServiceCount goes up, the
                // ball is destroyed with "FAULT" after 0.2 s, and hitting is disabled.
                if (InitBall) {
                    enable_disable_Touch = Enable_Touch();
                    StartCoroutine(enable_disable_Touch);
                } else {
                    NetworkCheck.RespTime = 100;
                    Constant.Turn = !Constant.Turn;
                    Constant.who_out = !Constant.Turn;
                    Constant.ServiceCount++;
                    Playingscript.Inst.DestroyBall_Delay("FAULT", 0.2f);
                    Constant.Getdataornot = false;
                    Constant._able_to_hit = false;
                }
                // Cleared so a later "serviceover" with no new "serve" counts as a fault.
                InitBall = false;
                break;

            default:
                Debug.Log("Default Animate Trigger !!!");
                break;
        }
    }

    /// <summary>
    /// Split-mode counterpart. It does not check the live timer, FirstServe, swipe or
    /// first_serve_success, so every "serve" spawns a ball. It reads gender from the Constant
    /// indices and hides the held ball after spawning it.
    /// </summary>
    void OnFirstServiceSplit(string anim_clip) {
        if (SplitSwipeDetect.Inst == null) {
            return;
        }
        SoundManager.Inst.StopBG();
        Constant.Ace_Check = true;
        switch (anim_clip) {
            case "start":
                InitBall = false;
                SplitPlayingscript.AnimateCenterTxt(false);
                if (Constant.First_Service) {
                    Constant.start = true;
                }
                break;

            case "falldown":
                break;

            case "serve":
                {
                    InitBall = true;
                    SplitPlayingscript.Inst.Destroy_list_objects(SplitPlayingscript.Inst.tmp_tennis_ball_list);
                    SoundManager.Inst.PlaySFX((int)MyAudioClip.serve_ball);
                    bool _Flip = anim.GetBool("Flip");
                    if (Constant.First_Service) {
                        // Gender index 1 gets the taller and wider offsets, 0.9 and 0.4; any other
                        // index gets 0.8 and 0.2.
                        float ballHeight = Constant._usergender == 1 ? .9f : .8f;
                        float _correction_val = Constant._usergender == 1 ? .4f : .2f;
                        Vector3 _temppos = SplitPlayingscript.Inst._CurrentUser.position + new Vector3(_Flip ? -_correction_val : _correction_val, ballHeight, 0.0f);
                        SplitPlayingscript.Inst.InstantiateTennisBall(_temppos);
                        SplitPlayingscript.Inst._currentuser[Constant._usergender]._ball.SetActive(false);
                        Vector3 _Start_Pos = new Vector3(SplitPlayingscript.Inst._CurrentUser.position.x, SplitPlayingscript.Inst._CurrentUser.position.y, SplitPlayingscript.Inst._CurrentUser.position.z + 0.5f);
                        StartCoroutine(moveObject(SplitPlayingscript.Inst._CurrentUser, _Start_Pos, 0.25f));
                    } else {
                        float ballHeight = Constant._oppgender == 1 ? .9f : .8f;
                        float _correction_val = Constant._oppgender == 1 ? .4f : .2f;
                        Vector3 _temppos = SplitPlayingscript.Inst._OppUser.position + new Vector3(_Flip ? _correction_val : -_correction_val, ballHeight, 0.0f);
                        SplitPlayingscript.Inst.InstantiateTennisBall(_temppos);
                        SplitPlayingscript.Inst._oppuser[Constant._oppgender]._ball.SetActive(false);
                        Vector3 _Start_Pos = new Vector3(SplitPlayingscript.Inst._OppUser.position.x, SplitPlayingscript.Inst._OppUser.position.y, SplitPlayingscript.Inst._OppUser.position.z - 0.5f);
                        StartCoroutine(moveObject(SplitPlayingscript.Inst._OppUser, _Start_Pos, 0.25f));
                    }
                }
                break;

            case "serviceover":
                Constant.is_userServeRun = false;
                if (InitBall) {
                    enable_disable_Touch = Enable_Touch();
                    StartCoroutine(enable_disable_Touch);
                } else {
                    NetworkCheck.RespTime = 100;
                    Constant.Turn = !Constant.Turn;
                    Constant.who_out = !Constant.Turn;
                    Constant.ServiceCount++;
                    SplitPlayingscript.Inst.DestroyBall_Delay("FAULT", 0.2f);
                    Constant.Getdataornot = false;
                    Constant._able_to_hit = false;
                }
                InitBall = false;
                break;

            default:
                Debug.Log("Default Animate Trigger !!!");
                break;
        }
    }

    /// <summary>
    /// Checks every frame while the ball is not flagged for destruction. It ends once the ball
    /// reaches z &gt;= 0 on a user serve or z &lt;= 0 on an opponent serve, setting
    /// time_start_stop. It reads TennisBall when one exists and SplitTennisBall otherwise. If
    /// neither condition is met it keeps looping.
    /// </summary>
    IEnumerator Enable_Touch() {
        while (true) {
            if (!Constant._destroyball) {
                if (Constant.First_Service) {
                    if (TennisBall.Inst != null) {
                        if (TennisBall.Inst.transform.position.z >= 0) {
                            Constant.time_start_stop = true;
                            // Stops itself through the stored reference; the following yield break
                            // would also end it.
                            StopCoroutine(enable_disable_Touch);
                            yield break;
                        }
                    } else {
                        if (SplitTennisBall.Inst.transform.position.z >= 0) {
                            Constant.time_start_stop = true;
                            StopCoroutine(enable_disable_Touch);
                            yield break;
                        }
                    }
                } else {
                    if (TennisBall.Inst != null) {
                        if (TennisBall.Inst.transform.position.z <= 0) {
                            Constant.time_start_stop = true;
                            StopCoroutine(enable_disable_Touch);
                            yield break;
                        }
                    } else {
                        if (SplitTennisBall.Inst.transform.position.z <= 0) {
                            Constant.time_start_stop = true;
                            StopCoroutine(enable_disable_Touch);
                            yield break;
                        }
                    }
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Moves linearly from the position at start toward target using Time.time. With overTime 0.25,
    /// at 0.125 s the object is halfway. The loop exits once time runs out without a final
    /// assignment, so the object can stop just short of target.
    /// </summary>
    IEnumerator moveObject(Transform source, Vector3 target, float overTime) {
        Vector3 start = source.position;
        float startTime = Time.time;
        while (Time.time < startTime + overTime) {
            source.position = Vector3.Lerp(start, target, (Time.time - startTime) / overTime);
            yield return null;
        }
    }
}
