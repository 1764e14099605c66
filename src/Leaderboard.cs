/*
 * Runs the leaderboard window, which shows one of four lists chosen by two flags: friends or
 * global, and weekly or all-time. OnSwitchList turns a tab press into a new flag pair. It then
 * highlights the matching tab buttons, brings the matching list controller to the front and sends
 * a request over the socket. isCanSwitchList blocks further presses until the reply's Received
 * handler starts that controller's AddCell coroutine, which unlocks when done. If no reply comes
 * within the UI threshold time, ResetClickControll unlocks instead.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Leaderboard : GenericWindow, IRequestDataToServer
{
    public static Leaderboard Inst;

    /// <summary>
    /// Tab buttons by index: 0 friends, 1 global, 2 weekly, 3 all-time. Each sprite array holds the
    /// normal image at 0 and the selected image at 1.
    /// </summary>
    [SerializeField]
    public List<BtnIcons> Buttons;

    [System.Serializable]
    public class BtnIcons
    {
        public Image Icon;
        public Text Lbl;
        public Sprite[] sprite;
    }

    public Text PositionTxt;

    /// <summary>
    /// isGlobleSelected false means the friends list; isWeekSelected false means all-time.
    /// </summary>
    internal bool isGlobleSelected, isWeekSelected;
    internal Color disableColor, SelColor;
    internal int Rank;

    /// <summary>
    /// Lock against tab presses while a request is in flight.
    /// </summary>
    internal bool isCanSwitchList;

    override protected void Awake()
    {
        Inst = this;
        makeRequest = this;

        disableColor = new Color(0.331f, 0.331f, 0.331f, 255f / 255f);
        // SelColor is (1, 0.8, 0, 1), an amber the list controllers use for the player's own row.
        SelColor = new Color(255f / 255f, 204f / 255f, 0f / 255f, 255f / 255f);

        base.Awake();
    }


    /// <summary>
    /// Sets both flags true and unlocks, so the "frnd" switch below passes its guard. The friends
    /// weekly list then opens: isGlobleSelected turns false and isWeekSelected stays true.
    /// </summary>
    public void RequestDataToServer()
    {
        isWeekSelected = true;
        isGlobleSelected = true;
        isCanSwitchList = true;
        OnSwitchList("frnd");
    }


    public void OnSwitchList(string lb)
    {
        // Presses during the lock are ignored entirely, including the sound.
        if (!isCanSwitchList)
            return;

        SoundManager.Inst.PlaySFX(0);

        // Each case returns early when its choice is already active, so pressing the current tab
        // again sends no request and schedules no reset.
        switch (lb)
        {
            case "frnd":
                if (!isGlobleSelected)
                    return;

                isGlobleSelected = false;
                isCanSwitchList = false;

                // HeighlightButtons changes only the group its id belongs to. The calls inside
                // this branch touch the weekly/all-time pair, and the call after the branch marks
                // the chosen tab. Where two calls hit the same group, the later one wins.
                if (isWeekSelected)
                {
                    RequestLBFrndzWeekDataToServer();
                    HeighlightButtons(2);
                }
                else
                {
                    RequestLBFrndzAlltimeDataToServer();
                    HeighlightButtons(3);
                }

                HeighlightButtons(0);
                break;

            case "glob":
                if (isGlobleSelected)
                    return;

                isGlobleSelected = true;
                isCanSwitchList = false;

                if (isWeekSelected)
                {
                    RequestLBGlobWeekDataToServer();
                    HeighlightButtons(2);
                }
                else
                {
                    RequestLBGlobAlltimeDataToServer();
                    HeighlightButtons(3);
                }

                HeighlightButtons(1);
                break;

            case "week":
                if (isWeekSelected)
                    return;

                isWeekSelected = true;
                isCanSwitchList = false;
                if (isGlobleSelected)
                {
                    RequestLBGlobWeekDataToServer();
                    HeighlightButtons(2);
                }
                else
                {
                    RequestLBFrndzWeekDataToServer();
                    HeighlightButtons(3);
                }
                HeighlightButtons(2);
                break;

            case "alltime":
                if (!isWeekSelected)
                    return;

                isWeekSelected = false;
                isCanSwitchList = false;

                if (isGlobleSelected)
                {
                    RequestLBGlobAlltimeDataToServer();
                    HeighlightButtons(2);
                }
                else
                {
                    RequestLBFrndzAlltimeDataToServer();
                    HeighlightButtons(3);
                }

                HeighlightButtons(3);
                break;
        }

        // Fallback unlock after the threshold in case no reply arrives. Invoke and CancelInvoke
        // find the method by name, so renaming it breaks both without a compile error.
        Invoke("ResetClickControll", GS.Inst.UIClickThresholdTime);
    }

    void ResetClickControll()
    {
        isCanSwitchList = true;
        GS.Inst.isCanTouchUI = true;
        Loading.Inst.HideLodingIndicator();
        // Resets the rank display; this runs only when no reply cancelled the invoke in time.
        PositionTxt.text = "0";
    }

    internal void OpenProfile(string userID)
    {
        SoundManager.Inst.PlaySFX(0);
        // Records this window as the one to return to before the profile screen opens.
        GS.Inst.PreviousWindow = "Leaderboard";
        ProfileScreen.Inst.rUserID = userID;
        ProfileScreen.Inst.OpenScreen();
        TennisEventManager.OpenScreen("None");
    }

    /// <summary>
    /// Ids below 2 select within buttons 0 and 1; ids of 2 or more select within buttons 2 up to
    /// the end of the list. An id outside the group's range leaves every button in that group
    /// unselected.
    /// </summary>
    void HeighlightButtons(int id)
    {
        if (id < 2)
        {
            for (int i = 0; i < 2; i++)
            {
                if (i != id)
                {
                    Buttons[i].Icon.sprite = Buttons[i].sprite[0];
                    Buttons[i].Lbl.color = NormalColor;
                }
                else
                {

                    Buttons[i].Icon.sprite = Buttons[i].sprite[1];
                    Buttons[i].Lbl.color = SelectedColor;
                }
            }
        }
        else
        {
            for (int i = 2; i < Buttons.Count; i++)
            {
                if (i != id)
                {
                    Buttons[i].Icon.sprite = Buttons[i].sprite[0];
                    Buttons[i].Lbl.color = NormalColor;
                }
                else
                {
                    Buttons[i].Icon.sprite = Buttons[i].sprite[1];
                    Buttons[i].Lbl.color = SelectedColor;
                }
            }
        }
    }

    void RequestLBGlobWeekDataToServer()
    {
        // Hides the other three lists, which clears their rows, and shows this one. It then sends
        // {en: GLOBAL, data: {type: WEEKLY}} and shows the loading indicator, which AddCell or
        // ResetClickControll later hides.
        LBFriendAlltimeController.Inst.SetAway();
        LBFriendWeekController.Inst.SetAway();
        LBGlobAlltimeController.Inst.SetAway();
        LBGlobWeekController.Inst.SetInFront();

        JSONObject Body = new JSONObject();
        JSONObject Data = new JSONObject();
        Body.AddField("en", "GLOBAL");

        Data.AddField("type", "WEEKLY");
        Body.AddField("data", Data);

        SocketHandler.Inst.SendData(Body);
        Loading.Inst.ShowLodingIndicator();
    }


    void RequestLBGlobAlltimeDataToServer()
    {
        LBFriendAlltimeController.Inst.SetAway();
        LBFriendWeekController.Inst.SetAway();
        LBGlobWeekController.Inst.SetAway();
        LBGlobAlltimeController.Inst.SetInFront();

        JSONObject Body = new JSONObject();
        JSONObject Data = new JSONObject();
        Body.AddField("en", "GLOBAL");

        Data.AddField("type", "ALLTIME");
        Body.AddField("data", Data);

        SocketHandler.Inst.SendData(Body);
        Loading.Inst.ShowLodingIndicator();
    }

    void RequestLBFrndzWeekDataToServer()
    {
        // This request also calls SetAway on its own list first, destroying leftover rows before
        // SetInFront shows it again.
        LBFriendWeekController.Inst.SetAway();
        LBGlobWeekController.Inst.SetAway();
        LBGlobAlltimeController.Inst.SetAway();
        LBFriendAlltimeController.Inst.SetAway();
        LBFriendWeekController.Inst.SetInFront();

        JSONObject Body = new JSONObject();
        JSONObject Data = new JSONObject();
        Body.AddField("en", "FRIENDS");

        Data.AddField("type", "WEEKLY");
        Body.AddField("data", Data);

        SocketHandler.Inst.SendData(Body);
        Loading.Inst.ShowLodingIndicator();
    }

    void RequestLBFrndzAlltimeDataToServer()
    {
        LBGlobWeekController.Inst.SetAway();
        LBGlobAlltimeController.Inst.SetAway();
        LBFriendWeekController.Inst.SetAway();
        LBFriendAlltimeController.Inst.SetInFront();

        JSONObject Body = new JSONObject();
        JSONObject Data = new JSONObject();
        Body.AddField("en", "FRIENDS");

        Data.AddField("type", "ALLTIME");
        Body.AddField("data", Data);

        SocketHandler.Inst.SendData(Body);
        Loading.Inst.ShowLodingIndicator();
    }

    internal void ReceivedLBGlobWeekDataFromServer(JSONObject data)
    {
        // Cancels the fallback reset so it cannot unlock mid-fill or overwrite the rank text
        // AddCell sets. The coroutine is started on this window, so AddCell then does the
        // unlocking itself.
        CancelInvoke("ResetClickControll");
        StartCoroutine(LBGlobWeekController.Inst.AddCell(data));
    }

    internal void ReceivedLBGlobAlltimeDataFromServer(JSONObject data)
    {
        CancelInvoke("ResetClickControll");
        StartCoroutine(LBGlobAlltimeController.Inst.AddCell(data));
    }

    internal void ReceivedLBFriendzAlltimeDataFromServer(JSONObject data)
    {
        CancelInvoke("ResetClickControll");
        StartCoroutine(LBFriendAlltimeController.Inst.AddCell(data));
    }

    internal void ReceivedLBFriendzWeekDataFromServer(JSONObject data)
    {
        CancelInvoke("ResetClickControll");
        StartCoroutine(LBFriendWeekController.Inst.AddCell(data));
    }
}
