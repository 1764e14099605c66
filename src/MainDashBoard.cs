/*
 * Runs the tennis game's lobby dashboard. On Start it reads flags that earlier scenes left in the
 * shared GS.Inst state and picks one flow to resume: maintenance, an accepted challenge, an
 * automatic new match, toss selection, a rematch, a replay, a tournament or a saved practice game.
 * It then asks the server for collectable and referral coins. Buttons all pass through
 * OnButtonClick, which gates input with isCanClick and turns it back on through
 * ResetClickControll. Requests go out through SocketHandler as JSON with an "en" event name and a
 * "data" payload. Screens are shown and hidden by setting their localScale to one or zero.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;
using AndroidPermissionRequester;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public class MainDashBoard : MonoBehaviour
{
    public RectTransform TossSelectionScreen;
    public Text TossSelectionDetailTxt;
    public RectTransform CoinPrefb;
    public RectTransform Offlinealert;
    /// <summary>
    /// Set in Awake to the dashboard that woke most recently; other components reach the dashboard
    /// through it.
    /// </summary>
    public static MainDashBoard Inst;

    [SerializeField]
    private RectTransform transCanvas;
    [SerializeField]
    private BusyAlertBox BusyFrndAlertPrefb;
    [SerializeField]
    private MissingPerAlert MissingPerAlertPrefb;
    [SerializeField]
    private RectTransform MMNTimerBox;
    [SerializeField]
    private Text TimerTxt;
    [SerializeField]
    private Button CollectCoinsBtn;
    [SerializeField]
    private Image RateUsImg;
    [SerializeField]
    private Text GainedcoinsTxt, MMNTimerTxt, Reference_Txt;
    [SerializeField]
    private RectTransform Helpscreen;
    [SerializeField]
    private RectTransform EnoughBetScreen;
    [SerializeField]
    private RectTransform EnoughBetScreenPopup;
    [SerializeField]
    private RectTransform Tournamet_detail;
    [SerializeField]
    private RectTransform Rate_feedback_detail;
    [SerializeField]
    private RectTransform MagicScreen;
    [SerializeField]
    private RectTransform splitOptionSelector;
    [SerializeField]
    private Text MagicRacketTxt;
    [SerializeField]
    private Animator CoinKit;
    [SerializeField]
    private GameObject MoreGamesPopup;


    /// <summary>
    /// This object's own RectTransform: scaled to show or hide the dashboard, and used as the
    /// parent of the flying coin sprites.
    /// </summary>
    private RectTransform _rectTrans;
    private TimeSpan CoinsTimeSpan;
    /// <summary>
    /// Click gate for OnButtonClick. Handlers that start a flow clear it; ResetClickControll,
    /// ResetTournamentClick, OnOpenScreen and the coin reply from the server set it again.
    /// </summary>
    private bool isCanClick;
    /// <summary>
    /// Stops MagicRacket from running twice while the magic screen is closing; ResetMagic clears it
    /// when the closing tween ends.
    /// </summary>
    private bool isTap;
    /// <summary>
    /// Hides the help and bet screens and shows either the tournament detail or the rate and
    /// feedback panel, depending on is_rate_tournament. It forces Online mode, so later flows start
    /// from Online unless they set another mode.
    /// </summary>
    private void Awake()
    {
        Inst = this;
        _rectTrans = GetComponent<RectTransform>();
        Helpscreen.localScale = Vector3.zero;
        EnoughBetScreen.localScale = Vector3.zero;
        if (GS.Inst.is_rate_tournament)
        {
            Tournamet_detail.localScale = Vector3.one;
            Rate_feedback_detail.localScale = Vector3.zero;
        }
        else
        {
            Tournamet_detail.localScale = Vector3.zero;
            Rate_feedback_detail.localScale = Vector3.one;
        }
        MagicScreen.localScale = Vector3.zero;
        GS.Inst._isHelp = false;
        GS.Inst.gameMode = GameMode.Online;
    }
    void Start()
    {
        SoundManager.Inst.MuteUnmuteAudio(false);
        Time.timeScale = 1f;
        Constant.isPSO = false;
        TimerController.Inst.StopTournamentTimer();
        if (GS.Inst.is_replaytournament)
        {
            // A tournament replay sends the tournament request before anything else on the
            // dashboard runs.
            onTournamnetClick();
            GS.Inst.is_replaytournament = false;
        }
        // The first_install key is written just below, after this check. So the very first launch
        // skips the ad, and later visits outside a tournament show it only while isDashboardadshow
        // is still false.
        if (!GS.Inst.isTournament && !AdMobAdsManager.Inst.isDashboardadshow && PlayerPrefs.HasKey("first_install"))
        {
            AdMobAdsManager.Inst.isDashboardadshow = true;
            AdMobAdsManager.Inst.ShowFullScreenAd();
        }
        PlayerPrefs.SetString("first_install", "disable");
        // The daily magic flag is consumed here, so the free racket popup appears only once per
        // grant.
        if (GS.Inst.userInfo.dailyMagic && !GS.Inst.isTournament)
        {
            GS.Inst.userInfo.dailyMagic = false;
            MagicScreen.localScale = Vector3.one;
            MagicRacketTxt.text = "Hey, You have got <color=yellow>" + TennisConfig.Inst.dailyRacket + "</color> FREE\nracket today!";
        }
        if (Application.platform == RuntimePlatform.Android)
        {
            GetExternalStoragePermission();
        }
        SoundManager.Inst.StopBG();
        // While the MMR maintenance is running, only the Maintenance screen opens and the rest of
        // the start-up is skipped, including turning clicks back on.
        if (TimerController.Inst.isRunningMMR)
        {
            TennisEventManager.OpenScreen("Maintenance");
        }
        else
        {
            ShowMaintanenceAlert(true);
            // The loading indicator shown here is hidden one second later by SetTouchControl,
            // which is invoked further down.
            Loading.Inst.ShowLodingIndicator();
            TimerController.Inst.GetCollectableCoinsFromServer();
            GetRefferalCoinsFromServer();
            TennisEventManager.CheckForRejoin();
            if (GS.Inst.isAcceptReqFromPlaying)
            {
                AcceptSendRequestToplay();
                GS.Inst.isAcceptReqFromPlaying = false;
            }
            if (GS.Inst.isReceivedNwError)
            {
                HandleNwErrorResponse();
            }
            // The automatic new match takes priority. Its return skips everything after it,
            // including enabling isCanClick and the delayed SetTouchControl.
            if (GS.Inst.isCanStartNewMatch)
            {
                // Maps the previous set count to a match length: above 3 gives five sets, 2 or 3
                // gives three sets, and 1 or less gives one set. For example, targetSets 4 becomes
                // CallSetMatch with 5.
                if (GS.Inst.curInningInfo.targetSets > 1)
                {
                    if (GS.Inst.curInningInfo.targetSets > 3)
                    {
                        CallSetMatch(GameMode.Online, 5);
                    }
                    else
                    {
                        CallSetMatch(GameMode.Online, 3);
                    }
                }
                else
                {
                    CallSetMatch(GameMode.Online, 1);
                }
                return;
            }
            else if (GS.Inst.isTossSelPending && !GS.Inst.curInningInfo.isgotRematch)
            {
                TennisEventManager.OpenScreen("TossSelection");
            }
            else if (!GS.Inst.isCanRePlay)
            {
                if (GS.Inst.isReceivedNotEnoughCoin)
                {
                    GS.Inst.isReceivedNotEnoughCoin = false;
                    NotEnough.Inst.SetLabels(true);
                    TennisEventManager.OpenScreen("NotEnough");
                }
                else
                {
                    TennisEventManager.CheckForReMatch();
                }
            }
            else
            {
                onDelayReplay();
            }
            if (GS.Inst.isCoinavailable)
            {
                GS.Inst.isCoinavailable = false;
                TennisEventManager.OpenScreen("SelectCoin");
            }
            ShowAnotherLoginAlert();
            isCanClick = true;
            GS.Inst.isCanTouchUI = true;
            // Hides the loading indicator one second from now.
            Invoke("SetTouchControl", 1f);
            UIHeader.Inst.SetInboxBuzz();
            UIHeader.Inst.SetNotificationBuzz();
            SettingScreen.Inst.SetAdminChatBuzz();
            // The HELP preference makes the help screen scale in only on the first visit; every
            // later visit highlights header option 0 instead.
            if (PlayerPrefs.GetInt("HELP", 0) < 1)
            {
                PlayerPrefs.SetInt("HELP", 1);
                iTween.ScaleTo(Helpscreen.gameObject, iTween.Hash("time", 1f, "scale", Vector3.one, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutCubic));
            }
            else
            {
                UIHeader.Inst.HighLightOption(0);
            }
            Reference_Txt.text="Then bring more friends in the game.\nGet<color=yellow><b> " + TennisConfig.Inst.Reference_coin + "</b></color> free Coins for each friend";
            if (GS.Inst.isTournament)
            {
                StartTournamentWithPrRound();
            }
            if (Constant.isMoreGameShow)
            {
                // The more-games popup needs the flag and a random number above 5. Clearing the
                // flag keeps it from showing again until LoadSplitPLayingGame sets it once more.
                if (BasicStuff.GiveRandomNumber(0,10)>5)
                {
                    Constant.isMoreGameShow = false;
                    Instantiate(MoreGamesPopup,transform,false);
                }
            }
            // A leftover "practice" key marks a saved practice game, so the resume alert scales
            // in.
            if (PlayerPrefs.HasKey("practice"))
            {
                OnRejoinQuickMatch();
            }
        }
    }
    void OnRejoinQuickMatch()
    {
        iTween.ScaleTo(Offlinealert.gameObject, iTween.Hash("scale", Vector3.one, "easetype", iTween.EaseType.easeOutExpo, "time", 0.3f));
    }
    /// <summary>
    /// Receives the resume alert's answer and always hides the alert. Only "yes" with an existing
    /// save file restores the game; every answer deletes the "practice" key, so the offer appears
    /// only once.
    /// </summary>
    public void OnOfflineGameState(string arg)
    {
        iTween.ScaleTo(Offlinealert.gameObject, iTween.Hash("scale", Vector3.zero, "easetype", iTween.EaseType.easeInExpo, "time", 0.3f));
        SoundManager.Inst.PlaySFX(0);
        if (arg == "yes")
        {
            if (File.Exists(GS.Inst.offlineGameState))
            {
                BinaryFormatter bf = new BinaryFormatter();
                FileStream file = File.Open(GS.Inst.offlineGameState, FileMode.Open, FileAccess.ReadWrite);
                try
                {
                    GameInfo data = (GameInfo)bf.Deserialize(file);
                    // Starts a practice match with the saved set count and coin value. gameInfo is
                    // assigned afterwards, so the restored object is what stays in
                    // GS.Inst.gameInfo, whatever StartNewMatch put there.
                    GS.Inst.StartNewMatch(GameMode.Practice, data.Gameset, data.GameCoin);
                    GS.Inst.gameInfo = data;
                    GS.Inst.OppInfo.Name = data.Oppname;
                    GS.Inst.OppInfo.PicUrl = data.OppPPUrl; 
                    GS.Inst.QuickGuestName = data.Oppname;
                    GS.Inst.QuickGuestPicUrl = data.OppPPUrl;
                    GS.Inst.curInningInfo.isMyService = data.isMyService;
                    // StartMatch runs 0.3 s later on the toss selection pool, after the opponent
                    // and service fields above are filled in.
                    TossSelectionPool.Inst.Invoke("StartMatch", .3f);
                }
                catch (Exception serializationException)
                {
                    Debug.Log(serializationException.Message);
                }
                finally
                {
                    file.Close();
                }
                Debug.Log("Yes Want to play !!");
            }
        }
        PlayerPrefs.DeleteKey("practice");
        PlayerPrefs.Save();
    }
    /// <summary>
    /// Replays the previous quick match as Practice with the same bet. It blocks touch, shows the
    /// loader after 1 s and restores touch after 5 s.
    /// </summary>
    internal void onDelayReplay()
    {
        GS.Inst.isCanTouchUI = false;
        GS.Inst.TempMode = GameMode.Practice;
        SelectCoin.Inst.NewPlayStart(GS.Inst.curInningInfo.bet_coin);
        string[] _setS = { "ONE", "THREE", "FIVE" };
        int _s = GS.Inst.curInningInfo.targetSets;
        // targetSets 1 gives ONE, 3 gives THREE, and any other value gives FIVE.
        TossSelectionDetailTxt.text = "Quick Play Match " + (_s.Equals(1) ? _setS[0] : _s.Equals(3) ? _setS[1] : _setS[2]) + " SET";
        Invoke("ShowDelayLoader", 1f);
        Invoke("ResetTouch", 5f);
    }
    void ResetTouch()
    {
        GS.Inst.isCanTouchUI = true;
    }
    void ShowDelayLoader()
    {
        Loading.Inst.ShowLodingIndicator();

    }
    /// <summary>
    /// Clears the current match data, then rebuilds the tournament view from the SAVEDATA
    /// preference JSON when that key exists.
    /// </summary>
    void StartTournamentWithPrRound()
    {
        GS.Inst.curInningInfo = new MatchData();
        if (PlayerPrefs.HasKey("SAVEDATA"))
        {

            Tournament.instance.Tournament_Show(new JSONObject(PlayerPrefs.GetString("SAVEDATA")));
        }
        Tournament.instance.T_waiting_countdown.text = "Waiting for other opponents to finish their game";
    }
    void GetRefferalCoinsFromServer()
    {
        JSONObject jsonData = new JSONObject();
        jsonData.AddField("en", "REFBAT");
        JSONObject innerData = new JSONObject();
        jsonData.AddField("data", innerData);
        SocketHandler.Inst.SendData(jsonData);
    }

    /// <summary>
    /// Loops until stopped, fading the rate-us image between 0.25 and full alpha every second. It
    /// uses real time, so it keeps running while timeScale is zero. OnOpenScreen starts it by name,
    /// so it must also be stopped by name.
    /// </summary>
    private IEnumerator BlinkRateUsButtion()
    {
        while (true)
        {
            RateUsImg.CrossFadeAlpha(.25f, 1f, true);
            yield return new WaitForSecondsRealtime(1);
            RateUsImg.CrossFadeAlpha(1, 1f, true);
            yield return new WaitForSecondsRealtime(1);
        }
    }
    void SetTouchControl()
    {
        Loading.Inst.HideLodingIndicator();
    }
    internal void GetExternalStoragePermission()
    {
        // Returns at once if the permission is already granted. Otherwise it makes a request, but
        // both result callbacks are empty, so the dashboard continues the same way whatever the
        // user chooses.
        if (UniAndroidPermission.IsPermitted(AndroidPermission.WRITE_EXTERNAL_STORAGE))
        {
            return;
        }

        UniAndroidPermission.RequestPremission(AndroidPermission.WRITE_EXTERNAL_STORAGE, () =>
        {
        }, () =>
        {
        });
    }
    internal void ShowMaintanenceAlert(bool val)
    {
        // Changes the box only while the MMN timer runs; at other times it keeps its current
        // scale.
        if (TimerController.Inst.isRunningMMN)
        {
            MMNTimerBox.localScale = val ? Vector3.one : Vector3.zero;
        }
    }
    public void AcceptSendRequestToplay()
    {
        // Leaves tournament mode and sends AFPR with the challenger's ID, the measured network
        // speed, the set count and the bet.
        GS.Inst.isTournament = false;
        JSONObject jsonMainData = new JSONObject();
        JSONObject innerData = new JSONObject();
        jsonMainData.AddField("en", "AFPR");
        {
            innerData.AddField("rUserId", GS.Inst.HthChallangePlaying.ID);
            innerData.AddField("speed", NetworkCheck._Speed);
            innerData.AddField("type", GS.Inst.HthChallangePlaying.Set);
            innerData.AddField("coins", GS.Inst.HthChallangePlaying.bet_coin);
        }
        jsonMainData.AddField("data", innerData);
        SocketHandler.Inst.SendData(jsonMainData);
        // Set and bet_coin are strings. int.Parse and float.Parse throw if they are not numeric.
        GS.Inst.StartNewMatch(GameMode.Online, int.Parse(GS.Inst.HthChallangePlaying.Set), float.Parse(GS.Inst.HthChallangePlaying.bet_coin));
        string[] _setS = { "ONE", "THREE", "FIVE" };
        // "1" gives ONE, "3" gives THREE, and any other value gives FIVE.
        TossSelectionDetailTxt.text = "Play Live Match " + (GS.Inst.HthChallangePlaying.Set == "1" ? _setS[0] : GS.Inst.HthChallangePlaying.Set == "3" ? _setS[1] : _setS[2]) + " SET";
        TennisEventManager.OpenScreen("TossSelection");
        TossSelectionPool.Inst.Init();
    }
    /// <summary>
    /// Clears the pending error flag first. Flag "0" alerts either the user or the opponent,
    /// depending on whose ID matches. Any other flag alerts only when the ID is the user's own.
    /// </summary>
    internal void HandleNwErrorResponse()
    {
        GS.Inst.isReceivedNwError = false;
        string _id = GS.Inst.NwErrorInfo.GetField("ID").ToString().Trim(BasicStuff.trim_char_arry);
        string _flag = GS.Inst.NwErrorInfo.GetField("flag").ToString().Trim(BasicStuff.trim_char_arry);
        if (_flag.Equals("0"))
        {
            ShowConformationMessage(_id.Equals(GS.Inst.userInfo.ID) ? AlertType.MyNWError : AlertType.OppNwError);
        }
        else
        {
            if (_id.Equals(GS.Inst.userInfo.ID))
            {
                ShowConformationMessage(AlertType.MyNWErrorINTable);
            }
        }
        Loading.Inst.HideLodingIndicator();
    }

    /// <summary>
    /// Each call creates a new alert box under transCanvas. The friend's name from HthChallange is
    /// used only by Busy and CanclePlayReq. Informational types hide the OK button, while the
    /// network error types keep it. A type not listed keeps the prefab's default texts.
    /// </summary>
    internal void ShowConformationMessage(AlertType typ)
    {
        string _FrndName = GS.Inst.HthChallange.Name;
        BusyAlertBox awb = Instantiate(BusyFrndAlertPrefb);
        awb.GetComponent<RectTransform>().SetParent(transCanvas, false);
        switch (typ)
        {
            case AlertType.Busy:
                awb.Title.text = "Busy";
                awb.OkBtn.SetActive(false);
                awb.Msg.text = _FrndName + " is busy. Send request again after some time";
                break;
            case AlertType.CanclePlayReq:
                awb.Title.text = "Request Cancelled";
                awb.OkBtn.SetActive(false);
                awb.Msg.text = _FrndName + " don't want to play at this moment.";
                break;
            case AlertType.feedback:
                awb.Title.text = "Success";
                awb.Msg.text = "Thanks for your valuable feedback, appreciated!";
                awb.OkBtn.SetActive(false);
                break;
            case AlertType.report:
                awb.Title.text = "Success";
                awb.Msg.text = "Thanks for reporting us.";
                awb.OkBtn.SetActive(false);
                break;
            case AlertType.invite:
                awb.Title.text = "Success";
                awb.Msg.text = "Successfully invited your friends!";
                awb.OkBtn.SetActive(false);
                break;
            case AlertType.MyNWError:
                awb.Title.text = "Network Problem";
                awb.Msg.text = "Your network connection is slow. Please check your internet connection.";
                break;
            case AlertType.OppNwError:
                awb.Title.text = "Network Problem";
                awb.Msg.text = "Not getting event from opponent? Opponent may have network problem.";
                break;
            case AlertType.MyNWErrorINTable:
                awb.Title.text = "Network Problem";
                awb.Msg.text = "You lost your last game due to network problem.";
                break;
            case AlertType.NameValidation:
                awb.Title.text = "Alert";
                awb.Msg.text = "Name must contain minimum 4 and maximum 10 characters.";
                awb.OkBtn.SetActive(false);
                break;
        }
    }
    /// <summary>
    /// Creates a separate alert box showing the referral coin reward, with the OK button left as
    /// the prefab has it.
    /// </summary>
    internal void ReferalDownloadAlert(int coins)
    {
        BusyAlertBox awb = Instantiate(BusyFrndAlertPrefb);
        awb.GetComponent<RectTransform>().SetParent(transCanvas, false);
        awb.Title.text = "Congratulations";
        awb.Msg.text = "You got " + coins + " coins as your referral downloaded the game!";
    }
    internal void ShowMissingPerAlert()
    {
        MissingPerAlert mpa = Instantiate(MissingPerAlertPrefb);
        mpa.GetComponent<RectTransform>().SetParent(transCanvas, false);
    }
    internal void ShowPurchaseSuccess(JSONObject obj)
    {
        // Only the message "success" counts as a success. Any other value shows the failure text.
        string _flag = obj.GetField("msg").ToString().Trim(BasicStuff.trim_char_arry);
        string msg=null;
        BusyAlertBox awb = Instantiate(BusyFrndAlertPrefb);
        awb.GetComponent<RectTransform>().SetParent(transCanvas, false);
        if (_flag.Equals("success"))
        {
            awb.Title.text = "Success";
            // Uses the coins field when it is present and the rackets field otherwise. "#,##0"
            // groups thousands and rounds away decimals; for example, 12500 gives "12,500 coins
            // are purchased successfully!".
            if(obj.HasField("coins"))
            {
                float _coin = float.Parse(obj.GetField("coins").ToString().Trim(BasicStuff.trim_char_arry));
                msg = _coin.ToString("#,##0")+ " coins";
            }
            else
            {
                float _racket = float.Parse(obj.GetField("rackets").ToString().Trim(BasicStuff.trim_char_arry));
                msg = _racket.ToString("#,##0") + " rackets";
            }
            msg+= " are purchased successfully!";
            awb.Msg.text = msg;
        }
        else
        {
            awb.Title.text = "Failed";
            awb.Msg.text = "Your last purchase was unsuccessful. Please re-try later.";
        }
    }
    /// <summary>
    /// Does nothing when offline. Otherwise it clears isCanClick, and when GainedCoins is above
    /// zero it sends CB and starts the coin animation without waiting for the server's reply.
    /// </summary>
    private void OnCollectCoins()
    {
        if (!NetworkCheck.IsInternetConnection())
            return;
        isCanClick = false;
        if (TimerController.Inst.GainedCoins > 0)
        {
            JSONObject jsonMainData = new JSONObject();
            jsonMainData.AddField("en", "CB");
            JSONObject innerData = new JSONObject();
            jsonMainData.AddField("data", innerData);
            SocketHandler.Inst.SendData(jsonMainData);
            StartCoroutine(FreeCoinCollectAnimation());
        }
    }
    /// <summary>
    /// j starts at 6 and is decremented before each test, so five coins spawn 0.1 s apart (j = 5 to
    /// 1). Each coin flies from the collect button to the header coin icon over 2 s and shrinks
    /// after a 1 s delay. Only the third coin (j == 3) calls OnCoinCollectDone, so the ad shows
    /// once.
    /// </summary>
    private IEnumerator FreeCoinCollectAnimation()
    {
        Vector3 target = UIHeader.Inst._rectCoinIcon.position;
        int j = 6;
        while (--j > 0)
        {
            RectTransform coins = Instantiate(CoinPrefb);
            coins.SetParent(_rectTrans, false);
            iTween.ScaleTo(coins.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f, "easetype", iTween.EaseType.easeOutElastic));
            coins.position = CollectCoinsBtn.transform.position;
            iTween.MoveTo(coins.gameObject, iTween.Hash("position", target, "time", 2f, "easetype", iTween.EaseType.easeOutExpo));
            if (j == 3)
            {
                iTween.ScaleTo(coins.gameObject, iTween.Hash("scale", Vector3.zero, "time", .2f, "delay", 1f, "oncompletetarget", gameObject, "oncomplete", "OnCoinCollectDone"));
            }
            else
            {
                iTween.ScaleTo(coins.gameObject, iTween.Hash("scale", Vector3.zero, "time", .2f, "delay", 1f));
            }
            yield return new WaitForSeconds(.1f);
        }
    }
    void OnCoinCollectDone()
    {
        AdMobAdsManager.Inst.ShowFullScreenAd();
    }
    /// <summary>
    /// Turns clicks back on for any reply, but updates coins only when the reply's userId matches
    /// this user. It stores the new total, resets the gained count, asks for the next collectable
    /// amount and stops the CoinKit animator, which Update restarts once GainedCoins is above zero
    /// again.
    /// </summary>
    internal void OnReceiveCoinsInfoFromServer(JSONObject data)
    {
        isCanClick = true;
        if (data.GetField("userId").ToString().Trim(BasicStuff.trim_char_arry).Equals(GS.Inst.userInfo.ID))
        {
            GS.Inst.CoinCount = int.Parse(data.GetField("coinsCount").ToString().Trim(BasicStuff.trim_char_arry));
            TimerController.Inst.GainedCoins = 0;
            GainedcoinsTxt.text = "0";
            TimerController.Inst.GetCollectableCoinsFromServer();
            CoinKit.enabled = false;
        }
    }
    /// <summary>
    /// Copies the timer values into the UI every frame and allows collecting only while gained
    /// coins are above zero.
    /// </summary>
    void Update()
    {
        TimerTxt.text = TimerController.Inst.timer;
        GainedcoinsTxt.text = TimerController.Inst.GainedCoins.ToString();
        CollectCoinsBtn.interactable = TimerController.Inst.GainedCoins > 0;
        if (!CoinKit.enabled && TimerController.Inst.GainedCoins > 0)
        {
            CoinKit.enabled = true;
        }
        if (TimerController.Inst.isRunningMMN)
        {
            MMNTimerTxt.text = TimerController.Inst.MMNTimer;
        }
        // The Escape key opens the exit prompt only when the toss pool is hidden (scale below
        // 0.5), BackToLobby allows exit and the dashboard is fully shown. isCanExit is cleared so
        // repeated presses do not stack prompts, and an interstitial ad is preloaded.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Vector3 scl = TossSelectionPool.Inst.transform.localScale;
            if (scl.x < 0.5f)
            {
                if (BackToLobby.Inst.isCanExit)
                {
                    if (transform.localScale.x == 1)
                    {
                        BackToLobby.Inst.isCanExit = false;
                        BackToLobby.Inst.message.text = "Are you sure you want to exit this game?";
                        BackToLobby.Inst.ShowAlertBox(true);
                        GS.Inst.isCanTouchUI = false;
                        PelravoFirebase.Inst.LoadInterstial();
                    }
                }

            }
        }
    }
    /// <summary>
    /// Subscribes here and unsubscribes in OnDisable, so a disabled dashboard ignores screen
    /// changes.
    /// </summary>
    void OnEnable()
    {
        TennisEventManager.OnOpenUIScreen += OnOpenScreen;
    }
    void OnDisable()
    {
        TennisEventManager.OnOpenUIScreen -= OnOpenScreen;
    }
    /// <summary>
    /// Compares the screen name with this GameObject's name. A match shows the dashboard and resets
    /// click, touch and loading state; any other name hides the dashboard and the split selector.
    /// </summary>
    void OnOpenScreen(string str)
    {
        if (name.Equals(str))
        {
            SoundManager.Inst.StopBG();
            DataAlert.Inst.ShowAlert(false);
            isCanClick = true;
            GS.Inst.isCanTouchUI = true;
            Loading.Inst.HideLodingIndicator();
            GS.Inst.ScaleObj(_rectTrans, Vector3.one);
            UIHeader.Inst.gameObject.SetActive(true);
            UIHeader.Inst.HighLightOption(0);
            if (GS.Inst.userInfo.RateUs > 0)
            {
                // Stops the blink coroutine before starting it, so repeated opens never run two
                // blink loops at once.
                StopCoroutine("BlinkRateUsButtion");
                StartCoroutine("BlinkRateUsButtion");
            }
        }
        else
        {
            GS.Inst.ScaleObj(_rectTrans, Vector3.zero);
            splitOptionSelector.localScale=Vector3.zero;
        }
    }
    /// <summary>
    /// Ignored while PrevMatch is above zero or isCanClick is false. ResetClickControll is always
    /// invoked after GS.Inst.UIClickThresholdTime, even for codes that never cleared the gate or
    /// for unknown codes.
    /// </summary>
    public void OnButtonClick(string arg)
    {
        if (GS.Inst.PrevMatch > 0)
            return;
        if (!isCanClick)
            return;
        SoundManager.Inst.PlaySFX(0);
      
        switch (arg)
        {
            case "TOURNAMENT":
                isCanClick = false;
                onTournamnetClick();
                break;
            case "OL":
                CallSetMatch(GameMode.Online, 1);
                break;
            case "TL":
                CallSetMatch(GameMode.Online, 3);
                break;
            case "FL":
                CallSetMatch(GameMode.Online, 5);
                break;
            case "ONE":
                CallSetMatch(GameMode.Practice, 1);
                break;
            case "THREE":
                CallSetMatch(GameMode.Practice, 3);
                break;
            case "FIVE":
                CallSetMatch(GameMode.Practice, 5);
                break;
            case "SHARE":
                isCanClick = false;
                OnShareClick();
                break;
            case "CB":
                OnCollectCoins();
                break;
            case "RT":
                isCanClick = false;
                RateME();
                break;
            case "FB":
                isCanClick = false;
                OnFeedBack();
                break;
            case "SPLIT":
                splitOptionSelector.localScale=Vector3.one;
                break;
            case "SPLTS1":
                LoadSplitPLayingGame(1);
                break;
            case "SPLTS3":
                LoadSplitPLayingGame(3);
                break;
            case "SPLTS5":
                LoadSplitPLayingGame(5);
                break;
            case "SNSCAN":
                splitOptionSelector.localScale=Vector3.zero;
                break;
        }
        Invoke("ResetClickControll", GS.Inst.UIClickThresholdTime);
    }
    /// <summary>
    /// Builds a local split-mode match with a fake opponent named "Te-" plus a number from 100000
    /// to 999999 and a robot picture. The bet is 100, the first server is chosen at random, and the
    /// opponent copies the user's gender and side. It then loads the TennisSplit scene.
    /// </summary>
    void LoadSplitPLayingGame(int sets)
    {
        GS.Inst.OppInfo.ID = string.Empty;
        GS.Inst.OppInfo.Name = "Te-" + UnityEngine.Random.Range(100000, 1000000).ToString();
        GS.Inst.OppInfo.PicUrl = Constant.GetRobotPicUrl();
        Constant.ResetGlobalVariable();
        GS.Inst.StartNewMatch(GameMode.SpliteMode, sets, 100f);
        GS.Inst.gameInfo.Gameset = sets;
        GS.Inst.curInningInfo.isMyService = BasicStuff.GiveRandomNumber(0, 2) > 0;
        Constant._isLive = false;
        Constant.is_Robot = false;
        GS.Inst.OppInfo.Gender = GS.Inst.userInfo.Gender;
        GS.Inst.OppInfo.Side = GS.Inst.userInfo.Side;
        Loading.Inst.ShowLodingIndicator();
        GS.Inst.LoadNextScene("TennisSplit");
        // Lets the more-games popup appear on the next dashboard Start.
        Constant.isMoreGameShow = true;
        splitOptionSelector.localScale=Vector3.zero;
    }
    /// <summary>
    /// Restores clicking and touch and hides the loader after the click threshold.
    /// </summary>
    void ResetClickControll()
    {
        isCanClick = true;
        GS.Inst.isCanTouchUI = true;
        Loading.Inst.HideLodingIndicator();
    }
    /// <summary>
    /// Shares the game text followed by GS.Inst.ShareURL, then turns clicks back on immediately.
    /// </summary>
    internal void OnShareClick()
    {
        string _shareMsg = TennisConfig.Inst.GameName + " with realtime multiplayer! \n Let's play realtime " + TennisConfig.Inst.GameName + "! Show me your solid serving skills. Dare to hit on every ball! " +
            "\nShow me your receiving skills against my rocksolid serving!\n";
        AndroidNativeAccessor.Inst.ShowSharingPopups(_shareMsg + "\n" + GS.Inst.ShareURL, 1);
        isCanClick = true;
    }
    private void RateME()
    {
        Application.OpenURL(TennisConfig.Inst.RateME_Android);
        isCanClick = true;
    }
    /// <summary>
    /// Opens the admin chat and clears its buzz markers when feedback was already sent; otherwise
    /// it opens the feedback screen. PreviousWindow lets that screen return here.
    /// </summary>
    private void OnFeedBack()
    {
        GS.Inst.PreviousWindow = "DashBoard";
        if (GS.Inst.userInfo.isFeedBackSent)
        {
            AdminChat.Inst.OpenChat();
            SettingScreen.Inst.AdminchatBuzz.SetActive(false);
            SettingScreen.Inst.AdminchatBuzz_1.SetActive(false);
        }
        else
        {
            FeedBackScreen.Inst.type = "feedback";
            FeedBackScreen.Inst.SetTitle("FEEDBACK");
            TennisEventManager.OpenScreen("FeedBack");
        }
        isCanClick = true;
    }
    internal void ShowAnotherLoginAlert()
    {
        // Consumes the flag, shows the other-login alert and logs the user out 2 s later.
        if (GS.Inst.isAnotherFBLogin)
        {
            GS.Inst.isAnotherFBLogin = false;
            SettingScreen.Inst.Invoke("UserLogout", 2f);
            AnotherFBLoginAlert.Inst.OnShow();
        }
    }
    /// <summary>
    /// Sets the pending mode and header text before opening coin selection; for example, Practice
    /// with 3 gives "Quick Play Match THREE SET". Any count other than 1 or 3 gives FIVE. Online
    /// clears isCanStartNewMatch, so Start will not auto-start the match again.
    /// </summary>
    private void CallSetMatch(GameMode mode, int _set)
    {
        isCanClick = false;
        GS.Inst.TempMode = mode;
        string[] _setS = { "ONE", "THREE", "FIVE" };
        TossSelectionDetailTxt.text = ((mode != GameMode.Online) ? "Quick Play" : "Play Live") + " Match " + (_set.Equals(1) ? _setS[0] : _set.Equals(3) ? _setS[1] : _setS[2]) + " SET";
        TennisEventManager.OpenScreen("SelectCoin");
        if (mode == GameMode.Online)
        {
            GS.Inst.isCanStartNewMatch = false;
        }
    }
    /// <summary>
    /// Delays Init by 0.5 s so the toss screen is already open when it runs.
    /// </summary>
    internal void InitTossSelection()
    {
        TennisEventManager.OpenScreen("TossSelection");
        TossSelectionPool.Inst.Invoke("Init", 0.5f);
    }
    /// <summary>
    /// Resets the global flags and loads the Tennis scene in help mode, behind the loading
    /// indicator.
    /// </summary>
    internal void OnHelpClick()
    {
        Constant.ResetGlobalVariable();
        GS.Inst.startHelp();
        Loading.Inst.ShowLodingIndicator();
        GS.Inst.LoadNextScene("Tennis");
    }
    /// <summary>
    /// Shows the backdrop at once and tweens the popup with timescale ignored, so it opens even
    /// while the game is paused.
    /// </summary>
    internal void OpenBetEnoughScreen()
    {
        EnoughBetScreen.localScale=Vector3.one;
        iTween.ScaleTo(EnoughBetScreenPopup.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f, "easetype", iTween.EaseType.easeOutExpo,"ignoretimescale",true));
    }
    /// <summary>
    /// Closes both layers. "store" sends header button 3; "okay" sends header button 0 only when
    /// coin selection is not fully shown.
    /// </summary>
    internal void CloseBetEnoughScreen(string str)
    {
        EnoughBetScreen.localScale=Vector3.zero;
        EnoughBetScreenPopup.localScale=Vector3.zero;
        switch (str)
        {
            case "store":
            UIHeader.Inst.OnButtonClick(3);
                break;
            case "okay":
                if (SelectCoin.Inst.transform.localScale.x < 1)
                {
                    UIHeader.Inst.OnButtonClick(0);
                }
                break;
        }
    }
    /// <summary>
    /// Removes any saved tournament data, sets the tournament flags and sends TPR. Here data is a
    /// quoted string literal, not a JSON object like the one GetRefferalCoinsFromServer sends.
    /// </summary>
    internal void onTournamnetClick()
    {
        SocketEventReceiver.instance.CheckPrefebRemove("SAVEDATA");
        GS.Inst.isTournament = true;
        GS.Inst.isFirstTUD = true;
        JSONObject jsonMainData = new JSONObject();
        jsonMainData.AddField("en", "TPR");
        jsonMainData.AddField("data", "\"{}\"");
        SocketHandler.Inst.SendData(jsonMainData);
    }
    /// <summary>
    /// Turns clicks back on after TOURNAMENT cleared them.
    /// </summary>
    internal void ResetTournamentClick()
    {
        isCanClick = true;
    }
    /// <summary>
    /// Parses the user's coin string and compares it with MagicRacketValue. With enough coins it
    /// opens the conversion screen; otherwise it shows the shortage alert. Both happen only while
    /// the magic racket alert is hidden (scale x at or below 0).
    /// </summary>
    public void OnCointoRacketClick()
    {
        if (float.Parse(GS.Inst.userInfo.Coins) >= GS.Inst.MagicRacketValue)
        {
            Vector3 scl = CointoRacket.Inst.MagicracketAlert.localScale;
            if (scl.x <= 0)
            {
                CointoRacket.Inst.ConvertScreenOpen(true);
            }
        }
        else
        {
            Vector3 scl = CointoRacket.Inst.MagicracketAlert.localScale;
            if (scl.x <= 0)
            {
                CointoRacket.Inst.SetMagicAlertPopupDetail(false);
            }
        }
    }
    /// <summary>
    /// Sends CLAIM_BONUS with a quoted empty-object string as its data.
    /// </summary>
    internal void ClaimFreeMagic()
    {

        JSONObject jsonMainData = new JSONObject();
        jsonMainData.AddField("en", "CLAIM_BONUS");
        jsonMainData.AddField("data", "\"{}\"");
        SocketHandler.Inst.SendData(jsonMainData);
    }
    /// <summary>
    /// Only "claim" adds the racket and sends the claim. For any argument the magic screen closes
    /// after 1.2 s, and isTap blocks further taps until ResetMagic runs on completion.
    /// </summary>
    public void MagicRacket(string str)
    {
        print(str);
        if (isTap)
            return;
        isTap = true;
        switch (str)
        {
            case "claim":
                UIHeader.Inst.ClaimRacketAdded();
                ClaimFreeMagic();
                break;
        }
        iTween.ScaleTo(MagicScreen.gameObject, iTween.Hash("delay", 1.2f, "scale", Vector3.zero, "easetype", iTween.EaseType.easeOutExpo, "time", 0.2f,"ignoretimescale",true, "oncomplete", "ResetMagic", "oncompletetarget", gameObject));
    }
    void ResetMagic()
    {
        isTap = false;
    }
}
