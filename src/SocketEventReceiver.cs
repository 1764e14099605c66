/*
 * Receives every message the server pushes through SocketHandler and routes it to the matching
 * screen or manager, and also sends a few messages back. Awake subscribes ReceiveData to
 * SocketHandler.OnSocketResponse, so nothing is handled until this component has woken.
 * ReceiveData switches on the trimmed "en" field. Most cases act only when GS reports the Menu or
 * Tennis scene, and they share state through GS.Inst, Constant, TennisConfig and PlayerPrefs keys
 * such as "SSN" and "SAVEDATA". OnApplicationPause and HandleOnAppFocus measure how long the app
 * was paused and move an online match to the Wait scene on resume.
 */
using UnityEngine;

/// <summary>
/// This script is used when we receive any data from the server
/// </summary>

public class SocketEventReceiver : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so the component that woke most recently is the one other code reaches through
	/// this field.
	/// </summary>
	public static SocketEventReceiver instance;
	/// <summary>
	/// resumeCount is compared in HandleOnAppFocus to ignore the first resume.
	/// </summary>
	private int pauseCount, resumeCount;
	/// <summary>
	/// Time.realtimeSinceStartup at the most recent counted pause; HandleOnAppFocus subtracts it
	/// from the resume time.
	/// </summary>
	private float pauseStart;

	void Awake ()
	{
		instance = this;
		// From here on, every response SocketHandler raises runs ReceiveData on this instance.
		SocketHandler.OnSocketResponse += ReceiveData;
	}

	/// <summary>
	/// Builds {"en":"TRACKREPO","data":{coins, gt, start, end, res}} and sends it. At a start, end
	/// is 0 and res is a single space, and isWin is ignored. At an end, res joins a prefix chosen
	/// from _set with "win" or "lose". For example, _set 3 with isWin true gives "twin", and _set 5
	/// with a loss gives "flose", because any set count other than 1 or 3 maps to "f".
	/// </summary>
	internal void InformToServerLocalGame (bool isStart, int _set, float _coins, bool isWin = false)
	{
		JSONObject obj = new JSONObject ();
		obj.AddField ("en", "TRACKREPO");

		string _appendStr = string.Empty;

		JSONObject dict = new JSONObject ();
		dict.AddField ("coins", _coins);
		dict.AddField ("gt", _set);
		// start is always 1, for both the start and the end report; end alone tells them apart.
		dict.AddField ("start", 1);
		dict.AddField ("end", isStart ? 0 : 1);

		if (isStart) {
			dict.AddField ("res", " ");
		} else {
			_appendStr = _set == 1 ? "o" : _set == 3 ? "t" : "f";
			_appendStr += isWin ? "win" : "lose";
			dict.AddField ("res", _appendStr);
		}

		obj.AddField ("data", dict);
		SocketHandler.Inst.SendData (obj);
	}

	/// <summary>
	/// Each field is read as JSONObject.ToString() and then trimmed with BasicStuff.trim_char_arry
	/// before it is compared or parsed; every case below follows this pattern. bool.Parse,
	/// int.Parse and float.Parse throw on malformed text, which ends the handling of that message
	/// and leaves every later assignment in the case undone.
	/// </summary>
	internal void ReceiveData (JSONObject e)
	{
		
		var eventName = e.GetField ("en").ToString ().Trim (BasicStuff.trim_char_arry);
		switch (eventName) {
		case "user_data":
			LoginProcess.Inst.LastCallFB = false;
			JSONObject userData = e.GetField ("data");
			// The login type decides the stored session: "guest" stores GUEST and anything else
			// stores FB. The session string is then read back from PlayerPrefs, so LoginProcess
			// always gets the value just written.
			if (userData.GetField ("ult").ToString ().Trim (BasicStuff.trim_char_arry).Equals ("guest")) {
				PlayerPrefs.SetString ("SSN", "GUEST");
			} else {
				PlayerPrefs.SetString ("SSN", "FB");
			}

			LoginProcess.Inst.Session = PlayerPrefs.GetString ("SSN");
			GS.Inst.userInfo.ID = userData.GetField ("id").ToString ().Trim (BasicStuff.trim_char_arry);
			GS.Inst.userInfo.Name = userData.GetField ("un").ToString ().Trim (BasicStuff.trim_char_arry);
			GS.Inst.userInfo.PicUrl = userData.GetField ("pp").ToString ().Trim (BasicStuff.trim_char_arry);
			GS.Inst.userInfo.Frndz = userData.GetField ("friend").ToString ().Trim (BasicStuff.trim_char_arry);
			GS.Inst.userInfo.Notific = userData.GetField ("noticount").ToString ().Trim (BasicStuff.trim_char_arry);
			GS.Inst.userInfo.Inbox = userData.GetField ("inboxcount").ToString ().Trim (BasicStuff.trim_char_arry);
			GS.Inst.userInfo.Coins = userData.GetField ("coins").ToString ().Trim (BasicStuff.trim_char_arry);
			GS.Inst.userInfo.Rackets = userData.GetField ("rackets").ToString ().Trim (BasicStuff.trim_char_arry);
			// Everything from here down to the scene routing is parsed from text. A missing or
			// non-numeric field throws before CoinCount is set and before any scene change.
			GS.Inst.userInfo.dailyMagic = bool.Parse (userData.GetField ("dailybonus").ToString ().Trim (BasicStuff.trim_char_arry));
			GS.Inst.userInfo.Gender = (MyGender)int.Parse (userData.GetField ("sex").ToString ().Trim (BasicStuff.trim_char_arry));
			GS.Inst.userInfo.Side = (MySide)int.Parse (userData.GetField ("ht").ToString ().Trim (BasicStuff.trim_char_arry));

			GS.Inst.userInfo.RateUs = int.Parse (userData.GetField ("rateus").ToString ().Trim (BasicStuff.trim_char_arry));
			GS.Inst.userInfo.AdminCount = int.Parse (userData.GetField ("admincount").ToString ().Trim (BasicStuff.trim_char_arry));
			GS.Inst.userInfo.isFeedBackSent = bool.Parse (userData.GetField ("feedback").ToString ().Trim (BasicStuff.trim_char_arry));
			GS.Inst.isCanRejoin = bool.Parse (userData.GetField ("rejoin").ToString ().Trim (BasicStuff.trim_char_arry));

			GS.Inst.ShareURL = userData.GetField ("rfl").ToString ().Trim (BasicStuff.trim_char_arry);


			if (bool.Parse (userData.GetField ("pushflag").ToString ().Trim (BasicStuff.trim_char_arry))) {
				PlayerPrefs.SetString ("NOTI", "ON");
			} else {
				PlayerPrefs.SetString ("NOTI", "OFF");
			}
			// CoinCount needs the coins string to be a whole number, for example "250"; text such
			// as "250.5" fails int.Parse.
			GS.Inst.CoinCount = int.Parse (GS.Inst.userInfo.Coins);
			// A pending rejoin skips all scene routing below. In a Tennis scene (matched with
			// Contains), only an online match is sent back to Menu, and a local match is left
			// running.
			if (GS.Inst.isCanRejoin) {
				return;
			} else if (GS.Inst.GetCurrentScene.Contains ("Tennis")) {
				if (GS.Inst.gameMode == GameMode.Online) {
					GS.Inst.isTournament = false;
					GS.Inst.LoadNextScene ("Menu");
				} else {
					return;
				}
			} else if (GS.Inst.GetCurrentScene.Equals ("Menu")) {
				// In Menu the header is refreshed first. A stored PrevMatch above zero reloads
				// Menu and clears it. Otherwise the loading indicator is hidden, and Menu is
				// reloaded only while the Tournament screen is open at full scale (localScale.x ==
				// 1).
				UIHeader.Inst.SetData ();

				if (PlayerPrefs.GetInt ("PrevMatch") > 0) {
					GS.Inst.LoadNextScene ("Menu");
					GS.Inst.SetPrevMatch (0);
				} else {
					Loading.Inst.HideLodingIndicator ();
					if (Tournament.instance.transform.localScale.x == 1) {
						GS.Inst.isTournament = false;
						GS.Inst.LoadNextScene ("Menu");
					}
				}

				// Runs even after a reload was requested above, so a pending replay is triggered
				// in both branches.
				if (GS.Inst.isCanRePlay) {
					MainDashBoard.Inst.onDelayReplay ();
				}

			} else {
				GS.Inst.isTournament = false;
				GS.Inst.LoadNextScene ("Menu");
			}
			break;
		case "OFL":
			StartCoroutine (OnLineFBFrndz.Inst.SetOnlineFrndList (e));
			break;
		case "FRR":
			OnLineFBFrndz.Inst.OnReceiveFriendRequestResponse ();
			break;
		case "FPRR":
			// A play request is ignored during a tournament or while the toss pool's home button
			// is hidden. Its id is stored in FPRR_ID so that a BFRR carrying the same id can be
			// matched against it.
			if (GS.Inst.GetCurrentScene.Equals ("Menu")) {
				if (GS.Inst.isTournament || !TossSelectionPool.Inst.HomeBtn.activeSelf) {
					return;
				}
				GS.Inst.FPRR_ID = e.GetField ("data").GetField ("comp").GetField ("_id").ToString ().Trim (BasicStuff.trim_char_arry);
				// FPRR and BFRR can arrive in either order, and the second one compares against
				// the id the first one stored. For example, BFRR with ID "x" followed by FPRR with
				// comp._id "x" shows no alert and clears BFRR_ID. A different id shows the alert.
				// The toss pool's waiting view is switched only while that pool is visible (scale
				// above zero).
				if (!string.IsNullOrEmpty (GS.Inst.BFRR_ID)) {
					if (!GS.Inst.FPRR_ID.Equals (GS.Inst.BFRR_ID)) {
						FrndReqAlertBox.Inst.ShowAlert (e.GetField ("data"));
						if (TossSelectionPool.Inst.transform.localScale.x > 0)
							TossSelectionPool.Inst.ShowWaitingProcessBlank ();
					}
					GS.Inst.BFRR_ID = string.Empty;
				} else {
					FrndReqAlertBox.Inst.ShowAlert (e.GetField ("data"));
					if (TossSelectionPool.Inst.transform.localScale.x > 0)
						TossSelectionPool.Inst.ShowWaitingProcessBlank ();
				}
			} else {
				// Outside Menu, the play request becomes a notification alert instead of the alert
				// box.
				NotificationAlert.Inst.GenerateAlert (e, AlertType.PlayReq);
			}
			break;
		case "BFRR":
			if (GS.Inst.GetCurrentScene.Equals ("Menu")) {
				if (MainDashBoard.Inst != null) {
					// Mirrors FPRR. The Busy message is shown unless an earlier FPRR had stored
					// the same id, and the stored FPRR_ID is cleared once it has been compared. In
					// every Menu branch the waiting view and loading indicator are then closed and
					// PrevMatch is reset.
					GS.Inst.BFRR_ID = e.GetField ("data").GetField ("ID").ToString ().Trim (BasicStuff.trim_char_arry);

					if (!string.IsNullOrEmpty (GS.Inst.FPRR_ID)) {
						if (!GS.Inst.BFRR_ID.Equals (GS.Inst.FPRR_ID)) {
							MainDashBoard.Inst.ShowConformationMessage (AlertType.Busy);
						}

						GS.Inst.FPRR_ID = string.Empty;
					} else {
						MainDashBoard.Inst.ShowConformationMessage (AlertType.Busy);
					}
					TossSelectionPool.Inst.ShowWaitingProcess (false);
					Loading.Inst.HideLodingIndicator ();
					GS.Inst.SetPrevMatch (0);
				}
			} else if (GS.Inst.GetCurrentScene.Equals ("Tennis")) {
				if (HUDManager.Inst != null) {   
					HUDManager.Inst.ShowBusyFrndAlert (e.GetField ("data"));
				}
			}
			break;
		case "CFPRR":
			// Both stored request ids are cleared and the alert box is hidden whatever the cancel
			// flag says. The cancel message and the PrevMatch reset happen only when "cancel"
			// parses as true.
			if (GS.Inst.GetCurrentScene.Equals ("Menu")) {
				if (bool.Parse (e.GetField ("data").GetField ("cancel").ToString ().Trim (BasicStuff.trim_char_arry))) {
					MainDashBoard.Inst.ShowConformationMessage (AlertType.CanclePlayReq);
					GS.Inst.SetPrevMatch (0);
				}
				GS.Inst.BFRR_ID = string.Empty;
				GS.Inst.FPRR_ID = string.Empty;
				FrndReqAlertBox.Inst.HideAlert ();
				Loading.Inst.HideLodingIndicator ();
				TossSelectionPool.Inst.ShowWaitingProcess (false);
			}
			break;
		case "BOLR":
			if (GS.Inst.GetCurrentScene.Equals ("Menu")) {
				Buddies.Inst.ReceivedBlockedBuddiesDataFromServer (e);
			}
			break;
		case "BLR":
			if (GS.Inst.GetCurrentScene.Equals ("Menu")) {
				Buddies.Inst.ReceivedGlobBuddiesDataFromServer (e);
			}
			break;
		case "FFLR":
			if (GS.Inst.GetCurrentScene.Equals ("Menu")) {
				Buddies.Inst.ReceivedFBBuddiesDataFromServer (e);
			}
			break;
		case "COINS_STORER":
			if (GS.Inst.GetCurrentScene.Equals ("Menu")) {
				Store.Inst.ReceivedCoinStoreDataFromServer (e);
			}
			break;
		case "RACKETS_STORER":
			if (GS.Inst.GetCurrentScene.Equals ("Menu")) {
				Store.Inst.ReceivedRacketStoreDataFromServer (e);
			}
			break;
		case "BETLISTR":
			// PrevMatch is cleared in any scene; the bet list is delivered only in Menu.
			GS.Inst.SetPrevMatch (0);
			if (GS.Inst.GetCurrentScene.Equals ("Menu")) {
				SelectCoin.Inst.ReceivedCoinBetListDataFromServer (e);
			}
			break;
		case "PRR":
			if (GS.Inst.GetCurrentScene.Equals ("Menu")) {
				TossSelectionPool.Inst.OnReceivedPlayingRequestResponse (e);
			}
			break;
		case "PD":
			if (GS.Inst.GetCurrentScene.Equals ("Menu")) {
				TossSelectionPool.Inst.OnReceivedPlayersData (e);
			}
			break;
		case "TSR":
			if (GS.Inst.GetCurrentScene.Equals ("Menu")) {
				TossSelectionPool.Inst.OnReceivedTossSelection (e);
			}
			break;
		case "TSPR":
			if (GS.Inst.GetCurrentScene.Equals ("Menu")) {
				TossSelectionPool.Inst.OnReceivedTossSelectionProcessResponse (e);
			}
			break;
		case "FINALTABLER":
			if (GS.Inst.GetCurrentScene.Equals ("Menu")) {
				TossSelectionPool.Inst.OnReceiveFinalTableResponse (e.GetField ("data"));
			}
			break;
		case "GCR":
			if (GS.Inst.GetCurrentScene.Equals ("Menu")) {
				TossSelectionPool.Inst.OnReceiveGCR (e);
			}
			// The "ground" preference is removed on every GCR, in any scene, and the change is
			// saved immediately.
			if (PlayerPrefs.HasKey ("ground")) {
				PlayerPrefs.DeleteKey ("ground");
			}
			PlayerPrefs.Save ();
			break;
		case "BRR":
			if (GS.Inst.GetCurrentScene.Equals ("Menu")) {   
				// With the notification screen open, the list is fetched again. Otherwise the
				// stored count string is raised by one, for example "4" becomes "5", and the
				// header buzz is shown. A non-numeric count throws.
				if (NotificationScreen.Inst.transform.localScale.x > 0) {   
					NotificationScreen.Inst.RequestDataToServer ();
				} else {   
					int _val = int.Parse (GS.Inst.userInfo.Notific) + 1;   
					GS.Inst.userInfo.Notific = _val.ToString ();   
					UIHeader.Inst.SetNotificationBuzz ();
				}
			}
			break;
		case "BRJR":
		case "BRBR":
		case "IDR":
		case "UBR":
		case "BAR":
			// These five events share one handler. The event name itself is passed, so the current
			// cell action can tell which request succeeded. Nothing happens when no cell action is
			// registered.
			if (GS.Inst.CellActionHandler != null) {
				GS.Inst.CellActionHandler.OnSuccess (eventName);
			}
			break;
		case "SEXR":
			// Only checks that the reply contains the field; the new value is not read here, and
			// SettingScreen switches the gender itself.
			if (e.GetField ("data").HasField ("sex")) {
				SettingScreen.Inst.ChangeGender ();
			} else {
				Debug.Log ("Inavalid Data Received !!");
			}
			break;
		case "HTR":
			if (e.GetField ("data").HasField ("type")) {
				SettingScreen.Inst.ChangeSide ();
			} else {
				Debug.Log ("Inavalid Data Received !!");
			}
			break;
		case "INFOR":
			if (GS.Inst.GetCurrentScene.Equals ("Menu")) {
				ProfileScreen.Inst.ReceivedProfileInfoFromServer (e);
			}
			break;
		case "update_coins":
			// The stored coin string is updated in every scene, but the header is redrawn only in
			// Menu.
			GS.Inst.userInfo.Coins = e.GetField ("data").GetField ("coins").ToString ().Trim (BasicStuff.trim_char_arry);
			if (GS.Inst.GetCurrentScene.Equals ("Menu")) {
				UIHeader.Inst.UpdateCoins ();
			}
			break;
		case "update_rackets":
			GS.Inst.userInfo.Rackets = e.GetField ("data").GetField ("rackets").ToString ().Trim (BasicStuff.trim_char_arry);
			if (GS.Inst.GetCurrentScene.Equals ("Menu")) {
				UIHeader.Inst.UpdateRackets ();
			}
			break;
		case "AVATARR":
			if (GS.Inst.GetCurrentScene.Equals ("Menu")) {
				AvatarScreen.Inst.ReceivedAvatarDataFromServer (e);
			}
			break;
		case "UPDATEAPROFILER":
			if (GS.Inst.GetCurrentScene.Equals ("Menu")) {
				AvatarScreen.Inst.ReceivedProfileUpdateFromServer ();
			}
			break;
		case "HTHR":
			// status defaults to "0" and is read from the message only for tournaments, so the
			// status == "3" checks below can be true only in a tournament.
			string status = "0";
			// Both the "ground" and "SAVEDATA" preferences are removed, and the rejoin flag is
			// cleared, before the result is examined.
			CheckPrefebRemove ("ground");
			CheckPrefebRemove ("SAVEDATA");
			Constant.re_Join = false;
			if (GS.Inst.GetCurrentScene.Equals ("Tennis")) {   
				Scorecard.Inst._score_board.transform.localScale = Vector3.zero;
			}
			GS.Inst.isTournament = bool.Parse (e.GetField ("data").GetField ("tournament").ToString ().Trim (BasicStuff.trim_char_arry));
			Constant.win_loss = e.GetField ("data").GetField ("type").ToString ().Trim (BasicStuff.trim_char_arry).Equals ("win");

			bool _dpf = bool.Parse (e.GetField ("data").GetField ("dpf").ToString ().Trim (BasicStuff.trim_char_arry));
			if (GS.Inst.isTournament)
				status = e.GetField ("data").GetField ("status").ToString ().Trim (BasicStuff.trim_char_arry);

			// When dpf is set and the player already chose to go back to the lobby, the flags are
			// cleared and the method returns without resetting the player animator at the end of
			// this case.
			if (_dpf) {
				if (GS.Inst.isBacktoLobby) {
					GS.Inst.isTournament = false;
					GS.Inst.isBacktoLobby = false;
					return;
				}
				GS.Inst.isResultDeclare = true;
				if (GS.Inst.GetCurrentScene.Equals ("Tennis")) {
					// A tournament winner with status "3" gets the tournament scorecard, and every
					// other result goes to GameResult. isResultDeclare is true only for the length
					// of that call.
					if (GS.Inst.isTournament && status == "3" && Constant.win_loss) {
						Scorecard.Inst.SetTournamentData (e.GetField ("data"));
					} else {
						GameResult.Inst.OnCheckFinalStatus (e.GetField ("data"));
					}
					GS.Inst.isResultDeclare = false;
				} else {
					// Outside Tennis, the result is stored in GS.ResData and the Tennis scene is
					// loaded in online mode, so the result can be shown there; isTournamentResult
					// marks a winning tournament result with status "3".
					if (GS.Inst.isTournament && status == "3" && Constant.win_loss) {
						GS.Inst.isTournamentResult = true;
					}
					GS.Inst.ResData = e.GetField ("data");
					GS.Inst.gameMode = GameMode.Online;
					GS.Inst.LoadNextScene ("Tennis");
					Constant.isMoreGameShow = true;
				}
			} else {
				GS.Inst.isTournament = false;
				GS.Inst.isBacktoLobby = false;
			}
			Playingscript.Inst.ResetPlayerAnimator (true, true);
			break;
		case "LBF":
			if (GS.Inst.GetCurrentScene.Equals ("Menu")) {

				string _type = string.Empty;
				// A missing "type" leaves _type empty, so any message that is not marked WEEKLY is
				// treated as all-time data.
				if (e.GetField ("type") != null) {
					_type = e.GetField ("type").ToString ().Trim (BasicStuff.trim_char_arry);
				}
				if (_type != "WEEKLY") {
					Leaderboard.Inst.ReceivedLBFriendzAlltimeDataFromServer (e);
				} else {
					Leaderboard.Inst.ReceivedLBFriendzWeekDataFromServer (e);
				}
			}
			break;
		case "FCR":
			if (GS.Inst.GetCurrentScene.Equals ("Menu")) {
				GS.Inst.userInfo.Frndz = e.GetField ("data").GetField ("friend").ToString ().Trim (BasicStuff.trim_char_arry);
				UIHeader.Inst.UpdateFriendCount ();
			}
			break;
		case "LBG":
			if (GS.Inst.GetCurrentScene.Equals ("Menu")) {

				string _type = string.Empty;
				if (e.GetField ("type") != null) {
					_type = e.GetField ("type").ToString ().Trim (BasicStuff.trim_char_arry);
				}
				if (_type != "WEEKLY") {
					Leaderboard.Inst.ReceivedLBGlobAlltimeDataFromServer (e);
				} else {
					Leaderboard.Inst.ReceivedLBGlobWeekDataFromServer (e);
				}
			}
			break;
		case "OFR":
			// Both fields are parsed before the scene check, so they must be present in every
			// scene. In Tennis, a "table" value of true only sets a flag, and false returns to
			// Menu. Elsewhere, coins of exactly 0 open NotEnough, and any other amount opens
			// SelectCoin.
			float _coins = float.Parse (e.GetField ("data").GetField ("coins").ToString ().Trim (BasicStuff.trim_char_arry));
			bool _ftable = bool.Parse (e.GetField ("data").GetField ("table").ToString ().Trim (BasicStuff.trim_char_arry));
			if (GS.Inst.GetCurrentScene.Equals ("Tennis")) {
				if (_ftable) {
					GS.Inst.isReceivedNotEnoughCoin = true;
				} else {
					GS.Inst.isCoinavailable = true;
					GS.Inst.LoadNextScene ("Menu");
				}
			} else if (_coins.Equals (0)) {   
				NotEnough.Inst.SetLabels (true);
				TennisEventManager.OpenScreen ("NotEnough");
			} else {
				TennisEventManager.OpenScreen ("SelectCoin");
			}
			break;
		case "NLR":
			if (GS.Inst.GetCurrentScene.Equals ("Menu")) {
				NotificationScreen.Inst.ReceivedNotificationDataFromServer (e);
			}
			break;
		case "MESSAGER":
			if (GS.Inst.GetCurrentScene.Equals ("Menu")) {
				Chat.Inst.ReceivedChatDataFromServer (e);
			}
			break;
		case "SMR":
			if (GS.Inst.GetCurrentScene.Equals ("Menu")) {
				CheckOnReceiveNewInboxMsg (e);
			}
			break;
		case "IBC":
			if (GS.Inst.GetCurrentScene.Equals ("Menu")) {
				// Same counter handling as BRR: with the inbox open it reloads, otherwise the
				// inbox count string goes up by one, for example "2" becomes "3".
				if (Inbox.Inst.transform.localScale.x > 0) {   
					Inbox.Inst.RequestDataToServer ();
				} else {
					int _val = int.Parse (GS.Inst.userInfo.Inbox) + 1;   
					GS.Inst.userInfo.Inbox = _val.ToString ();   
					UIHeader.Inst.SetInboxBuzz ();
				}
			}
			break;
		case "INBOXR":   
			Inbox.Inst.ReceivedInboxDataFromServer (e);
			break;
		case "IBCU":
			// Replaces the inbox count with the server's value instead of incrementing it, in any
			// scene.
			GS.Inst.userInfo.Inbox = e.GetField ("data").GetField ("inboxcount").ToString ().Trim (BasicStuff.trim_char_arry);
			UIHeader.Inst.SetInboxBuzz ();
			break;
		case "NOTIFICATIONR":
			if (GS.Inst.GetCurrentScene.Equals ("Menu")) {   
				SettingScreen.Inst.SetPushNotification ();
			}
			break;
		case "RLRR":
			OnRejoinPrevMatch (e.GetField ("data"), true);
			break;
		case "REMATCHC":
			// The opponent's rematch decision reaches ReMatch as -1 for REMATCHC and 1 for
			// REMATCHR.
			if (GS.Inst.GetCurrentScene.Equals ("Tennis")) {
				ReMatch.Inst.OnReplayByOpp (-1);
			}
			break;
		case "REMATCHR":
			if (GS.Inst.GetCurrentScene.Equals ("Tennis")) {
				ReMatch.Inst.OnReplayByOpp (1);
			}
			break;
		case "PRCR":
			// PrevMatch is cleared first in every scene. The scene is checked twice, so a Tennis
			// scene ends its rejoin and tournament state, and Menu shows the dashboard.
			GS.Inst.SetPrevMatch (0);
			if (GS.Inst.GetCurrentScene.Equals ("Tennis")) {
				GS.Inst.isCanRejoin = false;
				GS.Inst.isTournament = false;
				GS.Inst.LoadNextScene ("Menu");
			}
			if (GS.Inst.GetCurrentScene.Equals ("Menu")) {
				TennisEventManager.OpenScreen ("DashBoard");
				UIHeader.Inst.gameObject.SetActive (true);
				Loading.Inst.HideLodingIndicator ();
			}
			break;
		case "AnotherLogin":
			CheckAnotherLogin ();
			break;
		case "CBR":
			if (GS.Inst.GetCurrentScene.Equals ("Menu")) {
				MainDashBoard.Inst.OnReceiveCoinsInfoFromServer (e);
			}
			break;
		case "BCTR":
			TimerController.Inst.OnReceiveCollectableCoinsFromServer (e);
			break;
		case "RC":
			// The loading indicator is shown in any scene, but login and the dashboard are
			// triggered only in Menu.
			Loading.Inst.ShowLodingIndicator ();
			if (GS.Inst.GetCurrentScene.Equals ("Menu")) {
				LoginProcess.Inst.CheckAndLogin ();     
				TennisEventManager.OpenScreen ("DashBoard");
			}
			break;
		case "Mmr":
			// While a matching timer is already running, a repeated Mmr or Mmn is ignored instead
			// of restarting it.
			if (!TimerController.Inst.isRunningMMR) {
				TimerController.Inst.OnReceiveMMR (e.GetField ("data"));
			}
			break;
		case "Mmn":
			if (!TimerController.Inst.isRunningMMN) {
				TimerController.Inst.OnReceiveMMN (e.GetField ("data"));
			}
			break;
		case "config":
			// The maintenance handler runs only when MAINTAINANCE_MODE is the text "true" and the
			// Mmn timer is idle. The settings below are applied in order, so a parse failure
			// leaves every later setting at its previous value.
			if (e.GetField ("data").GetField ("MAINTAINANCE_MODE").ToString ().Trim (BasicStuff.trim_char_arry).Equals ("true") && !TimerController.Inst.isRunningMMN) {
				TimerController.Inst.OnReceiveConfig (e.GetField ("data"));
			}
			TennisConfig.Inst.S3URL = e.GetField ("data").GetField ("S3_URL").ToString ().Trim (BasicStuff.trim_char_arry);
			TennisConfig.Inst.CoinTimerInterval = int.Parse (e.GetField ("data").GetField ("COINS_COLLECTTIMER").ToString ().Trim (BasicStuff.trim_char_arry));
			// The coin timer interval is also persisted under "RTI", so it is kept in PlayerPrefs
			// as well as in TennisConfig.
			PlayerPrefs.SetInt ("RTI", TennisConfig.Inst.CoinTimerInterval);
			TennisConfig.Inst.TimeIntervalCoin = int.Parse (e.GetField ("data").GetField ("TIME_INTERVAL_COINS").ToString ().Trim (BasicStuff.trim_char_arry));
			TennisConfig.Inst.MaxCoinsToGain = int.Parse (e.GetField ("data").GetField ("COINS_COLLECTCOUNT").ToString ().Trim (BasicStuff.trim_char_arry));
			TennisConfig.Inst.Reference_coin = int.Parse (e.GetField ("data").GetField ("REF_COINS").ToString ().Trim (BasicStuff.trim_char_arry));
			TennisConfig.Inst.RateME_Android = e.GetField ("data").GetField ("RATEME_ANDROID").ToString ().Trim (BasicStuff.trim_char_arry);
			TennisConfig.Inst.RateME_iOS = e.GetField ("data").GetField ("RATEME_IOS").ToString ().Trim (BasicStuff.trim_char_arry);
			TennisConfig.Inst.MoreApps_Android = e.GetField ("data").GetField ("MOREAPP_ANDROID").ToString ().Trim (BasicStuff.trim_char_arry);
			TennisConfig.Inst.MoreApps_iOS = e.GetField ("data").GetField ("MOREAPP_IOS").ToString ().Trim (BasicStuff.trim_char_arry);
			TennisConfig.Inst.dailyRacket = int.Parse (e.GetField ("data").GetField ("DAILY_BONUS_RACKET").ToString ().Trim (BasicStuff.trim_char_arry));
			GS.Inst.is_rate_tournament = bool.Parse (e.GetField ("data").GetField ("TOURNAMENT_PLAY").ToString ().Trim (BasicStuff.trim_char_arry));
			GS.Inst.MagicRacketValue = float.Parse (e.GetField ("data").GetField ("ONE_RACKTE_COST").ToString ().Trim (BasicStuff.trim_char_arry));
			AdMobAdsManager.Inst.AdsProbability = int.Parse (e.GetField ("data").GetField ("ADD_POSSIBILITY").ToString ().Trim (BasicStuff.trim_char_arry));
			break;
		case "CO":
			if (Loading.Inst != null) {
				Loading.Inst.HideLodingIndicator ();
			}
			break;
		case "FEEDBACKR":
			FeedBackScreen.Inst.OnReceiveSuccess (e);
			break;
		case "NWCR":
			GS.Inst.isReceivedNwError = true;
			GS.Inst.NwErrorInfo = new JSONObject ();
			GS.Inst.NwErrorInfo = e.GetField ("data");
			GS.Inst.LoadNextScene ("Menu");
			break;
		case "orderResp":      
			if (GS.Inst.GetCurrentScene.Equals ("Menu")) {
				MainDashBoard.Inst.ShowPurchaseSuccess (e.GetField ("data"));
			}
			Loading.Inst.HideLodingIndicator ();
			break;
		case "REFBATR":      
			{
				// The referral alert appears only for a positive count; zero or a negative value
				// shows nothing.
				int _val = int.Parse (e.GetField ("data").GetField ("inf").ToString ().Trim (BasicStuff.trim_char_arry));
				if (_val > 0) {
					MainDashBoard.Inst.ReferalDownloadAlert (_val);
				}
			}
			break;
		case "MESSAGE_ADMINR":
			if (GS.Inst.GetCurrentScene.Equals ("Menu")) {
				AdminChat.Inst.ReceivedChatDataFromServer (e);
			}
			break;
		case "SM_ADMINR":
			if (GS.Inst.GetCurrentScene.Equals ("Menu")) {
				CheckOnReceiveNewAdminMsg (e);
			}
			break;
		case "FTR":
		case "FAULTR":
		case "SLRR":
		case "TIME_OUT":
			// These events clear the rejoin flag before forwarding, so game events that were held
			// back during a rejoin are passed on again afterward.
			Constant.re_Join = false;
			if (GS.Inst.GetCurrentScene.Equals ("Tennis")) {
				SocketSenderReceiver.socketResponseData (e);
			}
			break;
		case "CHECKCOINSR":
			GS.Inst.isCanRePlay = false;
			SelectCoin.Inst.Bet_Coin_Check_Resp (e.GetField ("data"));  
			break;
		case "ROUND_TIME_START":  
			TimerController.Inst.StopTournamentTimer ();
			// Any running tournament timer is stopped before a new one starts from the "st" value.
			TimerController.Inst.StartTournamentTimer (int.Parse (e.GetField ("st").ToString ().Trim (BasicStuff.trim_char_arry)));
			break;
		case "TIME_START":  
		case "TIME_STOP":  
		case "CLR":
			if (GS.Inst.GetCurrentScene.Equals ("Tennis")) {
				// During a rejoin (Constant.re_Join set by OnRejoinPrevMatch), these timer and
				// game events are dropped. Otherwise they are forwarded and the mode is forced to
				// Online.
				if (!Constant.re_Join) {
					SocketSenderReceiver.socketResponseData (e);
					GS.Inst.gameMode = GameMode.Online;
				}
			}
			break;
		case "ERROR":
			Debug.Log ("<color=red><b>ERROR OCCURED</b></color>");
			break;
		case "NER":
			Loading.Inst.HideLodingIndicator ();
			if (!GS.Inst.GetCurrentScene.Equals ("Tennis")) {   
				NotEnough.Inst.SetLabels (false);
				TennisEventManager.OpenScreen ("NotEnough");
			}
			break;
		case "TUD":
			Loading.Inst.HideLodingIndicator ();
			// The whole message is saved under "SAVEDATA" so that the tournament screen can be
			// rebuilt from it later. HTHR deletes this key.
			PlayerPrefs.SetString ("SAVEDATA", e.ToString ());     
			PlayerPrefs.Save ();
			if (GS.Inst.GetCurrentScene.Equals ("Menu")) {
				// The first TUD after isFirstTUD was set starts a fresh MatchData, marks a
				// tournament, deducts one racket and opens the screen 1.2 s later. Later TUDs only
				// redraw the tournament from the saved data.
				if (GS.Inst.isFirstTUD) {
					GS.Inst.isFirstTUD = false;
					GS.Inst.curInningInfo = new MatchData ();
					GS.Inst.isTournament = true;
					UIHeader.Inst.DeducteRacket (1);
					// Invoke finds the method by its name string, so renaming StartTournamentt
					// without updating this string means the screen never opens.
					Invoke ("StartTournamentt", 1.2f);
				} else {
					Tournament.instance.Tournament_Show (new JSONObject (PlayerPrefs.GetString ("SAVEDATA")));
				}
			}
			break;
		case "CTRR":
			CointoRacket.Inst.SetMagicAlertPopupDetail (true);
			break;
		}
	}

	/// <summary>
	/// Runs from TUD's delayed Invoke. It rebuilds the tournament view from the "SAVEDATA"
	/// preference, so it depends on TUD having stored that key first.
	/// </summary>
	void StartTournamentt ()
	{
		TennisEventManager.OpenScreen ("TournamentScreen");
		Tournament.instance.Tournament_Show (new JSONObject (PlayerPrefs.GetString ("SAVEDATA")));
		MainDashBoard.Inst.ResetTournamentClick ();
	}

	/// <summary>
	/// Deletes the key only if it exists, but saves PlayerPrefs on every call either way.
	/// </summary>
	internal void CheckPrefebRemove (string str)
	{
		if (PlayerPrefs.HasKey (str)) {
			PlayerPrefs.DeleteKey (str);
		}
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// Acts only while the admin chat is visible (scale above zero). A "sender" type adds the
	/// user's own bubble. Any other type adds an opponent bubble, unless the sender id is the
	/// player's own.
	/// </summary>
	void CheckOnReceiveNewAdminMsg (JSONObject e)
	{
		if (AdminChat.Inst.transform.localScale.x > 0) {
			string _sender = e.GetField ("sender").ToString ().Trim (BasicStuff.trim_char_arry);
			string _type = e.GetField ("type").ToString ().Trim (BasicStuff.trim_char_arry);
			string _message = e.GetField ("data").ToString ().Trim (BasicStuff.trim_char_arry);

			if (_type.Equals ("sender")) {
				AdminChat.Inst.AddNewUserCell (_message);
			} else {
				if (!_sender.Equals (GS.Inst.userInfo.ID)) {
					AdminChat.Inst.AddNewOppCell (_message);
				}
			}
		}
	}

	/// <summary>
	/// Acts only while the chat screen is visible. Incoming messages are shown only when they come
	/// from the opponent open in that chat, and each one shown is answered with an "RMC" message
	/// that carries that opponent's id.
	/// </summary>
	void CheckOnReceiveNewInboxMsg (JSONObject e)
	{
		if (Chat.Inst.transform.localScale.x > 0) {
			string _sender = e.GetField ("sender").ToString ().Trim (BasicStuff.trim_char_arry);
			string _type = e.GetField ("type").ToString ().Trim (BasicStuff.trim_char_arry);
			string _message = e.GetField ("data").ToString ().Trim (BasicStuff.trim_char_arry);

			if (_type.Equals ("sender")) {
				Chat.Inst.AddNewUserCell (_message);
			} else {
				if (_sender.Equals (Chat.Inst.OppInfo.ID)) {
					Chat.Inst.AddNewOppCell (_message);
					JSONObject obj = new JSONObject ();
					obj.AddField ("en", "RMC");

					JSONObject dict = new JSONObject ();
					dict.AddField ("rUserId", Chat.Inst.OppInfo.ID);
					obj.AddField ("data", dict);

					SocketHandler.Inst.SendData (obj);
				}
			}
		}
	}

	/// <summary>
	/// In any scene whose name contains "Tennis", the alert goes to the split-screen HUD or the
	/// normal HUD depending on the game mode. Elsewhere, isAnotherFBLogin is set first and the
	/// dashboard shows the alert.
	/// </summary>
	void CheckAnotherLogin ()
	{
		if (GS.Inst.GetCurrentScene.Contains ("Tennis")) {
			if (GS.Inst.gameMode == GameMode.SpliteMode)
				SplitHUDManager.Inst.ShowAnotherLoginAlert ();
			else
				HUDManager.Inst.ShowAnotherLoginAlert ();
		} else {	
			GS.Inst.isAnotherFBLogin = true;
			MainDashBoard.Inst.ShowAnotherLoginAlert ();        
		}
	}

	void CheckForRejoin (JSONObject obj)
	{
		JSONObject _obj = obj.GetField ("data");  
		if (_obj.GetField ("join").ToString ().Trim (BasicStuff.trim_char_arry).Equals ("true")) {	
			GS.Inst.isCanRejoin = true;
			if (GS.Inst.GetCurrentScene.Equals ("Menu")) {
				TennisEventManager.OpenScreen ("RejoinMatch");
			}
		} else {
			GS.Inst.isCanRejoin = false;
			GS.Inst.SetPrevMatch (0);
			TennisEventManager.OpenScreen ("DashBoard");
		}        
	}

	/// <summary>
	/// Rebuilds an online match from an RLRR payload. A tournament without "userInfo" returns to
	/// Menu and stops. Otherwise the tournament timer restarts from "gt", global state is reset,
	/// and both players' details are copied into GS. The match is created with StartNewMatch, and
	/// then the flags decide between returning to Menu for a pending toss and restoring the live
	/// match in Tennis.
	/// </summary>
	void OnRejoinPrevMatch (JSONObject data, bool check)
	{
		if (data.GetField ("tournament").ToString ().Trim (BasicStuff.trim_char_arry).Equals ("true")) {
			GS.Inst.isTournament = true;
			if (!data.HasField ("userInfo")) {
				GS.Inst.LoadNextScene ("Menu");
				return;
			}

			TimerController.Inst.StopTournamentTimer ();
			TimerController.Inst.StartTournamentTimer (int.Parse (data.GetField ("gt").ToString ().Trim (BasicStuff.trim_char_arry)));
		} 

		GS.Inst.gameMode = GameMode.Online;

		// Globals are reset before any field is read, so the rejoin flags set further down start
		// from their reset values.
		Constant.ResetGlobalVariable ();
		int _gameSet = int.Parse (data.GetField ("type").ToString ().Trim (BasicStuff.trim_char_arry));
		float _coins = float.Parse (data.GetField ("coins").ToString ().Trim (BasicStuff.trim_char_arry));

		GS.Inst.userInfo.ID = data.GetField ("userInfo").GetField ("id").ToString ().Trim (BasicStuff.trim_char_arry);
		GS.Inst.userInfo.Name = data.GetField ("userInfo").GetField ("un").ToString ().Trim (BasicStuff.trim_char_arry);
		GS.Inst.userInfo.PicUrl = data.GetField ("userInfo").GetField ("pp").ToString ().Trim (BasicStuff.trim_char_arry);
		GS.Inst.userInfo.Country_flag = data.GetField ("userInfo").GetField ("cc").ToString ().Trim (BasicStuff.trim_char_arry);
		GS.Inst.userInfo.Gender = (MyGender)int.Parse (data.GetField ("userInfo").GetField ("sex").ToString ().Trim (BasicStuff.trim_char_arry));
		GS.Inst.userInfo.overView.WinProb = data.GetField ("userInfo").GetField ("wp").ToString ().Trim (BasicStuff.trim_char_arry);
		GS.Inst.userInfo.Side = (MySide)int.Parse (data.GetField ("userInfo").GetField ("ht").ToString ().Trim (BasicStuff.trim_char_arry));

		GS.Inst.OppInfo.ID = data.GetField ("compInfo").GetField ("id").ToString ().Trim (BasicStuff.trim_char_arry);
		GS.Inst.OppInfo.Name = data.GetField ("compInfo").GetField ("un").ToString ().Trim (BasicStuff.trim_char_arry);
		GS.Inst.OppInfo.PicUrl = data.GetField ("compInfo").GetField ("pp").ToString ().Trim (BasicStuff.trim_char_arry);
		GS.Inst.OppInfo.Country_flag = data.GetField ("compInfo").GetField ("cc").ToString ().Trim (BasicStuff.trim_char_arry);
		GS.Inst.OppInfo.Gender = (MyGender)int.Parse (data.GetField ("compInfo").GetField ("sex").ToString ().Trim (BasicStuff.trim_char_arry));
		GS.Inst.OppInfo.overView.WinProb = data.GetField ("compInfo").GetField ("wp").ToString ().Trim (BasicStuff.trim_char_arry);
		GS.Inst.OppInfo.Side = (MySide)int.Parse (data.GetField ("compInfo").GetField ("ht").ToString ().Trim (BasicStuff.trim_char_arry));

		GS.Inst.isTossSelPending = bool.Parse (data.GetField ("tsp").ToString ().Trim (BasicStuff.trim_char_arry));
		bool isreMatch = bool.Parse (data.GetField ("rmf").ToString ().Trim (BasicStuff.trim_char_arry));
		Constant.is_Robot = bool.Parse (data.GetField ("is_robot").ToString ().Trim (BasicStuff.trim_char_arry));

		// The opponent fields and the target set count are copied into the match info after
		// StartNewMatch, using the game set and coins parsed above.
		GS.Inst.StartNewMatch (GameMode.Online, _gameSet, _coins);
		GS.Inst.curInningInfo.OppID = GS.Inst.OppInfo.ID;
		GS.Inst.curInningInfo.OppName = GS.Inst.OppInfo.Name;
		GS.Inst.curInningInfo.OppGender = GS.Inst.OppInfo.Gender;
		GS.Inst.gameInfo.Gameset = GS.Inst.curInningInfo.targetSets;

		// A pending toss stops the method here. With the rematch flag, Menu is always reloaded.
		// Without it, Menu is loaded only if it is not the current scene. Neither path reads the
		// "rejoin" field.
		if (isreMatch && GS.Inst.isTossSelPending) { //rematching case
			GS.Inst.curInningInfo.isgotRematch = true;
			GS.Inst.LoadNextScene ("Menu");
			return;
		} else if (GS.Inst.isTossSelPending) {
			if (!GS.Inst.GetCurrentScene.Equals ("Menu"))
				GS.Inst.LoadNextScene ("Menu");
			return;
		}

		// A match that cannot be rejoined clears PrevMatch and stays put. A rejoinable one
		// restores both sets and scores and the next service timer, if "nst" is present.
		GS.Inst.isCanRejoin = bool.Parse (data.GetField ("rejoin").ToString ().Trim (BasicStuff.trim_char_arry));
		if (!GS.Inst.isCanRejoin) {
			GS.Inst.SetPrevMatch (0);
			return;
		} else {
			if (data.HasField ("nst")) {
				GS.Inst.nextserviceTimer = int.Parse (data.GetField ("nst").ToString ().Trim (BasicStuff.trim_char_arry));
			}

			GS.Inst.gameInfo.Userid = GS.Inst.userInfo.ID;
			GS.Inst.gameInfo.Oppid = GS.Inst.OppInfo.ID;

            GS.Inst.gameInfo.UserFinalPoint = int.Parse (data.GetField ("userInfo").GetField ("winset").ToString ().Trim (BasicStuff.trim_char_arry));
			GS.Inst.gameInfo.UserScore = int.Parse (data.GetField ("userInfo").GetField ("score").ToString ().Trim (BasicStuff.trim_char_arry));
			GS.Inst.gameInfo.OppFinalPoint = int.Parse (data.GetField ("compInfo").GetField ("winset").ToString ().Trim (BasicStuff.trim_char_arry));
			GS.Inst.gameInfo.OppScore = int.Parse (data.GetField ("compInfo").GetField ("score").ToString ().Trim (BasicStuff.trim_char_arry));
			// First_Service is true only when the "service" id equals the player's own id.
			Constant.First_Service = data.GetField ("service").ToString ().Trim (BasicStuff.trim_char_arry).Equals (GS.Inst.gameInfo.Userid);

			GS.Inst.curInningInfo.isRejoined = true;
			// re_Join makes ReceiveData drop TIME_START, TIME_STOP and CLR until a FTR, FAULTR,
			// SLRR, TIME_OUT or HTHR message clears it.
			Constant.re_Join = true;
			Constant._isLive = true;
			GS.Inst.LoadNextScene ("Tennis");
			Constant.isMoreGameShow = true;
		}

	}

	/// <summary>
	/// Unity calls this with true when the app pauses and false when it resumes. Both are ignored
	/// during the Facebook login flow, while an ad is showing, and when no session is stored under
	/// "SSN".
	/// </summary>
	void OnApplicationPause (bool isPause)
	{
		if (GS.Inst.isFBLoginFlow || PelravoFirebase.Inst.isAdShow)
			return;

		if (string.IsNullOrEmpty (PlayerPrefs.GetString ("SSN")))
			return;        

		if (isPause) {   
			pauseStart = Time.realtimeSinceStartup;            
			pauseCount++;
		} else {
			resumeCount++;
			HandleOnAppFocus ();
		}
	}

	void HandleOnAppFocus ()
	{
		// The first resume after startup is skipped, because resumeCount must reach two before
		// anything happens; later resumes measure the pause from pauseStart, set on the last pause.
		if (resumeCount > 1) {						
			if (string.IsNullOrEmpty (PlayerPrefs.GetString ("SSN")))
				return;
			// Example: a pause recorded at 100.0 s and a resume at 130.5 s give a PauseTime of
			// 30.5 s.
			GS.Inst.PauseTime = Time.realtimeSinceStartup - pauseStart;

			// An online match cannot simply continue after a pause, so the client moves to the
			// Wait scene and closes the socket, while a local match only shows its pause screen
			// (a split-screen match its own).
			if (GS.Inst.GetCurrentScene.Contains ("Tennis")) {
				if (GS.Inst.gameMode == GameMode.Online) {
					GS.Inst.LoadNextScene ("Wait");
					SocketHandler.Inst.Close ();
				} else if (GS.Inst.gameMode == GameMode.SpliteMode) {
					SplitHUDManager.Inst.OnOpenPauseScreen ();
				} else {                    
					HUDManager.Inst.OnOpenPauseScreen ();
				}
			}
			// Back in Menu, the collectable coins are requested from the server again after every
			// counted resume.
			if (GS.Inst.GetCurrentScene.Equals ("Menu")) {
				TimerController.Inst.GetCollectableCoinsFromServer ();
			}

		}
	}
}
