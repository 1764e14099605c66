/*
 * Runs the chat panel for messages with the admin. OpenChat scales the panel in, hides the inbox
 * and notification effects, asks the server for the history and shows the loading indicator.
 * ReceivedChatDataFromServer then fills ContentRect with message cells and hides the indicator
 * again. OnSendMsg trims the typed text, wraps it, URL-escapes it and sends it. isCanSend blocks a
 * second send until the input field's value-changed event fires. Inst is set in Awake, so other
 * code can reach the panel only after that.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AdminChat : MonoBehaviour {
  public static AdminChat Inst;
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
  internal event Action OnDestroyAll;
  /// <summary>
  /// Cleared after each send and set again by OnTypeMsg, so an unchanged field cannot be sent
  /// twice.
  /// </summary>
  bool isCanSend = true;

  #region Unity Funcs
  void Awake() {
    Inst = this;
    _rectTrans = GetComponent<RectTransform>();
    OppInfo = new UserDataStruct();
  }

  public void OnEnable() {
    MsgField.onValueChanged.AddListener((string a) => {
      OnTypeMsg();
    });
  }

  /// <summary>
  /// RemoveAllListeners drops every listener on the field, not only the one added in OnEnable.
  /// </summary>
  public void OnDisable() {
    MsgField.onValueChanged.RemoveAllListeners();
  }
  #endregion

  void OnTypeMsg() {
    isCanSend = true;
  }

  internal void OpenChat() {
    InboxEffect.SetActive(false);
    NotificEffect.SetActive(false);
    MsgField.text = string.Empty;
    GS.Inst.ScaleObj(_rectTrans, Vector3.one);
    JSONObject MsgObj = new JSONObject();
    // Asks for the chat history with an empty data object; the reply is expected to come back
    // through ReceivedChatDataFromServer.
    MsgObj.AddField("en", "MESSAGE_ADMIN");
    JSONObject data = new JSONObject();
    MsgObj.AddField("data", data);

    SocketHandler.Inst.SendData(MsgObj);
    Loading.Inst.ShowLodingIndicator();
  }

  internal void CloseChat() {
    InboxEffect.SetActive(true);
    NotificEffect.SetActive(true);
    GS.Inst.ScaleObj(_rectTrans, Vector3.zero);
  }

  /// <summary>
  /// Copies "data" into a reversed array and appends a cell for each entry in that order, so the
  /// last entry the server sent ends up at the top.
  /// </summary>
  internal void ReceivedChatDataFromServer(JSONObject data) {
    JSONObject DataObj = data.GetField("data");
    JSONObject ReverseArr = new JSONObject(JSONObject.Type.ARRAY);
    for (int i = DataObj.Count - 1; i >= 0; i--) {
      ReverseArr.Add(DataObj[i]);
    }
    for (int i = 0; i < ReverseArr.Count; i++) {
      ChatMsgCell msgcell;
      string ToID = ReverseArr[i].GetField("to").ToString().Trim(BasicStuff.trim_char_arry);      
      // An entry whose "to" is not the local user's ID gets the user's own cell; one addressed to
      // the user gets the opponent's cell.
      if (!ToID.Equals(GS.Inst.userInfo.ID))
        msgcell = Instantiate(MsgCellUser);
      else
        msgcell = Instantiate(MsgCellOpp);

      msgcell.MsgTxt.text = UnescapeMsg(ReverseArr[i].GetField("msg").ToString().Trim(BasicStuff.trim_char_arry));
      msgcell.transform.SetParent(ContentRect, false);
    }
    // A normalized position of 0 scrolls to the bottom of the list.
    _myScrollRect.verticalNormalizedPosition = 0;
    Loading.Inst.HideLodingIndicator();
  }

  internal void AddNewUserCell(string msg) {
    _myScrollRect.verticalNormalizedPosition = 0;
    ChatMsgCell Msg = Instantiate(MsgCellUser);
    Msg.MsgTxt.text = UnescapeMsg(msg);
    Msg.transform.SetParent(ContentRect, false);
    _myScrollRect.verticalNormalizedPosition = 0;
  }

  internal void AddNewOppCell(string msg) {
    ChatMsgCell Msg = Instantiate(MsgCellOpp);
    Msg.MsgTxt.text = UnescapeMsg(msg);
    Msg.transform.SetParent(ContentRect, false);
    _myScrollRect.verticalNormalizedPosition = 0;
  }

  string UnescapeMsg(string msg) {
    return WWW.UnEscapeURL(msg);
  }

  #region ButtonEvents
  public void OnBack() {
    SoundManager.Inst.PlaySFX(0);
    if (OnDestroyAll != null)
      OnDestroyAll();
    CloseChat();
  }

  public void OnSendMsg() {
    SoundManager.Inst.PlaySFX(0);
    MsgField.text = MsgField.text.TrimStart(' ', '\n');
    MsgField.text = MsgField.text.TrimEnd(' ', '\n');
    string msg = MsgField.text;
    // The line count uses integer division, and each break goes into the growing string. For 80
    // characters, 80/35 = 2, so breaks go in at index 34 and then at 68.
    for (int i = 0; i < Math.Abs(MsgField.text.Length / 35); i++) {    //35 count for each line
      msg = msg.Insert((i + 1) * 34, Environment.NewLine);          //34 index pos of "\n" in String
    }
    // Escaped so breaks and symbols survive the socket payload. UnescapeMsg reverses this on
    // display.
    msg = WWW.EscapeURL(msg);
    // Empty or whitespace-only input sends nothing, but the field keeps its trimmed text.
    if (MsgField.text.Length > 0) {
      if (!isCanSend) { return; }
      isCanSend = false;
      JSONObject MsgObj = new JSONObject();
      JSONObject data = new JSONObject();
      MsgObj.AddField("en", "SM_ADMIN");
      data.AddField("msg", msg);
      MsgObj.AddField("data", data);
      SocketHandler.Inst.SendChatData(MsgObj);
      MsgField.text = string.Empty;
    }
  }
  #endregion
  internal struct UserDataStruct {
    public string ID;
    public string Name;
    public string PicUrl;
  }
}
