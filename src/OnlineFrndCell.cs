/*
 * Represents one online-friend row. UpdateCellInfo fills it in, a click sends a challenge request
 * over the socket, and the cell destroys itself when the friend list raises its destroy-all event.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnlineFrndCell : MonoBehaviour
{
    [SerializeField]
    Text NumberTxt;
    [SerializeField]
    Text NameTxt;
    [SerializeField]
    private IMGLoader Icon;

    string userID = string.Empty;

    void Awake()
    {
        // Subscribing in Awake and unsubscribing in OnDestroy keeps the shared event from holding
        // destroyed cells.
        OnLineFBFrndz.Inst.OnDestroyAllCells += DestroyCell;
    }
    internal void UpdateCellInfo(string no, string name, string ruserID, string picUrl)
    {
        NumberTxt.text = no;
        NameTxt.text = name;
        userID = ruserID;
        Icon.LoadIMG(picUrl, false);
    }

    public void OnButtonClick()
    {
        Loading.Inst.ShowLodingIndicator();
        GS.Inst.HthChallange.Name = NameTxt.text;
        JSONObject msgObj = new JSONObject();
        msgObj.AddField("en", "FR");
        JSONObject json = new JSONObject();
        json.AddField("rUserId", userID);
        json.AddField("speed", NetworkCheck._Speed);
        json.AddField("type", GS.Inst.curInningInfo.targetSets.ToString());
        json.AddField("coins", GS.Inst.curInningInfo.bet_coin.ToString());
        msgObj.AddField("data", json);

        SocketHandler.Inst.SendData(msgObj);
        // The opponent ID is recorded after sending, using the same user ID sent as rUserId.
        GS.Inst.curInningInfo.OppID = userID;
    }

    void OnDestroy()
    {
        OnLineFBFrndz.Inst.OnDestroyAllCells -= DestroyCell;
    }
    void DestroyCell()
    {
        Destroy(gameObject);
    }
}
