/*
 * Fills and empties a scrollable list of global buddy rows from server JSON. SetInFront shows the
 * panel at full scale, scrolls to the top, tells Buddies to switch to list "1" and highlight
 * button 1, and calls SetAway on FBBuddiesController and BlockedBuddiedController. SetAway hides
 * this panel by zero scale and destroys its rows. AddCell is a coroutine that adds one row every
 * 0.05 seconds, and RemoveCell keeps each row's CellID equal to its index in cells.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

using Facebook.Unity;

public class GlobBuddiesController : MonoBehaviour {
	public static GlobBuddiesController Inst;
	public GlobBuddiesCell m_cellPrefab;	
	internal List<GlobBuddiesCell> cells;
	public RectTransform ListParent;
	ScrollRect rect;

	void Awake(){
		Inst = this;
		cells = new List<GlobBuddiesCell>();
		rect = GetComponent<ScrollRect>();
	}

	public void SetInFront() {
		transform.localScale = Vector3.one;
		// (1, 1) is the top-right end of the ScrollRect's range, so a vertical list starts at its
		// first row.
		rect.normalizedPosition = new Vector2(1, 1);
		Buddies.Inst.OnSwitchList ("1");
		Buddies.Inst.HeighLightButton (1);

		FBBuddiesController.Inst.SetAway ();
		BlockedBuddiedController.Inst.SetAway ();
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


		// Polls every 0.01 seconds until something else, such as RemoveAll, has emptied the list,
		// so new rows never follow old ones.
		while (cells.Count>0){ yield return new WaitForSeconds(0.01f); }

		DataAlert.Inst.ShowAlert(lblist.Count<1);

		for (int counter=0; counter < lblist.Count; counter++) {
			// Create cell object for the received user data
			GlobBuddiesCell cell = Instantiate(m_cellPrefab);
			cell.transform.SetParent(ListParent, false);
			
			// JSON use data assigned to JSON user cell
			cell.rUserID=lblist[counter].GetField("_id").ToString().Trim(BasicStuff.trim_char_arry);
			cell.loader.LoadIMG(lblist[counter].GetField("pp").ToString().Trim(BasicStuff.trim_char_arry), false);
			cell.Name.text = lblist[counter].GetField("un").ToString().Trim(BasicStuff.trim_char_arry);
			cell.WinTxt.text = lblist[counter].GetField("result").GetField("win").ToString().Trim(BasicStuff.trim_char_arry);
			cell.PlayedTxt.text = lblist[counter].GetField("result").GetField("nmp").ToString().Trim(BasicStuff.trim_char_arry);
			// bool.Parse accepts only "true" or "false", in any letter case, and throws otherwise;
			// offline buddies also lose their play button.
			if(bool.Parse(lblist[counter].GetField("online").ToString().Trim(BasicStuff.trim_char_arry)))
				cell.StatusIcon.color = Buddies.Inst.Online;
			else{
				cell.StatusIcon.color = Buddies.Inst.Offline;
				cell.PlayBtn.interactable = false;
			}
			// cells.Count is the number of rows already added, so the first row reads "1" with
			// CellID 0.
			cell.RowID.text = (cells.Count+1).ToString();
			cell.CellID = cells.Count;
			yield return new WaitForSeconds(0.05f);
			cells.Add(cell);
		}

		GS.Inst.isCanTouchUI = true;
		Buddies.Inst.iscanSwitchList = true;
		Loading.Inst.HideLodingIndicator();
	}
	
	//============================= Plain Calling Functions =============================//
	
	internal void RemoveAll() {
		while (cells.Count > 0) {
			GlobBuddiesCell cell = cells[0];
			Destroy(cell.gameObject);
			cells.RemoveAt(0);
		}
		cells.Clear();
	}

	internal void RemoveCell(int id) {
		GlobBuddiesCell cell = cells[id];
		Destroy(cell.gameObject);
		cells.RemoveAt(id);
		
		// Example: with five rows, RemoveCell(1) drops the second row; the rows at 2, 3 and 4 move
		// to 1, 2 and 3 and are relabelled "2", "3" and "4".
		for(int c=id; c < cells.Count; c++){
			cells[c].CellID--;
			cells[c].RowID.text = (cells[c].CellID+1).ToString();
		}

		DataAlert.Inst.ShowAlert(cells.Count<1);
	}
}
