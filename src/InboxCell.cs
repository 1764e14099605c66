/*
 * One inbox row. It widens from zero when created, and its buttons either open a message or
 * profile, or ask for confirmation to delete or block. After a confirmation it registers itself as
 * GS.Inst.CellActionHandler and shows loading, and OnSuccess then removes its own row by CellID.
 */
using UnityEngine;
using UnityEngine.UI;

public class InboxCell : MonoBehaviour, IAlertAction, IActionResponse{
	public IMGLoader loader;
	public Text RowID;
	public Text Name;
	public Image BG;
	
	internal string rUserID;
	internal int CellID;

	Transform _trans;

	void Awake(){
		_trans = transform;
		iTween.ValueTo(gameObject, iTween.Hash ("from", 0, "to", 1,"time", 0.5f, "easetype",iTween.EaseType.easeOutExpo,"onupdate","OnScale","onupdatetarget",gameObject));
	}
	
	void OnScale(float val){
		_trans.localScale = new Vector3(val, 1, 1);
	}
	
	//============================= UI Button Calling Functions =============================//
	
	public void BtnAction(string BtnID) {
		SoundManager.Inst.PlaySFX(0);
		switch (BtnID) {
			case "0":
			Inbox.Inst.OnMessageBtnClick(rUserID);
			// InboxListController enables this background when the entry's flag is "0"; pressing
			// message turns it off.
			if(BG.enabled) BG.enabled=false;
			break;
			
			case "1":
			UIAlert.Inst.ShowAlert(this, "delete", "Delete", string.Empty);
			break;
			
			case "2":
			UIAlert.Inst.ShowAlert(this, "block", "Block", Name.text);
			break;
			
			case "Profile":
			Inbox.Inst.OpenProfile(rUserID);
			break;
		}
	}
	
	private void Reset() {
		Loading.Inst.HideLodingIndicator();
	}
	
	//============================= Unity UI Communication =============================//
	
	public void OnConformed(string typ) {
		GS.Inst.CellActionHandler = this;
		Loading.Inst.ShowLodingIndicator();

		// Any type other than "delete" is handled as a block.
		if (typ.Equals("delete"))
			OnSendEventToServer("ID");
		else
			Inbox.Inst.OnBlockBtnClick(rUserID);
	}
	
	public void OnSuccess(string en) {
		// CellID stays correct only because RemoveCell renumbers the later rows after each
		// removal.
		InboxListController.Inst.RemoveCell(CellID);
		Loading.Inst.HideLodingIndicator();
	}

	private void OnSendEventToServer(string ev) {
		JSONObject jdata = new JSONObject();
		JSONObject Uid=new JSONObject();
		jdata.AddField("en", ev);
		Uid.AddField ("rUserId", rUserID);
		jdata.AddField("data", Uid);
		SocketHandler.Inst.SendData(jdata);
	}
}
