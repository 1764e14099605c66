// The Menu scene's builder, continued: the parts the profile, edit-profile and dashboard popups
// need beyond blank objects.
using UnityEngine;
using UnityEngine.UI;

namespace TennisHost
{
	public static partial class Scenes
	{
		/// <summary>The dashboard's popup prefabs: more games, and the missing friends permission alert.</summary>
		static void DashboardPopups(MainDashBoard dash, Transform prefabs)
		{
			GameObject moreGames = Go("MoreGamesPopup", prefabs);
			moreGames.AddComponent<MoreGames>();
			Set(dash, "MoreGamesPopup", moreGames);
			MissingPerAlert missing = Add<MissingPerAlert>("MissingPerAlert", prefabs);
			Label("Allow access to your Facebook friends to invite them.", Part<RectTransform>(missing, "popUp", missing.transform));
			Set(dash, "MissingPerAlertPrefb", missing);
		}

		/// <summary>The edit-profile screen: a cell shows its avatar on the picture it loads, and the name field (up to 10 letters) updates the name.</summary>
		static void EditProfile(Transform canvas, Transform prefabs)
		{
			AvatarScreen avatar = Hidden(Add<AvatarScreen>("AvatarScreen", canvas));
			AvatarCell cell = Cell<AvatarCell>(null, null, prefabs);
			cell.Icon = (cell.loader = Add<IMGLoader>("Picture", cell.transform)).GetComponent<Image>();
			avatar.CellPrefeb = cell.gameObject;
			InputField name = Part<InputField>(avatar, "TxtFieldUserName", avatar.transform);
			name.characterLimit = 10;
			name.onValueChanged.AddListener(text => avatar.OnUpdateUserName());
		}
	}
}
