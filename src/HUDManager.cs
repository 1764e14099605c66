/*
 * Sets up the in-match HUD and its exit alert. Awake sets up the singleton, hides the pause UI,
 * starts background music unless rejoining, and picks the exit text by mode: offline, tutorial,
 * online with a bet, or online without one. Start either shows a result already received, through
 * Scorecard for tournaments or GameResult otherwise, or calls SetupPlayingData, which fades the
 * HUD in after a countdown. Update mirrors the maintenance timer and, online, shows or hides the
 * slow-network alert. The alert buttons return to the Menu, and an online exit sends PRC and HOME
 * requests first.
 */
using System.Collections;
using UnityEngine.UI;
using UnityEngine;
public class HUDManager : MonoBehaviour
{
    public static HUDManager Inst;
    [SerializeField]
    private BusyAlertBox BusyFrndAlertPrefb;
    public CanvasGroup _contenetGroup, _Flipview;
    public RectTransform AnotherLogin, ControlPanel, PauseScreenRect,
        PauseBtnRect, MMNTimerBox, NwConnectionAlert;
    public Text MMNTimer, ExitAlertMsg, LoadingInstruction, AlertTitle;
    public GameObject AlertBoxObj, Ok, Cancel, Play;
    /// <summary>
    /// Set to true when the pause screen opens; nothing in this class sets it back to false.
    /// </summary>
    public bool checkHUDstop;
    RectTransform _trans;
    bool _isBusy;

