/*
 * Drives one player-facing scorecard in a split-screen tennis match. While enabled it follows
 * SplitPlayingscript's static events to fill in names and pictures, show scores, pick which card
 * is in front, and run the centre-text messages between points. After each point, scoreDisplay
 * types the message out one character at a time. goto_nextanimation then shrinks it with iTween,
 * whose oncomplete calls a method by its string name on this object. That method is centerText and
 * then initiate_Ball, which either shows the serve message and queues InitGame or declares the
 * match result. Renaming those methods breaks the chain silently, because they are only reached
 * through strings.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SplitScorecard : MonoBehaviour
{
    /// <summary>
    /// Inspector-assigned image loaders; SetUpScoreBoard puts the local user on the left and the
    /// opponent on the right.
    /// </summary>
    public IMGLoader LeftPic, RightPic, LeftCountryPic, RightCountryPic;
    /// <summary>
    /// Each side supplies the Name, Score, Point, serveFlag and centerCamText objects used below;
    /// both sides are always written together.
    /// </summary>
    public CustomeCameraDetail leftSide, rightSide;

    /// <summary>
    /// Routines that TextAnimate(bool) starts or stops for the left and right centre texts.
    /// </summary>
    internal IEnumerator left_text_anim_routine;
    internal IEnumerator right_text_anim_routine;

    /// <summary>
    /// Cached in Awake; SetInFront uses them to show or hide this card.
    /// </summary>
    private CanvasGroup cGroup;
    private RectTransform rect;

    /// <summary>
    /// Set by SetInFront; scoreDisplay only runs the centre-text chain when this is true, so only
    /// the front card drives the end-of-point sequence.
    /// </summary>
    private bool isInFront;
    private bool isResultDeclare;

    /// <summary>
    /// Awake runs before OnEnable, so cGroup and rect are ready before any event handler can use
    /// them.
    /// </summary>
    private void Awake()
    {
        cGroup = GetComponent<CanvasGroup>();
        rect = GetComponent<RectTransform>();
    }

    private void OnEnable()
    {
        // The events are static, so every += here needs the matching -= in OnDisable; otherwise a
        // disabled or destroyed card would keep receiving calls.
        SplitPlayingscript.OnSetupScoreBoard += SetUpScoreBoard;
        SplitPlayingscript.OnUpdateServiceTag += UpdateServiceTag;
        SplitPlayingscript.OnDisplayScore += scoreDisplay;
        SplitPlayingscript.OnSwitchCamera += SetInFront;
        SplitPlayingscript.OnAnimateCenterTxt += TextAnimate;
    }

    private void OnDisable()
    {
        SplitPlayingscript.OnSetupScoreBoard -= SetUpScoreBoard;
        SplitPlayingscript.OnUpdateServiceTag -= UpdateServiceTag;
        SplitPlayingscript.OnDisplayScore -= scoreDisplay;
        SplitPlayingscript.OnSwitchCamera -= SetInFront;
        SplitPlayingscript.OnAnimateCenterTxt -= TextAnimate;
    }

    private void SetUpScoreBoard()
    {
        // Any exception while reading player info or loading images is printed with this object's
        // name and swallowed, so the board can be left partly filled.
        try
        {
            leftSide.Name.text = GS.Inst.userInfo.Name;
            rightSide.Name.text = GS.Inst.OppInfo.Name;
            LeftPic.LoadIMG(GS.Inst.userInfo.PicUrl, false);
            RightPic.LoadIMG(GS.Inst.OppInfo.PicUrl, false);
            // Both flags load the same path and pass true, while the player pictures pass false.
            LeftCountryPic.LoadIMG("images/flag/in.png", true);
            RightCountryPic.LoadIMG("images/flag/in.png", true);
        }
        catch (Exception exception)
        {
            print(name + "  :  " + exception);
        }
    }

    private void SetInFront(int nm)
    {
        Vector3 tempPos = rect.localPosition;
        // The card is picked by whether its GameObject name contains the number's digits; for
        // example, a name holding "12" matches both 1 and 2.
        if (name.Contains(nm.ToString()))
        {
            cGroup.alpha = 1f;
            tempPos.z = 0f;
            isInFront = true;
        }
        else
        {
            // The hidden card stays active and subscribed; it is only made transparent and pushed
            // back to z 1000 behind the front card.
            cGroup.alpha = 0f;
            tempPos.z = 1000f;
            isInFront = false;
        }
        rect.localPosition = tempPos;
    }

    private void UpdateServiceTag(bool val)
    {
        // Exactly one serve flag shows: true puts it on the left (user) side, false on the right.
        leftSide.serveFlag.SetActive(val);
        rightSide.serveFlag.SetActive(!val);
    }

    /// <summary>
    /// Adds one point to the given record, plus an ace when Constant.Ace_Check is set and a double
    /// fault when Constant.ServiceCount is 2.
    /// </summary>
    private void updateOfflineResult(offlineWindata data)
    {
        data.TotalPoints++;
        if (Constant.Ace_Check)
        {
            data.Aces++;
        }
        if (Constant.ServiceCount == 2)
        {
            data.DoubleFault++;
        }
    }

    public void scoreDisplay(string str)
    {
        // The score panel updates on every card, but the animated centre text only runs on the one
        // in front.
        Show_Score_Point(str);
        if (isInFront)
        {
            rightSide.centerCamText.text = str;
            leftSide.centerCamText.text = str;
            print(leftSide.centerCamText.text + "  :  " + rightSide.centerCamText.text);
            // The hold time after typing is 0.8 s for up to six characters ("15 : 0") and 0.6 s
            // for longer text ("40 : 30" has seven). Only the left text carries the centerText
            // follow-up, so the chain continues from one side.
            StartCoroutine(AnimateTextWithNextAnim(leftSide.centerCamText, 0.04f,
                leftSide.centerCamText.text.Length <= 6 ? 0.8f : 0.6f, "centerText"));
            StartCoroutine(AnimateTextWithNextAnim(rightSide.centerCamText, 0.04f,
                leftSide.centerCamText.text.Length <= 6 ? 0.8f : 0.6f));
        }
    }

    private void centerText(TextMeshPro txt)
    {
        // Runs as the iTween oncomplete after the point message shrinks, and decides what the
        // centre shows next.
        bool animate = false;
        txt.color = Color.white;
        leftSide.centerCamText.color = Color.white;
        rightSide.centerCamText.color = Color.white;

        // At 40–40 both sides show DEUCE. At 0–0 (a new game) the texts are cleared and hidden and
        // the code goes straight to initiate_Ball with no animation.
        if (GS.Inst.gameInfo.UserScore == 40 && GS.Inst.gameInfo.OppScore == 40)
        {
            leftSide.centerCamText.text = "DEUCE";
            rightSide.centerCamText.text = "DEUCE";
            animate = true;
        }
        else if (GS.Inst.gameInfo.UserScore == 0 && GS.Inst.gameInfo.OppScore == 0)
        {
            scaleDown(leftSide.centerCamText);
            scaleDown(rightSide.centerCamText);
        }
        else if (!leftSide.centerCamText.text.Equals("FAULT"))
        {
            animate = true;

            if (GS.Inst.curInningInfo.isMyService)
            {
                // Each side sees its own score first, and values of 50 or more show as AD; for
                // example, user 50 and opponent 40 gives left "AD : 40" and right "40 : AD".
                leftSide.centerCamText.text = (GS.Inst.gameInfo.UserScore < 50 ? GS.Inst.gameInfo.UserScore.ToString() : "AD") +
                                   " : " +
                                   (GS.Inst.gameInfo.OppScore < 50 ? GS.Inst.gameInfo.OppScore.ToString() : "AD");

                rightSide.centerCamText.text = (GS.Inst.gameInfo.OppScore < 50 ? GS.Inst.gameInfo.OppScore.ToString() : "AD") +
                                   " : " +
                                   (GS.Inst.gameInfo.UserScore < 50 ? GS.Inst.gameInfo.UserScore.ToString() : "AD");
            }
            else
            {
                rightSide.centerCamText.text = (GS.Inst.gameInfo.OppScore < 50 ? GS.Inst.gameInfo.OppScore.ToString() : "AD") +
                                   " : " +
                                   (GS.Inst.gameInfo.UserScore < 50 ? GS.Inst.gameInfo.UserScore.ToString() : "AD");

                leftSide.centerCamText.text = (GS.Inst.gameInfo.UserScore < 50 ? GS.Inst.gameInfo.UserScore.ToString() : "AD") +
                                   " : " +
                                   (GS.Inst.gameInfo.OppScore < 50 ? GS.Inst.gameInfo.OppScore.ToString() : "AD");
            }
        }

        if (animate)
        {
            // Only the left animation names initiate_Ball, so the serve step runs once after both
            // texts shrink.
            StartCoroutine(AnimateTextWithNextAnim(leftSide.centerCamText, 0.04f,
                leftSide.centerCamText.text.Length <= 6 ? 0.8f : 0.6f, "initiate_Ball"));
            StartCoroutine(AnimateTextWithNextAnim(rightSide.centerCamText, 0.04f,
                rightSide.centerCamText.text.Length <= 6 ? 0.8f : 0.6f));
        }
        else
        {
            initiate_Ball(txt);
        }
    }

    /// <summary>
    /// isOn starts the given routine. Otherwise the routine is stopped when not null and the text
    /// is emptied, and ForceMeshUpdate makes the blank text render at once.
    /// </summary>
    internal void TextAnimate(bool isOn, TextMeshPro Centertext, IEnumerator routine)
    {
        if (isOn)
        {
            StartCoroutine(routine);
        }
        else
        {
            if (routine != null)
                StopCoroutine(routine);

            routine = null;
            Centertext.text = string.Empty;
            Centertext.ForceMeshUpdate();
        }
    }

    internal void TextAnimate(bool isOn)
    {
        TextAnimate(isOn, leftSide.centerCamText, left_text_anim_routine);
        TextAnimate(isOn, rightSide.centerCamText, right_text_anim_routine);
    }

    /// <summary>
    /// Hides a text by emptying it and scaling it to zero; each Animate coroutine resets the scale
    /// to one before typing.
    /// </summary>
    internal void scaleDown(TextMeshPro text)
    {
        text.text = string.Empty;
        text.transform.localScale = Vector3.zero;
    }

    private IEnumerator AnimateTextWithNextAnim(TextMeshPro Centertext, float time, float time1, string str = "")
    {
        // Stopping iTween cancels any shrink still running from an earlier message.
        // ForceMeshUpdate refreshes textInfo so characterCount matches the new text.
        iTween.Stop(Centertext.gameObject);
        Centertext.ForceMeshUpdate();

        Centertext.transform.localScale = Vector3.one;
        int totalvisiblechar = Centertext.textInfo.characterCount;
        int count = 0;

        while (true)
        {
            // count % (N+1) reveals characters 0..N, one per realtime tick; for example, "DEUCE"
            // (N = 5) is fully shown after five 0.04 s waits, then the hold and shrink start.
            // Empty text finishes on the first pass.
            int visiblecounter = count % (totalvisiblechar + 1);
            Centertext.maxVisibleCharacters = visiblecounter;
            if (visiblecounter >= totalvisiblechar)
            {
                StartCoroutine(goto_nextanimation(Centertext, time1, str));
                yield break;
            }
            count += 1;
            yield return new WaitForSecondsRealtime(time);
        }
    }

    /// <summary>
    /// Types the text, holds it 0.5 s, hides it, then passes "SERVE" to ServiceChangeMsg so the
    /// serving message follows the service-change message.
    /// </summary>
    private IEnumerator AnimateTextWithServeAnim(TextMeshPro Centertext, float time)
    {
        iTween.Stop(Centertext.gameObject);
        Centertext.ForceMeshUpdate();
        Centertext.transform.localScale = Vector3.one;

        int totalvisiblechar = Centertext.textInfo.characterCount;
        int count = 0;

        while (true)
        {
            int visiblecounter = count % (totalvisiblechar + 1);
            Centertext.maxVisibleCharacters = visiblecounter;
            if (visiblecounter >= totalvisiblechar)
            {
                yield return new WaitForSecondsRealtime(0.5f);
                scaleDown(Centertext);
                ServiceChangeMsg(Centertext, "SERVE");
                yield break;
            }

            count += 1;
            yield return new WaitForSecondsRealtime(time);
        }
    }

    /// <summary>
    /// The last step in the chain: it types the text, holds it one second and hides it, with no
    /// follow-up.
    /// </summary>
    private IEnumerator AnimateTextWithCompleteAnim(TextMeshPro Centertext, float time)
    {
        iTween.Stop(Centertext.gameObject);
        Centertext.ForceMeshUpdate();
        Centertext.transform.localScale = Vector3.one;

        int totalvisiblechar = Centertext.textInfo.characterCount;
        int count = 0;

        while (true)
        {
            int visiblecounter = count % (totalvisiblechar + 1);
            Centertext.maxVisibleCharacters = visiblecounter;
            if (visiblecounter >= totalvisiblechar)
            {
                yield return new WaitForSecondsRealtime(1f);
                scaleDown(Centertext);
                yield break;
            }
            count += 1;
            yield return new WaitForSecondsRealtime(time);
        }
    }

    private bool win_declaration()
    {
        // The match ends when either final point reaches a majority of Gameset by integer
        // division: Gameset 3 needs 2 and Gameset 5 needs 3. Equals needs an exact match.
        if (GS.Inst.gameInfo.UserFinalPoint.Equals(GS.Inst.gameInfo.Gameset / 2 + 1) ||
            GS.Inst.gameInfo.OppFinalPoint.Equals(GS.Inst.gameInfo.Gameset / 2 + 1))
        {
            return true;
        }
        return false;
    }

    internal void initiate_Ball(TextMeshPro txt)
    {
        isResultDeclare = win_declaration();
        if (!isResultDeclare)
        {
            // Constant.Service_Change chooses the message, and ServiceChangeMsg clears it back to
            // false.
            if (Constant.Service_Change)
            {
                ServiceChangeMsg(txt, "SERVICE CHANGE");
            }
            else
            {
                ServingTxt(txt);
            }
            // InitGame is called by name after 2 s through MonoBehaviour.Invoke, which follows
            // scaled time, unlike the realtime waits here.
            SplitPlayingscript.Inst.Invoke("InitGame", 2f);
        }
        else
        {
            // A tie in final points counts as a user win because of the >=. Final points are
            // copied into each side's offline Winset before the result screen opens.
            Constant.win_loss = GS.Inst.gameInfo.UserFinalPoint >= GS.Inst.gameInfo.OppFinalPoint;
            GS.Inst.gameInfo._oppofflinedata.Winset = GS.Inst.gameInfo.OppFinalPoint;
            GS.Inst.gameInfo._userofflinedata.Winset = GS.Inst.gameInfo.UserFinalPoint;
            SplitGameResultDeclare();
        }
    }

    private void SplitGameResultDeclare()
    {
        SplitGameResult.Inst.DeclareSplitGameResult(BasicStuff.GettempdataOffline());
    }

    private void ServiceChangeMsg(TextMeshPro txt, string str)
    {
        //Service change into serve
        if (str.Contains("SERVE"))
        {
            // ServingTxt writes both sides' texts whichever text is passed in.
            ServingTxt(leftSide.centerCamText);
        }
        else
        {
            rightSide.centerCamText.text = str;
            leftSide.centerCamText.text = str;
            StartCoroutine(AnimateTextWithServeAnim(leftSide.centerCamText, 0.03f));
            StartCoroutine(AnimateTextWithServeAnim(rightSide.centerCamText, 0.03f));
        }
        // Cleared in both branches, so a service change is announced only once.
        Constant.Service_Change = false;
    }

    internal void ServingTxt(TextMeshPro txt)
    {
        // Each side gets the message from its own point of view.
        if (GS.Inst.curInningInfo.isMyService)
        {
            leftSide.centerCamText.text = "YOUR SERVICE";
            rightSide.centerCamText.text = "OPPONENT SERVICE";
        }
        else
        {
            rightSide.centerCamText.text = "YOUR SERVICE";
            leftSide.centerCamText.text = "OPPONENT SERVICE";
        }
        StartCoroutine(AnimateTextWithCompleteAnim(rightSide.centerCamText, 0.03f));
        StartCoroutine(AnimateTextWithCompleteAnim(leftSide.centerCamText, 0.03f));
    }

    private IEnumerator goto_nextanimation(TextMeshPro _centertxt, float time, string method)
    {
        // Holds the fully typed text for `time`, then shrinks it over half that; for example, a
        // 0.8 s hold is followed by a 0.4 s shrink.
        yield return new WaitForSecondsRealtime(time);
        hideCenterText(_centertxt, method, time);
    }

    private void hideCenterText(TextMeshPro _centertxt, string str, float time)
    {
        // The ease type is a random int from 1 to 23, since Random.Range with ints excludes the
        // upper bound. oncomplete calls str on this gameObject and passes the text, which is why
        // centerText and initiate_Ball take a TextMeshPro.
        iTween.ScaleTo(_centertxt.gameObject, iTween.Hash("time", time / 2, "scale", Vector3.zero, "easetype", (iTween.EaseType)UnityEngine.Random.Range(1, 24), "oncomplete", str, "oncompletetarget", gameObject, "oncompleteparams", _centertxt, "ignoretimescale", true));
    }

    private void Show_Score_Point(string str)
    {
        // Numeric scores show as they are, except that 50 against 40 shows as AD; final points are
        // written afterwards in every case.
        if (GS.Inst.gameInfo.UserScore == 40 && GS.Inst.gameInfo.OppScore == 40)
        {
            leftSide.Score.text = GS.Inst.gameInfo.UserScore.ToString();
            rightSide.Score.text = GS.Inst.gameInfo.OppScore.ToString();
        }

        else if (GS.Inst.gameInfo.UserScore == 40 && GS.Inst.gameInfo.OppScore == 50)
        {
            leftSide.Score.text = GS.Inst.gameInfo.UserScore.ToString();
            rightSide.Score.text = "AD";
        }
        else if (GS.Inst.gameInfo.UserScore == 50 && GS.Inst.gameInfo.OppScore == 40)
        {
            leftSide.Score.text = "AD";
            rightSide.Score.text = GS.Inst.gameInfo.OppScore.ToString();
        }

        else
        {
            leftSide.Score.text = GS.Inst.gameInfo.UserScore.ToString();
            rightSide.Score.text = GS.Inst.gameInfo.OppScore.ToString();
        }

        leftSide.Point.text = GS.Inst.gameInfo.UserFinalPoint.ToString();
        rightSide.Point.text = GS.Inst.gameInfo.OppFinalPoint.ToString();
    }
}
