/*
 * Coordinates a rematch after a match ends. Online, OnReplay sends a REMATCH message and
 * OnReplayByOpp records the opponent's answer. Once both the user's click and the opponent's
 * acceptance are in, whichever comes second schedules StartRematch one second later. Offline,
 * replay only sets the quick-replay flags and returns to the menu.
 */
using UnityEngine;

public class ReMatch : MonoBehaviour {
	public static ReMatch Inst;
	bool isRematchClicked = false;
	bool isGotReplayfromOpp = false;

	#region Awake
	void Awake () {
		Inst = this;
	}
	#endregion

	void OnEnable () {
		// Subscribed only while this component is enabled.
		TennisEventManager.OnRematchTimeOut += RematchTimeOut;
	}
	void OnDisable () {
		TennisEventManager.OnRematchTimeOut -= RematchTimeOut;
	}

	void RematchTimeOut () {
		GameResult.Inst.BtnUserRematch.interactable = false;
	}

	#region UIReplayByUser
	public void OnReplay (UnityEngine.UI.Button btn) {
		SoundManager.Inst.PlaySFX (0);
		// Home stays disabled while waiting; only an opponent decline enables it again.
		GameResult.Inst.BtnHome.interactable = false;
		if (GS.Inst.gameMode == GameMode.Online) {
			GameResult.Inst.SetReMatchMSG ("user", "I want to play");
			btn.gameObject.SetActive (false);
			JSONObject _data = new JSONObject ();
			_data.AddField ("ID", GS.Inst.userInfo.ID);
			_data.AddField ("rUserId", GS.Inst.curInningInfo.OppID);
			_data.AddField ("type", GS.Inst.curInningInfo.targetSets.ToString ());
			_data.AddField ("coins", GS.Inst.curInningInfo.bet_coin.ToString ());
			JSONObject _main = new JSONObject ();
			_main.AddField ("en", "REMATCH");

			_main.AddField ("data", _data);
			SocketHandler.Inst.SendData (_main);

			isRematchClicked = true;
			// This covers the case where the opponent answered first, so the user's click
			// completes the pair.
			if (isGotReplayfromOpp) {
				GS.Inst.curInningInfo.isgotRematch = true;
				Invoke ("StartRematch", 1f);
			}
		} else {
			GS.Inst.QuickReplay = true;
			GS.Inst.isCanRePlay = true;
			Loading.Inst.ShowLodingIndicator ();
			GS.Inst.LoadNextScene ("Menu");
		}
	}
	#endregion

	#region ReplayByOpp
	/// <summary>
	/// A negative res is treated as a decline, and zero or more as an acceptance.
	/// isGotReplayfromOpp is set in both cases.
	/// </summary>
	internal void OnReplayByOpp (int res) {
		isGotReplayfromOpp = true;
		if (res < 0) {
			if (isRematchClicked)
				GameResult.Inst.SetReMatchMSG ("opp", "I'm busy now");
			GameResult.Inst.BtnUserRematch.gameObject.SetActive (false);
			GameResult.Inst.BtnNewMatch.gameObject.SetActive (true);
			GameResult.Inst.BtnHome.interactable = true;
			GS.Inst.curInningInfo.isgotRematch = false;
			GS.Inst.isCanRejoin = false;
			// The saved match marker goes back to 0, so WaitScene no longer treats a match as
			// pending.
			GS.Inst.SetPrevMatch (0);
		} else {
			GameResult.Inst.SetReMatchMSG ("opp", "I want to play");
			if (isRematchClicked) {
				GS.Inst.curInningInfo.isgotRematch = true;
				Invoke ("StartRematch", 1f);
			}
		}
	}

	void StartRematch () {
		// HOME is sent only online when no rematch was agreed, but the Menu scene loads in every
		// case.
		if (!GS.Inst.curInningInfo.isgotRematch && GS.Inst.gameMode == GameMode.Online) {
			JSONObject _data = new JSONObject ();
			JSONObject _main = new JSONObject ();

			_main.AddField ("en", "HOME");
			_main.AddField ("data", _data);
			SocketHandler.Inst.SendData (_main);
		}
		GS.Inst.LoadNextScene ("Menu");
	}
	#endregion
}
