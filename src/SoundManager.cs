using UnityEngine;

/// <summary>
/// Plays the background tracks and the effects. Sound follows the player's setting, PlayerPrefs
/// "SFX" ("ON" plays, anything else is silent), which PauseScreen and SettingScreen keep;
/// MuteUnmuteAudio silences both sources for a while on top of that.
/// </summary>
public class SoundManager : MonoBehaviour {

	public static SoundManager Inst;

	[SerializeField]
	AudioSource BGSource, SFXSource;
	[SerializeField]
	AudioClip[] BGClips, SFXClips;

	void Awake () {
		Inst = this;
		BGSource.loop = true;
	}

	bool IsSoundOn {
		get { return PlayerPrefs.GetString ("SFX").Equals ("ON"); }
	}

	internal void PlayBG (int index) {
		BGSource.clip = BGClips [index];
		if (IsSoundOn)
			BGSource.Play ();
	}

	internal void StopBG () {
		BGSource.Stop ();
	}

	internal void PlaySFX (int index) {
		if (IsSoundOn)
			SFXSource.PlayOneShot (SFXClips [index]);
	}

	internal void PlaySFX (SOUND sound) {
		PlaySFX ((int)sound);
	}

	internal void StopSFX () {
		SFXSource.Stop ();
	}

	internal void MuteUnmuteAudio (bool mute) {
		BGSource.mute = mute;
		SFXSource.mute = mute;
	}
}
