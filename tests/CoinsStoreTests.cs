// J14-J16: free coins, the store, rackets.
using System.Linq;
using System.Text.RegularExpressions;
using TennisHost;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class CoinsStoreTests
	{
		/// <summary>
		/// An exact match against one whole visible text, so "10" is not found inside a longer
		/// label such as 5,010.
		/// </summary>
		static bool ShowsText(string text) => GameHost.VisibleTexts().Contains(text);
		/// <summary>
		/// The first visible text made of two digits, a colon and two digits, such as 04:59, or
		/// null if none is shown.
		/// </summary>
		static string Countdown() => GameHost.VisibleTexts().FirstOrDefault(t => Regex.IsMatch(t, @"^\d\d:\d\d$"));

		[Fact]
		public void FreeCoinsCountDownAndAreCollectedOnce()
		{
			using var game = new Game();
			game.GuestLogin();
			// A new player has one interval's coins waiting while the next one counts down.
			game.Until(() => ShowsText("10") && Countdown() != null, "the gained coins and the countdown");
			string first = Countdown();
			// A countdown text different from the first one proves that it is running.
			game.Until(() => Countdown() != first, "the countdown to tick");

			game.Do("MainDashBoard.OnButtonClick CB");
			// Collecting adds the 10 waiting coins to the starting 5,000, giving 5,010 in the
			// header, and the 10 label goes away.
			game.Until(() => game.Shows("5,010") && !ShowsText("10"), "the collected coins in the header");
			// A second click right after collecting must not send another CB, so the count stays
			// at 1.
			game.Do("MainDashBoard.OnButtonClick CB");
			game.Wait(0.5);
			Assert.Equal(1, game.Got("CB"));
		}

		[Fact]
		public void StorePacksAreBoughtOnlyWhenPaidAndTheFreePackIsClaimed()
		{
			using var game = new Game();
			game.GuestLogin();
			game.Do("UIHeader.OnButtonClick 3");
			game.Until(() => game.Shows("200,000 Coins") && game.Shows("$19.99 Only"), "the coin packs");
			// Without a paid purchase, the buy click shows no loading screen (scale 0 on x) and
			// sends no STORE_ORDER.
			game.Do("StoreCell.BtnAction");
			game.Wait(0.3);
			Assert.Equal(0, Loading.Inst.transform.localScale.x);
			Assert.Equal(0, game.Got("STORE_ORDER"));

			// After PayNextPurchase the same click buys the first pack: 5,000 coins on top of the
			// 5,000 held gives 10,000.
			OnePF.OpenIAB.PayNextPurchase();
			game.Do("StoreCell.BtnAction");
			game.Until(() => game.Shows("5,000 coins are purchased successfully!") && game.Shows("10,000"), "the purchase message and the new coins");

			game.Do("RacketStoreController.SetInFront");
			game.Until(() => game.Shows("FREE") && game.Shows("100 Rackets"), "the racket packs");
			game.Do("StoreCell.BtnAction");
			// Claiming the free racket pack raises the header count to 6 and removes the FREE
			// label, with exactly one CLAIM_BONUS.
			game.Until(() => ShowsText("6") && !game.Shows("FREE"), "the free racket in the header");
			Assert.Equal(1, game.Got("CLAIM_BONUS"));
		}

		[Fact]
		public void CoinsBecomeRacketsAndTheDailyRacketIsClaimed()
		{
			using var game = new Game();
			game.GuestLogin();
			Assert.True(game.Shows("Hey, You have got 1 FREE\nracket today!"));
			game.Do("MainDashBoard.MagicRacket claim");
			game.Until(() => ShowsText("6"), "the daily racket in the header");

			game.Do("MainDashBoard.OnCointoRacketClick");
			game.Until(() => game.Shows("Would you like to convert 1,000\n coins to 1 racket?"), "the converter");
			// At 5 on the slider, 5 × 1,000 = 5,000 coins are converted, which is all the player
			// has, so 0 remain.
			game.Do("CointoRacket.CoinconvertSlider = 5");
			Assert.True(game.Shows("You have 0 coins as remain."));
			game.Do("CointoRacket.OnConvertScreenBtnClick yes");
			// The 5 new rackets on top of 6 give 11, and the 5,000 coins are no longer shown.
			game.Until(() => game.Shows("Coins converting to racket successfully !!") && ShowsText("11") && !game.Shows("5,000"), "the converted rackets");

			game.Until(() => !game.Shows("Coins converting"), "the alert to hide itself");
			game.Do("MainDashBoard.OnCointoRacketClick");
			// With 0 coins the converter shows a refusal instead, and CTR was sent only once, for
			// the earlier conversion.
			game.Until(() => game.Shows("you do not have enough coins to convert into racket"), "the too-few-coins alert");
			Assert.Equal(1, game.Got("CTR"));
		}

		[Fact]
		public void ABetAboveTheCoinsOpensNotEnoughThenTheStore()
		{
			using var game = new Game();
			game.GuestLogin();
			var me = game.Server.State.UsersSnapshot().Single(u => u.DeviceId == SystemInfo.deviceUniqueIdentifier);
			// Coins are set to 0 under the server's Sync lock, so the 100-coin challenge is more
			// than the player has.
			lock (game.Server.State.Sync) me.Coins = 0;
			using var friend = new Peer(game, "friend-device");
			friend.Send("FPR", "{\"rUserId\":\"" + me.Id + "\",\"type\":\"1\",\"coins\":\"100\"}");
			game.Until(() => game.Shows(friend.Id.Replace("u", "Guest")), "the challenge");
			game.Do("FrndReqAlertBox.OnButtonCLicke Accept");
			game.Until(() => game.Shows("Don't Have Enough Coin!!"), "the not-enough screen");
			// Even without enough coins, accepting must answer the challenger with a CFPRR.
			friend.Next("CFPRR");

			game.Do("NotEnough.OnStoreBtnClick");
			game.Until(() => game.Shows("5,000 Coins"), "the coin packs");
		}
	}
}
