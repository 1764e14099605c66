/*
 * Fills a two-column list with the online Facebook friends sent by the server. It also sends
 * friend play requests and shows a message when no friends are online. Each new list first clears
 * the old cells through the OnDestroyAllCells event, which the cells are expected to subscribe to.
 * The list then waits a second before building the new cells. Cell scripts receive position, name,
 * id and picture URL. Other scripts reach this through the static Inst.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

public class OnLineFBFrndz : MonoBehaviour {

    public static OnLineFBFrndz Inst;

    public Transform OFLAlert;
    public Text AlertMsg;

    #region Seriaziable variables
    [SerializeField]
    RectTransform ScrollContent;

    [SerializeField]
    RectTransform LeftColumn;

    [SerializeField]
    RectTransform RightColumn;

    [SerializeField]
    GameObject FrndCellPrefb;
    #endregion

    /// <summary>
    /// Raised by RemovePreviousCells so that existing cells can remove themselves.
    /// </summary>
    internal event Action OnDestroyAllCells;

    /// <summary>
    /// Set true in Awake and again once each list update completes.
    /// </summary>
    internal bool isCanLoadData;

    int MaxCell = 20;
    int CurCellCount;

    void Awake () {
        Inst = this;
        isCanLoadData = true;
    }

    internal IEnumerator SetOnlineFrndList(JSONObject obj)
    {
        // Expects the payload at data.list; the loop reads only Count and indexing.
        JSONObject data = obj.GetField("data").GetField("list");
        JSONObject frndList = new JSONObject(JSONObject.Type.ARRAY);

        for (int i = 0; i < data.Count; i++)
        {
            frndList.Add(data[i]);
        }

        if(frndList.Count > 0)
        {
			FBLiveShowAlert(string.Empty);
			
            RemovePreviousCells();

            // Scaled time, so while time scale is zero this wait does not end.
            yield return new WaitForSeconds(1);
			
			for (int i = 0; i < frndList.Count; i++)
			{
				if(i > MaxCell)
				{
					break;
				}

                CurCellCount++;

                GameObject cell = Instantiate(FrndCellPrefb);
                RectTransform rect_cell = cell.GetComponent<RectTransform>();
                OnlineFrndCell script_onlinecell = cell.GetComponent<OnlineFrndCell>();

                // Even indexes go left and odd ones right, and only even indexes add 100 to the
                // content height, one row per pair. With 5 friends, indexes 0, 2 and 4 add 300.
                if (i % 2 == 0)//Even at left
                {
                    rect_cell.SetParent(LeftColumn, false);
                    Vector2 size = ScrollContent.sizeDelta;
                    size.y = size.y + 100;
                    ScrollContent.sizeDelta = size;
                }
                else//Odd at Right
                {
                    rect_cell.SetParent(RightColumn, false);
                }

                // Positions are 1-based: the first friend shows as "1".
                string UserPos = (i + 1).ToString();
                string UserName = frndList[i].GetField("un").ToString().Trim(BasicStuff.trim_char_arry);
                string UserId = frndList[i].GetField("id").ToString().Trim(BasicStuff.trim_char_arry);
                string DP_Url = frndList[i].GetField("pp").ToString().Trim(BasicStuff.trim_char_arry);

                script_onlinecell.UpdateCellInfo(UserPos, UserName, UserId, DP_Url);
            }
            TossSelectionPool.Inst.HideFooter(true);
			isCanLoadData = true;
        }
        else
        {
            RemovePreviousCells();
            FBLiveShowAlert("None of your Facebook friends or buddies online. \nBut no worries, you can play with random global player. Choose <color=white><b>GLOBAL</b></color> option above.");
            isCanLoadData = true;
        }
    }

    /// <summary>
    /// The height returns to 100 only when a subscriber exists; with no cells subscribed the height
    /// is left as it is.
    /// </summary>
    internal void RemovePreviousCells()
    {
        if (OnDestroyAllCells != null)
        {
            OnDestroyAllCells();
            Vector2 size = ScrollContent.sizeDelta;
            size.y = 100;
            ScrollContent.sizeDelta = size;
        }
    }

    /// <summary>
    /// Builds an "FPR" event from the current inning's opponent id, set count, bet coins and
    /// measured network speed. The waiting view then stays up until other code hides it.
    /// </summary>
    internal void OnReceiveFriendRequestResponse()
    {
        JSONObject SendObj = new JSONObject();
        SendObj.AddField("en", "FPR");
        JSONObject dt = new JSONObject();
        dt.AddField("rUserId", GS.Inst.curInningInfo.OppID);
        dt.AddField("type", GS.Inst.curInningInfo.targetSets.ToString());
        dt.AddField("coins", GS.Inst.curInningInfo.bet_coin.ToString());
        dt.AddField("speed", NetworkCheck._Speed);
        SendObj.AddField("data", dt);
        SocketHandler.Inst.SendData(SendObj);
        TossSelectionPool.Inst.ShowWaitingProcess(true);
    }

	/// <summary>
	/// An empty or null message hides the alert and clears its text; any other message shows it.
	/// </summary>
	internal void FBLiveShowAlert(string msg){
		if (!string.IsNullOrEmpty (msg)) {
			OFLAlert.localScale = Vector3.one;
			AlertMsg.text = msg;
		} else {
			OFLAlert.localScale = Vector3.zero;
			AlertMsg.text = string.Empty;
		}
	}
	
}
