/*
 * Shows or hides a slow-connection panel based on the current scene. OnNwConnetionSlow only logs
 * on Splash, shows the panel on Loading only while AssetLoader's LoadingObj is inactive, and in
 * online Menu or Tennis prefers the loading indicator, falling back to the panel.
 * ShowConnetionError opens the panel with a looping tower-fill animation, and OnNwConnected closes
 * it and stops the tween.
 */
using UnityEngine.UI;
using UnityEngine;

public class NetworkPreLoader : MonoBehaviour
{
    public static NetworkPreLoader Inst;
    [SerializeField]
    private Image NwTowerIcon;
    private void Awake()
    {
        Inst = this;
    }
    internal void OnNwConnetionSlow()
    {
        string _cur = GS.Inst.GetCurrentScene;
        switch (_cur)
        {
            case "Splash":
                Debug.Log("Splash Screen Does nnot have connected socket !!!");
                break;
            case "Loading":
                if (AssetLoader.Inst != null && !AssetLoader.Inst.LoadingObj.activeSelf)
                {
                    ShowConnetionError();
                }
                break;
            case "Menu":
            case "Tennis":
                if (GS.Inst.gameMode == GameMode.Online)
                {
                    if (Loading.Inst != null)
                    {
                        Loading.Inst.ShowLodingIndicator();
                    }
                    else
                    {
                        ShowConnetionError();
                    }
                }
                break;
        }
    }
    internal void ShowConnetionError()
    {
        // The scale check stops repeated calls from starting a second looping tween.
        if (transform.localScale.x < 1f)
        {
            transform.localScale = Vector3.one;
            NwTowerIcon.fillAmount = 0f;
            // The ping-pong loop runs until OnNwConnected calls iTween.Stop on this object.
            iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 1.5f, "easetype", iTween.EaseType.easeInOutSine, "looptype", iTween.LoopType.pingPong, "onupdate", "AnimateIcon", "onupdatetarget", gameObject, "ignoretimescale", true));
        }
    }
    internal void OnNwConnected()
    {
        transform.localScale = Vector3.zero;
        iTween.Stop(gameObject);
        NwTowerIcon.fillAmount = 0f;
    }
    void AnimateIcon(float val)
    {
        NwTowerIcon.fillAmount = val;
    }
}
