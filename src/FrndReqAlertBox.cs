/*
 * Shows an incoming match challenge as a bar that slides down from the top, and sends the player's
 * answer. ShowAlert copies the challenger's id, set count and bet from the payload into
 * GS.Inst.HthChallange, fills the bar and slides it to y -100. The first button press sends either
 * an AFPR accept, which starts the match and opens toss selection, or a CFPR decline. isCanClick
 * blocks further presses until the next ShowAlert. HideAlert slides the bar back to y 150, but
 * only while it is showing.
 */
using UnityEngine;
using UnityEngine.UI;

/*
 * This file contains only the math for alert box for
 * challage receiving
 */
public class FrndReqAlertBox : MonoBehaviour
{

    public static FrndReqAlertBox Inst;

    [SerializeField]
    private IMGLoader loader;
    [SerializeField]
    private Text Name;
    [SerializeField]
    private Text Message;

    [SerializeField]
    private Text CoinValue;
    private RectTransform _trans;

    /// <summary>
    /// Reset to true by ShowAlert and cleared by the first button press, so each challenge is
    /// answered once.
    /// </summary>
    private bool isCanClick = true;
    void Awake()
    {
        Inst = this;
        _trans = GetComponent<RectTransform>();
    }
    /// <summary>
    /// Displays the Challage alert as top alert bar
    /// </summary>
    /// <param name="data"></param>
    internal void ShowAlert(JSONObject data)
    {
        isCanClick = true;
        JSONObject comp = data.GetField("comp");
        string pp = comp.GetField("pp").ToString().Trim(BasicStuff.trim_char_arry);

        GS.Inst.HthChallange.ID = comp.GetField("_id").ToString().Trim(BasicStuff.trim_char_arry);
        GS.Inst.HthChallange.Set = data.GetField("type").ToString().Trim(BasicStuff.trim_char_arry);
        GS.Inst.HthChallange.bet_coin = data.GetField("coins").ToString().Trim(BasicStuff.trim_char_arry);

        loader.LoadIMG(pp);
        Name.text = comp.GetField("un").ToString().Trim(BasicStuff.trim_char_arry);
        Message.text = GS.Inst.HthChallange.Set+" Set.";
        CoinValue.text =GS.Inst.HthChallange.bet_coin;

        Move(true);
    }



    internal void HideAlert()
    {
        // A negative y means the bar is showing at rest at -100; a hidden bar sitting at 150 is
        // left alone.
        if( _trans.anchoredPosition.y<0)
        {
            Move(false);
            Name.text = string.Empty;
            Message.text = string.Empty;
            loader.LoadIMG(Constant.DefaultImage);
        }
    }

    private void Move(bool isIN)
    {
        float from, to;

        if (isIN)
        {
            from = 150;
            to = -100;
        }
        else
        {
            from = -100;
            to = 150;
        }
        // iTween calls OnMove with each value between from and to over 0.3 s; only the y position
        // changes.
        iTween.ValueTo(gameObject, iTween.Hash("from", from, "to",
           to, "time", 0.3f, "easetype", iTween.EaseType.easeOutExpo,
           "onupdate", "OnMove", "onupdatetarget", gameObject));
    }

    private void OnMove(float val)
    {
        Vector2 pos = _trans.anchoredPosition;
        pos.y = val;
        _trans.anchoredPosition = pos;
    }


    /// <summary>
    /// Current y of the bar; as in HideAlert, a negative value means it is showing.
    /// </summary>
    public float GetAlertPopupYPos
    {
        get { return _trans.anchoredPosition.y; }
    }


    public void OnButtonCLicke(string arg)
    {
        if (!isCanClick)
            return;
        isCanClick = false;

        SoundManager.Inst.PlaySFX(0);
        if (arg.Equals("Accept"))
        {
            GS.Inst.isTournament = false;
            JSONObject msgObj = new JSONObject();
            JSONObject data = new JSONObject();
            msgObj.AddField("en", "AFPR");
            data.AddField("rUserId", GS.Inst.HthChallange.ID);
            data.AddField("speed", NetworkCheck._Speed);

            data.AddField("type", GS.Inst.HthChallange.Set);
            data.AddField("coins", GS.Inst.HthChallange.bet_coin);
            msgObj.AddField("data", data);
            SocketHandler.Inst.SendData(msgObj);

 
            // Set must parse as an int and bet_coin as a float for the match to start.
            GS.Inst.StartNewMatch(GameMode.Online,int.Parse( GS.Inst.HthChallange.Set), float.Parse(GS.Inst.HthChallange.bet_coin));

            // "1" shows ONE SET, "3" shows THREE SET, and any other value shows FIVE SET.
            MainDashBoard.Inst.TossSelectionDetailTxt.text = "Play Live Match " + ((GS.Inst.HthChallange.Set == "1") ? "ONE SET" : ((GS.Inst.HthChallange.Set == "3") ? "THREE SET" : "FIVE SET"));
            TossSelectionPool.Inst.ShowWaitingProcess(true);
            TennisEventManager.OpenScreen("TossSelection");
            HideAlert();
            Chat.Inst.CloseChat();
        }
        else
        {
            JSONObject msgObj = new JSONObject();
            JSONObject data = new JSONObject();
            msgObj.AddField("en", "CFPR");
            data.AddField("rUserId", GS.Inst.HthChallange.ID);
            data.AddField("type", GS.Inst.HthChallange.Set);
            msgObj.AddField("data", data);
            SocketHandler.Inst.SendData(msgObj);
            // The decline branch leaves the bar in place; only the accept branch calls HideAlert.
            TossSelectionPool.Inst.ShowWaitingProcess(false);
        }
    }
}
