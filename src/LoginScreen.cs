/*
 * Drives the login screen: guest and Facebook login buttons, a Facebook confirmation panel and a
 * permission alert. The panels are shown and hidden by scale, with iTween animations between them.
 * Guest login shows the confirmation panel first. Closing that panel is what starts the actual
 * guest login, through the tween's completion callback. A static Instance lets other code call
 * OpenLoginScreen, CloseScreen and ShowAlert.
 */
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;

public class LoginScreen : MonoBehaviour
{
    public static LoginScreen Instance;

    public RectTransform LoginScreenrect;
    public RectTransform FBConformScreen;
    public RectTransform PermissionAlert;

    [SerializeField]
    private Text Title;

    [SerializeField]
    private Text msg;

    [SerializeField]
    Text[] lbls;

    [SerializeField]
    Text feedTxt;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Stops any scale tweens left running from an earlier activation, so they can't override the
    /// panel scales set later.
    /// </summary>
    void OnEnable()
    {
        iTween.Stop(LoginScreenrect.gameObject);
        iTween.Stop(FBConformScreen.gameObject);
    }

    void Start()
    {
        // When the maintenance timer is running, the maintenance screen opens on top of the login
        // screen.
        if (TimerController.Inst.isRunningMMR)
        {
            TennisEventManager.OpenScreen("Maintenance");
        }
        SoundManager.Inst.StopBG();
    }

    /// <summary>
    /// Sets the final scales directly after stopping the tweens, so a half-finished GuestLogin or
    /// OnCloseFBLogin animation can't leave both panels partly visible.
    /// </summary>
    internal void OpenLoginScreen()
    {
        iTween.Stop(LoginScreenrect.gameObject);
        iTween.Stop(FBConformScreen.gameObject);

        LoginScreenrect.localScale = Vector3.one;
        FBConformScreen.localScale = Vector3.zero;

        SoundManager.Inst.StopBG();
    }

    internal void CloseScreen()
    {
        LoginScreenrect.localScale = Vector3.zero;

    }

    public void GuestLogin()
    {
        SoundManager.Inst.PlaySFX((int)SFX_Sounds.BUTTON_TAP);

        // The confirmation panel grows over 1 s while the login panel shrinks over 0.5 s; neither
        // calls back, so no login starts yet.
        iTween.ScaleTo(FBConformScreen.gameObject, iTween.Hash("x", 1, "y", 1, "time", 1, "easetype", iTween.EaseType.easeOutExpo));
        iTween.ScaleTo(LoginScreenrect.gameObject, iTween.Hash("x", 0, "y", 0, "time", 0.5f, "easetype", iTween.EaseType.easeOutExpo));
    }

    public void OnCloseFBLogin()
    {
        SoundManager.Inst.PlaySFX((int)SFX_Sounds.BUTTON_TAP);
        // LoginWithGuest runs only when this 0.3 s shrink completes. Stopping the tween first, as
        // OnEnable and OpenLoginScreen do, cancels the guest login.
        iTween.ScaleTo(FBConformScreen.gameObject, iTween.Hash(
            "x", 0,
            "y", 0,
            "time", 0.3f,
            "easetype", iTween.EaseType.easeOutExpo,
            "oncomplete", "LoginWithGuest",
            "oncompletetarget", gameObject
        ));
    }

    void LoginWithGuest()
    {
        Loading.Inst.ShowLodingIndicator();
        LoginProcess.Inst.LoginGuest();
    }

    public void FacebookLogin()
    {
        // Raised before the login call, so code that runs during the Facebook flow can see it.
        GS.Inst.isFBLoginFlow = true;
        SoundManager.Inst.PlaySFX((int)SFX_Sounds.BUTTON_TAP);

        Loading.Inst.ShowLodingIndicator();

        LoginProcess.Inst.LoginFB();
    }

    internal void ShowAlert(string title, string message)
    {
        Title.text = title;
        msg.text = message;
        // Tweens a value from 0 to 1 that OnValChange applies as the alert's scale. Ignoring time
        // scale keeps the alert animating while the game is paused.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "ignoretimescale", true, "time", 0.5f, "easetype", iTween.EaseType.easeOutExpo, "onupdate", "OnValChange", "onupdatetarget", gameObject));
    }
    internal void Hide()
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "ignoretimescale", true, "time", 0.5f, "easetype", iTween.EaseType.easeOutExpo, "onupdate", "OnValChange", "onupdatetarget", gameObject));
    }
    void OnValChange(float val)
    {
        PermissionAlert.localScale = new Vector3(val, val, val);
    }
    /// <summary>
    /// Hides the alert and the loading indicator that FacebookLogin showed.
    /// </summary>
    public void OnButtonClick()
    {
        Hide();
        Loading.Inst.HideLodingIndicator();
    }
}
