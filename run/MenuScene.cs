// The Menu scene's builder: the header, the dashboard and every screen and popup the menu opens,
// each named as the scripts open it (TennisEventManager.OpenScreen) and closed (scaled to 0) but
// the dashboard, as the scene holds them.
using UnityEngine;
using UnityEngine.UI;

namespace TennisHost
{
	public static partial class Scenes
	{
		/// <summary>A part of a screen that the code names by a field, placed under the given parent.</summary>
		internal static T Part<T>(object owner, string field, Transform parent) where T : Component
		{
			T part = typeof(T) == typeof(RectTransform) ? (T)(Component)Go(field, parent).transform : Add<T>(field, parent);
			Set(owner, field, part);
			return part;
		}

		/// <summary>A list: its controller on a scroll view.</summary>
		static T List<T>(string name, Transform parent) where T : Component
		{
			GameObject go = Go(name, parent);
			go.AddComponent<ScrollRect>().content = Go("Content", go.transform).transform as RectTransform;
			return go.AddComponent<T>();
		}

		/// <summary>A list cell prefab, with the layout size its list reads.</summary>
		static T Cell<T>(object owner, string field, Transform prefabs) where T : Component
		{
			GameObject go = Go(field ?? typeof(T).Name, prefabs);
			go.AddComponent<LayoutElement>().preferredWidth = 200;
			T cell = go.AddComponent<T>();
			if (field != null) Set(owner, field, cell);
			return cell;
		}

		static Sprite[] Sprites(int n)
		{
			var sprites = new Sprite[n];
			for (int i = 0; i < n; i++) sprites[i] = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);
			return sprites;
		}

		static void Menu()
		{
			Transform canvas = Canvas();

			UIHeader header = Add<UIHeader>("UIHeader", canvas);
			Transform h = header.transform;
			foreach (string field in new[] { "TxtName", "TxtCoin", "TxtRacket", "TxtFrndz" }) Part<Text>(header, field, h);
			header.InboxBuzz = Go("InboxBuzz", h);
			Part<Text>(header, "InboxBuzzCount", header.InboxBuzz.transform);
			header.NotifBuzz = Go("NotifBuzz", h);
			Part<Text>(header, "NotifBuzzCount", header.NotifBuzz.transform);
			Label("Login with Facebook to invite your friends.", Hidden(Part<RectTransform>(header, "FBLoginAlertBox", h)));

			MainDashBoard dash = Add<MainDashBoard>("DashBoard", canvas);
			Transform d = dash.transform;
			Transform prefabs = PrefabHolder(d);
			Set(dash, "transCanvas", canvas);
			Label("PLAY", d);
			Part<Text>(dash, "Reference_Txt", Part<RectTransform>(dash, "Rate_feedback_detail", d));
			Part<Text>(dash, "MagicRacketTxt", Part<RectTransform>(dash, "MagicScreen", d));
			Part<Text>(dash, "MMNTimerTxt", Hidden(Part<RectTransform>(dash, "MMNTimerBox", d)));
			Part<RectTransform>(dash, "EnoughBetScreenPopup", Part<RectTransform>(dash, "EnoughBetScreen", d));
			dash.TossSelectionDetailTxt = Add<Text>("TossSelectionDetailTxt", dash.TossSelectionScreen = Go("TossSelectionScreen", d).transform as RectTransform);
			dash.Offlinealert = OfflineAlert(d);
			RectTransform split = Hidden(Part<RectTransform>(dash, "splitOptionSelector", d));
			foreach (string sets in new[] { "ONE SET", "THREE SET", "FIVE SET", "CANCEL" }) Label(sets, split);
			DashboardPopups(dash, prefabs);

			Hidden(Add<SettingScreen>("Setting", canvas));
			StoreScreen(canvas, prefabs);
			Transform buddies = Hidden(Add<Buddies>("Buddies", canvas)).transform;
			List<FBBuddiesController>("FBBuddies", buddies);
			List<GlobBuddiesController>("GlobBuddies", buddies);
			List<BlockedBuddiedController>("BlockedBuddies", buddies);
			Transform board = Hidden(Add<Leaderboard>("Leaderboard", canvas)).transform;
			List<LBGlobWeekController>("GlobalWeekly", board);
			List<LBGlobAlltimeController>("GlobalAllTime", board);
			List<LBFriendWeekController>("FriendsWeekly", board);
			List<LBFriendAlltimeController>("FriendsAllTime", board);
			InboxScreen(canvas, prefabs);
			List<NotificationListController>("NotificationList", Hidden(Add<NotificationScreen>("Notification", canvas)).transform);
			Hidden(Add<FeedBackScreen>("FeedBack", canvas));
			SelectCoin selectCoin = Hidden(Add<SelectCoin>("SelectCoin", canvas));
			Cell<SelectCoinCell>(selectCoin, "Coin_cell", prefabs);
			Set(selectCoin, "CoinIcons", Sprites(5));
			TossSelection(canvas);
			Set(Hidden(Add<OnLineFBFrndz>("OnLineFBFrndz", canvas)), "FrndCellPrefb", Cell<OnlineFrndCell>(null, null, prefabs).gameObject);
			TournamentScreen(canvas);
			Hidden(Add<NotEnough>("NotEnough", canvas));
			Hidden(Add<RejoinAlert>("RejoinMatch", canvas));
			Hidden(Add<ProfileScreen>("ProfileScreen", canvas));
			EditProfile(canvas, prefabs);
			Hidden(Add<Chat>("Chat", canvas));
			Hidden(Add<AdminChat>("AdminChat", canvas));
			CointoRacketScreen(canvas);
			BackToLobby back = Add<BackToLobby>("BackToLobby", canvas);
			back.message = Add<Text>("Message", back.AlertBox = Hidden(Go("AlertBox", back.transform).transform as RectTransform));
			Hidden(Add<UIAlert>("UIAlert", canvas));
			Hidden(Add<DataAlert>("DataAlert", canvas));
			Label("You are logged in on another device.", Hidden(Add<AnotherFBLoginAlert>("AnotherFBLoginAlert", canvas)).transform);
			Add<NotificationAlert>("NotificationAlert", canvas);
			Add<FrndReqAlertBox>("FrndReqAlertBox", canvas);
			LoadingIndicator(canvas);
		}
	}
}
