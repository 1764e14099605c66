/*
 * Profile panel for either the local player or another user, chosen by whether rUserID is empty or
 * set. OpenScreen blocks UI touch, shows the panel and sends the INFO request; that request also
 * lays out the edit and back buttons and hides the social buttons. The reply fills the stats and
 * re-shows the social buttons only for another user. CloseScreen resets every field, including
 * rUserID, and re-enables touch. Clicks pass through OnButotnClick, which is gated by isCanClick
 * until a handler or the next OpenScreen re-arms it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProfileScreen : MonoBehaviour
{
	RectTransform _rectTrans;
	public static ProfileScreen Inst;
	public IMGLoader loader;
	public Text Name, Totalmatches, MatchWon, SetsPlayed, SetsWon, DoubleFault, Net_Approaches, Ace;
	public Button Message, SendGift, AddFrnd, Block, Report;
	public GameObject EditProfile, BackBtn;
	internal string rUserID;

	/// <summary>
	/// One-shot click gate: cleared on each press, then set again by OpenScreen or by the handlers
	/// that keep the panel open.
	/// </summary>
	bool isCanClick;

	void Awake(){

		Inst = this;

		_rectTrans = GetComponent<RectTransform>();

	}

	void Start(){

		rUserID = string.Empty;

	}

	internal void OpenScreen(){

		// Touch stays blocked until CloseScreen restores it.
		GS.Inst.isCanTouchUI = false;

		if (DataAlert.Inst != null)
		{
			
			DataAlert.Inst.ShowAlert(false);

		}


		GS.Inst.ScaleObj(_rectTrans, Vector3.one);

		isCanClick = true;
		
		RequestProfileDataToServer();
	}

	internal void CloseScreen(){

		GS.Inst.ScaleObj(_rectTrans, Vector3.zero);

		loader.LoadIMG(Constant.DefaultImage);

		rUserID = string.Empty;

		Name.text = string.Empty;
		Totalmatches.text = string.Empty;
		MatchWon.text = string.Empty;
		SetsPlayed.text = string.Empty;
		SetsWon.text = string.Empty;
		DoubleFault.text = string.Empty;
		Net_Approaches.text = string.Empty;
		Ace.text = string.Empty;

		GS.Inst.isCanTouchUI = true;
	}


	#region Request And Response Handel

	#region Send Request To Server	

	internal void RequestProfileDataToServer() {

		JSONObject SendObj = new JSONObject();
		JSONObject data = new JSONObject();

		SendObj.AddField("en", "INFO");

		data.AddField("userId", rUserID);

		SendObj.AddField("data", data);

		SocketHandler.Inst.SendData(SendObj);

        // Edit appears only on the player's own profile (empty rUserID), and only when the session
        // is not "FB".
        if (string.IsNullOrEmpty(rUserID) && !LoginProcess.Inst.Session.Equals("FB") ) {

            EditProfile.SetActive(true);
        }
        else {

            EditProfile.SetActive(false);
        }
		
		AddFrnd.gameObject.SetActive(false);
		Message.gameObject.SetActive(false);
		Block.gameObject.SetActive(false);
		Report.gameObject.SetActive(false);

		// When edit shows, edit and back sit side by side at x -170 and 170; otherwise back is
		// centred at x 0.
		if (EditProfile.activeInHierarchy)
		{

			EditProfile.GetComponent<RectTransform>().anchoredPosition = new Vector2(-170, -493f);
			BackBtn.GetComponent<RectTransform>().anchoredPosition = new Vector2(170, -493f);
			BackBtn.SetActive(true);
		}
		else
		{
			BackBtn.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -493f);
		}
		
		Loading.Inst.ShowLodingIndicator();
	}
	#endregion

	#region Received From Server

	internal void ReceivedProfileInfoFromServer(JSONObject obj) {

		Loading.Inst.HideLodingIndicator();
		JSONObject Data=obj.GetField("data");

		// An empty rUserID means the player's own profile, so the picture comes from the local
		// user info instead of from the reply.
		if (string.IsNullOrEmpty(rUserID)) {

			loader.LoadIMG(GS.Inst.userInfo.PicUrl, false);
		}
		else {
			
			loader.LoadIMG(Data.GetField("pp").ToString().Trim(BasicStuff.trim_char_arry), false);

		}

		Name.text = Data.GetField("un").ToString().Trim(BasicStuff.trim_char_arry);
		Totalmatches.text = Data.GetField("nmp").ToString().Trim(BasicStuff.trim_char_arry);
		MatchWon.text = Data.GetField("win").ToString().Trim(BasicStuff.trim_char_arry);
		SetsPlayed.text = Data.GetField("tsp").ToString().Trim(BasicStuff.trim_char_arry);
		SetsWon.text = Data.GetField("winset").ToString().Trim(BasicStuff.trim_char_arry);
		DoubleFault.text =Data.GetField("df").ToString().Trim(BasicStuff.trim_char_arry);
		Net_Approaches.text = Data.GetField("na").ToString().Trim(BasicStuff.trim_char_arry);
		Ace.text = Data.GetField("aces").ToString().Trim(BasicStuff.trim_char_arry);

		// bool.Parse throws unless the trimmed field reads true or false (any case), which would
		// stop the rest of this method.
		AddFrnd.interactable=bool.Parse(Data.GetField("AF").ToString().Trim(BasicStuff.trim_char_arry));
		Message.interactable=bool.Parse(Data.GetField("ME").ToString().Trim(BasicStuff.trim_char_arry));
		Block.interactable=bool.Parse(Data.GetField("BL").ToString().Trim(BasicStuff.trim_char_arry));
		Report.interactable=bool.Parse(Data.GetField("RE").ToString().Trim(BasicStuff.trim_char_arry));

		// The social buttons stay hidden for the player's own profile, including when the given ID
		// equals the local user's ID.
		if (!string.IsNullOrEmpty(rUserID) && !GS.Inst.userInfo.ID.Equals(rUserID)) {
			
			AddFrnd.gameObject.SetActive(true);
			Message.gameObject.SetActive(true); 
			Block.gameObject.SetActive(true);
			Report.gameObject.SetActive(true);
		}
	}
	#endregion

	#region Buttons Action

	public void OnButotnClick(string arg){

		if(!isCanClick)return;

		isCanClick = false;

		SoundManager.Inst.PlaySFX(0);

		switch (arg)
		{
			case "edit":
				OnEditButtonClick();
				break;
			case "back":
				CloseScreen();
				// CloseScreen runs first and the previous window is opened afterwards;
				// NotificationScreen.OpenProfile sets PreviousWindow to "Notification".
				TennisEventManager.OpenScreen(GS.Inst.PreviousWindow);
				break;
			case "msg":
				OnMessageBtnClick(rUserID);
				break;
			case "add":
				OnAddFrndBtnClick();
				break;
			case "block":
				OnBlock();
				break;
			case "report":
				OnReport();
				break;
		}
	}


	void OnEditButtonClick() {

		CloseScreen();

		AvatarScreen.Inst.OpenScreen();
	}

	void OnAddFrndBtnClick() {

		if (AddFrnd.interactable)
		{

			JSONObject SendObj = new JSONObject();
			JSONObject data = new JSONObject();

			SendObj.AddField("en", "BR");

			data.AddField("rUserId", rUserID);

			SendObj.AddField("data", data);

			SocketHandler.Inst.SendData(SendObj);

			AddFrnd.interactable = false;
		}

		isCanClick = true;
	}

	void OnBlock(){
		
		if (Block.interactable)
		{
			OnBlockBtnClick(rUserID);

		}

        // Every action button is disabled after a block, even when Block was already disabled and
        // nothing was sent.
        Block.interactable = false;
        AddFrnd.interactable = false;
        Message.interactable = false;
        SendGift.interactable = false;
        Report.interactable = false;
        isCanClick = true;
	}

    /// <summary>
    /// The parameter shadows the field; the caller passes rUserID, and the same ID is given to the
    /// chat as the opponent.
    /// </summary>
    void OnMessageBtnClick(string rUserID) {

		Loading.Inst.ShowLodingIndicator();

		JSONObject SendObj = new JSONObject();
		JSONObject data = new JSONObject();

		SendObj.AddField("en", "MESSAGE");

		data.AddField("rUserId", rUserID);

		SendObj.AddField("data", data);

		SocketHandler.Inst.SendData(SendObj);

		Chat.Inst.OppInfo.ID = rUserID;
		Chat.Inst.OpenChat();
		isCanClick = true;
	}

	void OnBlockBtnClick(string rUserID) {

		JSONObject SendObj = new JSONObject();
		JSONObject data = new JSONObject();

		SendObj.AddField("en", "BRB");

		data.AddField("rUserId", rUserID);

		SendObj.AddField("data", data);

		SocketHandler.Inst.SendData(SendObj);



	}

	void OnReport(){

		// The feedback screen receives rUserID before CloseScreen runs, because CloseScreen
		// empties it.
		FeedBackScreen.Inst.type = "REPORT";
		FeedBackScreen.Inst.SetTitle("REPORT");

		FeedBackScreen.Inst.rUserID = rUserID;

		CloseScreen();

		TennisEventManager.OpenScreen("FeedBack");

	}

	#endregion

	#endregion
}
