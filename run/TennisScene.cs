// The Tennis and TennisSplit scenes' builders: the court, the players, the ball and the match HUD.
using UnityEngine;
using UnityEngine.UI;

namespace TennisHost
{
	public static partial class Scenes
	{
		static void Tennis()
		{
			Transform canvas = Canvas();
			LoadingIndicator(canvas);
		}

		static void TennisSplit()
		{
			Transform canvas = Canvas();
			LoadingIndicator(canvas);
		}
	}
}
