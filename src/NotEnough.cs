/*
 * Panel warning that the player lacks coins or rackets. SetLabels picks the variant and tells the
 * store which list to show. The screen-open event scales the panel in or out, and its two buttons
 * leave for the store or the dashboard.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotEnough : MonoBehaviour
{

	RectTransform _rectTrans;
	public static NotEnough Inst;
	public Text Titlelbl, Desclbl, Desclbl1;
	public Image Icon;
	public Sprite[] Iconss;

	// Use this for initialization
	void Awake()
	{
		Inst = this;
		_rectTrans = GetComponent<RectTransform>();

	}

	void OnEnable()
	{

		TennisEventManager.OnOpenUIScreen += OnOpenScreen;

	}

	void OnDisable()
	{

		TennisEventManager.OnOpenUIScreen -= OnOpenScreen;

	}

	internal void SetLabels(bool coin_racket)
	{
		// true selects the coin variant (store list 0, first icon) and false the racket variant
		// (list 1, second icon), so Iconss needs at least two sprites.
		if (coin_racket)
		{
			Store.Inst.StoreListIndex = 0;
			Titlelbl.text = "Don't Have Enough Coin!!";
			Desclbl.text = "You don't have enough coin to play this match";
			Desclbl1.text = "You have to buy COINs, tap on store.";
			Icon.sprite = Iconss[0];
		}
		else
		{
			Store.Inst.StoreListIndex = 1;
			Titlelbl.text = "Don't Have Enough Racket!!";
			Desclbl.text = "You don't have enough racket to play tournament";
			Desclbl1.text = "You have to buy RACKETs, tap on store.";
			Icon.sprite = Iconss[1];
		}
	}

	void OnOpenScreen(string str)
	{

		if (name.Equals(str))
		{

			GS.Inst.ScaleObj(_rectTrans, Vector3.one);
			UIHeader.Inst.HighLightOption(-1);
			GS.Inst.SetPrevMatch(0);
		}
		else
		{

			GS.Inst.ScaleObj(_rectTrans, Vector3.zero);
		}

	}

	public void OnStoreBtnClick()
	{
		UIHeader.Inst.HighLightOption(3);
		TennisEventManager.OpenScreen("Store");
	}


	public void OnCancleClick()
	{
		UIHeader.Inst.HighLightOption(0);
		TennisEventManager.OpenScreen("DashBoard");
	}
}
