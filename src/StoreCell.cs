using UnityEngine;
using UnityEngine.UI;

public class StoreCell : MonoBehaviour {
	
	public Image Icon;
	public Text ValTxt;
	public Text PriceTxt;
	internal int Index;
	internal string _packid;
	
	private Transform _trans;
	
	void Awake ()
	{
		_trans = transform;
		
		// Cells grow horizontally from zero to full width over 0.2 s when created.
		iTween.ValueTo (gameObject, iTween.Hash ("from", 0, "to", 1, "time", 0.2f, "easetype",
		                                         iTween.EaseType.easeOutExpo, "onupdate", "OnScale", "onupdatetarget", gameObject));
	}
	
	void OnScale (float val)
	{
		_trans.localScale = new Vector3 (val, 1, 1);
	}	
	
	/// <summary>
	/// Called when you purchase a pack from store.
	/// Coin and racket packs go to the store purchase, a free pack is claimed directly.
	/// </summary>
	public void BtnAction ()
	{		
		SoundManager.Inst.PlaySFX (0);
		
		// The pack type comes from label text: "Coins" means a coin pack, "FREE" means a free
		// claim, anything else is a racket pack.
		if (ValTxt.text.Contains("Coins")) {
			Store.Inst.OnPurchaseItem(0,Index,_packid);
		} else if(PriceTxt.text.Contains("FREE"))
		{
			MainDashBoard.Inst.ClaimFreeMagic();
			// Removes cell 0, so the free pack is assumed to be the first racket cell.
			RacketStoreController.Inst.RemoveCell(0);
		}
		else {
			Store.Inst.OnPurchaseItem(1,Index,_packid);
		}
	}
}
