/*
 * Builds and animates the end-of-match result panel from a server status message.
 * OnCheckFinalStatus is the entry point: it reads the "reason" code, chooses which buttons show
 * and where Home sits, then usually calls OnSetFinalStatus, which parses both players' stats into
 * LiveGameStatus and fills the panels through SetWinUI. SetWinUI sets the titles, starts the coin
 * flight and runs ApplyEffect, which grows the panels through the OnScale callback and, one second
 * later, settles the final button set. A tournament result with Constant.win_loss set goes
 * straight to the Menu scene and never fills the panel. All waits use real time, so they keep
 * running even when Time.timeScale is 0.
 */
using System.Collections;
using UnityEngine.UI;
using UnityEngine;

public class GameResult : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; other scripts reach this panel through it, for example HUDManager.Start
    /// calls OnCheckFinalStatus on it.
    /// </summary>
    public static GameResult Inst;

    [SerializeField]
    private RectTransform CoinPrefeb;
    public Text WinTitle;
    public Text Windetail;
    public Button BtnNewMatch, BtnUserRematch, BtnRePlay, BtnHome;
    [SerializeField]
    private Text setPoint;
    [SerializeField]
    private InningUI UserUI, OPPUI;
    [SerializeField]
    private RectTransform OppRect, UserRect;
    /// <summary>
    /// Cached in Awake; SetWinUI and OnScale use them, so Awake must have run before a result is
    /// shown.
    /// </summary>
    RectTransform _trans, TitleRect, DetailRect;

    /// <summary>
    /// Holds the trimmed "type" field; SetWinUI only reacts to "win", "lose" or "tie", and any
    /// other value leaves the title and detail texts unchanged.
    /// </summary>
    string Result = string.Empty;
    [SerializeField]
    private GameObject buddiesBtn;
    [SerializeField]
    private GameObject OppLeftLBLObj, UserTimeoutObj;
    [SerializeField]
    private Text OppLeftLBL;
    /// <summary>
    /// True for reasons 3 and 4 and false for 1 and 2; ApplyEffect reads it to decide whether an
    /// online player gets the rematch button.
    /// </summary>
    bool isNaturalWin;

    /// <summary>
    /// Replaced with a new instance on every OnSetFinalStatus call, so no stats carry over between
    /// results.
    /// </summary>
    GameStatus LiveGameStatus;

    private void Awake()
    {
        Inst = this;
        buddiesBtn.SetActive(false);
        _trans = GetComponent<RectTransform>();
        TitleRect = WinTitle.GetComponent<RectTransform>();
        DetailRect = Windetail.GetComponent<RectTransform>();
        OppLeftLBLObj.SetActive(false);
        UserTimeoutObj.SetActive(false);
        OppLeftLBL.text = string.Empty;
        BtnNewMatch.gameObject.SetActive(false);
        // Online play hides Replay and offline play hides the user rematch button; ApplyEffect or
        // the reason handling can turn them back on later.
        if (GS.Inst.gameMode == GameMode.Online)
        {
            BtnRePlay.gameObject.SetActive(false);
        }
        else
        {
            BtnUserRematch.gameObject.SetActive(false);
        }
    }

    public void OnHomeBtnClick(Button btn)
    {
        Loading.Inst.ShowLodingIndicator();
        SoundManager.Inst.PlaySFX(0);
        // Disabling the clicked button stops a second HOME request from being sent.
        btn.interactable = false;
        GS.Inst.isCanRejoin = false;
        GS.Inst.isTournament = false;

        GS.Inst.SetPrevMatch(0);

        JSONObject homeRequest = new JSONObject();
        JSONObject dhomeRequest = new JSONObject();
        homeRequest.AddField("en", "HOME");
        homeRequest.AddField("data", dhomeRequest);
        SocketHandler.Inst.SendData(homeRequest);
        // Only offline modes change scene here; in online mode this method only sends the HOME
        // request.
        if (GS.Inst.gameMode != GameMode.Online)
        {
            GS.Inst.LoadNextScene("Menu");
        }
    }
    public void OnNewMatchBtnClick()
    {
        Loading.Inst.ShowLodingIndicator();
        SoundManager.Inst.PlaySFX(0);
        BtnNewMatch.interactable = false;
        GS.Inst.isCanRejoin = false;
        // Set before Menu loads so that scene can read the flag.
        GS.Inst.isCanStartNewMatch = true;
        GS.Inst.isTournament = false;

        GS.Inst.SetPrevMatch(0);
        GS.Inst.LoadNextScene("Menu");
    }
    internal void SetReMatchMSG(string typ, string msg)
    {
        // Only the exact string "user" targets the user's panel; any other value, including a
        // different case, writes to the opponent's panel, and a null typ throws.
        if (typ.Equals("user"))
        {
            UserUI.RematchMsg.text = msg;
            UserUI.RematchMsgObj.SetActive(true);
        }
        else
        {
            OPPUI.RematchMsg.text = msg;
            OPPUI.RematchMsgObj.SetActive(true);
        }
    }
    internal void OnCheckFinalStatus(JSONObject status)
    {
        bool isRedirected = false;
        HUDManager.Inst.LoadingInstruction.text = string.Empty;
        // Each field is turned to text and trimmed with BasicStuff.trim_char_arry before it is
        // compared or parsed.
        string WinningReason = status.GetField("reason").ToString().Trim(BasicStuff.trim_char_arry);
        // bool.Parse throws a FormatException unless the trimmed text is "true" or "false" (case
        // ignored), so a bad isBuddy value stops the rest of this method.
        buddiesBtn.SetActive(bool.Parse(status.GetField("isBuddy").ToString().Trim(BasicStuff.trim_char_arry)));
        // Reasons "1" and "2" end the match early, "3" is a normal finish and "4" is a finish with
        // Replay shown; any other code skips the panel setup but still runs the animator and audio
        // steps below.
        switch (WinningReason)
        {
            case "1":
            case "2":
                SetWhenNotNaturalWin(status, WinningReason);
                break;
            // In a tournament with Constant.win_loss set the scene is left at once and
            // isRedirected keeps the panel from being filled; otherwise Home is centred (x 0) in
            // tournaments or moved left (x -75) so the rematch button fits beside it.
            case "3":
                BtnUserRematch.gameObject.SetActive(false);
                if (GS.Inst.isTournament)
                {
                    if (Constant.win_loss)
                    {
                        isRedirected = true;
                        BtnHome.gameObject.SetActive(false);
                        RedirectDashboard();
                    }
                    else
                    {
                        BtnHome.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -235f);
                        StartCoroutine(LoadAdAfterDelay());
                    }
                }
                else
                {
                    BtnHome.GetComponent<RectTransform>().anchoredPosition = new Vector2(-75f, -235f);
                    BtnUserRematch.gameObject.SetActive(true);
                    StartCoroutine(LoadAdAfterDelay());
                }
                isNaturalWin = true;
                if (!isRedirected)
                {
                    OnSetFinalStatus(status, 3);
                }
                break;
            // Passes wintyp 3, so SetWinUI treats this like a normal finish while Replay takes the
            // place of the rematch and new-match buttons.
            case "4":
                StartCoroutine(LoadAdAfterDelay());
                BtnHome.GetComponent<RectTransform>().anchoredPosition = new Vector2(-75f, -235f);
                BtnUserRematch.gameObject.SetActive(false);
                BtnNewMatch.gameObject.SetActive(false);
                BtnRePlay.gameObject.SetActive(true);
                isNaturalWin = true;
                OnSetFinalStatus(status, 3);

                OverView.Inst.isShow(false);
                break;
        }

        // Runs for every reason code, including the redirect case.
        Playingscript.Inst.ResetPlayerAnimator(true, true);

        SoundManager.Inst.StopBG();
        SoundManager.Inst.StopSFX();
        SoundManager.Inst.MuteUnmuteAudio(true);
    }

    /// <summary>
    /// Waits one real-time second, which still passes while the game is paused, before asking for
    /// the full-screen ad.
    /// </summary>
    IEnumerator LoadAdAfterDelay()
    {
        yield return new WaitForSecondsRealtime(1f);
        AdMobAdsManager.Inst.ShowFullScreenAd();
    }

    /// <summary>
    /// Handles reasons 1 and 2. Home is always centred at x 0 because rematch is hidden here. A
    /// tournament without Constant.win_loss neither redirects nor shows an ad; outside tournaments
    /// the previous match is cleared and the ad is queued.
    /// </summary>
    private void SetWhenNotNaturalWin(JSONObject status, string winReason)
    {
        bool isRedirected = false;
        BtnHome.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -235f);
        if (GS.Inst.isTournament)
        {
            if (Constant.win_loss)
            {
                BtnHome.gameObject.SetActive(false);
                RedirectDashboard();
                isRedirected = true;
            }
        }
        else
        {
            GS.Inst.SetPrevMatch(0);
            StartCoroutine(LoadAdAfterDelay());
        }
        isNaturalWin = false;
        BtnUserRematch.gameObject.SetActive(false);
        GS.Inst.isCanRejoin = false;
        if (!isRedirected)
        {
            // The reason text is parsed to an int, so "1" or "2" becomes the wintyp that selects
            // the timeout or left texts in SetWinUI.
            OnSetFinalStatus(status, int.Parse(winReason));
        }
    }
    /// <summary>
    /// No coins move in tournaments. The flag picks the direction: true sends coins from the user's
    /// avatar loader to the opponent's, false the other way, and SetWinUI passes false on a win.
    /// </summary>
    void WinningCoinAddedAnimation(bool isUserWon)
    {
        if (GS.Inst.isTournament)
        {
            return;
        }
        if (isUserWon)
        {
            StartCoroutine(FreeCoinCollectAnimation(UserUI.loader.transform, OPPUI.loader.transform));
        }
        else
        {
            StartCoroutine(FreeCoinCollectAnimation(OPPUI.loader.transform, UserUI.loader.transform));
        }
    }
    private IEnumerator FreeCoinCollectAnimation(Transform source, Transform dest)
    {
        // The pre-decrement test runs the body for c = 9 down to 1, so nine coins are spawned 0.1
        // s apart, about 0.9 s in all.
        int c = 10;
        while (--c > 0)
        {
            RectTransform coins = Instantiate<RectTransform>(CoinPrefeb);
            // Parenting with worldPositionStays false keeps the prefab's local layout; the world
            // position is then placed at the source.
            coins.SetParent(transform, false);
            coins.position = source.position;
            iTween.MoveTo(coins.gameObject, iTween.Hash("position", dest.position, "time", 0.2f, "easetype", iTween.EaseType.easeOutExpo, "ignoretimescale", true));
            // Each coin moves and shrinks to half size in 0.2 s; the oncomplete callback gets the
            // coin itself so OnCoinCollectDone can remove exactly that instance.
            iTween.ScaleTo(coins.gameObject, iTween.Hash("scale", Vector3.one * 0.5f, "time", 0.2f, "ignoretimescale", true, "oncomplete", "OnCoinCollectDone", "oncompletetarget", gameObject, "oncompleteparams", coins));
            yield return new WaitForSecondsRealtime(0.1f);
        }
    }
    private void OnCoinCollectDone(RectTransform obj)
    {
        // Called by iTween once a coin's scale tween ends; destroys that coin right away.
        DestroyImmediate(obj.gameObject);
    }
    public void OnAddFrndBtnClick(Button btn)
    {
        // Hiding the button first stops the buddy request from being sent twice.
        btn.gameObject.SetActive(false);
        JSONObject buddiesRequest = new JSONObject();
        JSONObject dbuddiesRequest = new JSONObject();
        buddiesRequest.AddField("en", "BR");
        // The target is the opponent id stored in GS.Inst.curInningInfo.
        dbuddiesRequest.AddField("rUserId", GS.Inst.curInningInfo.OppID);
        buddiesRequest.AddField("data", dbuddiesRequest);
        SocketHandler.Inst.SendData(buddiesRequest);
    }

    void OnSetFinalStatus(JSONObject status, int wintyp)
    {
        LiveGameStatus = new GameStatus();
        LiveGameStatus.Reset();
        Result = status.GetField("type").ToString().Trim(BasicStuff.trim_char_arry);
        JSONObject userInfo = status.GetField("userInfo");
        // The user's name must be set before SetWinUI, because a loss title is built from
        // OPPUI.Name.text, which is filled just after from compInfo.
        UserUI.Name.text = userInfo.GetField("un").ToString().Trim(BasicStuff.trim_char_arry);
        LiveGameStatus.playerIning = BasicStuff.ParseInningData(userInfo);
        JSONObject compInfo = status.GetField("compInfo");
        OPPUI.Name.text = compInfo.GetField("un").ToString().Trim(BasicStuff.trim_char_arry);
        LiveGameStatus.oppIning = BasicStuff.ParseInningData(compInfo);
        // Panels are filled before the avatar images start loading, so the text shows up without
        // waiting for them.
        SetWinUI(wintyp);
        UserUI.loader.LoadIMG(userInfo.GetField("pp").ToString().Trim(BasicStuff.trim_char_arry), false);
        OPPUI.loader.LoadIMG(compInfo.GetField("pp").ToString().Trim(BasicStuff.trim_char_arry), false);
    }
    void SetWinUI(int wintyp)
    {
        SetInningUI(UserUI, LiveGameStatus.playerIning, true);
        SetInningUI(OPPUI, LiveGameStatus.oppIning, false);
        // Shows both Winner counts, user first; for example 5 and 3 give "5  -  3".
        setPoint.text = LiveGameStatus.playerIning.Winner + "  -  " + LiveGameStatus.oppIning.Winner;
        switch (Result)
        {
            case "win":
                WinTitle.text = "YOU WON";
                switch (wintyp)
                {
                    case 1:
                        // On a win, reason 1 shows "TIME OUT" and reason 2 shows "LEFT" on the
                        // opponent label after ShowOppLeftLbl's two-second delay.
                        StartCoroutine(ShowOppLeftLbl("TIME OUT"));
                        break;
                    case 2:
                        StartCoroutine(ShowOppLeftLbl("LEFT"));
                        break;
                    case 3:
                        BtnUserRematch.interactable = true;
                        break;
                }
                Windetail.text = "Congratulation! You won this match !";
                WinningCoinAddedAnimation(false);
                break;
            case "lose":
                WinTitle.text = OPPUI.Name.text + " WON";

                switch (wintyp)
                {
                    case 1:
                        // An empty string makes ShowOppLeftLbl show the user timeout object
                        // instead of the opponent label; both reasons 1 and 2 use it on a loss.
                        StartCoroutine(ShowOppLeftLbl(string.Empty));
                        Windetail.text = "Oops! You missed 3 chances to serve";
                        break;
                    case 2:
                        StartCoroutine(ShowOppLeftLbl(string.Empty));
                        Windetail.text = "Oops! You left";
                        break;
                    case 3:
                        BtnUserRematch.interactable = true;
                        Windetail.text = "Oops! You need to practice more";
                        break;
                }
                WinningCoinAddedAnimation(true);
                break;
            case "tie":
                BtnUserRematch.interactable = true;
                // A tie starts no coin animation.
                WinTitle.text = "IT'S TIE";
                Windetail.text = "Oops! You need to practice more";
                break;
        }
        GS.Inst.ScaleObj(_trans, Vector3.one);
        // ApplyEffect gets the same Result string and uses it to report a win to the server.
        StartCoroutine(ApplyEffect(Result));
    }

    private IEnumerator ShowOppLeftLbl(string val)
    {
        yield return new WaitForSecondsRealtime(2f);
        // Any non-empty value goes to the opponent label; empty or null shows the user timeout
        // object.
        if (!string.IsNullOrEmpty(val))
        {
            OppLeftLBL.text = val;
            OppLeftLBLObj.SetActive(true);
        }
        else
        {
            UserTimeoutObj.SetActive(true);
        }
    }
    void SetInningUI(InningUI ui, IningStatus status, bool isUser)
    {
        // The user's panel puts the label before the number and the opponent's puts it after; for
        // example Aces 4 gives "ACES  4" and "4  ACES".
        ui.Aces.text = !isUser ? status.Aces + "  ACES" : "ACES  " + status.Aces;
        ui.Doublefault.text = !isUser ? status.Doublefault + "  DOUBLE FAULTS" : "DOUBLE FAULTS  " + status.Doublefault;
        ui.Netapproaches.text = !isUser ? status.Netapproaches + "  NET APPROACHES" : "NET APPROACHES  " + status.Netapproaches;
        ui.Totalpoint.text = !isUser ? status.Totalpoint + "  TOTAL POINTS" : "TOTAL POINTS  " + status.Totalpoint;
        ui.Winner.text = !isUser ? status.Winner + "  WINNERS" : "WINNERS  " + status.Winner;
    }
    private IEnumerator ApplyEffect(string Result)
    {
        // Drives OnScale from 0 to 1 over 0.5 s; easeOutBack overshoots 1 briefly before it
        // settles.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.5f, "easetype", iTween.EaseType.easeOutBack, "ignoretimescale", true, "onupdate", "OnScale", "onupdatetarget", gameObject));

        // Only offline, non-tournament games report the result here, with the target sets, the bet
        // and whether Result is "win".
        if (GS.Inst.gameMode != GameMode.Online && !GS.Inst.isTournament)
        {
            SocketEventReceiver.instance.InformToServerLocalGame(false, GS.Inst.curInningInfo.targetSets, GS.Inst.curInningInfo.bet_coin, Result.Equals("win"));
        }
        yield return new WaitForSecondsRealtime(1f);

        // Offline play always gets Home and Replay, with Replay hidden again in tournaments.
        // Online play shows rematch only after a normal finish outside tournaments, and
        // HideRematchBtn replaces it with New Match 10 s later.
        if (GS.Inst.gameMode != GameMode.Online)
        {
            BtnHome.gameObject.SetActive(true);
            BtnRePlay.gameObject.SetActive(true);
            if (GS.Inst.isTournament)
            {
                BtnRePlay.gameObject.SetActive(false);
            }
        }
        else if (isNaturalWin && !GS.Inst.isTournament)
        {
            BtnUserRematch.gameObject.SetActive(isNaturalWin);
            Invoke("HideRematchBtn", 10f);
        }

        // The tournament flag stays set only if Constant.win_loss is also true; otherwise it is
        // cleared here.
        GS.Inst.isTournament = GS.Inst.isTournament && Constant.win_loss;
    }
    void HideRematchBtn()
    {
        BtnNewMatch.gameObject.SetActive(true);
        BtnUserRematch.gameObject.SetActive(false);
    }

    private void RedirectDashboard()
    {
        GS.Inst.LoadNextScene("Menu");
    }

    void OnScale(float val)
    {
        // Both avatar panels grow evenly, while the title and detail only stretch vertically so
        // their text unfolds in place.
        OppRect.localScale = new Vector3(val, val, val);
        UserRect.localScale = new Vector3(val, val, val);
        TitleRect.localScale = new Vector3(1f, val, 1f);
        DetailRect.localScale = new Vector3(1f, val, 1f);
    }


}
