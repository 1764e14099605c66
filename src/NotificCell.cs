/*
 * One row in the notification list. It grows in horizontally when created, and its buttons either
 * send an event about rUserID straight away or ask for confirmation through UIAlert first. The
 * server reply reaches OnSuccess, which removes the row from NotificationListController by CellID.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotificCell : MonoBehaviour, IAlertAction, IActionResponse {
	public IMGLoader loader;
    public Text RowID;
    public Text Name;
    internal string rUserID;
    internal int CellID;

    Transform _trans;

    void Awake() {

        _trans = transform;

        // Tweens a value from 0 to 1 over half a second and feeds it to OnScale, so the row widens
        // from nothing while its height stays full.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1,
                                                "time", .5f,
                                                "easetype", iTween.EaseType.easeOutExpo,
                                                "onupdate", "OnScale",
                                                "onupdatetarget", gameObject));
    }

    void OnScale(float val) {

        _trans.localScale = new Vector3(val, 1, 1);

    }

    public void BtnAction(string BtnID) {

        SoundManager.Inst.PlaySFX(0);

        switch (BtnID) {

            case "0":
                GS.Inst.CellActionHandler = this;
                OnSendEventToServer("BA");

                break;

            case "1":

                // Reject and block only ask for confirmation here; the event is sent from
                // OnConformed once the user accepts.
                UIAlert.Inst.ShowAlert(this, "reject", "Reject",string.Empty);

                break;

            case "2":
                UIAlert.Inst.ShowAlert(this, "block", "Block", Name.text);

                break;

            case "Profile":
                NotificationScreen.Inst.OpenProfile(rUserID);

                break;
        }
    }

    void Reset() {
        Loading.Inst.HideLodingIndicator();
    }

    #region Response From Alert

    public void OnConformed(string typ) {

        GS.Inst.CellActionHandler = this;

        Loading.Inst.ShowLodingIndicator();

        // Any confirmation type other than "reject" sends the block event.
        if (typ.Equals("reject")) {

            OnSendEventToServer("BRJ");

        }
        else {
            OnSendEventToServer("BRB");
        }

    }

    #endregion

    #region Response From Server

    public void OnSuccess(string en) {

        // CellID must still match the row's list position; RemoveCell shifts later rows' IDs after
        // each removal to keep this true.
        NotificationListController.Inst.RemoveCell(CellID);

        Loading.Inst.HideLodingIndicator();

    }
    #endregion

    #region SEND EVENT TO SERVER

    void OnSendEventToServer(string ev) {

        JSONObject SendObj = new JSONObject();
        JSONObject data = new JSONObject();

        SendObj.AddField("en", ev);

        data.AddField("rUserId", rUserID);

        SendObj.AddField("data", data);
        SocketHandler.Inst.SendData(SendObj);
    }
    #endregion
}
