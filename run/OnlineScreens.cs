// The Menu scene's screens for online play: the toss screen (matchmaking, the toss, serve or pass)
// and the tournament bracket.
using UnityEngine;
using UnityEngine.UI;

namespace TennisHost
{
	public static partial class Scenes
	{
		static void TossSelection(Transform canvas)
		{
			TossSelectionPool toss = Hidden(Add<TossSelectionPool>("TossSelection", canvas));
			Transform t = toss.transform;
			GameObject coin = Go("Coin3D", t);
			coin.AddComponent<Animator>();
			Set(toss, "Coin3D", coin);
			foreach ((string field, string text) in new[] { ("FBFrndz", "FRIENDS"), ("Globle", "GLOBAL"), ("Heads", "HEADS"), ("Tails", "TAILS"), ("Service", "SERVICE"), ("Pass", "PASS") })
				Set(toss, field, Label(text, t, field).gameObject);
			// The waiting text belongs to its indicator, which hides it.
			Part<Text>(toss, "WaitingForRespTxt", Part<RectTransform>(toss, "waitIndicator", t));
		}

		static void TournamentScreen(Transform canvas)
		{
			Tournament tournament = Hidden(Add<Tournament>("TournamentScreen", canvas));
			tournament._rectTrans = tournament.transform as RectTransform;
			// The bracket's 14 slots: 8 in the first round, 4 in the second, 2 in the final.
			tournament.ProfileLoader = new RectTransform[14];
			tournament.CoutryLoader = new RectTransform[14];
			for (int i = 0; i < 14; i++)
			{
				Transform slot = Go("Slot" + i, tournament.transform).transform;
				tournament.ProfileLoader[i] = Go("Profile", slot).transform as RectTransform;
				tournament.CoutryLoader[i] = Go("Country", slot).transform as RectTransform;
				tournament.users.Add(new user_Tournament
				{
					user_obj = Add<Image>("User", slot), user_name = Add<Text>("Name", slot),
					url_loader = Add<IMGLoader>("Picture", tournament.ProfileLoader[i]), country_url_loader = Add<IMGLoader>("Flag", tournament.CoutryLoader[i])
				});
			}
		}
	}
}
