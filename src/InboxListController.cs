/*
 * Builds and clears the inbox rows from server JSON. AddCell copies the "data" array, waits until
 * the list is empty, adds one row every 0.05 seconds, then re-enables touch and hides loading.
 * RemoveCell deletes one row and renumbers the rows after it, so each CellID stays equal to its
 * list index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class InboxListController : MonoBehaviour {
	public static InboxListController Inst;
	public InboxCell m_cellPrefab;	
	internal List<InboxCell> cells;
	public RectTransform ListParent;
	ScrollRect rect;
	
	void Awake(){
		Inst = this;
		cells = new List<InboxCell>();
		rect = GetComponent<ScrollRect>();
		// The list starts scrolled to the top; (1, 1) is the top-right end of the scroll range.
		rect.normalizedPosition = new Vector2(1, 1);
	}
	
	// ############################################################################## //
	// ############################### Functions ############################## //
	// ############################################################################## //
	
	internal IEnumerator AddCell(JSONObject data) {
		JSONObject Data = data.GetField("data");
		JSONObject lblist = new JSONObject(JSONObject.Type.ARRAY);
		for (int a = 0; a < Data.Count; a++) {
			lblist.Add(Data[a]);
		}
		
		// Waits in 0.01-second steps; Inbox calls RemoveAll before it sends a request, so this
		// normally passes at once.
		while (cells.Count>0){ yield return new WaitForSeconds(0.01f); }

		DataAlert.Inst.ShowAlert(lblist.Count<1);
		
		for (int counter=0; counter < lblist.Count; counter++) {
			InboxCell cell = Instantiate(m_cellPrefab);
			cell.transform.SetParent(ListParent, false);
			
			cell.rUserID=lblist[counter].GetField("_id").ToString().Trim(BasicStuff.trim_char_arry);
			cell.loader.LoadIMG(lblist[counter].GetField("pp").ToString().Trim(BasicStuff.trim_char_arry), false);
			cell.Name.text = lblist[counter].GetField("un").ToString().Trim(BasicStuff.trim_char_arry);
			cell.RowID.text = (cells.Count+1).ToString();
			// Entries whose flag is "0" get the highlighted background; any other value leaves the
			// background as the prefab sets it.
			if(lblist[counter].GetField("flag").ToString().Trim(BasicStuff.trim_char_arry).Equals("0")) 
				cell.BG.enabled=true;
			cell.CellID = cells.Count;
			yield return new WaitForSeconds(0.05f);
			cells.Add(cell);
		}

		GS.Inst.isCanTouchUI = true;
		Loading.Inst.HideLodingIndicator();
	}
	
	// ############################################################################## //
	// ############################## Plain Calling Functions #############################//
	// ############################################################################## //
	
	internal void RemoveAll() {
		while (cells.Count > 0) {
			InboxCell cell = cells[0];
			Destroy(cell.gameObject);
			cells.RemoveAt(0);
		}
		cells.Clear();
	}

	internal void RemoveCell(int id) {
		InboxCell cell = cells[id];
		Destroy(cell.gameObject);
		cells.RemoveAt(id);
		
		// Example: removing index 2 of five rows shifts the last two rows to indices 2 and 3,
		// labelled "3" and "4".
		for(int c=id; c < cells.Count; c++){
			cells[c].CellID--;
			cells[c].RowID.text = (cells[c].CellID+1).ToString();
		}
		DataAlert.Inst.ShowAlert(cells.Count<1);
	}
}
