// The Menu scene's screens between players: the Inbox, whose row prefab keeps its unread mark (BG)
// off until a row's thread is unread (flag "0"), as the prefab holds it.
using UnityEngine;
using UnityEngine.UI;

namespace TennisHost
{
	public static partial class Scenes
	{
		static void InboxScreen(Transform canvas, Transform prefabs)
		{
			InboxListController list = List<InboxListController>("InboxList", Hidden(Add<Inbox>("Inbox", canvas)).transform);
			InboxCell cell = Cell<InboxCell>(list, "m_cellPrefab", prefabs);
			cell.BG = Add<Image>("BG", cell.transform);
			cell.BG.enabled = false;
		}
	}
}
