using UnityEngine;

/// <summary>
/// Decides when a full-screen ad shows: each chance shows one with the probability (in percent)
/// that the server's config gives as ADD_POSSIBILITY. The ad itself comes from the ad network.
/// </summary>
public class AdMobAdsManager : MonoBehaviour {

	public static AdMobAdsManager Inst;

	internal int AdsProbability = 0;
	internal bool isDashboardadshow = false;

	void Awake () {
		Inst = this;
	}

	internal void ShowFullScreenAd () {
		if (Random.Range (0, 100) < AdsProbability)
			PelravoFirebase.Inst.ShowInterstitial ();
	}
}
