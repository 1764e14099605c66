/*
 * Bet-amount picker. A request sends BETLIST with a fallback timer, and the reply is parsed into a
 * list of prices, each turned into one SelectCoinCell. Pressing a cell calls NewPlayStart, which
 * locks clicks and sends CHECKCOINS. Bet_Coin_Check_Resp unlocks clicks and either starts the
 * match or sends the player to another screen. CoinInfo and _coin_Cells are emptied together by
 * RemoveAll.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class SelectCoin : GenericWindow, IRequestDataToServer
{

    public static SelectCoin Inst;

    [SerializeField]
    private RectTransform contentRect;

    [SerializeField]
    RectTransform coin_bet_cointaner;

    [SerializeField]
    private Sprite[] CoinIcons;

    [SerializeField]
    private SelectCoinCell Coin_cell;

    internal List<SelectCoinCell> _coin_Cells;

    internal event System.Action OnDestroyAll;
    internal bool isCanClick = true;

    float scrollbar_width, scrollobj_width;

    List<StoreContent> CoinInfo;

    /// <summary>
    /// The equality used by CoinInfo.Contains compares both fields; isSelected is never set here,
    /// so entries match on price alone.
    /// </summary>
    internal struct StoreContent
    {
        public bool isSelected;
        public float coin_Price;

    }

    protected override void Awake()
    {

		Inst = this;
		makeRequest = this;
		base.Awake();
    }

    void Start()
    {

        CoinInfo = new List<StoreContent>();
        _coin_Cells = new List<SelectCoinCell>();

        // Both widths are read once in Start, so later changes to the container's size are not
        // picked up by GenerateList.
        scrollbar_width = coin_bet_cointaner.rect.width;
        scrollobj_width = Coin_cell.GetComponent<LayoutElement>().preferredWidth;
    }

    #region Transition Related

    public void RequestDataToServer()
    {
        UIHeader.Inst.gameObject.SetActive(true);

        JSONObject SendObj = new JSONObject();

        SendObj.AddField("en", "BETLIST");
        SendObj.AddField("data", new JSONObject());

        SocketHandler.Inst.SendData(SendObj);

        Loading.Inst.ShowLodingIndicator();

        // ResetClickControll fires only if the reply does not cancel it within the threshold, and
        // then shows the no-data alert.
        Invoke("ResetClickControll", GS.Inst.UIClickThresholdTime);
    }

    #endregion Transition Related


    #region Receive CoinList Info From Server

    internal void ReceivedCoinBetListDataFromServer(JSONObject data)
    {

        CancelInvoke("ResetClickControll");

        Loading.Inst.HideLodingIndicator();

        GS.Inst.isCanTouchUI = true;

        Loading.Inst.HideLodingIndicator();

        JSONObject Data = data.GetField("data");

        JSONObject Array = Data.GetField("array");
        JSONObject lblist = new JSONObject(JSONObject.Type.ARRAY);

        for (int i = 0; i < Array.Count; i++)
        {

            lblist.Add(Array[i]);
        }

        bool isduplicate = false;

        DataAlert.Inst.ShowAlert(lblist.Count < 1);

        for (int i = 0; i < lblist.Count; i++)
        {

            StoreContent store = new StoreContent();
            // Entries are parsed as plain numbers without trimming, unlike the named fields
            // elsewhere.
            store.coin_Price = float.Parse(lblist[i].ToString());

            if (!CoinInfo.Contains(store))
            {

                CoinInfo.Add(store);
            }
            else
            {

                isduplicate = true;
            }
        }

        // Any repeated price, whether within this reply or already held from an earlier one, skips
        // GenerateList entirely; for example, receiving [100, 500] again without RemoveAll in
        // between leaves the existing cells untouched.
        if (!isduplicate)
        {


            GenerateList();
        }

    }

    internal void RemoveAll()
    {

        while (_coin_Cells.Count > 0)
        {

            SelectCoinCell cell = _coin_Cells[0];
            GameObject.Destroy(cell.gameObject);
            _coin_Cells.RemoveAt(0);
        }

        _coin_Cells.Clear();

        // Clearing CoinInfo as well lets the next reply count as new prices instead of duplicates.
        CoinInfo.Clear();
    }

    #endregion

    void ResetClickControll()
    {
        Loading.Inst.HideLodingIndicator();
        DataAlert.Inst.ShowAlert(true);
        GS.Inst.isCanTouchUI = true;
    }

    #region Generate Cells

    void GenerateList()
    {

        for (int i = 0; i < CoinInfo.Count; i++)
        {

            SelectCoinCell cell = GameObject.Instantiate(Coin_cell);
            cell.transform.SetParent(contentRect, false);

            cell.Index = i;
            cell.coin_val = CoinInfo[i].coin_Price;
            // For example, a price of 2500 renders as "2,500" in large bold white above "Coins";
            // the grouping separator follows the current culture.
            cell.Value.text = "<color=white><b><size=60>" + CoinInfo[i].coin_Price.ToString("n0") + "</size></b></color>\nCoins";
			// Icons cycle through five sprites by position.
			cell.CoinIcon.sprite = CoinIcons[i%5];
            cell.name = i.ToString();
            _coin_Cells.Add(cell);

            // Same rule as the racket store: once the total cell width reaches the container
            // width, the content pins left to scroll; otherwise it stays centred.
            if ((i + 1) * scrollobj_width >= scrollbar_width)
            {

                contentRect.pivot = new Vector2(0, .5f);
            }
            else
            {

                contentRect.pivot = new Vector2(.5f, .5f);

            }
        }

    }

    #endregion

    internal void Bet_Coin_Check_Resp(JSONObject data) {

        Loading.Inst.HideLodingIndicator();

        isCanClick = true;

        float coins = float.Parse(data.GetField("coins").ToString().Trim(BasicStuff.trim_char_arry));
        float betCoins = float.Parse(data.GetField("betCoins").ToString().Trim(BasicStuff.trim_char_arry));
 		GameMode offline = (GameMode)int.Parse(data.GetField("offline").ToString().Trim(BasicStuff.trim_char_arry));

		// A false flag means the bet is accepted; true means it is not, and the coin total then
		// decides which screen is shown.
		if (!bool.Parse(data.GetField("flag").ToString()))
        {

			// The set count comes from the toss label: "ONE" gives 1, "THREE" gives 3, and
			// anything else gives 5.
			int set = MainDashBoard.Inst.TossSelectionDetailTxt.text.Contains("ONE") ? 1 : MainDashBoard.Inst.TossSelectionDetailTxt.text.Contains("THREE") ? 3 : 5;
			GS.Inst.StartNewMatch(offline, set, betCoins);
			MainDashBoard.Inst.InitTossSelection();
			RemoveAll();

            if (offline == GameMode.Practice)
            {

                // Only practice matches report themselves to the server through this call.
                SocketEventReceiver.instance.InformToServerLocalGame(true, set, betCoins, false);
            }
        }
        else
        {

            if (coins > 0)
            {
                MainDashBoard.Inst.OpenBetEnoughScreen();
            }
            else
            {

                UIHeader.Inst.OnButtonClick(3);
            }
        }
    }

    internal void NewPlayStart(float coin){
        
        Loading.Inst.ShowLodingIndicator();

		Inst.isCanClick = false;

        JSONObject data = new JSONObject();
		JSONObject SendObj = new JSONObject();

        // The event name and payload sit on SendObj; data is the inner payload with coins and
        // mode.
        SendObj.AddField("en", "CHECKCOINS");
		data.AddField("coins", coin);
		data.AddField("flag", (int)(GS.Inst.TempMode));
		SendObj.AddField("data", data);

		SocketHandler.Inst.SendData(SendObj);
    }

}
