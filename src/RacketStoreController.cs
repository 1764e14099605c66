/*
 * Racket pack list inside the store. SetInFront shows it, measures the viewport and calls
 * CoinStoreController.SetAway; SetAway hides this list and destroys its cells. AddCell runs as a
 * coroutine over a server reply and spawns one StoreCell per pack. When it finishes, it sets
 * GS.Inst.isCanTouchUI and Store's list-switch flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class RacketStoreController : MonoBehaviour
{
	public static RacketStoreController Inst;
    public StoreCell lower_cellPrefab,upper_cellPrefeb;
    public RectTransform ListParent;
    public RectTransform ContentScrollRect;

	public Sprite[] RacketIcons;
    internal List<StoreCell> cells;
	ScrollRect rect;

    float scrollbar_width, scrollobj_width;
	// Use this for initialization
	void Awake()
	{
		Inst = this;
		cells = new List<StoreCell>();
		rect = GetComponent<ScrollRect>();

        // Every cell is treated as being as wide as the lower prefab's preferred width; this is
        // compared with the viewport width measured in SetInFront.
        scrollobj_width = lower_cellPrefab.GetComponent<LayoutElement>().preferredWidth;

    }

    public void SetInFront() {

        transform.localScale = Vector3.one;

        scrollbar_width = ContentScrollRect.rect.width;

        rect.normalizedPosition = new Vector2(1, 1);

		Store.Inst.OnSwitchList("1");
		Store.Inst.HeighLightButton(1);
		CoinStoreController.Inst.SetAway();
	}

    public void SetAway() {

        transform.localScale = Vector3.zero;
        RemoveAll();
    }

    internal IEnumerator AddCell(JSONObject data) {

		JSONObject Data = data.GetField("data");
		JSONObject lblist = new JSONObject(JSONObject.Type.ARRAY);

		for (int i = 0; i < Data.Count; i++) {
            
			lblist.Add(Data[i]);
		}

		// Waits for SetAway or RemoveAll to clear earlier cells before building new ones.
		while (cells.Count > 0) {

			yield return new WaitForSeconds(.01f);
		}

		DataAlert.Inst.ShowAlert(lblist.Count < 1);
        
		for (int i = 0; i < lblist.Count; i++) {

            // Even indices use the lower prefab and odd ones the upper prefab, so the rows
            // alternate.
            StoreCell cell = i % 2 != 0 ? GameObject.Instantiate(upper_cellPrefeb) : GameObject.Instantiate(lower_cellPrefab);
           
			cell.transform.SetParent(ListParent, false);
            // For example, a rackets value of 1500 shows as "1,500 Rackets".
            cell.ValTxt.text = float.Parse(lblist[i].GetField("rackets").ToString().Trim(BasicStuff.trim_char_arry)).ToString("#,##0") + " Rackets";

            // A price of 0 shows "FREE" with the fifth icon; paid packs cycle through the first
            // four icons by index, so RacketIcons needs five sprites.
            if (float.Parse(lblist[i].GetField("Price").ToString().Trim(BasicStuff.trim_char_arry)) == 0){
                cell.PriceTxt.text = "FREE";
                cell.Icon.sprite = RacketIcons[4];
            }
            else{
                cell.PriceTxt.text = "$" + lblist[i].GetField("Price").ToString().Trim(BasicStuff.trim_char_arry) + " Only";
                cell.Icon.sprite = RacketIcons[i%4];
            }

            cell._packid = lblist[i].GetField("_id").ToString().Trim(BasicStuff.trim_char_arry);
			cell.Index = i;

            // With cells 300 wide and a 1000-wide view, i = 2 gives 900 and keeps the list
            // centred; i = 3 gives 1200 and pins it left so it scrolls from the start.
            if ((i + 1) * scrollobj_width >= scrollbar_width) {

                ListParent.pivot = new Vector2(0, 1f);
            }
            else {

                ListParent.pivot = new Vector2(.5f, 1f);

            }
            
			yield return new WaitForSeconds(.05f);

			cells.Add(cell);
		}

        GS.Inst.isCanTouchUI = true;

        Store.Inst.iscanStoreSwitchList = true;
        Loading.Inst.HideLodingIndicator();
	}

   internal void RemoveAll() {

        while (cells.Count > 0) {

            StoreCell cell = cells[0];
            GameObject.Destroy(cell.gameObject);
            cells.RemoveAt(0);
        }

        cells.Clear();

    }

    internal void RemoveCell(int id) {

        StoreCell cell = cells[id];
        GameObject.Destroy(cell.gameObject);

        cells.RemoveAt(id);

        for (int i = id; i < cells.Count; i++) {

            cells[i].Index--;
        }

		DataAlert.Inst.ShowAlert(cells.Count < 1);
	}
}
