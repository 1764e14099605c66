/*
 * Represents one row of the friends list. The row grows in horizontally when created, and its
 * buttons call actions on Buddies. A block goes through a UIAlert confirmation. OnConformed then
 * makes this cell GS.Inst.CellActionHandler and sends the block request, and OnSuccess removes the
 * row from FBBuddiesController by CellID. Play sends an FPR challenge to this friend.
 */
using UnityEngine;
using UnityEngine.UI;

public class FBBuddiesCell : MonoBehaviour,IAlertAction,IActionResponse {

    public IMGLoader loader;
    public Text RowID;
    public Text PlayedTxt;
    public Text WonTxt;
    public Text Name;
    public Image StatusIcon;
    public Button PlayBtn;

    internal string rUserID;
    internal int CellID;
    Transform _trans;

    void Awake()
    {
        _trans = transform;
        // Tweens the x scale from 0 to 1 over 0.5 s through OnScale, while y and z stay at 1.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1,
           "time", 0.5f, "easetype", iTween.EaseType.easeOutExpo, "onupdate", "OnScale",
           "onupdatetarget", gameObject));
    }

    void OnScale(float val)
    {
        _trans.localScale = new Vector3(val, 1, 1);
    }


    public void BtnAction(string BtnID)
    {
        SoundManager.Inst.PlaySFX(0);
        switch (BtnID)
        {
            case "0":
                OnPlayNow();
                break;

            case "1":
                Buddies.Inst.OnMessageBtnClick(rUserID);
                break;

            case "2":
                // Passes this cell as the IAlertAction, so a confirmed alert calls OnConformed.
                UIAlert.Inst.ShowAlert(this, "block", "Block", Name.text);
                break;
            case "Profile":
                Buddies.Inst.OpenProfile(rUserID);
                break;
        }
    }

    public void OnConformed(string typ)
    {
        GS.Inst.CellActionHandler = this;
        Loading.Inst.ShowLodingIndicator();
        Buddies.Inst.OnBlockBtnClick(rUserID);
    }

    public void OnSuccess(string en)
    {
        // CellID must equal this row's index in the controller's list; RemoveCell shifts the IDs
        // of later rows down to keep that true.
        FBBuddiesController.Inst.RemoveCell(CellID);
        Loading.Inst.HideLodingIndicator();
    }

    #region _Buddies_Action_Handler_


    void OnPlayNow()
    {
        Loading.Inst.ShowLodingIndicator();
        GS.Inst.HthChallange.Name = Name.text;
        // This is called before the request is built, and the request reads type and coins from
        // GS.Inst.curInningInfo rather than from these arguments.
        GS.Inst.StartNewMatch(GameMode.Online, 1, 100);
        JSONObject request = new JSONObject();
        JSONObject data = new JSONObject();
        request.AddField("en", "FPR");
        data.AddField("rUserId", rUserID);

        data.AddField("type", GS.Inst.curInningInfo.targetSets.ToString());
        data.AddField("coins", GS.Inst.curInningInfo.bet_coin.ToString());
      data.AddField("speed", NetworkCheck._Speed);
        request.AddField("data", data);
        SocketHandler.Inst.SendData(request);
    }


    #endregion
}
