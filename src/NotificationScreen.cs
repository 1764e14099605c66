/*
 * Notification window. A request clears the list, sends the NL event and schedules
 * ResetClickControll as a fallback. When the reply arrives, the fallback is cancelled and the list
 * is filled by a coroutine run on this screen. OpenProfile hands a user ID to ProfileScreen and
 * records this window for its back button.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotificationScreen : GenericWindow, IRequestDataToServer
{

	public static NotificationScreen Inst;

	protected override void Awake()
	{
		Inst = this;		
		makeRequest = this;
		base.Awake();
	}

	public void RequestDataToServer()
	{		

		Loading.Inst.ShowLodingIndicator();

		NotificationListController.Inst.RemoveAll();

		RequestNotificationDataToServer();

		// If no reply arrives within GS.Inst.UIClickThresholdTime, touch is re-enabled and the
		// loader hidden anyway.
		Invoke("ResetClickControll", GS.Inst.UIClickThresholdTime);
	}

	void ResetClickControll(){

		GS.Inst.isCanTouchUI = true;
		Loading.Inst.HideLodingIndicator();

	}

    #region Send Request to Server

    void RequestNotificationDataToServer() {

		JSONObject SendObj = new JSONObject();
		JSONObject data = new JSONObject();

		SendObj.AddField("en", "NL");
		SendObj.AddField("data", data);

		SocketHandler.Inst.SendData(SendObj);
	}
    #endregion

    #region Receive Data From Server

    internal void OpenProfile(string userID)
    {

 SoundManager.Inst.PlaySFX(0);
 GS.Inst.PreviousWindow = "Notification";
        ProfileScreen.Inst.rUserID = userID;
        ProfileScreen.Inst.OpenScreen();
        TennisEventManager.OpenScreen("None");
    }

    internal void ReceivedNotificationDataFromServer(JSONObject data) {

        CancelInvoke("ResetClickControll");

        StartCoroutine(NotificationListController.Inst.AddCell(data));

    }

	#endregion

}
