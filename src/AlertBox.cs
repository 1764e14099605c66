/*
 * Shows an incoming head-to-head challenge alert that removes itself after ten seconds of real
 * time. Accepting checks the player's coins against the challenge bet and switches to the Menu
 * scene. A shortfall pops a not-enough-coins panel instead. Declining tells the server when the
 * game is online.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class AlertBox : MonoBehaviour
{
	public IMGLoader loader;
    public Text SenderName;
    public Text AlertDetail;
    public Text Coinvalue;                                                                                                              
    public Transform not_Enough;

	/// <summary>
	/// Uses real time, so the countdown keeps running while time scale is zero, and it runs
	/// whatever button is pressed.
	/// </summary>
	IEnumerator Start()
	{
		yield return new WaitForSecondsRealtime (10f);
		Destroy(gameObject);
	}
	public void OnAlertBtnClick(string arg)
	{		
		SoundManager.Inst.PlaySFX ((int)SFX_Sounds.BUTTON_TAP);
		if(arg.Equals("Accept"))
		{
            SoundManager.Inst.StopBG();
			// Both values are stored as strings and parsed here; for example, 500 coins against a
			// bet of 1000 takes the not-enough branch.
			if (float.Parse (GS.Inst.userInfo.Coins) >= float.Parse (GS.Inst.HthChallangePlaying.bet_coin))
			{
				GS.Inst.isAcceptReqFromPlaying = true;
				GS.Inst.isTournament = false;
				Destroy_Alert ();
				GS.Inst.LoadNextScene ("Menu");
			}
			else
			{
				not_Enough.localScale = Vector3.zero;
				// The integer overload of Random.Range excludes its upper bound, so the ease type
				// is one of the values 1 to 23.
				iTween.ScaleTo(not_Enough.gameObject, iTween.Hash("time", 0.4f, "scale", Vector3.one, "easetype", (iTween.EaseType)UnityEngine.Random.Range(1, 24), "ignoretimescale", true));
				// Waits 2.2 s after the pop-in, then shrinks the panel and calls Destroy_Alert on
				// this object.
				iTween.ScaleTo(not_Enough.gameObject, iTween.Hash("delay", 2.2f, "time", 0.4f, "scale", Vector3.zero, "easetype", (iTween.EaseType)UnityEngine.Random.Range(1, 24), "oncomplete", "Destroy_Alert", "oncompletetarget", gameObject, "ignoretimescale", true));
			}		
		}
		else
		{
			if (GS.Inst.gameMode == GameMode.Online) {
				JSONObject SendData = new JSONObject ();
				JSONObject Data = new JSONObject ();
				SendData.AddField ("en", "CFPR");
				Data.AddField ("rUserId", GS.Inst.HthChallangePlaying.ID);
				SendData.AddField ("data", Data);
				SocketHandler.Inst.SendData (SendData);
			}
			Destroy_Alert ();
		}
		
	}

	public void Destroy_Alert()
	{
		not_Enough.localScale = Vector3.zero;
		Destroy (gameObject);
	}

}