    private void Awake()
    {
        Inst = this;
        _trans = GetComponent<RectTransform>();
        PauseScreenRect.gameObject.SetActive(false);
        PauseBtnRect.gameObject.SetActive(false);
        // The maintenance box only opens if TimerController's timer is already running at this
        // point.
        ShowMaintanenceAlert();
        
        GS.Inst.isCanTouchUI = true;
        // A rejoin keeps whatever background music is already playing instead of starting track 0.
        if (!GS.Inst.isCanRejoin)
        {
            SoundManager.Inst.PlayBG(0);
        }

        ButtonHide(true);
        AlertTitle.text = "Exit Game";
        if (GS.Inst.gameMode != GameMode.Online)
        {
            if (!GS.Inst._isHelp)
            {
                // Offline exit warns about the bet; a finished tutorial shows only Play and a
                // completion message instead.
                ExitAlertMsg.text = "Are you sure? \n You will lose " + GS.Inst.curInningInfo.bet_coin + " coins if you exit this match.";
            }
            else
            {
                ButtonHide(false);
                AlertTitle.text = "Tutorial Complete";
				ExitAlertMsg.text = "Great! You're now ready to play Live or Quick play!. Good Luck!";
            }
        }
        else if (GS.Inst.curInningInfo.bet_coin > 0f)
        {
            ExitAlertMsg.text = "Are you sure? \n You will lose " + GS.Inst.curInningInfo.bet_coin + " coins if you exit this match.";
        }
        else
        {
            ExitAlertMsg.text = "Are you sure? You will lose this tournament.";
        }
    }
    internal void FlipPlayerPositionView()
    {
        // Collapses the flip view to zero scale, which hides it.
        _Flipview.transform.localScale = Vector3.zero;
    }
    void FlipValue(float val)
    {
        _Flipview.alpha = val;
    }
    /// <summary>
    /// True shows OK and Cancel and hides Play; false does the opposite.
    /// </summary>
    void ButtonHide(bool show)
    {
        Ok.SetActive(show);
        Cancel.SetActive(show);
        Play.SetActive(!show);
    }
    // Use this for initialization
    void Start()
    {
        GS.Inst.isTossSelPending = false;
        GS.Inst.curInningInfo.isgotRematch = false;
        // When a result arrived before this scene loaded, only the result is shown; the flags are
        // cleared afterwards so a later load starts a normal match.
        if (GS.Inst.isResultDeclare)
        {
            SetHUD();
            if (GS.Inst.isTournamentResult)
            {
               Scorecard.Inst.SetTournamentData(GS.Inst.ResData);
                GS.Inst.isTournamentResult = false;
            }
            else
            {
                GameResult.Inst.OnCheckFinalStatus(GS.Inst.ResData);
            }
            GS.Inst.isResultDeclare = false;
        }
        else
        {
            SetupPlayingData();
        }
    }
    void Update()
    {
        if (TimerController.Inst.isRunningMMN)
            MMNTimer.text = TimerController.Inst.MMNTimer;
        if (GS.Inst.gameMode == GameMode.Online)
            CheckNetworkConnectionAlert();
    }
    private void CheckNetworkConnectionAlert()
    {
        // A response time above 3 s shows the alert, and 3 s or less hides it; the scale checks
        // avoid writing the scale again on every frame.
        if (NetworkCheck.RespTime > 3f)
        {
            Vector3 scale = NwConnectionAlert.localScale;
            if (scale.x < 1f)
            {
                NwConnectionAlert.localScale = Vector3.one;
            }
        }
        else if (NwConnectionAlert.localScale.x > 0f)
        {

            NwConnectionAlert.localScale = Vector3.zero;
        }
    }
    internal void ShowMaintanenceAlert()
    {
        if (TimerController.Inst.isRunningMMN)
        {
            MMNTimerBox.localScale = Vector3.one;
        }
    }
    internal void ShowBusyFrndAlert(JSONObject data)
    {
        // The alert is parented with worldPositionStays false so it keeps its prefab layout under
        // the HUD, and it gets the sender name from "un".
        BusyAlertBox alert = Instantiate(BusyFrndAlertPrefb);
        alert.GetComponent<RectTransform>().SetParent(_trans, false);
        alert.senderName = data.GetField("un").ToString().Trim(BasicStuff.trim_char_arry);
    }
    internal void ShowAnotherLoginAlert()
    {
        // A "FB" session is logged out and its saved "SSN" value cleared before the alert shows;
        // the Login scene loads 3 s later.
        if (LoginProcess.Inst.Session.Equals("FB"))
        {
            LoginProcess.Inst.LogOut();
            PlayerPrefs.SetString("SSN", string.Empty);
        }
        AnotherLogin.localScale = Vector3.one;
        Invoke("BackToLogin", 3f);
    }
    void BackToLogin()
    {
        GS.Inst.LoadNextScene("Login");
    }
    /// <summary>
    /// _isBusy drops repeat clicks until ResetAlertBtnFlag clears it 0.5 s later, in real time.
    /// </summary>
    public void OnClickAlertBtn(string arg)
    {
        if (_isBusy)
        {
            return;
        }
        _isBusy = true;
        ShowAlertBox(false);
        // OK online closes the pause screen and leaves through TournamentExit, delayed by a random
        // 0.5 to 1.5 s in tournaments. OK offline loads Menu directly. Any other argument only
        // hides the alert box.
        switch (arg)
        {
            case "OK":
                Loading.Inst.ShowLodingIndicator();
                SoundManager.Inst.StopBG();

                if (GS.Inst.gameMode == GameMode.Online)
                {
                    PauseScreen.Inst.MovePauseScreen(false);
                    Loading.Inst.ShowLodingIndicator();
                    GS.Inst.isBacktoLobby = true;
                    if (GS.Inst.isTournament)
                    {
                        Invoke("TournamentExit", Random.Range(0.5f, 1.5f));
                    }
                    else
                    {
                        TournamentExit();
                    }
                }
                else
                {
                    GS.Inst.isCanRejoin = false;
                    // OnOpenPauseScreen freezes time offline, so time scale goes back to 1 before
                    // Menu loads.
                    Time.timeScale = 1f;
                    SocketEventManager.Inst.SubmitReportTOFirebase(1, 0, 1);
                    GS.Inst.LoadNextScene("Menu");
                }
                GS.Inst.isTournament = false;
                Constant.ResetGlobalVariable();
                break;
            case "Play":
                Loading.Inst.ShowLodingIndicator();
                Constant.ResetGlobalVariable();
                SoundManager.Inst.StopBG();
                GS.Inst.isCanRejoin = false;
                GS.Inst.isTournament = false;
                Time.timeScale = 1f;
                GS.Inst.LoadNextScene("Menu");
                break;
        }
        StartCoroutine(ResetAlertBtnFlag());
    }

