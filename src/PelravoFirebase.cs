using UnityEngine;

/// <summary>
/// Keeps an interstitial ad loaded and shows it. isAdShow is set while an ad covers the game, so
/// the pause it causes is not taken for the player leaving the app.
/// </summary>
public class PelravoFirebase : MonoBehaviour {

	public static PelravoFirebase Inst;

	internal bool isAdShow = false;

	void Awake () {
		Inst = this;
	}

	internal void LoadInterstial () {
		if (!AdNetwork.InterstitialLoaded)
			AdNetwork.LoadInterstitial ();
	}

	internal void ShowInterstitial () {
		LoadInterstial ();
		isAdShow = true;
		AdNetwork.ShowInterstitial (OnAdClosed);
	}

	void OnAdClosed () {
		isAdShow = false;
		LoadInterstial ();
	}
}
