/*
 * Fills a scroll list with coin pack cells from a server reply, and empties it when the panel is
 * hidden. SetInFront shows the panel at scale one, records the viewport width, scrolls to the top
 * and hides the racket store. SetAway scales the panel to zero and destroys every cell. AddCell is
 * a coroutine that waits until the cells list is empty before it builds rows, and it alternates
 * between two prefabs and four icons.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;


public class CoinStoreController : MonoBehaviour {


    public static CoinStoreController Inst;

    public StoreCell lower_cellPrefab;
    public StoreCell upper_cellPrefeb;

    public RectTransform ListParent;

    public RectTransform ContentScrollRect;

    public Sprite[] CoinIcons;

    ScrollRect rect;

    internal List<StoreCell> cells;

    private float scrollbar_width = 0, scrollobj_width = 0;

    void Awake()
    {
        Inst = this;

        cells = new List<StoreCell>();
        rect = GetComponent<ScrollRect>();
        // Width of one cell, compared with scrollbar_width in AddCell to choose the list's pivot.
        scrollobj_width = lower_cellPrefab.GetComponent<LayoutElement>().preferredWidth;
    }


    public void SetInFront()
    {
        transform.localScale = Vector3.one;
        // This must be recorded before AddCell runs, because scrollbar_width starts at 0 and every
        // cell count would then pin the pivot to the left.
        scrollbar_width = ContentScrollRect.rect.width;
        rect.normalizedPosition = new Vector2(1, 1);
        Store.Inst.OnSwitchList("0");
        Store.Inst.HeighLightButton(0);
        RacketStoreController.Inst.SetAway();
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

        // Polls every 0.01 s until RemoveAll has emptied cells; if nothing clears the list, the
        // coroutine never moves on.
        while(cells.Count>0)
        {
            yield return new WaitForSeconds(0.01f);
        }


        DataAlert.Inst.ShowAlert(lblist.Count<1);

        for (int i = 0; i < lblist.Count; i++)
        {
            // Odd indexes use the upper prefab and even ones the lower. Icons cycle with i%4, so
            // CoinIcons needs at least four sprites.
            StoreCell cell = Instantiate(i % 2 != 0 ? upper_cellPrefeb : lower_cellPrefab);
            cell.transform.SetParent(ListParent, false);
            cell.Icon.sprite = CoinIcons[i%4];
            // The coin count is parsed as a float and shown with thousands separators, e.g. "1500"
            // becomes "1,500 Coins".
            cell.ValTxt.text = (float.Parse(lblist[i].GetField("coins").ToString().Trim(BasicStuff.trim_char_arry))).ToString("#,##0")+ " Coins";
            cell.PriceTxt.text = "$"+lblist[i].GetField("Price").ToString().Trim(BasicStuff.trim_char_arry)+ " Only";
            cell.Index = i;
            cell._packid = lblist[i].GetField("_id").ToString().Trim(BasicStuff.trim_char_arry);

            // Example: cells 200 wide in a 500 viewport. Cells 1 and 2 reach 200 and 400, which is
            // under 500, so the row stays centered. Cell 3 reaches 600, so the pivot moves to the
            // left edge and the row grows to the right.
            if ((i + 1) * scrollobj_width >= scrollbar_width)
            {
                ListParent.pivot = new Vector2(0, 1);
            }
            else
            {
                ListParent.pivot = new Vector2(0.5f, 1);
            }

            yield return new WaitForSeconds(0.05f);
            // Each cell joins the list only after its 0.05 s delay, so during the build
            // cells.Count trails the number of spawned rows.
            cells.Add(cell);

        }

        GS.Inst.isCanTouchUI = true;

        Store.Inst.iscanStoreSwitchList = true;
        Loading.Inst.HideLodingIndicator();
    }


    internal void RemoveAll()
    {
        while (cells.Count > 0)
        {
            StoreCell cell = cells[0];
            Destroy(cell.gameObject);
            cells.RemoveAt(0);
        }
        cells.Clear();
    }
}
