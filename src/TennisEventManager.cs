/*
 * Acts as a static hub of events: senders call a static raise method and every subscribed handler
 * runs. Each raise method first checks its event for null, so raising with no subscribers does
 * nothing instead of throwing. OpenScreen passes a screen name to every subscriber, and
 * SettingScreen shows itself only when the name matches its own GameObject name.
 */
using UnityEngine;

public class TennisEventManager : MonoBehaviour
{
    public static event System.Action<string> OnOpenUIScreen;

    public static event System.Action OnCheckRejoin;

    public static event System.Action OnCheckReMatch;

    public static event System.Action OnRematchTimeOut;

    public static event System.Action OnUserPicLoaded;

    public static event System.Action OnOppPicLoaded;

    public static event System.Action<string> OnLoadIcon;

	public static event System.Action<Sprite> OnUpdateUserIcon;

    public static event System.Action<string> OnUpdateUserName;


	public static void SetLocalNotification(bool val)
	{
		// The check avoids a null-reference exception when nothing has subscribed.
		if (OnSetLocalNotification != null) {
			OnSetLocalNotification(val);
		}		
	}

	public static event System.Action<bool> OnSetLocalNotification;

    public static void OpenScreen(string scrName)
    {
        if (OnOpenUIScreen != null)
        {
            // Every subscribed screen receives the same name, and each decides for itself whether
            // to show or hide.
            OnOpenUIScreen(scrName);
        }
    }

    // Rejoin checking
    public static void CheckForRejoin()
    {
        if (OnCheckRejoin != null)
        {
            OnCheckRejoin();
        }
    }

    public static void CheckForReMatch()
    {
        if (OnCheckReMatch != null)
        {
            OnCheckReMatch();
        }
    }

    public static void RematchTimeOut()
    {
        if (OnRematchTimeOut != null)
        {
            OnRematchTimeOut();
        }
    }

    public static void UserPicLoaded()
    {
        if (OnUserPicLoaded != null)
        {
            OnUserPicLoaded();
        }
    }

    public static void OppPicLoaded()
    {
        if (OnOppPicLoaded != null)
        {
            OnOppPicLoaded();
        }
    }

    public static void LoadIcon(string url)
    {
        if (OnLoadIcon != null)
        {
            OnLoadIcon(url);
        }
    }

	public static void UpdateUserIcon(Sprite sprite)
	{
		if (OnUpdateUserIcon != null)	{
			OnUpdateUserIcon(sprite);
		}
	}

    public static void UpdateUserName(string nm)
    {
        if (OnUpdateUserName != null)
        {
            OnUpdateUserName(nm);
        }
    }



	
}
