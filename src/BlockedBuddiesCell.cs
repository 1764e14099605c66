/*
 * One row in the blocked-users list. It grows in from zero width, opens the user's profile or
 * sends an unblock request, and removes its own row once that request succeeds.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlockedBuddiesCell : MonoBehaviour,IActionResponse
{
    public IMGLoader loader;
    public Text RowID;
    public Text PlayedTxt;
    public Text WonTxt;
    public Text Name;
    internal string rUserID;
    internal int CellID;
    Transform _trans;

    void Awake() 
    {
        _trans = transform;
        // Tweens the x scale from 0 to 1 over 0.5 s; iTween calls OnScale by name on each update.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.5f, "easetype", iTween.EaseType.easeOutExpo, "onupdate", "OnScale", "onupdatetarget", gameObject));
    }
    void OnScale(float val) { _trans.localScale = new Vector3(val, 1, 1); }

    public void BtnAction(string BtnID)
    {
        SoundManager.Inst.PlaySFX(SOUND.UI_CLICK);
        switch (BtnID)
        {
            case "0":
                OnUnblock();
                break;
            case "Profile":
                Buddies.Inst.OpenProfile(rUserID);
                break;            
        }
    }
    public void OnSuccess(string en)
    {
        BlockedBuddiedController.Inst.RemoveCell(CellID);
        Loading.Inst.HideLodingIndicator();
    }

    /// <summary>
    /// Registers itself as GS.Inst.CellActionHandler before sending UB, and OnSuccess then removes
    /// this row by its CellID.
    /// </summary>
    void OnUnblock()
    {
        Loading.Inst.ShowLodingIndicator();
        GS.Inst.CellActionHandler = this;

        JSONObject makeRequest = new JSONObject();
        JSONObject Data = new JSONObject();

        makeRequest.AddField("en", "UB");
        Data.AddField("rUserId", rUserID);
        makeRequest.AddField("data", Data);
        SocketHandler.Inst.SendData(makeRequest);
    }

}
