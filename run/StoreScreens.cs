// The Menu scene's coin and racket screens: the Store with its coin and racket lists, and the
// coins-to-rackets converter with its alert.
using UnityEngine;
using UnityEngine.UI;

namespace TennisHost
{
	public static partial class Scenes
	{
		/// <summary>The Store: its two lists, each with its cell prefabs and as many icons as it cycles through.</summary>
		static void StoreScreen(Transform canvas, Transform prefabs)
		{
			Transform store = Hidden(Add<Store>("Store", canvas)).transform;
			CoinStoreController coins = List<CoinStoreController>("CoinStore", store);
			coins.CoinIcons = Sprites(4);
			RacketStoreController rackets = List<RacketStoreController>("RacketStore", store);
			rackets.RacketIcons = Sprites(5);
			foreach (Component list in new Component[] { coins, rackets })
			{
				Cell<StoreCell>(list, "lower_cellPrefab", prefabs);
				Cell<StoreCell>(list, "upper_cellPrefeb", prefabs);
			}
		}

		/// <summary>
		/// The converter: its slider calls the handler when moved; the alert stands beside it on the
		/// canvas, as it shows after the converter closes or without it.
		/// </summary>
		static void CointoRacketScreen(Transform canvas)
		{
			CointoRacket convert = Hidden(Add<CointoRacket>("CointoRacket", canvas));
			Part<Slider>(convert, "CoinconvertSlider", convert.transform).onValueChanged.AddListener(_ => convert.OnchanageSliderValuechange());
			convert.MagicracketAlert = Hidden(Go("MagicracketAlert", canvas).transform as RectTransform);
			convert.Magicracketdetail = Add<Text>("Magicracketdetail", convert.MagicracketAlert);
		}
	}
}