    void TournamentExit()
    {
        // Sends PRC with the user's id, then HOME; dhomeRequest is cleared and reused as the HOME
        // payload.
        JSONObject prcRequest = new JSONObject();
        JSONObject dhomeRequest = new JSONObject();
        prcRequest.AddField("en", "PRC");
        dhomeRequest.AddField("ID", GS.Inst.userInfo.ID);
        prcRequest.AddField("data", dhomeRequest);
        SocketHandler.Inst.SendData(prcRequest);


        JSONObject _home = new JSONObject();
        dhomeRequest.Clear();
        _home.AddField("en", "HOME");
        _home.AddField("data", dhomeRequest);
        SocketHandler.Inst.SendData(_home);

        SocketEventReceiver.instance.CheckPrefebRemove("SAVEDATA");
        // A further HOME request follows, right away if isTournament is set, otherwise 0.5 s
        // later.
        if (GS.Inst.isTournament)
        {
            CallHOMEAfterPRC();
        }
        else
        {
            Invoke("CallHOMEAfterPRC", 0.5f);
        }

    }
    private IEnumerator ResetAlertBtnFlag()
    {
        yield return new WaitForSecondsRealtime(0.5f);
        _isBusy = false;
    }
    void CallHOMEAfterPRC()
    {
        JSONObject _home = new JSONObject();
        JSONObject dhomeRequest = new JSONObject();
        _home.AddField("en", "HOME");
        _home.AddField("data", dhomeRequest);
        SocketHandler.Inst.SendData(_home);
    }
    internal void ShowAlertBox(bool isShow)
    {
        float scale = isShow ? 1f : 0f;
        // Scales the box open or closed over 0.5 s and ignores time scale, so it still animates
        // while the game is paused.
        iTween.ScaleTo(AlertBoxObj, iTween.Hash("x", scale, "y", scale, "z", scale, "time", 0.5f, "easetype", iTween.EaseType.easeOutExpo, "ignoretimescale", true));
    }

    internal void SetupPlayingData()
    {
        Loading.Inst.ShowLodingIndicator();
        // A rejoined match fades the HUD in after 1 s and counts down the stored time to the next
        // serve; a new match waits 2 s in CountDown. Both paths hide the loading indicator when
        // they finish.
        if (GS.Inst.curInningInfo.isRejoined)
        {
            Invoke("SetHUD", 1f);
            StartCoroutine(StartCountDownForNextServe(GS.Inst.nextserviceTimer));
        }
        else
        {
            StartCoroutine(CountDown());
        }
    }

    private IEnumerator StartCountDownForNextServe(float time)
    {
        // The cast truncates, and the count drops before it is shown; 5.7 becomes 5, shows 4 down
        // to 0, and takes 5 s. A value of zero or less hides the indicator at once.
        int count = (int)time;
        while (count > 0)
        {
            count--;
            LoadingInstruction.text = "Please Wait! Your game will resume in <size=20><color=#00FFD4FF>" + count + "</color></size> seconds. You will get back in the game.";
            yield return new WaitForSecondsRealtime(1f);
        }
        LoadingInstruction.text = string.Empty;
        Loading.Inst.HideLodingIndicator();
    }

    internal IEnumerator CountDown()
    {
        yield return new WaitForSecondsRealtime(2f);
        SetHUD();
        Loading.Inst.HideLodingIndicator();
    }
    public void OnOpenPauseScreen()
    {
        checkHUDstop = true;
        SwipeDetect.Inst.turn = false;
        SoundManager.Inst.PlaySFX(0);
        if (GS.Inst.gameMode != GameMode.Online)
        {
            // Only offline play freezes time; an online match keeps running under the pause
            // screen.
            Time.timeScale = 0f;
        }
        PauseScreenRect.gameObject.SetActive(true);
        PauseScreen.Inst.MovePauseScreen(true);
    }
    void SetHUD()
    {
        // Fades the content group from 0 to 1 over 0.5 s through FadeInUI, ignoring time scale.
        iTween.ValueTo(_contenetGroup.gameObject, iTween.Hash("from", 0, "to", 1f, "time", 0.5f, "onupdate", "FadeInUI", "onupdatetarget", gameObject, "ignoretimescale", true));
    }
    void FadeInUI(float val)
    {
        _contenetGroup.alpha = val;
    }
}
