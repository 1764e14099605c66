/*
 * Runs in-app purchases of chip and racket packs through OpenIAB and reports completed orders to
 * the game server. Awake subscribes to the OpenIAB events and OnDestroy removes the same handlers.
 * Start maps each SKU to the same id on the iOS and Google stores and then initializes billing.
 * Once billing is supported, the inventory is queried. PurchasePack stores the server pack id and
 * starts a purchase. The success handler consumes the pack, extracts an order id from the receipt
 * and sends a STORE_ORDER message over the socket.
 */
using UnityEngine;
using OnePF;
using System.Collections.Generic;
using System;

public class InAppPurchase : MonoBehaviour
{
	/// <summary>
	/// Server pack id kept between PurchasePack and the success callback, then reset to empty. A
	/// purchase that completes without a prior PurchasePack reports an empty id.
	/// </summary>
	string ServerPackID = string.Empty;
	/// <summary>
	/// Each entry serves as both the internal SKU and the store SKU. The success handler recognises
	/// packs by the substrings tennischipspack and tennisracketpack, so new ids must keep them.
	/// </summary>
	internal string[] tennischipspack = {"tennischipspack1","tennischipspack2","tennischipspack3","tennischipspack4"};
	internal string[] tennisracketpack = {"tennisracketpack1","tennisracketpack2","tennisracketpack3","tennisracketpack4"};
	public static InAppPurchase Inst;

	internal string det;
	/// <summary>
	/// Set true by PurchasePack and back to false by the purchase, consume and restore callbacks.
	/// </summary>
	internal bool _processingPayment;
	void Awake ()
	{
		Inst = this;
		OpenIABEventManager.billingSupportedEvent += _OnBillingSupported;
		OpenIABEventManager.billingNotSupportedEvent += _OnBillingNotSupported;
		OpenIABEventManager.queryInventorySucceededEvent += _MyQueryInventorySucceeded;
		OpenIABEventManager.queryInventoryFailedEvent += _OnQueryInventoryFailed;
		OpenIABEventManager.purchaseSucceededEvent += _OnPurchaseSucceded;
		OpenIABEventManager.purchaseFailedEvent += _OnPurchaseFailed;
		OpenIABEventManager.consumePurchaseSucceededEvent += _OnConsumePurchaseSucceeded;
		OpenIABEventManager.consumePurchaseFailedEvent += _OnConsumePurchaseFailed;
		OpenIABEventManager.transactionRestoredEvent += _OnTransactionRestored;
		OpenIABEventManager.restoreSucceededEvent += _OnRestoreSucceeded;
		OpenIABEventManager.restoreFailedEvent += _OnRestoreFailed;
	}

	/// <summary>
	/// Removes exactly the handlers added in Awake, so a destroyed instance gets no further OpenIAB
	/// callbacks.
	/// </summary>
	void OnDestroy()
	{
		OpenIABEventManager.billingSupportedEvent -= _OnBillingSupported;
		OpenIABEventManager.billingNotSupportedEvent -= _OnBillingNotSupported;
		OpenIABEventManager.queryInventorySucceededEvent -= _MyQueryInventorySucceeded;
		OpenIABEventManager.queryInventoryFailedEvent -= _OnQueryInventoryFailed;
		OpenIABEventManager.purchaseSucceededEvent -= _OnPurchaseSucceded;
		OpenIABEventManager.purchaseFailedEvent -= _OnPurchaseFailed;
		OpenIABEventManager.consumePurchaseSucceededEvent -= _OnConsumePurchaseSucceeded;
		OpenIABEventManager.consumePurchaseFailedEvent -= _OnConsumePurchaseFailed;
		OpenIABEventManager.transactionRestoredEvent -= _OnTransactionRestored;
		OpenIABEventManager.restoreSucceededEvent -= _OnRestoreSucceeded;
		OpenIABEventManager.restoreFailedEvent -= _OnRestoreFailed;
	}

	void Start ()
	{
		for (int i = 0; i < tennischipspack.Length; i++) {
			OpenIAB.mapSku (tennischipspack [i], OpenIAB_iOS.STORE, tennischipspack [i]);
			OpenIAB.mapSku (tennischipspack [i], OpenIAB_Android.STORE_GOOGLE, tennischipspack [i]);
		}

		for (int i = 0; i < tennisracketpack.Length; i++) {
			OpenIAB.mapSku (tennisracketpack [i], OpenIAB_iOS.STORE, tennisracketpack [i]);
			OpenIAB.mapSku (tennisracketpack [i], OpenIAB_Android.STORE_GOOGLE, tennisracketpack [i]);
		}

		Options options = new Options ();
		options.checkInventory = false;
		options.verifyMode = OptionsVerifyMode.VERIFY_EVERYTHING;
		options.storeSearchStrategy = SearchStrategy.INSTALLER_THEN_BEST_FIT;
		options.storeKeys.Add (OpenIAB_Android.STORE_GOOGLE, "YOUR_GOOGLE_PLAY_PUBLIC_KEY");
		OpenIAB.init (options);
	}


	void _OnBillingSupported ()
	{
		// Joins both SKU arrays, chips first: with four of each, indices 0 to 3 are chip packs and
		// 4 to 7 are racket packs.
		string[] SKu = new string[tennischipspack.Length + tennisracketpack.Length];
		tennischipspack.CopyTo (SKu, 0);
		tennisracketpack.CopyTo (SKu, tennischipspack.Length);
		OpenIAB.queryInventory (SKu);
	}

	void _OnBillingNotSupported (string error)
	{
		Debug.Log ("Billing not supported: " + error);
	}

