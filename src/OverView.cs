/*
 * Shows a head-to-head stats card before an online match. Start hides the panel and leaves it
 * hidden for help, non-online, rejoined or result-declared cases. Otherwise it fills in both
 * players' names, pictures and stats from GS, fades the card in, holds it for three seconds and
 * fades it out. Visibility is driven by scale, and opacity by an iTween value that feeds the
 * CanvasGroup alpha.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Text slots for one player's column; the player and the opponent each have one.
/// </summary>
[System.Serializable]
public class UIOverviewInfo {
	public Text Name;
	public Text WinProbTxt;
	public Text TotalmatchTxt;
	public Text TotalwinTxt;
	public Text AcesTxt;
	public Text DoublefaultsTxt;
	public Text NetapproachTxt;
}

[RequireComponent (typeof(CanvasGroup))]
public class OverView : MonoBehaviour {
	public static OverView Inst;

	[SerializeField]private IMGLoader PlayerIcon;
	[SerializeField]private IMGLoader OppIcon;

	[SerializeField]private UIOverviewInfo PlayerInfo;
	[SerializeField]private UIOverviewInfo OppInfo;

	[SerializeField] RectTransform _trans;
	[SerializeField] CanvasGroup group;
	void Awake () {
		Inst = this;
		// Hidden by zero scale rather than by deactivation, so Start still runs on this object.
		_trans.localScale = Vector3.zero;
	}

	internal void isShow (bool val) {
		_trans.localScale = val ? Vector3.one : Vector3.zero;
	}

	IEnumerator Start () {
		isShow (false);
		if (GS.Inst._isHelp) {
			yield break;
		}
		// isResultDeclare is cleared on every path past the help check, so a declared result
		// suppresses the card only once.
		if (GS.Inst.gameMode != GameMode.Online || GS.Inst.curInningInfo.isRejoined || GS.Inst.isResultDeclare) {
			GS.Inst.isResultDeclare = false;
			yield break;
		}
		GS.Inst.isResultDeclare = false;

		PlayerInfo.Name.text = GS.Inst.userInfo.Name;
		OppInfo.Name.text = GS.Inst.OppInfo.Name;

		PlayerIcon.LoadIMG (GS.Inst.userInfo.PicUrl, false);
		OppIcon.LoadIMG (GS.Inst.OppInfo.PicUrl, false);

		SetData (PlayerInfo, GS.Inst.userInfo.overView);
		SetData (OppInfo, GS.Inst.OppInfo.overView);
		isShow (true);
		SetHUD (0f,1f);
		// Real-time waits keep this timing even when Time.timeScale changes.
		yield return new WaitForSecondsRealtime (3);
		SetHUD (1f, 0f);
		yield return new WaitForSecondsRealtime (0.5f);
		isShow (false);
	}

	void SetData (UIOverviewInfo uiInfo,OverViewInfo info) {
		uiInfo.TotalmatchTxt.text = info.Totalmatch;
		uiInfo.TotalwinTxt.text = info.Totalwin;
		uiInfo.AcesTxt.text = info.Aces;
		uiInfo.DoublefaultsTxt.text = info.Doublefaults;
		uiInfo.NetapproachTxt.text = info.Netapproach;
		// For example, a WinProb of 62 shows "62%".
		uiInfo.WinProbTxt.text = info.WinProb + "%";
	}

	internal void SetHUD (float a,float b) {
		// The tween runs on the CanvasGroup's object but calls FadeInUI on this object by name on
		// each update, so renaming FadeInUI stops the fade.
		iTween.ValueTo (group.gameObject, iTween.Hash ("from", a, "to", b, "time", 0.5f, "onupdate", "FadeInUI", "onupdatetarget", gameObject, "ignoretimescale", true));
	}

	void FadeInUI(float val){
		group.alpha = val;
	}
}
