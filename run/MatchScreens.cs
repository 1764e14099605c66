// The Menu's part for the matches played on one device: the dashboard's offer to resume the
// practice match saved when the app went to the background.
using UnityEngine;

namespace TennisHost
{
	public static partial class Scenes
	{
		/// <summary>Closed until MainDashBoard.Start finds a saved practice match; its buttons call OnOfflineGameState.</summary>
		static RectTransform OfflineAlert(Transform dash)
		{
			RectTransform alert = Hidden(Go("Offlinealert", dash).transform as RectTransform);
			Label("Resume your unfinished Quick Play match?", alert);
			Label("YES", alert);
			Label("NO", alert);
			return alert;
		}
	}
}
