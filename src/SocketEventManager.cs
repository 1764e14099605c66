using UnityEngine;

/// <summary>
/// Reports match events to the analytics service.
/// </summary>
public class SocketEventManager : MonoBehaviour {

	public static SocketEventManager Inst;

	void Awake () {
		Inst = this;
	}

	/// <summary>
	/// Counts of matches left, lost and played, as the HUDs report them when a player leaves.
	/// </summary>
	internal void SubmitReportTOFirebase (int left, int lost, int played) {
		Analytics.LogEvent ("match_report", ("left", left), ("lost", lost), ("played", played));
	}
}
