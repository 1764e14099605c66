/*
 * Turns touches on one half of a split screen into court actions for one player, using a camera it
 * sizes to the left or right half. A touch that starts on a "RayCourt" collider either begins a
 * serve swipe, when Constant._destroyball is set and the tap falls near the server, or moves that
 * player toward the tap. Drag and release measure the swipe from the start point into Constant's
 * shared swipe fields. On release, DrawFirst draws the hit line and sets the ball velocity for a
 * valid first serve. State is shared through the static Constant, SplitPlayerMovement.Inst and
 * SplitPlayingscript.Inst.
 */
using System;
using UnityEngine;

public class SplitSwipeDetect : MonoBehaviour
{
    /// <summary>
    /// Set in each instance's Awake, so with one instance per half it refers to whichever woke
    /// last.
    /// </summary>
    public static SplitSwipeDetect Inst;

    [SerializeField]
    private Camera _camera;

    [SerializeField]
    private bool isLeftCam;

    private MouseState mouseState = MouseState.Idle;

    /// <summary>
    /// initialPosition is the court point where the current touch started, and swipes are measured
    /// from it; TapVector is the touch's screen position.
    /// </summary>
    private Vector3 initialPosition, TapVector;
    /// <summary>
    /// isValid gates drag and release handling for the current touch; Valid marks a release that
    /// may fire the first serve.
    /// </summary>
    private bool isValid;
    /// <summary>
    /// While false, swipes are ignored and the player is not moved; Awake sets it true.
    /// </summary>
    internal bool isCanTouch;
    private bool Valid;
    private void Awake()
    {
        Inst = this;

        if (isLeftCam)
        {
            // Each camera covers 0.499 of the width, left from x 0 and right from x 0.5, leaving a
            // thin strip uncovered at the right edge.
            _camera.rect = new Rect(Vector2.zero, new Vector2(0.499f, 1));
        }
        else
        {
            _camera.rect = new Rect(new Vector2(0.5f, 0f), new Vector2(0.499f, 1));
        }
        isCanTouch = true;
    }


    private void Update()
    {
        // While Constant.isPSO is set, all touch input is ignored.
        if (Constant.isPSO)
        {
            return;
        }

        if (Input.touchCount > 0)
        {
            // All touches are handled in turn through the shared mouseState and TapVector fields,
            // so a later touch in the same frame overwrites an earlier one's state. A finger on the
            // other player's half is theirs and leaves this half's swipe alone.
            foreach (Touch touch in Input.touches)
            {
                // Screen.width / 2 is integer division, and a touch exactly on that x is accepted
                // by both halves.
                if (isLeftCam ? touch.position.x > Screen.width / 2 : touch.position.x < Screen.width / 2)
                    continue;
                if (touch.phase == TouchPhase.Began)
                    mouseState = MouseState.Down;
                else if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
                    mouseState = MouseState.Drag;
                else if (touch.phase == TouchPhase.Ended)
                    mouseState = MouseState.Up;
                else
                    mouseState = MouseState.Idle;
                // A canceled touch maps to Idle with a placeholder vector, which CheckTap ignores.
                TapVector = mouseState != MouseState.Idle ? (Vector3)touch.position : Vector3.one;
                CheckTap();
            }
        }
    }

    private void CheckTap()
    {
        if (mouseState != MouseState.Idle)
        {
            switch (mouseState)
            {
                case MouseState.Down:
                    // Reset on every new touch, so a rejected start also blocks that touch's drag
                    // and release.
                    isValid = false;
                    // A touch that begins on the other player's half is rejected; Update already
                    // skips every touch there, so this check only backs that up.
                    if (isLeftCam ? TapVector.x > Screen.width / 2 : TapVector.x < Screen.width / 2)
                    {
                        return;
                    }
                    isValid = true;
                    // PelravoMouseDown can clear isValid again when the tap is not a serve start.
                    PelravoMouseDown();
                    break;
                case MouseState.Drag:
                case MouseState.Up:
                    if (!isValid)
                    {
                        return;
                    }
                    PelravoMouseDragUP(mouseState.Equals(MouseState.Drag));
                    break;
                default:
                    break;
            }
        }
    }

    private HitData isHitRayCourt()
    {
        HitData _hitdata = default(HitData);
        // isHit stays false unless the ray hits a collider tagged "RayCourt", though hitInfo is
        // filled for any hit.
        if (Physics.Raycast(_camera.ScreenPointToRay(TapVector), out _hitdata.hitInfo, Mathf.Infinity))
            if (_hitdata.hitInfo.collider.tag.Equals("RayCourt"))
            {
                _hitdata.isHit = true;
            }
        return _hitdata;
    }

    private void PelravoMouseDown()
    {
        // Reset so a touch that misses the court gives the following swipe a start point at the
        // origin.
        initialPosition = Vector3.zero;
        HitData raycastResult = isHitRayCourt();
        if (raycastResult.isHit)
        {
            initialPosition = raycastResult.hitInfo.point;
            // When Constant._destroyball is set, a tap inside the server's box starts a swipe, and
            // one outside moves the player instead. Otherwise the player moves and isValid stays
            // true, so a drag still measures a swipe.
            if (Constant._destroyball)
            {
                isValid = IsValidSplitServe(initialPosition);
                if (!isValid)
                {
                    if (isLeftCam)
                        MovePlayer(initialPosition, Constant.First_Service);
                    else
                        MovePlayer(initialPosition, !Constant.First_Service);
                }
            }
            else
            {
                MovePlayer(initialPosition, false);
            }
        }
    }