	void _MyQueryInventorySucceeded (Inventory inventory)
	{
		Debug.Log ("Query inventory succeeded: " + inventory);


	}

	void _OnQueryInventoryFailed (string error)
	{
		Debug.Log ("Query inventory failed: " + error);
	}

	void _OnPurchaseSucceded (Purchase purchase)
	{
		Debug.Log ("_OnPurchaseSucceded");
		string type = string.Empty;
		// Consumable packs are consumed at once so they can be bought again. An unknown SKU is
		// only logged, and its order is still sent with an empty StoreType.
		if (purchase.Sku.Contains ("tennischipspack")) {
			type = "coins_store";
			OpenIAB.consumeProduct (purchase);
		} else if (purchase.Sku.Contains ("tennisracketpack")) {
			type = "rackets_store";
			OpenIAB.consumeProduct (purchase);
		} else {
			Debug.LogWarning ("Unknown SKU: " + purchase.Sku);
		}

		string rec = purchase.Receipt;
		// The receipt is base64-decoded before the platform check, so a receipt that is not valid
		// base64 throws FormatException here on every platform.
		byte[] data1 = Convert.FromBase64String (rec);
		string decodedString1 = System.Text.Encoding.UTF8.GetString (data1);
		string orderid = string.Empty;

		JSONObject data = new JSONObject ();
		data.AddField ("en", "STORE_ORDER");
		JSONObject temp = new JSONObject ();
		if (TennisConfig.Inst.deviceTyp == "ios") {
			// The decoded receipt is split on "= ". The third piece, up to its first semicolon, is
			// trimmed and decoded from base64 again. The order id is the part after " = " in the
			// fifth semicolon-separated field. Fewer pieces than that throw
			// IndexOutOfRangeException.
			string[] split = decodedString1.Split (new string[]{ "= " }, StringSplitOptions.None);
			string[] split1 = split [2].Split (new string[]{ ";" }, StringSplitOptions.None);
			string details1 = split1 [0].Trim (BasicStuff.trim_char_arry);
			byte[] data2 = Convert.FromBase64String (details1);
			string decodedString2 = System.Text.Encoding.UTF8.GetString (data2);
			string[] split2 = decodedString2.Split (new char[] { ';' }, StringSplitOptions.None);
			string[] split3 = split2 [4].Split (new string[]{ " = " }, StringSplitOptions.None);
			orderid = split3 [1].Trim (BasicStuff.trim_char_arry);
		}  else if (TennisConfig.Inst.deviceTyp == "android") {
			// Android sends the store's order id, replaces purdata with the original JSON and adds
			// the signature.
			orderid = purchase.OrderId;
			rec = purchase.OriginalJson;
			temp.AddField ("Signature", purchase.Signature);
		}
		// For any other deviceTyp, OrderId stays empty and purdata keeps the raw base64 receipt.
		temp.AddField ("det", TennisConfig.Inst.deviceTyp);
		temp.AddField ("id", ServerPackID);
		temp.AddField ("purdata", rec);
		temp.AddField ("OrderId", orderid);
		temp.AddField ("StoreType", type);
		data.AddField ("data", temp);
		SocketHandler.Inst.SendData (data);
		// Reset right after sending, before consumption finishes; the consume callbacks clear the
		// flag again.
		_processingPayment = false;
		ServerPackID = string.Empty;
	}

	void _OnPurchaseFailed (int errorCode, string error)
	{
		Debug.Log ("=======> _OnPurchaseFailed");
		_processingPayment = false;
		if (Loading.Inst != null) {
			Loading.Inst.HideLodingIndicator ();
		}
	}

	void _OnConsumePurchaseSucceeded (Purchase purchase)
	{
		Debug.Log ("=======> _OnConsumePurchaseSucceeded");
		_processingPayment = false;
		if (Loading.Inst != null) {
			Loading.Inst.HideLodingIndicator ();
		}
	}

	void _OnConsumePurchaseFailed (string error)
	{
		Debug.Log ("=======> _OnConsumePurchaseFailed");
		Loading.Inst.HideLodingIndicator ();
		_processingPayment = false;
	}

	void _OnTransactionRestored (string sku)
	{
		Debug.Log ("=======> _OnConsumePurchaseFailed");

		_processingPayment = false;
		if (Loading.Inst != null) {
			Loading.Inst.HideLodingIndicator ();
		}
	}

	void _OnRestoreSucceeded ()
	{
		Debug.Log ("=======> _OnConsumePurchaseFailed");
		_processingPayment = false;
		if (Loading.Inst != null) {
			Loading.Inst.HideLodingIndicator ();
		}

	}

	void _OnRestoreFailed (string error)
	{
		Debug.Log ("=======> _OnConsumePurchaseFailed");
		_processingPayment = false;
		if (Loading.Inst != null) {
			Loading.Inst.HideLodingIndicator ();
		}
	}

	/// <summary>
	/// UTF-8 and base64 helper pair. Base64Decode throws FormatException on malformed input.
	/// </summary>
	public static string Base64Decode (string base64EncodedData)
	{
		var base64EncodedBytes = System.Convert.FromBase64String (base64EncodedData);
		return System.Text.Encoding.UTF8.GetString (base64EncodedBytes);
	}

	public static string Base64Encode(string plainText) {
		var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
		return System.Convert.ToBase64String(plainTextBytes);
	}

    /// <summary>
    /// _PackName must be a SKU mapped in Start. The empty second argument is the developer payload.
    /// A second call before the first completes overwrites ServerPackID.
    /// </summary>
    public void PurchasePack(string Packid, string _PackName)
    {      
		_processingPayment = true;
		ServerPackID = Packid;
        OpenIAB.purchaseProduct(_PackName, string.Empty);  
    }
}
