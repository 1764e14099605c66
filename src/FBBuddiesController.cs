/*
 * Builds and maintains the friends list from a server reply. SetInFront shows this tab, scrolls to
 * the top and hides the global and blocked tabs. SetAway hides the tab and destroys its rows.
 * AddCell waits for the list to be empty, then adds one FBBuddiesCell per entry at 0.05 s
 * intervals, giving each its list index as CellID and a row number that starts at one. RemoveCell
 * deletes one row and renumbers the rows after it, so CellID keeps matching the list index.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

public class FBBuddiesController : MonoBehaviour {

    public static FBBuddiesController Inst;

    public FBBuddiesCell m_cellPrefab;

    internal List<FBBuddiesCell> cells;

    public RectTransform ListParent;

    ScrollRect rect;

    void Awake()
    {
        Inst = this;

        cells = new List<FBBuddiesCell>();
        rect = GetComponent<ScrollRect>();
    }


    public void SetInFront()
    {
        transform.localScale = Vector3.one;
        rect.normalizedPosition = new Vector2(1, 1);
        Buddies.Inst.OnSwitchList("0");
        Buddies.Inst.HeighLightButton(0);
        GlobBuddiesController.Inst.SetAway();
        BlockedBuddiedController.Inst.SetAway();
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

        for(int a=0;a<Data.Count;a++)
        {
            lblist.Add(Data[a]);
        }

        // Waits until RemoveAll has emptied cells; a reply that arrives while rows still exist
        // stalls here.
        while (cells.Count > 0)
        {
            yield return new WaitForSeconds(0.01f);
        }


        // The no-data alert appears only when the reply is empty.
        DataAlert.Inst.ShowAlert(lblist.Count<1);


        for (int i = 0; i < lblist.Count; i++)
        {
            FBBuddiesCell cell = Instantiate(m_cellPrefab);
            cell.transform.SetParent(ListParent, false);
            cell.rUserID = lblist[i].GetField("_id").ToString().Trim(BasicStuff.trim_char_arry);
            cell.loader.LoadIMG(lblist[i].GetField("pp").ToString().Trim(BasicStuff.trim_char_arry));
            cell.Name.text = lblist[i].GetField("un").ToString().Trim(BasicStuff.trim_char_arry);
            cell.WonTxt.text = lblist[i].GetField("result").GetField("win").ToString().Trim(BasicStuff.trim_char_arry);
            cell.PlayedTxt.text = lblist[i].GetField("result").GetField("nmp").ToString().Trim(BasicStuff.trim_char_arry);
            // The row label and CellID both come from cells.Count, which grows only after each
            // delay, so the first row is labelled 1 and has ID 0.
            cell.RowID.text = (cells.Count+1)+"";

            // "online" must parse as true or false. Offline friends get the offline color and a
            // disabled play button.
            if (bool.Parse(lblist[i].GetField("online").ToString().Trim(BasicStuff.trim_char_arry)))
            {
                cell.StatusIcon.color = Buddies.Inst.Online;
            }
            else
            {
                cell.StatusIcon.color = Buddies.Inst.Offline;
                cell.PlayBtn.interactable = false;
            }
            cell.CellID = cells.Count;
            yield return new WaitForSeconds(0.05f);
            cells.Add(cell);

        }
        // List switching is enabled again only after every row has been added.
        Buddies.Inst.iscanSwitchList = true;
        Loading.Inst.HideLodingIndicator();
     
    }



    internal void RemoveAll()
    {
        while (cells.Count > 0)
        {
            FBBuddiesCell cell = cells[0];
            Destroy(cell.gameObject);
            cells.RemoveAt(0);
        }
        cells.Clear();
    }

    internal void RemoveCell(int id)
    {
        FBBuddiesCell cell = cells[id];
        Destroy(cell.gameObject);
        cells.RemoveAt(id);
        // Example: removing id 1 from IDs 0,1,2,3 turns the old rows 2 and 3 into IDs 1 and 2,
        // labelled 2 and 3.
        for (int i = id; i < cells.Count; i++)
        {
            cells[i].CellID -= 1;
            cells[i].RowID.text = (cells[i].CellID+1).ToString();
        }
        // The empty alert comes back when the last row is removed.
        DataAlert.Inst.ShowAlert(cells.Count<1);

    }
}
