/*
 * Fills and maintains the scrolling list of blocked users. SetInFront shows this list, asks
 * Buddies to switch to list 2 and hides the other two lists; switching to list 2 clears this list
 * and requests its data. The reply reaches AddCell, which waits until the list is empty and then
 * builds one row per user. RemoveCell drops a row after an unblock and renumbers the rest.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BlockedBuddiedController : MonoBehaviour
{
    public static BlockedBuddiedController Inst;
    public BlockedBuddiesCell m_cellPrefab;
    internal List<BlockedBuddiesCell> cells;
    public RectTransform ListParent;
    ScrollRect rect;

    void Awake() 
    {
        Inst = this;
        cells = new List<BlockedBuddiesCell>();
        rect = GetComponent<ScrollRect>();
    }

    public void SetInFront()
    {
        transform.localScale = Vector3.one;
        // Resets the scroll position so the list opens at its top.
        rect.normalizedPosition = new Vector2(1, 1);
        Buddies.Inst.OnSwitchList("2");
        Buddies.Inst.HeighLightButton(2);

        FBBuddiesController.Inst.SetAway();
        GlobBuddiesController.Inst.SetAway();
    }
    public void SetAway()
    {
        transform.localScale = Vector3.zero;
        RemoveAll();
    }

    internal IEnumerator AddCell(JSONObject data)
    {
        JSONObject Data = data.GetField("data");
        JSONObject lblist = new JSONObject(JSONObject.Type.ARRAY);
        for (int i = 0; i < Data.Count; i++)
            lblist.Add(Data[i]);

        // Polls until RemoveAll has emptied the list, so rows from an earlier fill are gone before
        // new ones appear.
        while (cells.Count > 0)
            yield return new WaitForSeconds(0.01f);
		// Shows the no-data alert when the reply holds no users.
		DataAlert.Inst.ShowAlert (lblist.Count < 1);
        for (int i = 0; i < lblist.Count; i++)
        {
            BlockedBuddiesCell cell = Instantiate(m_cellPrefab);
            cell.transform.SetParent(ListParent, false);
            cell.rUserID = lblist[i].GetField("_id").ToString().Trim(BasicStuff.trim_char_arry);
            cell.loader.LoadIMG(lblist[i].GetField("pp").ToString().Trim(BasicStuff.trim_char_arry), false);
            cell.Name.text = lblist[i].GetField("un").ToString().Trim(BasicStuff.trim_char_arry);
            cell.WonTxt.text = lblist[i].GetField("result").GetField("win").ToString().Trim(BasicStuff.trim_char_arry);
            cell.PlayedTxt.text = lblist[i].GetField("result").GetField("nmp").ToString().Trim(BasicStuff.trim_char_arry);
            // RowID is the 1-based number shown and CellID the 0-based index into cells; for the
            // third row they are "3" and 2.
            cell.RowID.text = (cells.Count + 1).ToString();
            cell.CellID = cells.Count;
            yield return new WaitForSeconds(0.05f);
            cells.Add(cell);
        }
        // List switching is re-enabled only after every row exists.
        Buddies.Inst.iscanSwitchList = true;
        Loading.Inst.HideLodingIndicator();

    }
    internal void RemoveAll()
    {
        while (cells.Count > 0)
        {
            BlockedBuddiesCell cell = cells[0];
            Destroy(cell.gameObject);
            cells.RemoveAt(0);
        }
        cells.Clear();
    }
    /// <summary>
    /// Removing CellID 1 from four rows shifts the former rows 2 and 3 to CellIDs 1 and 2, labelled
    /// "2" and "3". An emptied list shows the no-data alert.
    /// </summary>
    internal void RemoveCell(int id)
    {
        BlockedBuddiesCell cell = cells[id];
        Destroy(cell.gameObject);
        cells.RemoveAt(id);

        for (int i = id; i < cells.Count; i++)
        {
            cells[i].CellID--;
            cells[i].RowID.text = (cells[i].CellID + 1).ToString();
        }
		DataAlert.Inst.ShowAlert (cells.Count < 1);
    }
}
