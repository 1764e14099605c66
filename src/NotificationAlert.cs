/*
 * Builds alert popups from server messages. For a play request it instantiates an AlertBox under
 * this panel and copies the challenger's ID, set count and bet into GS.Inst.HthChallangePlaying.
 * It then fills the alert's name, picture, detail and coin texts from the same data.
 */
using UnityEngine;

public class NotificationAlert : MonoBehaviour {

	public static NotificationAlert Inst;
	[SerializeField]private AlertBox AlertPrefb;
	RectTransform _trans;

	#region Awake
	void Awake () {
		Inst = this;
		_trans = GetComponent<RectTransform> ();
	}
	#endregion

	#region GenerateAlert
	/// <summary>
	/// Only AlertType.PlayReq is handled; other types create nothing. Every field is read as JSON
	/// text and trimmed with BasicStuff.trim_char_arry.
	/// </summary>
	internal void GenerateAlert (JSONObject data,AlertType typ) {
		switch (typ) {
		case AlertType.PlayReq:
			AlertBox _alert = Instantiate (AlertPrefb);
			// Passing false keeps the prefab's local layout relative to this panel instead of its
			// world position.
			_alert.transform.SetParent (_trans, false);
			JSONObject detail  = data.GetField ("data").GetField("comp");
			string pp = detail.GetField("pp").ToString().Trim(BasicStuff.trim_char_arry);
			GS.Inst.HthChallangePlaying.ID = detail.GetField("_id").ToString().Trim(BasicStuff.trim_char_arry);
			GS.Inst.HthChallangePlaying.Set = data.GetField("data").GetField("type").ToString().Trim(BasicStuff.trim_char_arry);
			GS.Inst.HthChallangePlaying.bet_coin= data.GetField("data").GetField("coins").ToString().Trim(BasicStuff.trim_char_arry);
			_alert.SenderName.text = detail.GetField("un").ToString().Trim(BasicStuff.trim_char_arry);
			_alert.loader.LoadIMG (pp, false);
			// For example, a "type" of 3 shows "3 Set.".
			_alert.AlertDetail.text = GS.Inst.HthChallangePlaying.Set + " Set.";
			_alert.Coinvalue.text = GS.Inst.HthChallangePlaying.bet_coin;
			break;
		}
	}
	#endregion
}
