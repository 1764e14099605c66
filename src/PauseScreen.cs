/*
 * Drives the pause menu. Awake shows Resume in non-online modes and Back in online play. Start
 * restores the sound icon and mute state from the "SFX" PlayerPrefs key. OnPauseOptionSelect
 * routes button presses to SplitHUDManager in split mode and to HUDManager otherwise, and
 * MovePauseScreen slides the strips and scales the options panel in or out.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseScreen : MonoBehaviour {
	public static PauseScreen Inst;
	public GameObject PauseOptionsObj;

	[SerializeField]GameObject ResumeBtn;
	[SerializeField]GameObject BackBtn;
	public Image SoundIcon;

	void Awake () {
		Inst = this;
		BackBtn.SetActive (false);
		ResumeBtn.SetActive (false);
		// Exactly one of the two buttons stays active; online play gets Back instead of Resume.
		if (GS.Inst.gameMode != GameMode.Online) {
			ResumeBtn.SetActive (true);
		} else {
			BackBtn.SetActive (true);
		}
	}

	void Start(){
		// Any value other than "ON", including an unset key, is treated as muted.
		if (PlayerPrefs.GetString ("SFX").Equals ("ON")) {
			SoundIcon.sprite = HUDAssets.Inst.SoundSprite.Normal;
			SoundManager.Inst.MuteUnmuteAudio (false);
		} else {
			SoundIcon.sprite = HUDAssets.Inst.SoundSprite.Selected;
			SoundManager.Inst.MuteUnmuteAudio (true);
		}
	}

	#region Animation Movement
	internal void MovePauseScreen (bool isIN) {
		if (isIN) {
			// The strips move from 800 to 0 on the way in and from 0 to 800 on the way out. Both
			// tweens ignore timescale, so they animate while the game is paused.
			UITransitions.Inst.MoveStrips (800, 0);
			iTween.ScaleTo (PauseOptionsObj, iTween.Hash ("x", 1, "y", 1, "z", 1, "time", 1, "easetype", iTween.EaseType.easeOutExpo,"ignoretimescale", true));
		} else {
			// Time scale is restored before the exit tweens start, so play resumes while the panel
			// is still shrinking.
			Time.timeScale = 1;
			UITransitions.Inst.MoveStrips (0, 800);
			iTween.ScaleTo (PauseOptionsObj, iTween.Hash ("x", 0, "y", 0, "z", 0, "time", 0.2f, "easetype", iTween.EaseType.easeOutExpo,"ignoretimescale", true));
		}
	}
	#endregion

	#region BtnCall
	/// <summary>
	/// arg comes from the button's string parameter. "Quit" does nothing in either mode.
	/// </summary>
	public void OnPauseOptionSelect (string arg) {
		SoundManager.Inst.PlaySFX (0);
		if (GS.Inst.gameMode == GameMode.SpliteMode) {
			switch (arg) {
			case "Resume":
				SplitHUDManager.Inst.checkHUDstop = false;
				MovePauseScreen (false);
				// Constant.isPSO is cleared one second later through GS.ResetTouch, not at once.
				GS.Inst.Invoke ("ResetTouch", 1);
				SplitHUDManager.Inst.PauseScreenRect.gameObject.SetActive (false);
				break;
			case "Quit":
				break;
			case "Menu":
				SplitHUDManager.Inst.checkHUDstop = false;
				SplitHUDManager.Inst.ShowAlertBox (true);
				break;
			case "sound":
				ToggleSound ();
				break;
			}
		} else {
			switch (arg) {
			case "Resume":
				HUDManager.Inst.checkHUDstop = false;
				MovePauseScreen (false);
				HUDManager.Inst.PauseScreenRect.gameObject.SetActive (false);
				GS.Inst.Invoke ("ResetTouch", 1);
				break;
			case "Quit":
				break;
			case "Menu":
				HUDManager.Inst.checkHUDstop = false;
				HUDManager.Inst.ShowAlertBox (true);
				break;
			case "sound":
				ToggleSound ();
				break;
			}
		}
	}

	/// <summary>
	/// Anything other than "ON" flips to "ON". The audio, the icon and PlayerPrefs are then all
	/// updated to match the new value.
	/// </summary>
	void ToggleSound () {
		string _val = PlayerPrefs.GetString ("SFX");
		if (_val == "ON") {
			_val = "OFF";
			SoundManager.Inst.MuteUnmuteAudio (true);
		} else {
			_val = "ON";
			SoundManager.Inst.MuteUnmuteAudio (false);
		}

		if (_val == "ON") {
			SoundIcon.sprite = HUDAssets.Inst.SoundSprite.Normal;
		} else {
			SoundIcon.sprite = HUDAssets.Inst.SoundSprite.Selected;
		}

		PlayerPrefs.SetString ("SFX", _val);
	}
	#endregion
}
