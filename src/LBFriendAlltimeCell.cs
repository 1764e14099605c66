/*
 * A friends all-time leaderboard row. It widens from zero to full width over half a second when
 * created, and its message and profile buttons pass the row's user ID to Leaderboard.Inst.
 */
using UnityEngine;
using UnityEngine.UI;

public class LBFriendAlltimeCell : MonoBehaviour {
	public IMGLoader loader;
	public Text Name;
	public Text RowID;
	public Text Gameplayed;
	public Text Gamewon;
	public Button MsgBtn;
	private Transform _trans;
	
	internal string rUserID;
	internal int CellID;
	internal bool isCanMessage;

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
			// Button IDs other than "0" and "Profile" only play the click sound.
			case "0":
			Leaderboard.Inst.OnMessageBtnClick(rUserID);
			break;
			
			case "Profile":
			Leaderboard.Inst.OpenProfile(rUserID);
			break;
		}
	}
}
