/*
 * The more-games list panel. It widens in from zero width and downloads a JSON game list from the
 * configured URL. For each entry it creates a MoreGameCell, sets its title, bundle id and optional
 * schema, and starts its icon download. Each cell gets this object as TopParent, so launching a
 * game from a cell also closes the panel.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MoreGames : MonoBehaviour {

    [SerializeField]
    MoreGameCell _cell;

    [SerializeField]
    ScrollRect scrollRect;

    [SerializeField]
    RectTransform ListParent;

    void Awake()
    {
        // Width starts at zero so the Start tween to x = 1 animates the panel opening sideways.
        Vector3 target = new Vector3(0,1,1);
        transform.localScale = target;
    }

	void Start(){
		iTween.ScaleTo(gameObject, iTween.Hash ("x", 1, "easetype", iTween.EaseType.easeInExpo, "time", 0.3f));
		StartCoroutine (GetMoreAppsInfo ());
    }

	internal IEnumerator GetMoreAppsInfo()
    {		
		string Url = string.Empty;
		Url = TennisConfig.Inst.MoreApps_Android;

		WWW w = new WWW (Url);

		yield return w;

        // The loading indicator is hidden only on success; after a failed request it stays visible
        // and no cells are made.
        if (string.IsNullOrEmpty(w.error))
        {
            Loading.Inst.HideLodingIndicator();
            JSONObject jsonObject = new JSONObject(w.text);
            JSONObject gamesList = jsonObject.GetField("games");
            JSONObject JsonGameList = new JSONObject(JSONObject.Type.ARRAY);

            // A response without a "games" field gives no cells.
            for (int i = 0; gamesList != null && i < gamesList.Count; i++)
            {
                JsonGameList.Add(gamesList[i]);
            }

            if (JsonGameList.Count > 0)
            {
                for (int i = 0; i < JsonGameList.Count; i++)
                {
                    MoreGameCell cell = Instantiate(_cell);
                    cell.transform.SetParent(ListParent,false);
                    cell.TopParent = gameObject;
                    // ToString on a JSON string value keeps its quotes, so they are trimmed; the
                    // value "Tennis" becomes Tennis.
                    cell.SetTitle(JsonGameList[i].GetField("n").ToString().Trim('\"'));
                    // The icon coroutine runs on this panel, not on the cell, so closing the panel
                    // stops any downloads still pending.
                    StartCoroutine(cell.LoadIcon(JsonGameList[i].GetField("i").ToString().Trim('\"')));
                    cell.bundleId = JsonGameList[i].GetField("pn").ToString().Trim('\"');
                    if(JsonGameList[i].HasField("schema"))
                        cell.Schema = JsonGameList[i].GetField("schema").ToString().Trim('\"');
                }
            }
        }
    }

    public void OnClose()
    {
        SoundManager.Inst.PlaySFX((int)SFX_Sounds.BUTTON_TAP);
        Destroy(gameObject);
    }

}
