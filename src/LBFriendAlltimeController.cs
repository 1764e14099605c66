/*
 * Shows the friends all-time leaderboard and fills it from server JSON. AddCell first writes the
 * position from "UserData" into Leaderboard's text and Rank. It then waits until the list is
 * empty, adds one row every 0.05 seconds, and finally lets Leaderboard switch lists again and
 * hides loading. SetAway hides the panel by zero scale and destroys its rows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
public class LBFriendAlltimeController : MonoBehaviour {
	public static LBFriendAlltimeController Inst;
	public LBFriendAlltimeCell m_cellPrefab;
	internal List<LBFriendAlltimeCell> cells;
	public RectTransform ListParent;
	ScrollRect rect;
	
	void Awake(){
		Inst = this;
		cells = new List<LBFriendAlltimeCell>();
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
		// int.Parse throws unless the trimmed position is an integer; for example "12" gives Rank
		// 12.
		Leaderboard.Inst.Rank = int.Parse(Leaderboard.Inst.PositionTxt.text);

		// Polls every 0.01 seconds until RemoveAll, or something else, has emptied the list.
		while (cells.Count>0){ yield return new WaitForSeconds(0.01f); }
		
		DataAlert.Inst.ShowAlert(lblist.Count<1);
		
		for (int counter=0; counter < lblist.Count; counter++) {
			LBFriendAlltimeCell cell = Instantiate(m_cellPrefab);
			cell.transform.SetParent(ListParent, false);
			
			cell.rUserID=lblist[counter].GetField("_id").ToString().Trim(BasicStuff.trim_char_arry);
			cell.loader.LoadIMG(lblist[counter].GetField("pp").ToString().Trim(BasicStuff.trim_char_arry), false);
			cell.Gameplayed.text = lblist[counter].GetField("result").GetField("nmp").ToString().Trim(BasicStuff.trim_char_arry);
			cell.Gamewon.text = lblist[counter].GetField("result").GetField("win").ToString().Trim(BasicStuff.trim_char_arry);
			// cells.Count counts the rows already added, so the first row gets the label "1" and
			// CellID 0.
			cell.RowID.text = (cells.Count+1).ToString();
			cell.CellID = cells.Count;

			// The message button stays hidden unless the entry has a "Message" field that parses
			// as true.
			cell.MsgBtn.gameObject.SetActive(false);
			if(lblist[counter].HasField("Message"))
				cell.MsgBtn.gameObject.SetActive(bool.Parse(lblist[counter].GetField("Message").ToString().Trim(BasicStuff.trim_char_arry)));

			// The entry whose _id matches GS.Inst.userInfo.ID reads "You", and all its texts are
			// tinted with Leaderboard.Inst.SelColor.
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
			LBFriendAlltimeCell cell = cells[0];
			Destroy(cell.gameObject);
			cells.RemoveAt(0);
		}
		cells.Clear();
	}
}
