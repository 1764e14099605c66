/*
 * Shows the global all-time leaderboard and builds its rows from server JSON. AddCell sets
 * Leaderboard's position text and Rank from "UserData", waits for an empty list, then adds one row
 * every 0.05 seconds. Afterwards it allows list switching again and hides loading. SetInFront
 * shows the panel at the top of its scroll range, and SetAway hides it by zero scale and clears
 * the rows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
public class LBGlobAlltimeController : MonoBehaviour {
	public static LBGlobAlltimeController Inst;
	public LBGlobAlltimeCell m_cellPrefab;
	internal List<LBGlobAlltimeCell> cells;
	public RectTransform ListParent;
	ScrollRect rect;
	
	void Awake(){
		Inst = this;
		cells = new List<LBGlobAlltimeCell>();
		rect = GetComponent<ScrollRect>();
	}
	
	public void SetInFront() {
		transform.localScale = Vector3.one;
		rect.normalizedPosition = new Vector2(1, 1);
	}
	
	public void SetAway() {
		transform.localScale = Vector3.zero;
		RemoveAll();
	}
	
	//============================= Functions =============================//
	
	internal IEnumerator AddCell(JSONObject data) {
		JSONObject Data = data.GetField("data");
		JSONObject lblist = new JSONObject(JSONObject.Type.ARRAY);

		for (int a = 0; a < Data.Count; a++) {
			lblist.Add(Data[a]);
		}

		Leaderboard.Inst.PositionTxt.text=data.GetField("UserData").GetField("position").ToString().Trim(BasicStuff.trim_char_arry);
		// The trimmed position must be an integer text such as "25", which gives Rank 25;
		// otherwise int.Parse throws.
		Leaderboard.Inst.Rank = int.Parse(Leaderboard.Inst.PositionTxt.text);

		// Checks every 0.01 seconds and continues only once the list has been emptied, such as by
		// SetAway's RemoveAll.
		while (cells.Count>0){ yield return new WaitForSeconds(0.01f); }
		
		DataAlert.Inst.ShowAlert(lblist.Count<1);

		for (int counter=0; counter < lblist.Count; counter++) {
			LBGlobAlltimeCell cell = Instantiate(m_cellPrefab);
			cell.transform.SetParent(ListParent, false);
			
			cell.rUserID=lblist[counter].GetField("_id").ToString().Trim(BasicStuff.trim_char_arry);
			cell.loader.LoadIMG(lblist[counter].GetField("pp").ToString().Trim(BasicStuff.trim_char_arry), false);
			cell.Gameplayed.text = lblist[counter].GetField("result").GetField("nmp").ToString().Trim(BasicStuff.trim_char_arry);
			cell.Gamewon.text = lblist[counter].GetField("result").GetField("win").ToString().Trim(BasicStuff.trim_char_arry);
			// The label is the row count before this row plus one, so rows read "1", "2", "3" in
			// order.
			cell.RowID.text = (cells.Count+1).ToString();
			cell.CellID = cells.Count;
			cell.MsgBtn.gameObject.SetActive(false);
			// A missing "Message" field keeps the button hidden; a present one must parse as
			// "true" or "false".
			if(lblist[counter].HasField("Message"))
				cell.MsgBtn.gameObject.SetActive(bool.Parse(lblist[counter].GetField("Message").ToString().Trim(BasicStuff.trim_char_arry)));

			// When _id equals GS.Inst.userInfo.ID, the row shows "You" in SelColor instead of the
			// "un" name.
			if(cell.rUserID.Equals(GS.Inst.userInfo.ID)){
				cell.Name.text = "You";
				cell.Name.color = Leaderboard.Inst.SelColor;
				cell.RowID.color = Leaderboard.Inst.SelColor;
				cell.Gameplayed.color = Leaderboard.Inst.SelColor;
				cell.Gamewon.color = Leaderboard.Inst.SelColor;
			}
			else{
				cell.Name.text = lblist[counter].GetField("un").ToString().Trim(BasicStuff.trim_char_arry);
			}

			yield return new WaitForSeconds(0.05f);
			cells.Add(cell);
		}
		Leaderboard.Inst.isCanSwitchList = true;
		Loading.Inst.HideLodingIndicator();
	}
	
	//============================= Plain Calling Functions =============================//
	
	internal void RemoveAll() {
		while (cells.Count > 0) {
			LBGlobAlltimeCell cell = cells[0];
			Destroy(cell.gameObject);
			cells.RemoveAt(0);
		}
		cells.Clear();
	}
}
