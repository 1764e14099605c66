/*
 * Runs the one-to-one chat window. ReceivedChatDataFromServer stores the opponent, loads their
 * picture and builds one message cell per stored message. OnSendMsg cleans and wraps the typed
 * text, URL-escapes it and sends it as SM. The new cells arrive through AddNewUserCell and
 * AddNewOppCell. OnBack raises OnDestroyAll so the existing cells remove themselves, then
 * CloseChat resets the opponent data.
 */
using UnityEngine;
using UnityEngine.UI;

public class Chat : MonoBehaviour
{
    public static Chat Inst;
    public ChatMsgCell MsgCellOpp;
    public ChatMsgCell MsgCellUser;
    public IMGLoader loader;
    public GameObject InboxEffect;
    public GameObject NotificEffect;
    public ScrollRect _myScrollRect;
    public Text OppNameTxt;
    public InputField MsgField;
    public RectTransform ContentRect;
    private RectTransform _rectTrans;
    internal UserDataStruct OppInfo;
    /// <summary>
    /// Set false by a send and true by any change to the message field, so an unchanged field
    /// cannot be sent twice.
    /// </summary>
    private bool isCanSend = true;
    void Awake()
    {
        Inst = this;
        _rectTrans = GetComponent<RectTransform>();
        OppInfo = new UserDataStruct();
    }

    public void OnEnable()
    {
        // Adds a listener on every enable; OnDisable removes it.
        MsgField.onValueChanged.AddListener(delegate
        {
            OnTypeMsg();
        });
    }

    public void OnDisable()
    {
        MsgField.onValueChanged.RemoveAllListeners();
    }

    private void OnTypeMsg()
    {
        isCanSend = true;
    }

    #region Window

    internal void OpenChat()
    {
        // The inbox and notification effects stay hidden while the window is open; CloseChat shows
        // them again.
        InboxEffect.SetActive(false);
        NotificEffect.SetActive(false);
        MsgField.text = string.Empty;
        GS.Inst.ScaleObj(_rectTrans, Vector3.one);
    }
    internal void CloseChat()
    {
        InboxEffect.SetActive(true);
        NotificEffect.SetActive(true);

        // Clears the opponent and restores the default picture so the next chat starts without the
        // previous opponent's data.
        OppInfo.ID = string.Empty;
        OppInfo.Name = string.Empty;
        OppInfo.PicUrl = string.Empty;
        loader.LoadIMG(Constant.DefaultImage);
        GS.Inst.ScaleObj(_rectTrans, Vector3.zero);
    }

    #endregion

    #region Message Handling
    internal void ReceivedChatDataFromServer(JSONObject data)
    {
        OppInfo.ID = data.GetField("oppdata").GetField("_id").ToString().Trim(BasicStuff.trim_char_arry);
        OppInfo.Name = data.GetField("oppdata").GetField("un").ToString().Trim(BasicStuff.trim_char_arry);
        OppInfo.PicUrl = data.GetField("oppdata").GetField("pp").ToString().Trim(BasicStuff.trim_char_arry);
        OppNameTxt.text = OppInfo.Name;
        loader.LoadIMG(OppInfo.PicUrl, false);

        JSONObject Data = data.GetField("data");
        JSONObject dataAry = new JSONObject(JSONObject.Type.ARRAY);
        // Walks the messages from last to first, so cells are added in the reverse of the server
        // order.
        for (int i = Data.Count - 1; i >= 0; i--)
            dataAry.Add(Data[i]);

        for (int i = 0; i < dataAry.Count; i++)
        {
            ChatMsgCell cell;
            string toID = dataAry[i].GetField("to").ToString().Trim(BasicStuff.trim_char_arry);
            // A message addressed to the opponent was sent by the user and gets the user cell; all
            // others get the opponent cell.
            if (toID.Equals(OppInfo.ID))
            {
                cell = Instantiate(MsgCellUser);
            }
            else
            {
                cell = Instantiate(MsgCellOpp);
            }
            cell.MsgTxt.text = UnescapeMsg(dataAry[i].GetField("msg").ToString().Trim(BasicStuff.trim_char_arry));
            cell.transform.SetParent(ContentRect, false);
        }
        // 0 scrolls to the bottom, where the newest cell sits.
        _myScrollRect.verticalNormalizedPosition = 0;
        Loading.Inst.HideLodingIndicator();
    }
    internal void AddNewUserCell(string msg)
    {
        _myScrollRect.verticalNormalizedPosition = 0;
        ChatMsgCell cell = Instantiate(MsgCellUser);
        cell.MsgTxt.text = UnescapeMsg(msg);
        cell.transform.SetParent(ContentRect, false);
        _myScrollRect.verticalNormalizedPosition = 0;
    }
    internal void AddNewOppCell(string msg)
    {
        ChatMsgCell cell = Instantiate(MsgCellOpp);
        cell.MsgTxt.text = UnescapeMsg(msg);
        cell.transform.SetParent(ContentRect, false);
        _myScrollRect.verticalNormalizedPosition = 0;
    }
    string UnescapeMsg(string msg)
    {
        // Reverses the URL escaping applied in OnSendMsg before the text is shown.
        return WWW.UnEscapeURL(msg);
    }

    internal event System.Action OnDestroyAll;

    #endregion

    #region ButtonCallBacks

    public void OnBack()
    {
        SoundManager.Inst.PlaySFX(SOUND.UI_CLICK);
        // Lets every ChatMsgCell destroy itself before the window closes.
        if (OnDestroyAll != null)
            OnDestroyAll();
        CloseChat();
    }

    public void OnSendMsg()
    {
        SoundManager.Inst.PlaySFX(SOUND.UI_CLICK);
        // Trims the field itself, so the length check below tests the trimmed text.
        MsgField.text = MsgField.text.TrimStart(' ','\n');
        MsgField.text = MsgField.text.TrimEnd(' ','\n');
        string msg = MsgField.text;
        // Inserts Length / 35 line breaks at multiples of 34 in the growing string; for 70
        // characters, breaks go at 34 and then 68.
        for (int i = 0; i < System.Math.Abs(MsgField.text.Length / 35); i++)
            msg = msg.Insert((i + 1) * 34, System.Environment.NewLine);
        msg = WWW.EscapeURL(msg);

        // Empty text after trimming sends nothing.
        if (MsgField.text.Length > 0)
        {
            if (!isCanSend)
                return;            
            isCanSend = false;
            JSONObject makeRequest = new JSONObject();
            JSONObject Data = new JSONObject();
            makeRequest.AddField("en", "SM");
            Data.AddField("rUserId", OppInfo.ID);
            Data.AddField("msg", msg);
            makeRequest.AddField("data", Data);
            SocketHandler.Inst.SendChatData(makeRequest);
            MsgField.text = string.Empty;
        }
    }

    #endregion

    internal struct UserDataStruct
    {
        public string ID;
        public string Name;
        public string PicUrl;
    }

}
