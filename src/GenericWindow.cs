using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// This is the Parent of all the UI Window which is to be opened for the user
/// Includes some basic methods that could be common
/// </summary>
public class GenericWindow : MonoBehaviour {

    protected EventSystem eventSystem
    {
        get
        {
            // Searched by name on every access, so it needs an object named "EventSystem".
            return GameObject.Find("EventSystem").GetComponent<EventSystem>();
        }
    }

    /// <summary>
    /// Ref for this object RectTransform
    /// </summary>
    protected RectTransform _rectTrans;
    /// <summary>
    /// Subclasses that set this get their data requested each time the window opens.
    /// </summary>
    protected IRequestDataToServer makeRequest;

    protected Color SelectedColor, NormalColor;

    protected virtual void OnEnable()
    {
        TennisEventManager.OnOpenUIScreen += OnOpenScreen;
    }

    protected virtual void OnDisable()
    {
        TennisEventManager.OnOpenUIScreen -= OnOpenScreen;
    }


    /// <summary>
    /// Based on the string agrv is assigned to type of the UI screen,
    /// Activation and deactivation of object are done in this meathod
    /// </summary>
    /// <param name="str"></param>
    private void OnOpenScreen(string str)
    {
        if (name.Equals(str))
        {
            if(DataAlert.Inst!=null)
            {
                // Clears an empty-list alert left over from another window.
                DataAlert.Inst.ShowAlert(false);
            }

            GS.Inst.ScaleObj(_rectTrans, Vector3.one);
            if (makeRequest != null)
            {
                makeRequest.RequestDataToServer();
            }
        }
        else
        {
            GS.Inst.ScaleObj(_rectTrans, Vector3.zero);
            // Every window not being opened is closed, and its list cells are destroyed so they
            // are rebuilt on the next open.
            RemoveUnUsedCells();
        }
    }

    void RemoveUnUsedCells()
    {
        switch (name)
        {
            case "Buddies":
                FBBuddiesController.Inst.RemoveAll();
                GlobBuddiesController.Inst.RemoveAll();
                BlockedBuddiedController.Inst.RemoveAll();
                break;
            case "Leaderboard":
                LBGlobWeekController.Inst.RemoveAll();
                LBGlobAlltimeController.Inst.RemoveAll();
                LBFriendWeekController.Inst.RemoveAll();
                LBFriendAlltimeController.Inst.RemoveAll();
                break;
            case "Inbox":
                InboxListController.Inst.RemoveAll();
                break;
            case "Notification":
                NotificationListController.Inst.RemoveAll();
                break;
        }
    }

    protected virtual void Awake()
    {
        _rectTrans = GetComponent<RectTransform>();
        NormalColor = new Color(1, 1, 1, 0.7f);
        SelectedColor = new Color(1, 0.8f, 0, 1);
    }



    internal void OnMessageBtnClick(string rUserID)
    {
        Loading.Inst.ShowLodingIndicator();
        JSONObject msgObj = new JSONObject();
        JSONObject data = new JSONObject();
        msgObj.AddField("en", "MESSAGE");
        data.AddField("rUserId", rUserID);

        msgObj.AddField("data", data);
        SocketHandler.Inst.SendData(msgObj);
        // The chat opens straight away without waiting for the server's reply.
        Chat.Inst.OppInfo.ID = rUserID;
        Chat.Inst.OpenChat();
    }


    internal void OnBlockBtnClick(string rUserID)
    {
        JSONObject msgObj = new JSONObject();
        JSONObject data = new JSONObject();
        msgObj.AddField("en", "BRB");
        data.AddField("rUserId", rUserID);

        msgObj.AddField("data", data);
        SocketHandler.Inst.SendData(msgObj);
    }
}
