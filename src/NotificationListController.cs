/*
 * Builds and trims the scrolling list of notification rows. AddCell runs as a coroutine over a
 * server reply and spawns one NotificCell per entry. RemoveCell deletes a row and renumbers the
 * rows after it, so each CellID keeps matching its list index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class NotificationListController : MonoBehaviour
{
	public static NotificationListController Inst;
    public NotificCell m_cellPrefab;
    public RectTransform ListParent;
    internal List<NotificCell> cells;
	ScrollRect rect;

	// Use this for initialization
	void Awake()
	{
		Inst = this;
		cells = new List<NotificCell>();
		rect = GetComponent<ScrollRect>();
		rect.normalizedPosition = new Vector2(1,1);		
	}

    internal IEnumerator AddCell(JSONObject data) {

		JSONObject Data = data.GetField("data");
		JSONObject lblist = new JSONObject(JSONObject.Type.ARRAY);

		for (int i = 0; i < Data.Count; i++) {

			lblist.Add(Data[i]);
		}

		// Waits until earlier rows are gone, which NotificationScreen arranges by calling
		// RemoveAll before its request, so new rows never mix with old ones.
		while (cells.Count > 0) {

			yield return new WaitForSeconds(.01f);
		}

		DataAlert.Inst.ShowAlert(lblist.Count < 1);

		for (int i = 0; i < lblist.Count; i++) {
			

			NotificCell cell= GameObject.Instantiate(m_cellPrefab);

			cell.transform.SetParent(ListParent, false);

			cell.rUserID = lblist[i].GetField("_id").ToString().Trim(BasicStuff.trim_char_arry);
            cell.loader.LoadIMG(lblist[i].GetField("pp").ToString().Trim(BasicStuff.trim_char_arry), false);
            cell.Name.text = lblist[i].GetField("un").ToString().Trim(BasicStuff.trim_char_arry);
			// cells.Add runs only after the delay below, so cells.Count here still equals i: entry
			// 0 gets CellID 0 and row text "1".
			cell.RowID.text = (cells.Count + 1).ToString();
			cell.CellID = cells.Count;

			yield return new WaitForSeconds(.05f);

			cells.Add(cell);

		}

		GS.Inst.isCanTouchUI = true;
		Loading.Inst.HideLodingIndicator();
	}

    internal void RemoveAll() {

        while (cells.Count > 0) {

            NotificCell cell = cells[0];
            GameObject.Destroy(cell.gameObject);
            cells.RemoveAt(0);
        }

        cells.Clear();

    }

    internal void RemoveCell(int id) {

        NotificCell cell = cells[id];
		GameObject.Destroy(cell.gameObject);

        cells.RemoveAt(id);

        // Removing id 1 from four rows turns the former IDs 2 and 3 into 1 and 2, with row texts
        // "2" and "3".
        for (int i = id; i < cells.Count; i++) {

            cells[i].CellID--;

			cells[i].RowID.text = (cells[i].CellID + 1).ToString();
		}

		DataAlert.Inst.ShowAlert(cells.Count < 1);
	}

}
