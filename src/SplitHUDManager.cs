/*
 * Drives the in-match HUD: the exit or tutorial alert, the pause button and screen, maintenance
 * and network alerts, and the loading countdowns. Awake chooses the alert text by game mode. Start
 * either replays a stored result or fades the HUD in, after a rejoin countdown or a short delay.
 * Most tweens and waits ignore timeScale, so they still run when the pause screen sets it to 0.
 * Leaving the match goes through OnClickAlertBtn, which sends the server exit events online or
 * loads the menu offline.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;

public class SplitHUDManager : MonoBehaviour
{
	#region region Declaration

	public static SplitHUDManager Inst;

	// UI content contanier
	public CanvasGroup _contenetGroup, _Flipview;

	// LogedIn Alert Panel
	public RectTransform AnotherLogin, ControlPanel, PauseScreenRect, PauseBtnRect,MMNTimerBox,NwConnectionAlert;

	public Text MMNTimer, ExitAlertMsg, LoadingInstruction, AlertTitle;

	public GameObject AlertBoxObj, Ok, Cancel, Play;

	[SerializeField]BusyAlertBox BusyFrndAlertPrefb;

	// UI Content refferecens to rectTransform
	RectTransform _trans;

	// --> Fix after rejoin issues
	public bool checkHUDstop;

	//--> Delay
	bool _isBusy;
	#endregion

	#region Region Unity Implmentation

	private void Awake()
	{
		Inst = this;
		_trans = GetComponent<RectTransform>();
		PauseScreenRect.gameObject.SetActive(false);
		PauseBtnRect.gameObject.SetActive(false);

		ShowMaintanenceAlert();
		GS.Inst.isCanTouchUI = true;
		if (!GS.Inst.isCanRejoin)
			SoundManager.Inst.PlayBG(0);

		// Ok and Cancel are shown and Play is hidden by default; only the tutorial case swaps
		// them, so that it offers a single Play button.
		ButtonHide(true);

		AlertTitle.text = "Exit Game";

		// The alert text is chosen in this order. Offline: split mode warns about losing the game,
		// and other offline modes warn about losing the bet. Tutorial: a completion message.
		// Online: a coin warning when the bet is positive, otherwise a tournament warning.
		if (GS.Inst.gameMode != GameMode.Online)
		{
			if (!GS.Inst._isHelp)
			{
				if (GS.Inst.gameMode != GameMode.SpliteMode)
					ExitAlertMsg.text = "Are you sure? \n You will lose " + GS.Inst.curInningInfo.bet_coin.ToString() + " coins if you exit this match.";
				else
					ExitAlertMsg.text = "Are You sure? You Will lose game if you exit this match";
			}
			else
			{
				ButtonHide(false);
				AlertTitle.text = "Tutorial Complete";
				ExitAlertMsg.text = "Great! You're now ready to play Live or Quick play!. Good Luck!";
			}
		}
		else
		{
			if (GS.Inst.curInningInfo.bet_coin > 0)
				ExitAlertMsg.text = "Are you sure? \n You will lose " + GS.Inst.curInningInfo.bet_coin.ToString() + " coins if you exit this match.";
			else
				ExitAlertMsg.text = "Are you sure? You will lose this tournament.";
		}
	}

	internal void FlipPlayerPositionView()
	{
		// Fades _Flipview from opaque to transparent over 0.3 s through FlipValue, which still
		// runs while the game is paused.
		iTween.ValueTo(gameObject, iTween.Hash("from", 1.0f, "to", 0f, "time", 0.3f, "onupdate", "FlipValue", "onupdatetarget", gameObject,         
			"easetype", iTween.EaseType.easeInOutExpo, "ignoretimescale", true));
	}

	void FlipValue(float val)
	{
		_Flipview.alpha = val;
	}

	/// <summary>
	/// The parameter shows Ok and Cancel when true and Play when false.
	/// </summary>
	void ButtonHide(bool show)
	{
		Ok.SetActive(show);
		Cancel.SetActive(show);
		Play.SetActive(!show);
	}

	void Start()
    {
		GS.Inst.isTossSelPending = false;
		GS.Inst.curInningInfo.isgotRematch = false;

        // A result stored before this scene loaded is shown at once, either as tournament data or
        // as a final status, and the flags are cleared so it is not shown again.
        if (GS.Inst.isResultDeclare)
        {
			SetHUD();
			if (GS.Inst.isTournamentResult)
			{
                Scorecard.Inst.SetTournamentData(GS.Inst.ResData);
                GS.Inst.isTournamentResult = false;
            }
			else
				GameResult.Inst.OnCheckFinalStatus(GS.Inst.ResData);
            GS.Inst.isResultDeclare = false;
        }
        else
            SetupPlayingData();

	}

	void Update()
    {
        if (TimerController.Inst.isRunningMMN)
            MMNTimer.text = TimerController.Inst.MMNTimer;

        if (GS.Inst.gameMode == GameMode.Online)
        {
            CheckNetworkConnectionAlert();
        }
    }

    void CheckNetworkConnectionAlert()
    {
        // The alert appears once the response time goes above 3.0 and hides at or below it. Scale
        // is written only when the state changes.
        if (NetworkCheck.RespTime > 3.0f)
        {
            Vector3 scal = NwConnectionAlert.localScale;
            if (scal.x < 1)
                NwConnectionAlert.localScale = Vector3.one;
        }
        else
        {
            if (NwConnectionAlert.localScale.x > 0)
                NwConnectionAlert.localScale = Vector3.zero;
        }
    }

    #endregion

    #region region Service Implmentation

    internal void ShowMaintanenceAlert()
    {
        if(TimerController.Inst.isRunningMMN)
            MMNTimerBox.localScale = Vector3.one;
    }

    internal void ShowBusyFrndAlert(JSONObject data)
	{
		// SetParent with false keeps the prefab's local layout relative to this HUD instead of its
		// world position.
		BusyAlertBox busy = Instantiate(BusyFrndAlertPrefb);
		busy.GetComponent<RectTransform>().SetParent(_trans,false);
		busy.senderName = data.GetField("un").ToString().Trim(BasicStuff.trim_char_arry);
	}

	internal void ShowAnotherLoginAlert()
	{
		// A Facebook session is also logged out and the stored "SSN" is cleared before the alert
		// is shown. After 3 s the game returns to Login.
		if(LoginProcess.Inst.Session.Equals("FB"))
		{
			LoginProcess.Inst.LogOut();
			PlayerPrefs.SetString("SSN", string.Empty);
		}
		AnotherLogin.localScale = Vector3.one;
		Invoke("BackToLogin", 3);
	}

	void BackToLogin()
	{
        GS.Inst.LoadNextScene("Login");
	}

	/// <summary>
	/// For mouse down event to ok and cancel button 
	/// </summary>
	#region Alert CallBack
	public void OnClickAlertBtn(string arg)
	{
		// _isBusy drops repeat clicks. ResetAlertBtnFlag clears it after 0.5 s of real time, so it
		// also clears while paused.
		if (_isBusy)
			return;

		_isBusy = true;
		ShowAlertBox(false);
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
					// For tournaments, the exit is sent after a random 0.5–1.5 s delay. Because
					// isTournament is cleared just below, the delayed TournamentExit finds it
					// false and sends its second HOME after a further 0.5 s.
					if (GS.Inst.isTournament)
						Invoke("TournamentExit", Random.Range(0.5f,1.5f));
					else
						TournamentExit();
				}
				else
				{
					GS.Inst.isCanRejoin = false;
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
	#endregion

	/// <summary>
	/// Sends PRC with this user's ID, then HOME with the same data object cleared, and removes the
	/// SAVEDATA entry. A second HOME follows through CallHOMEAfterPRC.
	/// </summary>
	void TournamentExit()
	{
		JSONObject obj = new JSONObject();
		JSONObject data = new JSONObject();
		obj.AddField("en", "PRC");
		data.AddField("ID", GS.Inst.userInfo.ID);
		obj.AddField("data", data);
		SocketHandler.Inst.SendData(obj);

		JSONObject home = new JSONObject();
		data.Clear();
		home.AddField("en", "HOME");
		home.AddField("data", data);
		SocketHandler.Inst.SendData(home);
		SocketEventReceiver.instance.CheckPrefebRemove("SAVEDATA");

		if (GS.Inst.isTournament)
			CallHOMEAfterPRC();
		else
			Invoke("CallHOMEAfterPRC", 0.5f);
	}

	IEnumerator ResetAlertBtnFlag()
	{
		yield return new WaitForSecondsRealtime(0.5f);
		_isBusy = false;
	}

	void CallHOMEAfterPRC()
	{
		JSONObject obj = new JSONObject();
		JSONObject data = new JSONObject();
		obj.AddField("en", "HOME");
		obj.AddField("data", data);
		SocketHandler.Inst.SendData(obj);
	}

	internal void ShowAlertBox(bool isShow)
	{
		float val = (isShow) ? 1 : 0;
		iTween.ScaleTo(AlertBoxObj, iTween.Hash("x", val, "y", val, "time", 0.5f, "easetype", iTween.EaseType.easeOutExpo, "ignoretimescale", true));
	}

	internal void SetupPlayingData()
	{
		Loading.Inst.ShowLodingIndicator();
		// A rejoined game shows the HUD after 1 s and counts down to the next serve; a fresh game
		// waits 2 s of real time and then shows the HUD.
		if (GS.Inst.curInningInfo.isRejoined)
		{
			Invoke("SetHUD", 1);
			StartCoroutine(StartCountDownForNextServe(GS.Inst.nextserviceTimer));
		}
		else
			StartCoroutine(CountDown());
	}

	IEnumerator StartCountDownForNextServe(float time)
	{
		// The time is truncated to whole seconds and decremented before each display. For example,
		// 5.7 shows 4, 3, 2, 1, 0 a second apart, then clears the text and hides the loader.
		int t = (int) time;
		while(t > 0)
		{
			t--;
			LoadingInstruction.text = "Please Wait! Your game will resume in <size=20><color=#00FFD4FF>" + t + "</color></size> seconds. You will get back in the game.";
			yield return new WaitForSecondsRealtime(1);
		}	
		LoadingInstruction.text = string.Empty;
		Loading.Inst.HideLodingIndicator();
	}

    internal IEnumerator CountDown()
    {
        yield return new WaitForSecondsRealtime(2);
        SetHUD();
        Loading.Inst.HideLodingIndicator();
    }

    public void OnOpenPauseScreen()
	{
		checkHUDstop = true;
		Constant.isPSO = true;
		SoundManager.Inst.PlaySFX(0);
		// Setting timeScale to 0 freezes scaled gameplay. The pause screen's own tweens and the
		// realtime waits in this class keep running.
		Time.timeScale = 0f;
		PauseScreenRect.gameObject.SetActive(true);
		PauseScreen.Inst.MovePauseScreen(true);
	}

	void SetHUD()
	{
		// Fades the content group in over 0.5 s without regard to timeScale, through FadeInUI on
		// this object, and enables the pause button.
		iTween.ValueTo(_contenetGroup.gameObject, iTween.Hash("from", 0, "to", 1.0f, "time", 0.5f, 
            "onupdate", "FadeInUI", "onupdatetarget", gameObject, "ignoretimescale", true));
		PauseBtnRect.gameObject.SetActive(true);
	}

	void FadeInUI(float val)
    {
        _contenetGroup.alpha = val;
    }
    #endregion
}
