/*
 * Runs the buddies window with three lists: Facebook friends, global buddies and blocked users.
 * OnSwitchList is the single entry for changing lists. It locks further switching, clears the
 * target list and sends FFL, BL or BOL. The matching Received method passes the reply to that
 * list's AddCell coroutine and cancels the timed unlock; AddCell unlocks when its rows are built.
 * Each list controller's SetInFront calls back into OnSwitchList and HeighLightButton.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class Buddies : GenericWindow, IRequestDataToServer
{
    [System.Serializable]
    public class ButtonsInfo
    {
        public Image Icon;
        public Text Lbl;
    }

    public static Buddies Inst;
    public Button FbButton;
    public List<ButtonsInfo> Buttons;
    internal bool iscanSwitchList;
    /// <summary>
    /// Colors in the 0-1 range, built from 0-255 components.
    /// </summary>
    internal Color Online;
    internal Color Offline;
    /// <summary>
    /// Active list: 0 is Facebook friends, 1 is global and 2 is blocked. It starts at 1.
    /// </summary>
    internal int ListIndex;

    protected override void Awake() 
    {
        Inst = this;
        makeRequest = this;
        iscanSwitchList = true;
        Online = new Color(111f / 255f, 178f / 255f, 5f / 255f, 255f / 255f);
        Offline = new Color(200f / 255f, 0f / 255f, 0f / 255f, 255f / 255f);
        base.Awake();
        ListIndex = 1;
    }

    void Start()
    {
        // The Facebook button is shown only for a GUEST session; pressing it logs out through
        // SettingScreen.
        FbButton.gameObject.SetActive(PlayerPrefs.GetString("SSN") == "GUEST");
    }

    #region IRequestDataToServer

    /// <summary>
    /// Reached through makeRequest, set in Awake. It brings the controller for ListIndex to the
    /// front, and that controller switches the list.
    /// </summary>
    public void RequestDataToServer()
    {
        Loading.Inst.ShowLodingIndicator();
        switch(ListIndex)
        {
            case 0:
                FBBuddiesController.Inst.SetInFront();
                break;
            case 1:
                GlobBuddiesController.Inst.SetInFront();
                break;
            case 2:
                BlockedBuddiedController.Inst.SetInFront();
                break;
        }
    }

    public void OnFacebookLoginBtnClick()
    {
        GS.Inst.isCanTouchUI = true;
        SettingScreen.Inst.UserLogout();
    }

    #endregion

    /// <summary>
    /// Ignored while a switch is in progress. The Facebook list is requested only for an FB session
    /// whose permissions include user_friends; otherwise it shows the empty alert and unlocks at
    /// once.
    /// </summary>
    public void OnSwitchList(string list)
    {
        if (!iscanSwitchList)
            return;
        SoundManager.Inst.PlaySFX(SOUND.UI_CLICK);
        Loading.Inst.ShowLodingIndicator();
        iscanSwitchList = false;
        ListIndex = int.Parse(list);
        switch(list)
        {
            case "0":
                FBBuddiesController.Inst.RemoveAll();
               if(PlayerPrefs.GetString("SSN").Equals("FB") && PlayerPrefs.GetString("PER").Contains("user_friends"))
                RequestListDataToServer("FFL");
               else
               {
                   DataAlert.Inst.ShowAlert(true);
                   iscanSwitchList = true;
                   Loading.Inst.HideLodingIndicator();
               }
                break;
            case "1":
                GlobBuddiesController.Inst.RemoveAll();
                RequestListDataToServer("BL");
                break;
            case "2":
                BlockedBuddiedController.Inst.RemoveAll();
                RequestListDataToServer("BOL");
                break;
        }
        // Fallback unlock after GS.Inst.UIClickThresholdTime; each Received method cancels it once
        // a reply arrives.
        Invoke("ResetClickControll", GS.Inst.UIClickThresholdTime);
    }

    void ResetClickControll()
    {
        iscanSwitchList = true;
        GS.Inst.isCanTouchUI = true;
        Loading.Inst.HideLodingIndicator();
    }

    internal void OpenProfile(string userID)
    {
        SoundManager.Inst.PlaySFX(SOUND.UI_CLICK);
        GS.Inst.PreviousWindow = "Buddies";
        ProfileScreen.Inst.rUserID = userID;
        ProfileScreen.Inst.OpenScreen();
        TennisEventManager.OpenScreen("None");
    }

    /// <summary>
    /// Colors button id with SelectedColor and every other button with NormalColor.
    /// </summary>
    public void HeighLightButton(int id)
    {
        for (int i = 0; i < Buttons.Count; i++)
        {
            if (i != id)
            {
                Buttons[i].Icon.color = NormalColor;
                Buttons[i].Lbl.color = NormalColor;
            }
            else
            {
                Buttons[i].Icon.color = SelectedColor;
                Buttons[i].Lbl.color = SelectedColor;
            }
        }
    }

    void RequestListDataToServer(string ev)
    {
        JSONObject makeRequest = new JSONObject();
        JSONObject Data = new JSONObject();
        makeRequest.AddField("en", ev);
        makeRequest.AddField("data", Data);
        SocketHandler.Inst.SendData(makeRequest);
    }

    internal void ReceivedFBBuddiesDataFromServer(JSONObject data)
    {
        StartCoroutine(FBBuddiesController.Inst.AddCell(data));
        CancelInvoke("ResetClickControll");
    }
    internal void ReceivedGlobBuddiesDataFromServer(JSONObject data)
    {
        StartCoroutine(GlobBuddiesController.Inst.AddCell(data));
        CancelInvoke("ResetClickControll");
    }
    internal void ReceivedBlockedBuddiesDataFromServer(JSONObject data)
    {
        StartCoroutine(BlockedBuddiedController.Inst.AddCell(data));
        CancelInvoke("ResetClickControll");
    }
}
