/*
 * A yes/no confirmation for block, reject or delete. ShowAlert stores the caller and the type, and
 * OK passes that type back through OnConformed before the box hides.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAlert : MonoBehaviour
{
	
	public static UIAlert Inst;
	
	[SerializeField] Text Title;
	[SerializeField] Text MsgTxt;

	IAlertAction action;
	RectTransform _trans;

	string alertTyp ;
	
	void Awake(){
		Inst = this;
		_trans = GetComponent<RectTransform>();
	}
	
	internal void ShowAlert(IAlertAction sender,string typ,string title,string username)
	{
		Title.text = title;
		MsgTxt.text = "Are you sure you want to ";
		// An unknown type leaves the sentence unfinished, ending at "want to ".
		switch(typ)
		{
		case "block" :
			MsgTxt.text = MsgTxt.text +"block "+username+" ?";
			break;
		case "reject":
			MsgTxt.text = MsgTxt.text +"reject "+username+" ?";
			break;
		case "delete":
			MsgTxt.text = MsgTxt.text +"delete "+username+" ?";
			break;
		}
		
		action = sender;
		alertTyp = typ;
		_trans.localScale = Vector3.one;
	}
	
	void HideAlert()
	{
		_trans.localScale = Vector3.zero;

		// Cleared so that a later click without a new ShowAlert reaches no caller.
		action = null;
	}
	
	public void OnButtonClick(string arg)
	{
		SoundManager.Inst.PlaySFX(0);

		if(arg.Equals("OK"))
		{
			if(action!=null)
			{
				action.OnConformed(alertTyp);
			}
		}

		HideAlert();
	}
}
