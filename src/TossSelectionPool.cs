/*
 * Runs the pre-match screen of a tennis game: opponent matchmaking, the coin toss and the
 * serve-or-pass choice, in online or local mode. Every screen-open event collapses all animated
 * pieces to zero scale, and the screen reappears only when it is the one being opened. Online,
 * button clicks send JSON messages through SocketHandler, and the OnReceived handlers react to the
 * replies by showing the coin animation and the next choice. Local mode settles the toss with
 * random numbers instead. Both paths end by invoking StartMatch, and the MySelection and
 * isSelectedByME fields carry this player's pick from the click to the later result.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

public class TossSelectionPool : MonoBehaviour
{
	/// <summary>
	/// Awake sets this to the most recently awakened instance, and other screens reach this one
	/// through it.
	/// </summary>
	public static TossSelectionPool Inst;

	/// <summary>
	/// Footer is scaled to zero on every screen open and back to one by HideFooter(false) or by the
	/// toss-result reply.
	/// </summary>
	[SerializeField]
	Transform Footer;

	[SerializeField]
	Text _title;

	[SerializeField]
	Text _detail;

	[SerializeField]
	IMGLoader UserIconLoader;

	[SerializeField]
	IMGLoader OppIconLoader;

	[SerializeField]
	Image Devider;

	[SerializeField]
	Text instructionTxt;

	[SerializeField]
	Text UserNameTxt;

	[SerializeField]
	Text OppNameTxt;

	[SerializeField]
	Text UserCoinTxt;

	[SerializeField]
	Text OppCoinTxt;

    [SerializeField]
    Image OppCoinIcon;

    [SerializeField]
    Image UserCoinIcon;

	public GameObject HomeBtn;

	[SerializeField]
	GameObject User;

	[SerializeField]
	GameObject Opponent;

	[SerializeField]
	GameObject FBFrndz;

	[SerializeField]
	GameObject Globle;

	[SerializeField]
	GameObject Heads;

	[SerializeField]
	GameObject Tails;

	[SerializeField]
	GameObject Service;

	[SerializeField]
	GameObject Pass;

	[SerializeField]
	GameObject VSLbl;

	[SerializeField]
	GameObject SearchingOpp;

    [SerializeField]
    RectTransform SearchServeIcon;

	[SerializeField]
	RectTransform SearchPassIcon;

	[SerializeField]
	RectTransform waitIndicator;

	[SerializeField]
	RectTransform coinCutAnimParent;

    [SerializeField]
    GameObject Coin3D;


    [SerializeField]
	Text MsgTxt;

	[SerializeField]
	Text WaitingForRespTxt;
		
	/// <summary>
	/// Set to true when the players data arrives; nothing in this file sets it back.
	/// </summary>
	internal bool isOpponentMatch;
	/// <summary>
	/// Holds "head", "tail", "service" or "pass" from the latest click. The coin animation only
	/// checks for "head", so any other value is treated as tails.
	/// </summary>
	string MySelection = string.Empty;

	/// <summary>
	/// True right after this player clicks. HandleServeORPassSelectionEvent uses it to choose its
	/// wording, and both event handlers clear it.
	/// </summary>
	bool isSelectedByME;

	RectTransform _rectTrans;
    Animator anim;
	

	void Awake()
	{
		Inst = this;
		_rectTrans = GetComponent<RectTransform>();
        // The coin's Animator receives only the "Head" and "Tails" triggers in this file.
        anim = Coin3D.GetComponent<Animator>();
	}


	void OnEnable()
	{
		// Handlers are attached in OnEnable and detached in OnDisable, so events only reach this
		// screen while it is enabled.
		TennisEventManager.OnOpenUIScreen += OnOpenScreen;
		TennisEventManager.OnCheckReMatch += HandleRematch;
		TennisEventManager.OnUserPicLoaded += SetUserPic;
		TennisEventManager.OnOppPicLoaded += SetOppPic;
	}

	void OnDisable()
	{
		TennisEventManager.OnOpenUIScreen -= OnOpenScreen;
		TennisEventManager.OnCheckReMatch -= HandleRematch;
		TennisEventManager.OnUserPicLoaded -= SetUserPic;
		TennisEventManager.OnOppPicLoaded -= SetOppPic;
	}

	void OnOpenScreen(string str)
	{
		// This runs for every screen opened, not just this one. It stops this component's
		// coroutines and tweens first, so no pending animation can rescale the pieces reset below.
		StopAllCoroutines();
		iTween.Stop(Heads);
		iTween.Stop(Tails);
		iTween.Stop(User);
		iTween.Stop(Opponent);
		iTween.Stop(VSLbl);
		iTween.Stop(SearchingOpp);

		SearchingOpp.transform.localScale = Vector3.zero;
		OppNameTxt.text = string.Empty;
		OppCoinTxt.text = string.Empty;
		instructionTxt.text = string.Empty;
        // The coin icons start visible only in online mode. OpenPlayerMatchMaking later turns them
        // on for every mode.
        OppCoinIcon.enabled = UserCoinIcon.enabled = (GS.Inst.gameMode == GameMode.Online);

        User.transform.localScale = Vector3.zero;
		Opponent.transform.localScale = Vector3.zero;
		FBFrndz.transform.localScale = Vector3.zero;
		Globle.transform.localScale = Vector3.zero;
		VSLbl.transform.localScale = Vector3.zero;
		
		Heads.transform.localScale = Vector3.zero;
		Tails.transform.localScale = Vector3.zero;
		Service.transform.localScale = Vector3.zero;
		Pass.transform.localScale = Vector3.zero;
        Coin3D.transform.localScale = Vector3.zero;
		Footer.localScale = Vector3.zero;

		// The screen shows only when the requested name equals this GameObject's name. For any
		// other name it hides, and both portraits go back to the default image.
		if (name.Equals(str))
		{
			SearchingOpp.SetActive(true);
			ProfileScreen.Inst.CloseScreen();
			AvatarScreen.Inst.CloseScreen();

			if (DataAlert.Inst != null) DataAlert.Inst.ShowAlert(false);

			GS.Inst.ScaleObj(_rectTrans, Vector3.one);
			UIHeader.Inst.gameObject.SetActive(false);

			// The pending flag is cleared when it is read, so it opens matchmaking only once.
			// Without it, the home button stays available.
			if (!GS.Inst.isTossSelPending)
            {
                HomeBtn.SetActive(true);
            }
			else
			{
				GS.Inst.isTossSelPending = false;
                FrndReqAlertBox.Inst.HideAlert();
				HomeBtn.SetActive(false);
				OpenPlayerMatchMaking();
			}
			OnLineFBFrndz.Inst.transform.localScale = Vector3.zero;
		}
		else
		{
			GS.Inst.ScaleObj(_rectTrans, Vector3.zero);
			UserIconLoader.LoadIMG(Constant.DefaultImage);
			OppIconLoader.LoadIMG(Constant.DefaultImage);
		}
	}

	// =================================== Universal

	void SetUserPic()
	{
		UserIconLoader.LoadIMG(GS.Inst.userInfo.PicUrl, false);
	}

	void SetOppPic()
	{
		OppIconLoader.LoadIMG(GS.Inst.OppInfo.PicUrl, false);
	}

	/// <summary>
	/// Online mode shows the two entry options and waits for a click. The local modes skip
	/// matchmaking and go straight to the toss, and the replay mode reuses the last guest opponent.
	/// </summary>
	internal void Init()
	{
		SetMessageTxt(string.Empty);
		if (GS.Inst.gameMode == GameMode.Online)
		{
            GS.Inst.ScaleObj(FBFrndz, Vector3.one, 0);
            GS.Inst.ScaleObj(Globle, Vector3.one, 0);
			instructionTxt.text = "Select any option to play";
			OnLineFBFrndz.Inst.transform.localScale = Vector3.zero;
			Devider.enabled = true;
		}
        else if (GS.Inst.QuickReplay)
            StartTossSelectionLocalReplay();
        else
            StartTossSelectionLocal();
	}

	public void HandleRematch()
	{
		// The rematch flag is cleared and the previous inning is discarded, then a new online
		// match starts with the same set count and bet, and the matchmaking view reopens.
		if (GS.Inst.curInningInfo.isgotRematch)
		{
			GS.Inst.curInningInfo.isgotRematch = false;
			GS.Inst.prevInningInfo = new MatchData();
			GS.Inst.StartNewMatch(GameMode.Online, GS.Inst.curInningInfo.targetSets, GS.Inst.curInningInfo.bet_coin);
			// For example, targetSets 3 gives "Play Live Match THREE SET". Any value other than 1
			// or 3 reads "FIVE SET".
			MainDashBoard.Inst.TossSelectionDetailTxt.text = "Play Live Match " + (GS.Inst.curInningInfo.targetSets == 1 ? "ONE SET" : (GS.Inst.curInningInfo.targetSets == 3 ? "THREE SET" : "FIVE SET"));
			TennisEventManager.OpenScreen("TossSelection");

            FrndReqAlertBox.Inst.HideAlert();
			HomeBtn.SetActive(false);
			OppNameTxt.text = GS.Inst.OppInfo.Name;
			OpenPlayerMatchMaking();
			SetUserPic();
			SetOppPic();
		}
		else
		{
			// Without a rematch, the game returns to the tournament screen, or to the dashboard
			// otherwise. The tournament map is rebuilt from the JSON saved under "SAVEDATA" when
			// that key exists.
			if (GS.Inst.isTournament)
			{
				TennisEventManager.OpenScreen("TournamentScreen");
				if (PlayerPrefs.HasKey("SAVEDATA")) {
					Tournament.instance.TournamentMapSetup (new JSONObject (PlayerPrefs.GetString ("SAVEDATA")));
				}
			}
			else 
				TennisEventManager.OpenScreen("DashBoard");
		}
	}
	// =================================== Clicks

	public void OnButtonClick(string arg)
	{
		// The click sound plays for every argument, including ones no case handles.
		SoundManager.Inst.PlaySFX(0);
		switch (arg)
		{
			case "FB":
				CheckFBPermissions();
			break;

			case "Glob":
				OnSelectHTHWorld();
			break;

			case "head":
				case "tail":
				OnSelectToss(arg);
			break;

			case "service":
				case "pass":
				OnSelectServeorPass(arg);
			break;
		}
	}

	void OnSelectToss(string val)
	{
		// The pick is stored before branching, so the later result handler can compare the coin's
		// outcome with it.
		MySelection = val;
		isSelectedByME = true;

		if (GS.Inst.gameMode == GameMode.Online) OnSelectTossLive(val);
		else OnSelectTossLocal(val);
	}

	void OnSelectServeorPass(string val)
	{
		MySelection = val;
		isSelectedByME = true;

		if (GS.Inst.gameMode == GameMode.Online) OnSelectServeorPassLive(val);
		else OnSelectServeorPassLocal(val);
	}

	void HandleTossSelectionEvent(string flag, string id)
	{
		// Flag "1" together with this user's ID means this player chooses the toss; anything else
		// shows a waiting message. The local start methods pass "1" and the player's own ID, so
		// the local player always makes the toss pick.
		isSelectedByME = false;
		if (flag.Equals("1") && GS.Inst.userInfo.ID.Equals(id))
		{
			SetMessageTxt("Hey! it's your choice! Please select head or tails.");
			OpenTossSelection();
		}
		else
		{
			SetMessageTxt(GS.Inst.OppInfo.Name + " is selecting the Toss, Please wait for result");
		}
	}

	IEnumerator HandleServeORPassSelectionEvent(string flag, string id)
	{
		// The 3 second wait lets the coin animation play before any message appears.
		yield return new WaitForSeconds(3);
		// If this player made the toss pick, a win shows the options after a further 3 s through
		// Invoke. Otherwise the opponent lost the toss and the options open at once.
		if (isSelectedByME)
		{
			isSelectedByME = false;
			if (flag.Equals("1") && GS.Inst.userInfo.ID.Equals(id))
			{
				SetMessageTxt("Congratulations! you won the toss, now please select below option.");
				Invoke("OpenServeORPassSelection", 3);
			}
			else
			{
				SetMessageTxt(GS.Inst.OppInfo.Name + " is selecting for service or pass, Please wait for result");
			}
		}
		else
		{
			if (flag.Equals("1") && GS.Inst.userInfo.ID.Equals(id))
			{
				SetMessageTxt("Congratulations! opponent lose the toss, now please select below option.");
				OpenServeORPassSelection();
			}
			else
			{
				SetMessageTxt(GS.Inst.OppInfo.Name + " is selecting for service or pass, Please wait for result");
			}
		}
	}

	internal void StartMatch()
	{
		// StartMatch is invoked by name with a 1 s delay from several places, so renaming it
		// breaks those calls.
		Loading.Inst.ShowLodingIndicator();
        GS.Inst.LoadNextScene("Tennis");
		Constant.isMoreGameShow = true;
	}

	void CheckFBPermissions()
	{
		// For sessions stored as "FB", the stored "PER" string must contain "user_friends";
		// otherwise the missing-permission alert shows. Other session types go straight through.
		if (PlayerPrefs.GetString("SSN").Equals("FB"))
		{
			if (!PlayerPrefs.GetString("PER").Contains("user_friends"))
			{
				MainDashBoard.Inst.ShowMissingPerAlert();
			}
			else
			{
				OnSelectHTHFB();
			}
		}
		else
		{
			OnSelectHTHFB();
		}
	}

	void OnSelectHTHFB()
	{
		// isCanLoadData is a one-shot gate. It is cleared before sending, so repeated taps send a
		// single "HSFC" request, and this file never sets it back.
		if (!OnLineFBFrndz.Inst.isCanLoadData)
			return;
		OnLineFBFrndz.Inst.isCanLoadData = false;
		OnLineFBFrndz.Inst.transform.localScale = Vector3.one;
        JSONObject obj = new JSONObject();
		obj.AddField("en", "HSFC");
		obj.AddField("data", JSONObject.obj);
		SocketHandler.Inst.SendData(obj);
		instructionTxt.text = string.Empty;
	}

	void OnSelectHTHWorld()
	{
		// isCanTouchUI is cleared before sending, so a second tap sends nothing. In this file it
		// becomes true again only in the toss and final-table reply handlers.
		if (GS.Inst.isCanTouchUI)
		{
            instructionTxt.text = string.Empty;
			GS.Inst.isCanTouchUI = false;
			OnLineFBFrndz.Inst.transform.localScale = Vector3.zero;
			OnLineFBFrndz.Inst.FBLiveShowAlert(string.Empty);
			JSONObject obj = new JSONObject();
			JSONObject data = new JSONObject();
            obj.AddField("en", "PR");
			// The request carries the network speed, the set count and the bet, with the last two
			// sent as strings.
			data.AddField("speed",NetworkCheck._Speed);
			data.AddField("type",GS.Inst.curInningInfo.targetSets.ToString());
			data.AddField("coins",GS.Inst.curInningInfo.bet_coin.ToString());
			obj.AddField("data", data);

			SocketHandler.Inst.SendData(obj);
            GS.Inst.ScaleObj(FBFrndz, Vector3.zero,0);
			GS.Inst.ScaleObj(Globle, Vector3.zero,0);
			GS.Inst.ScaleObj(SearchingOpp, Vector3.one,0);
            FrndReqAlertBox.Inst.HideAlert();
			HomeBtn.SetActive(false);
			Devider.enabled = false;
			StartCoroutine(SearchingAnimation());
		}
	}
	
	void OnSelectTossLive(string val)
	{
		// Uses the same touch gate as the matchmaking request. The toss buttons close at once, and
		// the pick is sent along with the opponent's ID.
		if (GS.Inst.isCanTouchUI)
		{
			GS.Inst.isCanTouchUI = false;
			CloseTossSelection();
			SetMessageTxt("Processing..please wait");
			JSONObject obj = new JSONObject();
			obj.AddField("en", "TSP");
			JSONObject data = new JSONObject();
			data.AddField("rUserId", GS.Inst.OppInfo.ID);
			data.AddField("select",val);
			data.AddField("type",GS.Inst.curInningInfo.targetSets.ToString());
			obj.AddField("data", data);

			SocketHandler.Inst.SendData(obj);
		}
	}

	void OnSelectServeorPassLive(string val)
	{
		if (GS.Inst.isCanTouchUI)
		{
			GS.Inst.isCanTouchUI = false;
			CloseServeORPassSelection();
			// "service" displays as "serve"; any other value displays as "pass".
			SetMessageTxt("You choose to "+(val.Equals("service")?"serve":"pass")+" first");
			JSONObject obj = new JSONObject();
            obj.AddField("en", "FINALTABLE");
			JSONObject data = new JSONObject();
			data.AddField("rUserId", GS.Inst.OppInfo.ID);
			data.AddField("type",GS.Inst.curInningInfo.targetSets.ToString());
			data.AddField("select",val);
			obj.AddField("data", data);

			SocketHandler.Inst.SendData(obj);
		}
	}

	IEnumerator SearchingAnimation()
	{
		yield return new WaitForSeconds(0.5f);
		// After a 0.5 s delay, the value loops forever between 120 and -120 in 0.7 s swings. The
		// tween belongs to SearchingOpp, so iTween.Stop(SearchingOpp) ends it.
		iTween.ValueTo(SearchingOpp, iTween.Hash("from", 120, "to", -120, "time", 0.7f, "easetype", iTween.EaseType.easeInOutExpo, "looptype", iTween.LoopType.pingPong, "onupdate", "AnimateSearchIcon", "onupdatetarget", gameObject));
	}

    void AnimateSearchIcon(float val)
    {
        Vector2 pos = SearchServeIcon.anchoredPosition;
        // The two icons mirror each other: a value of 120 puts the serve icon at x -120 and the
        // pass icon at 120, so they swap sides on every swing.
        pos.x = val*-1;
        SearchServeIcon.anchoredPosition = pos;
        pos = SearchPassIcon.anchoredPosition;
        pos.x = val;
        SearchPassIcon.anchoredPosition = pos;
    }

    // ================================= Result

    internal void OnReceivedPlayingRequestResponse(JSONObject obj)
	{
		// Touch stays blocked while matchmaking continues; obj is not read.
		GS.Inst.isCanTouchUI = false;
	}

	internal void OnReceivedPlayersData(JSONObject obj)
	{
		isOpponentMatch = true;
		// Opening the screen runs OnOpenScreen first, which resets the layout before the
		// opponent's details below are filled in.
		TennisEventManager.OpenScreen("TossSelection");
        JSONObject detail = obj.GetField("data");
		// The opponent's picture and name come from data.compInfo under the "pp" and "un" keys.
		GS.Inst.OppInfo.PicUrl = detail.GetField("compInfo").GetField("pp").ToString().Trim(BasicStuff.trim_char_arry);
		GS.Inst.OppInfo.Name = detail.GetField("compInfo").GetField("un").ToString().Trim(BasicStuff.trim_char_arry);
		
		FrndReqAlertBox.Inst.HideAlert();
		HomeBtn.SetActive(false);
		OppIconLoader.LoadIMG(GS.Inst.OppInfo.PicUrl, false);
		OppNameTxt.text = GS.Inst.OppInfo.Name;
		OppCoinTxt.text = GS.Inst.curInningInfo.targetSets.ToString();
		GS.Inst.curInningInfo.OppName = GS.Inst.OppInfo.Name;
		OnLineFBFrndz.Inst.transform.localScale = Vector3.zero;
		ShowWaitingProcess(false);
		// Stops the search tween and hides the searching panel before the matchmaking view takes
		// over.
		iTween.Stop(SearchingOpp);
        GS.Inst.ScaleObj(SearchingOpp, Vector3.zero, 0);
		OpenPlayerMatchMaking();
	}

	internal void UserCoinCollectAnimation()
	{
		// Two coroutines run side by side, one sending coins from each player's coin text toward
		// the VS label.
		StartCoroutine(CoinCollectAnimation(UserCoinTxt.transform.position));
		StartCoroutine(CoinCollectAnimation(OppCoinTxt.transform.position));
	}

	IEnumerator CoinCollectAnimation(Vector3 pos)
	{
		Vector3 target = VSLbl.transform.position;
		int countdown = 6;
		// With countdown starting at 6, the pre-decrement runs the loop five times, so five coins
		// fly per side, 0.1 s apart.
		while (--countdown > 0)
		{
			RectTransform coins = Instantiate(MainDashBoard.Inst.CoinPrefb);
			coins.SetParent(coinCutAnimParent, false);
			iTween.ScaleTo(coins.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.1f, "easetype", iTween.EaseType.easeOutElastic));
			coins.position = pos;
			iTween.MoveTo(coins.gameObject, iTween.Hash("position", target, "time", 1f, "easetype", iTween.EaseType.easeOutExpo));
			// Each coin pops in over 0.1 s, moves to the VS label over 1 s, and starts shrinking
			// to zero after 0.5 s.
			iTween.ScaleTo(coins.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.2f, "delay", 0.5f));
			yield return new WaitForSeconds(0.1f);
		}
	}

	internal void OnReceivedTossSelection(JSONObject obj)
	{
        // Touch is re-enabled here, as the toss prompt may need a click.
        GS.Inst.isCanTouchUI = true;
        JSONObject dt = obj.GetField("data");
        string flag = dt.GetField("flag").ToString().Trim(BasicStuff.trim_char_arry);
        string id = dt.GetField("ID").ToString().Trim(BasicStuff.trim_char_arry);
		// When the server names this user with flag "1", the rUserId it sends is stored as the
		// opponent's ID, so later requests address that player.
		if (flag.Equals("1") && GS.Inst.userInfo.ID.Equals(id))
		{
			GS.Inst.OppInfo.ID = dt.GetField("rUserId").ToString().Trim(BasicStuff.trim_char_arry);
		}
        HandleTossSelectionEvent(flag, id);
		Loading.Inst.HideLodingIndicator();
	}

	internal void OnReceivedTossSelectionProcessResponse(JSONObject obj)
	{
		iTween.Stop(SearchingOpp);
        GS.Inst.ScaleObj(SearchingOpp, Vector3.zero, 0);
		Footer.localScale = Vector3.one;

        GS.Inst.isCanTouchUI = true;
        JSONObject dt = obj.GetField("data");
        string flag = dt.GetField("flag").ToString().Trim(BasicStuff.trim_char_arry);
        string id = dt.GetField("ID").ToString().Trim(BasicStuff.trim_char_arry);
		if (flag.Equals("1") && GS.Inst.userInfo.ID.Equals(id))
		{
			GS.Inst.OppInfo.ID = dt.GetField("rUserId").ToString().Trim(BasicStuff.trim_char_arry);
		}

        // The coin is shown at full scale while the toss buttons close.
        Coin3D.transform.localScale = Vector3.one;

        CloseTossSelection();

        // The face shown follows this player's recorded pick: flag "1" plays the pick's face, and
        // any other flag plays the opposite one. For example, a "tail" pick with flag "1" plays
        // Tails, and with flag "0" plays Head.
        if (MySelection.Equals("head"))
        {
            if( flag == "1" )
                anim.SetTrigger("Head");
            else
                anim.SetTrigger("Tails");
        }
        else
        {
            if (flag == "1")
                anim.SetTrigger("Tails");
            else
                anim.SetTrigger("Head");
        }
		// The follow-up waits 3 s inside the coroutine while the coin animates.
		StartCoroutine(HandleServeORPassSelectionEvent(flag, id));
		Loading.Inst.HideLodingIndicator();
	}

	internal void OnReceiveFinalTableResponse(JSONObject data)
	{
        GS.Inst.isCanTouchUI = true;
        string id = data.GetField("ID").ToString().Trim(BasicStuff.trim_char_arry);
        // ID is the player who chose, and select is what they chose. For example, the opponent's
        // ID with "service" gives this player "You have to pass first".
        string choose = data.GetField("select").ToString().Trim(BasicStuff.trim_char_arry).Equals("service") ? "serve" : "pass";
		if (id.Equals(GS.Inst.userInfo.ID))
			SetMessageTxt("You have to "+choose+" first");
		else
		{
			if  (choose.Equals("serve"))
				SetMessageTxt("You have to pass first");
			else
				SetMessageTxt("You have to serve first");
		}
	}
    
	internal void OnReceiveGCR(JSONObject obj)
	{
        // Global match state is reset before this final setup, and the match is marked live.
        Constant.ResetGlobalVariable();
        obj = obj.GetField("data");
        Constant._isLive = true;
        JSONObject userDetail = new JSONObject();
		JSONObject oppDetail = new JSONObject();
		if (obj.HasField("tournament"))
        {
            //Stop Timer
            TimerController.Inst.StopTournamentTimer();

            GS.Inst.isTournament = bool.Parse(obj.GetField("tournament").ToString().Trim(BasicStuff.trim_char_arry));
        }

        // userDetail can describe either player, so its id is compared with this user's ID to
        // decide which block belongs to whom.
        if (GS.Inst.userInfo.ID.Equals(obj.GetField("userDetail").GetField("id").ToString().Trim(BasicStuff.trim_char_arry)))
		{
            //for the current user
			userDetail = obj.GetField("userDetail");
           //for the opponent
			oppDetail = obj.GetField("compUserDetail");
		}
		else 
		{
			userDetail = obj.GetField("compUserDetail");
			oppDetail = obj.GetField("userDetail");
		}
		// Statistics are parsed before the ID and name fields below are overwritten.
		ParseOverView(GS.Inst.userInfo.overView, userDetail);
		ParseOverView(GS.Inst.OppInfo.overView, oppDetail);

        GS.Inst.userInfo.ID = userDetail.GetField("id").ToString().Trim(BasicStuff.trim_char_arry);
		GS.Inst.userInfo.Name = userDetail.GetField("un").ToString().Trim(BasicStuff.trim_char_arry);
		// sex and ht are parsed as integers and cast to the enums; text that is not a number makes
		// int.Parse throw.
		GS.Inst.userInfo.Gender = (MyGender)int.Parse(userDetail.GetField("sex").ToString().Trim(BasicStuff.trim_char_arry));
		GS.Inst.userInfo.Side = (MySide)int.Parse(userDetail.GetField("ht").ToString().Trim(BasicStuff.trim_char_arry));
		GS.Inst.userInfo.PicUrl = userDetail.GetField("pp").ToString().Trim(BasicStuff.trim_char_arry);
		GS.Inst.userInfo.Country_flag = userDetail.GetField("cc").ToString().Trim(BasicStuff.trim_char_arry);

		GS.Inst.OppInfo.ID = oppDetail.GetField("id").ToString().Trim(BasicStuff.trim_char_arry);
		GS.Inst.OppInfo.Name = oppDetail.GetField("un").ToString().Trim(BasicStuff.trim_char_arry);
		GS.Inst.OppInfo.Gender = (MyGender)int.Parse(oppDetail.GetField("sex").ToString().Trim(BasicStuff.trim_char_arry));
		GS.Inst.OppInfo.Side = (MySide)int.Parse(oppDetail.GetField("ht").ToString().Trim(BasicStuff.trim_char_arry));
		GS.Inst.OppInfo.PicUrl = oppDetail.GetField("pp").ToString().Trim(BasicStuff.trim_char_arry);
		GS.Inst.OppInfo.Country_flag = oppDetail.GetField("cc").ToString().Trim(BasicStuff.trim_char_arry);

		GS.Inst.curInningInfo.OppID = GS.Inst.OppInfo.ID;
		GS.Inst.curInningInfo.OppName = GS.Inst.OppInfo.Name;
		GS.Inst.curInningInfo.OppGender = GS.Inst.OppInfo.Gender;
		Constant.is_Robot = bool.Parse(obj.GetField("is_robot").ToString().Trim(BasicStuff.trim_char_arry));

		GS.Inst.gameInfo.Userid = GS.Inst.userInfo.ID;
		GS.Inst.gameInfo.Oppid = GS.Inst.OppInfo.ID;
		GS.Inst.gameInfo.UserScore = GS.Inst.gameInfo.OppScore = 0;
		GS.Inst.gameInfo.UserFinalPoint = GS.Inst.gameInfo.OppFinalPoint = 0;
		// side and service each hold a player ID, and the flags are true when that ID is this
		// user's.
		Constant.Serviceside = (obj.GetField("side").ToString().Trim(BasicStuff.trim_char_arry).Equals(GS.Inst.gameInfo.Userid));
		Constant.First_Service  = (obj.GetField("service").ToString().Trim(BasicStuff.trim_char_arry).Equals(GS.Inst.gameInfo.Userid));
		
		CloseServeORPassSelection();
		GS.Inst.gameMode = GameMode.Online;

		// StartMatch runs after 1 s, once the serve-or-pass buttons have closed.
		Invoke("StartMatch", 1);
	}

	internal void ShowWaitingProcessBlank()
	{
		WaitingForRespTxt.text = string.Empty;
		// Shows the indicator with no text and with no timeout.
		waitIndicator.localScale = Vector3.one;
	}

	internal void ShowWaitingProcess(bool val)
	{
		// true shows the indicator and hides it again after 15 s. false hides it and cancels that
		// pending hide. The text is set in both cases.
		waitIndicator.localScale = (val ? Vector3.one : Vector3.zero);
		WaitingForRespTxt.text = "Waiting for opponent response";
		if (val) Invoke("HideWaitingProcess", 15);
		else CancelInvoke("HideWaitingProcess");
	}

	void HideWaitingProcess()
	{
		waitIndicator.localScale = Vector3.zero;
	}

	void ParseOverView(OverViewInfo info, JSONObject data)
	{
		// Six statistics are copied as trimmed strings, with no number parsing.
		info.WinProb = data.GetField("wp").ToString().Trim(BasicStuff.trim_char_arry);
		info.Totalmatch = data.GetField("nmp").ToString().Trim(BasicStuff.trim_char_arry);
		info.Totalwin = data.GetField("win").ToString().Trim(BasicStuff.trim_char_arry);
		info.Aces = data.GetField("aces").ToString().Trim(BasicStuff.trim_char_arry);
		info.Doublefaults = data.GetField("df").ToString().Trim(BasicStuff.trim_char_arry);
		info.Netapproach = data.GetField("na").ToString().Trim(BasicStuff.trim_char_arry);
	}

	// offline section

	void OpenPlayerMatchMaking()
	{
		// Opens the matchmaking view. It is used by online matching, rematch and both local
		// starts.
		Devider.enabled = false;
		SetUserPic();
        UserCoinIcon.enabled = true;
        OppCoinIcon.enabled = true;
        OppCoinTxt.text = UserCoinTxt.text = GS.Inst.curInningInfo.bet_coin.ToString();
        // Online, the opponent's picture is loaded by the players-data reply or the picture event.
        // Local modes set it here.
        if (GS.Inst.gameMode != GameMode.Online)
        {
            SetOppPic();
        }

		UserNameTxt.text = GS.Inst.userInfo.Name;
		FrndReqAlertBox.Inst.HideAlert();
		HideFooter(false);
        GS.Inst.ScaleObj(FBFrndz, Vector3.zero,0);
        GS.Inst.ScaleObj(Globle, Vector3.zero,0);

		// The panels pop in only when they are still collapsed, so reopening the view does not
		// replay the animation.
		if (User.transform.localScale.x < 0.8f)
		{
			HomeBtn.SetActive(false);
            GS.Inst.ScaleObj(User, Vector3.one, 0.5f);
            GS.Inst.ScaleObj(Opponent, Vector3.one, 0.5f);
		}

        GS.Inst.ScaleObj(VSLbl, Vector3.one, 0.5f);

		// The coin animation is delayed 1 s so it starts after the panels have scaled in.
		Invoke("UserCoinCollectAnimation", 1);

		// The opponent is remembered for a quick replay, and QuickReplay is cleared so the replay
		// applies only once.
		GS.Inst.QuickGuestName = GS.Inst.OppInfo.Name;
		GS.Inst.QuickGuestPicUrl = GS.Inst.OppInfo.PicUrl;
		GS.Inst.QuickReplay = false;
    }

	
	void StartTossSelectionLocal()
	{
		GS.Inst.OppInfo.ID = string.Empty;
		// Random.Range with int bounds excludes the maximum, so the name ends in a six-digit
		// number from 100000 to 999999.
		GS.Inst.OppInfo.Name = "Te-" + UnityEngine.Random.Range(100000, 1000000);
		GS.Inst.OppInfo.PicUrl = Constant.GetRobotPicUrl();
		OppNameTxt.text = GS.Inst.OppInfo.Name;
		OpenPlayerMatchMaking();
		HandleTossSelectionEvent("1", GS.Inst.userInfo.ID);
	}

	void StartTossSelectionLocalReplay()
	{
		GS.Inst.OppInfo.ID = string.Empty;
		GS.Inst.OppInfo.Name = GS.Inst.QuickGuestName;
		GS.Inst.OppInfo.PicUrl = GS.Inst.QuickGuestPicUrl;
		OppNameTxt.text = GS.Inst.OppInfo.Name;
		OpenPlayerMatchMaking();
		HandleTossSelectionEvent("1", GS.Inst.userInfo.ID);
	}

	void OnSelectTossLocal(string val)
	{
		CloseTossSelection();
		StartCoroutine(AfterSelectTossLocal());
	}

	IEnumerator AfterSelectTossLocal()
	{
		// The result is 0 or 1. A "head" pick wins on 0 and a "tail" pick wins on 1, so each pick
		// wins half the time. A 0 always plays Head and a 1 always plays Tails.
		int winflag = UnityEngine.Random.Range(0, 2);
        Coin3D.transform.localScale = Vector3.one;
		int winID = 0;

        if (MySelection.Equals("head"))
        {
            if ( winflag < 1 )
            {
                winID = 1;
                anim.SetTrigger("Head");
            }
            else
            {
                winID = 0;
                anim.SetTrigger("Tails");
            }
        }
        else
        {
            if (winflag < 1)
            {
                winID = 0;
                anim.SetTrigger("Head");
            }
            else
            {
                winID = 1;
                anim.SetTrigger("Tails");
            }
        }

        // The coin is hidden once its 3 s animation has run.
        yield return new WaitForSeconds(3);
        Coin3D.transform.localScale = Vector3.zero;

        if (winID > 0)
		{
			SetMessageTxt("Congratulations! you won the toss, now please select below option.");
			Invoke("OpenServeORPassSelection",1);
		}
		else
		{
			// When the player loses, BasicStuff.GiveRandomNumber picks who serves and the
			// opponent's gender and side, and the match starts with no serve-or-pass buttons.
			Constant.ResetGlobalVariable();
			GS.Inst.curInningInfo.isMyService = BasicStuff.GiveRandomNumber(0,2) > 0;
			Constant._isLive = false;
			Constant.is_Robot = false;
			SetMessageTxt("You lose the toss,You have to "+ (GS.Inst.curInningInfo.isMyService ? "service" : "pass") + " first");
			GS.Inst.OppInfo.Gender = (MyGender)BasicStuff.GiveRandomNumber(0,2);
			GS.Inst.OppInfo.Side = (MySide)BasicStuff.GiveRandomNumber(0,2);
			Invoke("StartMatch", 1);
		}
	}
	
	void OnSelectServeorPassLocal(string val)
	{
		CloseServeORPassSelection();
		SetMessageTxt("You choose to "+(val.Equals("service")?"serve":"pass")+" first");
		// The winner's choice sets who serves; the opponent's gender and side are random, as in
		// the losing branch.
		GS.Inst.curInningInfo.isMyService = val.Equals("service");
		Constant.ResetGlobalVariable();
		GS.Inst.OppInfo.Gender = (MyGender)BasicStuff.GiveRandomNumber(0,2);
		GS.Inst.OppInfo.Side = (MySide)BasicStuff.GiveRandomNumber(0,2);
		Constant._isLive = false;
		Constant.is_Robot = false;
		Invoke("StartMatch", 1);
	}

	void OpenTossSelection()
	{
		GS.Inst.ScaleObj(Heads, Vector3.one,0);
		GS.Inst.ScaleObj(Tails, Vector3.one,0);
	}

	void OpenServeORPassSelection()
	{
		// The toss buttons and the coin close before the serve-or-pass buttons appear. This method
		// is invoked by name, so it must keep its name.
		CloseTossSelection();
        GS.Inst.ScaleObj(Coin3D, Vector3.zero, 0);
        GS.Inst.ScaleObj(Service, Vector3.one,0);
		GS.Inst.ScaleObj(Pass, Vector3.one,0);
	}

	void CloseTossSelection()
	{
		GS.Inst.ScaleObj(Heads, Vector3.zero,0);
		GS.Inst.ScaleObj(Tails, Vector3.zero,0);
	}

	void CloseServeORPassSelection()
	{
		GS.Inst.ScaleObj(Service, Vector3.zero,0);
		GS.Inst.ScaleObj(Pass, Vector3.zero,0);
	}

    void SetMessageTxt(string msg)
	{
		MsgTxt.text = msg;
	}

	internal void HideFooter(bool val)
	{
		// true hides the footer and false shows it.
		Footer.localScale = (val ? Vector3.zero : Vector3.one);
	}

}
