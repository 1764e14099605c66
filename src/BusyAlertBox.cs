/*
 * A pop-up box that scales in when it starts. The OK button closes it; when that button is
 * inactive, the box destroys itself 3 seconds after starting.
 */
using UnityEngine;
using UnityEngine.UI;

public class BusyAlertBox : MonoBehaviour
{
    [SerializeField]
    private RectTransform transBox;

    public Text Title;
    public Text Msg;
    public GameObject OkBtn;
    internal string senderName;

    /// <summary>
    /// Starts at zero scale so the box does not appear at full size before its tween runs.
    /// </summary>
    void Awake() { transBox.localScale = Vector3.zero; }

    void Start()
    {
        Animate(true);
        if (!OkBtn.activeSelf)
            Destroy(gameObject, 3f);
    }

    void Animate(bool IN)
    {
        float from, to;
        // In the Menu scene the box scales between 0 and 1. In other scenes, opening scales it
        // from 0 up to 0.5 and closing from 0.5 to 0.
        if (GS.Inst.GetCurrentScene.Equals("Menu"))
        {
            from = IN ? 0 : 1;
            to = IN ? 1 : 0;
        }
        else
        {
            from = IN ? 0 : 0.5f;
            to = IN ? 0.5f : 0;
        }

        // iTween calls OnAnimate by name with each value between from and to over 0.5 s.
        iTween.ValueTo(gameObject, iTween.Hash("from", from, "to", to, "time", 0.5f, "easetype", iTween.EaseType.easeOutExpo, "onupdate", "OnAnimate", "onupdatetarget", gameObject));
    }

    void OnAnimate(float val) { transBox.localScale = new Vector3(val, val, val); }

    public void OnButtonClick(string arg)
    {
        SoundManager.Inst.PlaySFX(SOUND.UI_CLICK);
        switch (arg)
        {
            case "OK":
                Animate(false);
                // Destroying after 1 s lets the 0.5 s closing tween finish first.
                Destroy(gameObject, 1f);
                break;
        }
    }
}
