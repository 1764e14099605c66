/*
 * Shows this alert with the loading indicator when a screen-open event names this object, and
 * hides both for any other screen. A rejoin check clears the rejoin flag when it is set, and
 * otherwise resets the previous match.
 */
using UnityEngine;

public class RejoinAlert : MonoBehaviour
{

    RectTransform _rectTrans;

    void Awake()
    {
        _rectTrans = GetComponent<RectTransform>();
    }

    void OnEnable()
    {
        // Subscriptions exist only while the alert is enabled, so a disabled alert ignores screen
        // and rejoin events.
        TennisEventManager.OnCheckRejoin += HandleOnCheckRejoin;
        TennisEventManager.OnOpenUIScreen += OnOpenScreen;
    }

    void OnDisable()
    {
        TennisEventManager.OnCheckRejoin -= HandleOnCheckRejoin;
        TennisEventManager.OnOpenUIScreen -= OnOpenScreen;
    }

    void OnOpenScreen(string str)
    {
        if (name.Equals(str))
        {
            GS.Inst.ScaleObj(_rectTrans, Vector3.one);
            Loading.Inst.ShowLodingIndicator();
        }
        else
        {
            GS.Inst.ScaleObj(_rectTrans, Vector3.zero);
            Loading.Inst.HideLodingIndicator();
        }
    }

    void HandleOnCheckRejoin()
    {
        if (GS.Inst.isCanRejoin)
        {
            GS.Inst.isCanRejoin = false;
        }
        else
        {
            GS.Inst.SetPrevMatch(0);
        }
        
    }
}
