/*
 * A permission prompt that grows in when it starts. It shrinks and removes itself on any button
 * press, and re-requests the permission when the argument is "allow".
 */
using UnityEngine;

public class MissingPerAlert : MonoBehaviour
{

    [SerializeField]
    RectTransform popUp;

    void Start()
    {
        Scale(0, 1);
    }

    void Scale(float a1, float a2)
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", a1, "to", a2, "time", 0.5f, "easetype", iTween.EaseType.easeOutExpo, "onupdate", "OnOpen", "onupdatetarget", gameObject));

    }

    void OnOpen(float val)
    {
        popUp.localScale = new Vector3(val, val, val);
    }

    public void OnButtonClick(string arg)
    {
        // Touch is re-enabled on every press, including when the argument isn't "allow".
        GS.Inst.isCanTouchUI = true;
        if (arg.Equals("allow"))
        {
            UIHeader.Inst.MissingAndRepermission();
        }

        DestroyPrefeb();
    }

    void DestroyPrefeb()
    {
        Scale(1, 0);
        Loading.Inst.HideLodingIndicator();
        // The 0.6 s delay outlasts the 0.5 s shrink, so the animation finishes before the object
        // is removed.
        Destroy(gameObject, 0.6f);
    }

}
