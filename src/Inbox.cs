/*
 * Requests the inbox from the server and passes the reply to InboxListController.
 * RequestDataToServer clears the list, sends an INBOX event with an empty data object, and
 * schedules ResetClickControll as a fallback that re-enables touch. ReceivedInboxDataFromServer
 * cancels that fallback and starts the row-building coroutine on this object.
 */
using UnityEngine;
using UnityEngine.UI;

public class Inbox : GenericWindow, IRequestDataToServer {
	public static Inbox Inst;
	protected override void Awake(){
		Inst = this;
		// Assigned before base.Awake, so it is already set while the base class wakes.
		makeRequest = this;
		base.Awake ();
	}

	public void RequestDataToServer() {
		Loading.Inst.ShowLodingIndicator();
		InboxListController.Inst.RemoveAll();
		RequestInboxDataToServer();
		Invoke("ResetClickControll", GS.Inst.UIClickThresholdTime);
	}

	void ResetClickControll(){
		GS.Inst.isCanTouchUI=true;
		Loading.Inst.HideLodingIndicator();
	}

	//============================= Functions =============================//
	
	private void RequestInboxDataToServer() {
		JSONObject jdata = new JSONObject();
		JSONObject Uid=new JSONObject();
		jdata.AddField("en", "INBOX");
		jdata.AddField("data", Uid);
		SocketHandler.Inst.SendData(jdata);
	}
	
	//============================= Unity UI Communication =============================//
	
	internal void OpenProfile(string userID) { // Called by ->  "InboxCell.cs"
		SoundManager.Inst.PlaySFX(0);
		GS.Inst.PreviousWindow = "Inbox";
		
		ProfileScreen.Inst.rUserID = userID;
		ProfileScreen.Inst.OpenScreen();
		TennisEventManager.OpenScreen("None");
	}
	
	//============================= Server Data communication =============================//
	
	internal void ReceivedInboxDataFromServer(JSONObject data) {
		// Without this cancel, the fallback could still fire while rows load, which would hide the
		// loading indicator and free touch early.
		CancelInvoke("ResetClickControll");
        StartCoroutine(InboxListController.Inst.AddCell(data));
	}
}