    internal void StopTranslateAnimate(bool isuser)
    {
        if (isuser)
        {
            SplitPlayerMovement.Inst.StopTranslateAnimate(true);
        }
        else
        {
            SplitPlayerMovement.Inst.StopTranslateAnimate(false);
        }
    }

    /// <summary>
    /// The box is ±1 on x and ±2 on z around the server, inclusive: the user if
    /// Constant.First_Service, else the opponent. With the server at (0,0,-10), a tap at
    /// (0.5,0,-11.5) passes and one at (1.5,0,-10) fails.
    /// </summary>
    private bool IsValidSplitServe(Vector3 temppos)
    {
        if (Constant._destroyball)
        {
            if (Constant.First_Service)
            {
                var val = SplitPlayerMovement.Inst.playerTransform.position;
                if (temppos.x >= val.x - 1f && temppos.x <= val.x + 1f && temppos.z >= val.z - 2f && temppos.z <= val.z + 2f) return true;
            }
            else
            {
                var val = SplitPlayerMovement.Inst.oppTransform.position;
                if (temppos.x >= val.x - 1f && temppos.x <= val.x + 1f && temppos.z >= val.z - 2f && temppos.z <= val.z + 2f) return true;

            }
        }
        return false;
    }

    private void PelravoMouseDragUP(bool isDrag)
    {
        HitData raycastResult = isHitRayCourt();
        if (raycastResult.isHit)
        {
            DetectSwipeAndUpdate(raycastResult.hitInfo.point, isDrag);
        }
    }

    private void DetectSwipeAndUpdate(Vector3 tap, bool isDrag)
    {
        if (!isCanTouch) return;
        Valid = false;
        if (isLeftCam)
        {
            // Each drag overwrites the swipe. Longer than 0.2 world units marks it valid in
            // Constant, and Valid is only raised when this side is the server.
            Constant.userSwipe = tap - initialPosition;
            if (Constant.userSwipe.magnitude > 0.2f)
            {
                Constant.isUserValidSwipe = true;

                if (Constant.First_Service)
                {
                    Valid = true;
                }
            }
        }
        else
        {
            Constant.oppSwipe = tap - initialPosition;
            if (Constant.oppSwipe.magnitude > 0.2f)
            {
                Constant.isOppValidSwipe = true;

                if (!Constant.First_Service)
                {
                    Valid = true;
                }
            }
        }

        // Only a release fires a serve, and only while Constant.FirstServe is still 0.
        if (!isDrag)
        {
            if (Constant.FirstServe == 0 && Valid)
            {
                Valid = false;
                DrawFirst();
            }
        }
    }

    private void DrawFirst()
    {
        Vector3 startPos, endPos, oppCenter;
        // The server is chosen from the current user's animator "Serve" flag, not from which half
        // was touched.
        bool userhit = SplitPlayingscript.Inst._currentuser[Constant._usergender]._animator.GetBool("Serve");
        Vector3 swipe = Vector3.zero;
        if (userhit)
        {
            swipe = Constant.userSwipe;
            startPos = SplitPlayingscript.Inst.userSP.position;
            oppCenter = SplitPlayingscript.Inst.OppSP.position - startPos;
        }
        else
        {
            swipe = Constant.oppSwipe;
            startPos = SplitPlayingscript.Inst.OppSP.position;
            oppCenter = SplitPlayingscript.Inst.userSP.position - startPos;
        }

        // A swipe more than 45° away from the line toward the other player is dropped without
        // counting, so a later release can try again.
        if (Vector3.Angle(swipe, oppCenter) > 45f)
        {
            return;
        }

        Constant.FirstServe = Constant.FirstServe + 1;

        // The line is always 13 units long along the swipe. Velocity depends only on direction,
        // scaled by 3.5, so swipe length does not change ball speed.
        endPos = startPos + swipe.normalized * 13f;
        SplitPlayingscript.Inst.Hit_line.positionCount = 2;
        SplitPlayingscript.Inst.Hit_line.widthMultiplier = 0.03f;

        SplitPlayingscript.Inst.Hit_line.SetPosition(0, startPos);
        SplitPlayingscript.Inst.Hit_line.SetPosition(1, endPos);

        Constant.ballVelocity = TennisBallHitSelection.GetBallVelocity(swipe.normalized) * 3.5f;

        SplitPlayingscript.Inst.Hit_shot_line();
    }

    private void MovePlayer(Vector3 tapPoint, bool isServing)
    {
        if (!isCanTouch) return;
        // The tap is retargeted by BasicStuff.ReTargetTapPoint, and the player only moves if the
        // result is more than 0.5 units away; for example, a point 0.3 away is ignored.
        Vector3 FakeTouch = BasicStuff.ReTargetTapPoint(!isLeftCam ?
            SplitPlayerMovement.Inst.oppTransform.position :
            SplitPlayerMovement.Inst.playerTransform.position, tapPoint, isServing);
        float distanceVal = 0;
        if (isLeftCam)
        {
            distanceVal = Vector3.Distance(SplitPlayerMovement.Inst.playerTransform.position, FakeTouch);

            if (distanceVal > 0.5f)
                SplitPlayerMovement.Inst.user_Animate(FakeTouch);
        }
        else
        {
            distanceVal = Vector3.Distance(SplitPlayerMovement.Inst.oppTransform.position, FakeTouch);

            if (distanceVal > 0.5f)
                SplitPlayerMovement.Inst.opp_Animate(FakeTouch);
        }



        return;
    }
}
