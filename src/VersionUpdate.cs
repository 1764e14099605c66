/*
 * A version-update popup for both an optional and a mandatory update. Show chooses the texts and
 * whether the later button appears, then grows the popup from zero. Hide shrinks it back and, when
 * that finishes, zeroes the root's scale. The root and the popup are scaled separately.
 */
using UnityEngine;
using UnityEngine.UI;

public class VersionUpdate : MonoBehaviour
{
    public static VersionUpdate Inst;

    [SerializeField]
    RectTransform Popup;

    [SerializeField]
    RectTransform laterBtn;

    [SerializeField]
    RectTransform UpdateBtn;

    [SerializeField]
    Text Msg;

    [SerializeField]
    Text Title;

    void Awake()
    {
        Inst = this;
    }

    /// <summary>
    /// True means an optional update and false a mandatory one.
    /// </summary>
    internal void Show(bool val)
    {

        if (val)
        {
            Title.text = "New Version Available";
            Msg.text = "New version with exciting features is available. Download Now!";
        }
        else
        {
            Title.text = "Mandatory Version Update";
            Msg.text = "New version with exciting features is available, you must upgrade to play this game!";
        }

        laterBtn.gameObject.SetActive(val);
        // With the later button hidden, the update button moves from x = 0 to x = 100 while y
        // stays 40.
        UpdateBtn.anchoredPosition = new Vector2(val ? 0 : 100, 40);
        // The root must be visible before the popup's 0-to-1 tween, since HideParent may have
        // zeroed it.
        transform.localScale = Vector3.one;

        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "ignoretimescale", true, "time", 0.5f, "easetype", iTween.EaseType.easeOutExpo, "onupdate", "OnValChange", "onupdatetarget", gameObject));
    }

    internal void Hide()
    {
        // With no completion target given, HideParent is called on this object once the bounce
        // ends.
        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "ignoretimescale", true, "time", 0.5f, "easetype", iTween.EaseType.easeOutBounce, "onupdate", "OnValChange", "onupdatetarget", gameObject, "oncomplete", "HideParent"));
    }

    void OnValChange(float val)
    {
        Popup.localScale = new Vector3(val, val, val);
    }

    void HideParent()
    {
        transform.localScale = Vector3.zero;
    }
}
