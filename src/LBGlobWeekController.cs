/*
 * Fills and clears the scrollable global weekly leaderboard list. Leaderboard hides this list with
 * SetAway, which also destroys its rows, or shows it with SetInFront, which scrolls it back to the
 * start. When the server reply arrives, AddCell runs as a coroutine. It waits for the old rows to
 * be gone, builds one row per entry at a short interval, and then unlocks tab switching and hides
 * the loading indicator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LBGlobWeekController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, and Leaderboard reaches this list only through it, so the last instance to
    /// wake is the one used.
    /// </summary>
    public static LBGlobWeekController Inst;

    public LBGlobWeekCell m_cellPrefab;
    /// <summary>
    /// Rows created so far; AddCell derives row numbers and CellID from its count.
    /// </summary>
    internal List<LBGlobWeekCell> cells;

    public RectTransform ListParent;

    private ScrollRect rect;

    void Awake()
    {
        Inst = this;
        cells = new List<LBGlobWeekCell>();
        rect = GetComponent<ScrollRect>();
    }

    public void SetInFront()
    {
        transform.localScale = Vector3.one;
        // (1, 1) puts the ScrollRect at its top-right end, which is the first rows of a vertical
        // list.
        rect.normalizedPosition = new Vector2(1f, 1f);
    }

    public void SetAway()
    {
        // A zero scale hides the list without deactivating its GameObject.
        transform.localScale = Vector3.zero;        
        RemoveAll();
    }

    internal IEnumerator AddCell(JSONObject data)
    {
        JSONObject Data = data.GetField("data");
        JSONObject lblist = new JSONObject(JSONObject.Type.ARRAY);

        for (int a = 0; a < Data.Count; a++)
        {
            lblist.Add(Data[a]);
        }

        // The player's own rank comes from UserData.position. int.Parse throws if the trimmed text
        // is not a whole number, which ends the coroutine before any row is built.
        Leaderboard.Inst.PositionTxt.text = data.GetField("UserData").GetField("position").ToString().Trim(BasicStuff.trim_char_arry);
        Leaderboard.Inst.Rank = int.Parse(Leaderboard.Inst.PositionTxt.text);

        // Waits until RemoveAll, through SetAway, has emptied the list, so new rows are not
        // numbered after old ones.
        while (cells.Count > 0)
        {
            yield return new WaitForSeconds(0.01f);
        }

        // Passes true to DataAlert when the reply holds no entries.
        DataAlert.Inst.ShowAlert(lblist.Count < 1);

        for (int i = 0; i < lblist.Count; i++)
        {
            LBGlobWeekCell cell = Instantiate(m_cellPrefab);
            cell.transform.SetParent(ListParent, false);

            cell.rUserID = lblist[i].GetField("_id").ToString().Trim(BasicStuff.trim_char_arry);

            cell.loader.LoadIMG(lblist[i].GetField("pp").ToString().Trim(BasicStuff.trim_char_arry), false);
            cell.Gameplayed.text = lblist[i].GetField("result").GetField("nmp").ToString().Trim(BasicStuff.trim_char_arry);
            cell.Gamewon.text = lblist[i].GetField("result").GetField("win").ToString().Trim(BasicStuff.trim_char_arry);

            // The cell joins cells only after the delay below, so the first row gets number 1 and
            // CellID 0, the second gets 2 and 1, and so on.
            cell.RowID.text = (cells.Count + 1).ToString();
            cell.CellID = cells.Count;

            cell.MsgBtn.gameObject.SetActive(false);
            // The message button stays hidden unless the entry has a Message field whose trimmed
            // text parses as a bool that is true; bool.Parse throws on anything other than true or
            // false.
            if (lblist[i].HasField("Message"))
            {
                cell.MsgBtn.gameObject.SetActive(bool.Parse(lblist[i].GetField("Message").ToString().Trim(BasicStuff.trim_char_arry)));
            }

            // The signed-in user's own row shows "You" in place of the name and is drawn in
            // Leaderboard.SelColor.
            if (cell.rUserID.Equals(GS.Inst.userInfo.ID))
            {
                cell.Name.text = "You";
                cell.Name.color = Leaderboard.Inst.SelColor;
                cell.RowID.color = Leaderboard.Inst.SelColor;
                cell.Gameplayed.color = Leaderboard.Inst.SelColor;
                cell.Gamewon.color = Leaderboard.Inst.SelColor;
            }
            else
            {
                cell.Name.text = lblist[i].GetField("un").ToString().Trim(BasicStuff.trim_char_arry);
            }

            yield return new WaitForSeconds(0.05f);

            cells.Add(cell);
        }

        Leaderboard.Inst.isCanSwitchList = true;
        Loading.Inst.HideLodingIndicator();
    }

    internal void RemoveAll()
    {
        // Destroys rows from the front until none remain; the wait loop in AddCell depends on this
        // count reaching zero.
        while (cells.Count > 0)
        {
            LBGlobWeekCell cell = cells[0];
            Destroy(cell.gameObject);
            cells.RemoveAt(0);
        }
        cells.Clear();
    }
}
