/*
 * Runs the store window, which has two lists: a coin list and a racket list. Switching lists
 * clears the target controller, sends a list request over the socket and blocks further switching
 * until ResetClickControll runs, either after the threshold time or unblocked by the received-data
 * handlers. Purchases turn a cell index into a pack name and pass it to the in-app purchase
 * service.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Store : GenericWindow, IRequestDataToServer {
	public static Store Inst;
	[System.Serializable]
	public class ButtonsInfo{
		public Image Icon;
		public Text Lbl;
	}
	public List<ButtonsInfo> Buttons;
	internal bool iscanStoreSwitchList=false;
	internal int StoreListIndex;
	/// <summary>
	/// This flag is set to false whenever index 0 is requested, and a switch to "0" then proceeds
	/// only while it is false. Each list can therefore be requested once before the other is
	/// chosen.
	/// </summary>
	bool isCoinStoreSelected;
	protected override void Awake ()
	{
		Inst = this;
		makeRequest = this;
		iscanStoreSwitchList = true;
		base.Awake ();
		StoreListIndex = 0;
	}
	

	public void RequestDataToServer (){
		iscanStoreSwitchList = true;
	 	RacketStoreController.Inst.SetAway ();
		CoinStoreController.Inst.SetAway ();
		Loading.Inst.ShowLodingIndicator ();
		// An index other than 0 or 1 brings neither controller to the front after both were sent
		// away.
		switch (StoreListIndex) {
		case 0:
			isCoinStoreSelected = false; 
			CoinStoreController.Inst.SetInFront ();
			break;
		case 1:
			isCoinStoreSelected = true; 
			RacketStoreController.Inst.SetInFront ();
			break;
		}

	}
	
	#region Switch List 
	public void OnSwitchList(string list){

		if (!iscanStoreSwitchList) return;
		
		SoundManager.Inst.PlaySFX (0);
		// The index is parsed before the checks, so it changes even when the switch is refused.
		// Text that is not a number throws here.
		StoreListIndex = int.Parse(list);
		switch (list)
		{
		case "0":
			// Choosing the list already selected returns before the Invoke, so no timed reset is
			// scheduled.
			if(isCoinStoreSelected) return;
			isCoinStoreSelected = true; 
			iscanStoreSwitchList = false;
			CoinStoreController.Inst.RemoveAll ();
			RequestListDataToServer ("COINS_STORE");
			Loading.Inst.ShowLodingIndicator ();
			break;
		case "1":
			if(!isCoinStoreSelected) return;
			isCoinStoreSelected = false; 
			iscanStoreSwitchList = false;
			RacketStoreController.Inst.RemoveAll ();
			RequestListDataToServer("RACKETS_STORE");
			Loading.Inst.ShowLodingIndicator ();
			break;
		}
		Invoke ("ResetClickControll", GS.Inst.UIClickThresholdTime);
	}
	/// <summary>
	/// Resets the click controll.
	/// </summary>
	private void ResetClickControll (){
		iscanStoreSwitchList = true;
		GS.Inst.isCanTouchUI = true;
		Loading.Inst.HideLodingIndicator ();
	}
	#endregion
	
	/// <summary>
	/// Opens the profile.
	/// </summary>
	/// <param name="userID">User identifier.</param>
	internal void OpenProfile (string userID)
	{
		SoundManager.Inst.PlaySFX (0);
		GS.Inst.PreviousWindow = "Store";

		ProfileScreen.Inst.rUserID = userID;
		ProfileScreen.Inst.OpenScreen ();
		TennisEventManager.OpenScreen ("None");
	}
	
	
	#region Highlight Store Buttons helper 

	public void HeighLightButton (int id)
	{
		// An id outside the range of Buttons leaves every button in NormalColor.
		for (int i = 0; i < Buttons.Count; i++) {
			if(i!=id){ 
				Buttons[i].Icon.color = NormalColor;
				Buttons[i].Lbl.color = NormalColor;
			}else
			{
				Buttons[i].Icon.color = SelectedColor;
				Buttons[i].Lbl.color = SelectedColor ;
			}
		}
	}
	
	#endregion

	private void RequestListDataToServer (string ev)
	{
		var cnt = new JSONObject ();
		var dataDetail = new JSONObject ();
		
		cnt.AddField ("en", ev);
		dataDetail.AddField ("det", TennisConfig.Inst.deviceTyp);	
		
		cnt.AddField ("data", dataDetail);
		
		SocketHandler.Inst.SendData(cnt);
		
	}
	
	#region CALLED METHOD from Socket Data FROM SERVER
	
	internal void ReceivedCoinStoreDataFromServer (JSONObject data)
	{
		// The cells are built in a coroutine run on this object. Cancelling the reset right after
		// means switching stays blocked until something else sets iscanStoreSwitchList to true
		// again.
		StartCoroutine (CoinStoreController.Inst.AddCell (data));
		CancelInvoke ("ResetClickControll");
	}

	internal void ReceivedRacketStoreDataFromServer (JSONObject data)
	{
		StartCoroutine(RacketStoreController.Inst.AddCell(data));
		CancelInvoke ("ResetClickControll");
	}
	
	#endregion

	
	#region Purchase Methods Collection
	
	/// <summary>
	/// Called when the packet is bought
	/// </summary>
	/// <param name="cellIndex">Cell index.</param>
	/// <param name="Packid">Packid.</param>
	internal void OnPurchaseItem (int _case,int cellIndex, string Packid)
	{
		string _PackName=string.Empty;
		switch (_case) {
		case (int)StoreType.Coin:
			// The pack name is a prefix plus the 1-based cell position: cellIndex 2 gives
			// "tennischipspack3". An unknown case leaves the name empty.
			_PackName="tennischipspack"+(cellIndex+1).ToString();
			break;
		case (int)StoreType.Racket:
			_PackName="tennisracketpack"+(cellIndex+1).ToString();
			break;
		}
		Debug.Log ("PackName : "+_PackName+ "With ID :"+Packid);
		// The purchase service is called only on Android and iPhone players. On other platforms
		// the purchase is only logged.
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
			OnPurchase(Packid,_PackName); // Only for Android && IOS
		}else{
			Debug.Log("Purchase not support this platform !!!");
		}
	}
	
	
	private void OnPurchase (string Packid, string _PackName)
	{
		InAppPurchase.Inst.PurchasePack (Packid,_PackName);
		Loading.Inst.ShowLodingIndicator ();
	}
	

	#endregion
}
