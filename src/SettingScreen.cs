/*
 * Drives the settings panel: it turns the saved sound and notification choices and the user's
 * gender and side into button labels, colours and icons, and sends change requests over the
 * socket. Sound toggles locally at once. Side, notification and gender changes follow a two-step
 * pattern: SideSetup, NotificationSetup or GenderSetup locks touch input, shows the loading
 * indicator, sends a request and schedules ResetClickControll as a timed fallback. ChangeSide,
 * SetPushNotification or ChangeGender then flips the label, cancels that fallback and unlocks
 * input. Screen visibility is driven by the OnOpenUIScreen broadcast, which this panel joins while
 * enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingScreen : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake, so the last instance to wake is the one reached through Inst.
	/// </summary>
	public static SettingScreen Inst;		
	public Image SoundIcon, NotificIcon, UserType,UserSide;
	public Button UserSideBtn;

	public Sprite[] SoundSprites; 
	public Sprite[] NotiSprites;
	public Sprite[] UserSprites;
	public Sprite[] UserSideSprites;

	public GameObject FBBtn,GuestBtn;
	public GameObject AdminchatBuzz,AdminchatBuzz_1;

	public Text btnSoundTxt,btnNotiTxt,btnHandTxt,btnSideTxt;
	public Text sideTxt;

	/// <summary>
	/// Both colours are set in Awake, which runs before Start calls SettingSetup, so they are ready
	/// before any label is coloured.
	/// </summary>
	private Color OFFColor, ONColor;

	private RectTransform _rectTrans;

	void Awake ()
	{
		Inst = this;	
		_rectTrans = GetComponent <RectTransform> ();
		OFFColor = new Color (0f, 0.586f, 1f, 1f);	
		ONColor = new Color (1f, 0.8f, 0f, 1f);
		FBBtn.SetActive(false);
		GuestBtn.SetActive(false);
		// Exactly one login button is shown: the FB button when the session is "FB", and the guest
		// button for any other value. LoginProcess.Inst must already exist when this Awake runs.
		if(LoginProcess.Inst.Session.Equals("FB"))
		{
			FBBtn.SetActive(true);
		}else{
			GuestBtn.SetActive(true);
		}
	}

	void Start ()
	{
		SetSettingData ();
	}

    void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable means a disabled panel ignores screen
        // broadcasts and holds no stale handler.
        TennisEventManager.OnOpenUIScreen += OnOpenScreen;    
    }

    void OnDisable()
    {
        TennisEventManager.OnOpenUIScreen -= OnOpenScreen;    
    }

    void OnOpenScreen(string str)
    {
        // The match is against this GameObject's name. Each broadcast therefore scales this panel
        // to one when it is the named screen and to zero otherwise, so opening any other screen
        // hides it.
        if (name.Equals(str))
        {
            DataAlert.Inst.ShowAlert(false);
            GS.Inst.isCanTouchUI = true;
            Loading.Inst.HideLodingIndicator();
            GS.Inst.ScaleObj(_rectTrans, Vector3.one);
			AdminchatBuzz.SetActive(false);
        }
        else
        {
            GS.Inst.ScaleObj(_rectTrans, Vector3.zero);
        }
    }

    public void SetSettingData ()
    {       
		// No fallback is given for SFX, so a key that was never saved does not read as "ON" and
		// SettingSetup starts with audio muted. NOTI falls back to "ON".
		btnSoundTxt.text = PlayerPrefs.GetString("SFX");
		btnNotiTxt.text = PlayerPrefs.GetString("NOTI", "ON");
		// Enum names are upper-cased so they match the "FEMALE" and "LEFTY" checks in
		// SettingSetup. A value such as NotSet becomes "NOTSET" and takes the else branch.
		btnHandTxt.text = GS.Inst.userInfo.Gender.ToString ().ToUpper ();
		btnSideTxt.text = GS.Inst.userInfo.Side.ToString().ToUpper();
		SettingSetup ();
	}

	internal void SetAdminChatBuzz ()
	{
		// This method only ever shows the badges. OnOpenScreen later hides AdminchatBuzz, and
		// GiveFeedback hides AdminchatBuzz_1 when the chat opens.
		if (GS.Inst.userInfo.AdminCount > 0) {
			AdminchatBuzz.SetActive(true);
			AdminchatBuzz_1.SetActive(true);
		}
	}



	/// <summary>
	/// Sprite index 0 goes with ON, FEMALE or LEFTY, and index 1 with any other label text, so each
	/// sprite array needs at least two entries.
	/// </summary>
	private void SettingSetup ()
	{
		if (btnSoundTxt.text == "ON") {
			btnSoundTxt.color = ONColor;
			SoundIcon.sprite = SoundSprites [0];
			// Besides setting visuals, this applies the stored sound choice to the audio system
			// when the panel starts.
			SoundManager.Inst.MuteUnmuteAudio (false);
		} else {
			btnSoundTxt.color = OFFColor;
			SoundIcon.sprite = SoundSprites [1];
			SoundManager.Inst.MuteUnmuteAudio (true);
		}

		if (btnNotiTxt.text == "ON") {
			btnNotiTxt.color = ONColor;
			NotificIcon.sprite = NotiSprites [0];
		} else {
			btnNotiTxt.color = OFFColor;
			NotificIcon.sprite = NotiSprites [1];
		}

		if (btnHandTxt.text == "FEMALE") {
			UserType.sprite = UserSprites [0];
		} else {
			UserType.sprite = UserSprites [1];
		}

        
		if (btnSideTxt.text == "LEFTY") {
			UserSide.sprite = UserSideSprites [0];
		} else {
            UserSide.sprite = UserSideSprites [1];
		}
		CheckFemaleSetup ();
	}

    private void ResetClickControll()
    {
        GS.Inst.isCanTouchUI = true;
        Loading.Inst.HideLodingIndicator();
    }

    public void OnSettingBtnClick(string arg) 
    {
        // Input stays blocked while a server request is pending, so a second tap cannot send a
        // duplicate request before the reply.
        if (!GS.Inst.isCanTouchUI) return;

        SoundManager.Inst.PlaySFX(0);

        // An arg not listed here does nothing beyond the click sound.
        switch (arg)
        {
            case "privacy":
                {
                    Application.OpenURL("http://www.tennisgame.example/home/GetConfiguration/3");
                    break;
                }
            case "feedback":
                {
                    GiveFeedback();
                    break;
                }
            case "terms":
                {
                    Application.OpenURL("http://www.tennisgame.example/home/GetConfiguration/2");
                    break;
                }

            case "help":
                {
                    MainDashBoard.Inst.OnHelpClick();
                    break;
                }
            case "sound":
                {
                    SoundSetup();
                    break;
                }

            case "handtype":
                {
                    SideSetup ();
                    break;
                }
            case "notification":
                {
                    NotificationSetup();
                    break;
                }
            case "gender":
                {
                    GenderSetup();
                    break;
                }
            case "logout":
                {
                    UserLogout();
                    break;
                }
        }


    }

	/// <summary>
	/// Gives the feedback.
	/// </summary>
	private void GiveFeedback ()
	{
        print("GS.Inst.userInfo.isFeedBackSent -->" + GS.Inst.userInfo.isFeedBackSent.ToString());

        // Feedback can be sent once. After that, the same button opens the admin chat and clears
        // its badge.
        if (!GS.Inst.userInfo.isFeedBackSent)
        {
            FeedBackScreen.Inst.type = "feedback";
            FeedBackScreen.Inst.SetTitle("FEEDBACK");
            TennisEventManager.OpenScreen("FeedBack");
        }
        else
        {
            AdminChat.Inst.OpenChat();
			AdminchatBuzz_1.SetActive(false);
        }
	}
	
	private void SoundSetup ()
	{
		// Sound needs no server reply: the label, icon and mute state flip together, and the new
		// label is saved as the SFX preference.
		if (btnSoundTxt.text.Equals("ON"))
		{
			btnSoundTxt.text = "OFF";			
			btnSoundTxt.color = OFFColor;
			SoundIcon.sprite = SoundSprites [1];
			SoundManager.Inst.MuteUnmuteAudio (true);			
		} else
		{
			btnSoundTxt.text = "ON";			
			btnSoundTxt.color = ONColor;
			SoundIcon.sprite = SoundSprites [0];
			SoundManager.Inst.MuteUnmuteAudio (false);			
		}
		
		PlayerPrefs.SetString("SFX", btnSoundTxt.text);
	}

    public void SideSetup()
    {
        GS.Inst.isCanTouchUI = false;
        Loading.Inst.ShowLodingIndicator();
        var cnt = new JSONObject();
        cnt.AddField("en", "HT");
        var dataDetail = new JSONObject();
        // The request carries type 1 while the label reads RIGHTY and 0 otherwise. The label
        // itself is not changed until ChangeSide runs.
        if (btnSideTxt.text == "RIGHTY")
        {
            dataDetail.AddField("type", 1);
        } else
        {
            dataDetail.AddField("type", 0);
        }
        
        cnt.AddField("data", dataDetail);
        SocketHandler.Inst.SendData(cnt);

        // If no reply arrives within the threshold, ResetClickControll unlocks input and hides the
        // indicator, but the label keeps its old value.
        Invoke("ResetClickControll", GS.Inst.UIClickThresholdTime);
    }

    internal void ChangeSide()
    {
        // The reply has arrived, so the pending timed reset is cancelled and cannot fire later.
        CancelInvoke("ResetClickControll");
        GS.Inst.isCanTouchUI = true;

        // The toggle follows the current label, not any value from the reply. A RIGHTY label
        // becomes LEFTY and the stored side becomes Lefty.
        if (btnSideTxt.text == "RIGHTY")
        {
            btnSideTxt.text = "LEFTY";			
            UserSide.sprite = UserSideSprites[0];
            GS.Inst.userInfo.Side = MySide.Lefty;
        } else
        {
            btnSideTxt.text = "RIGHTY";			
            UserSide.sprite = UserSideSprites [1];
            GS.Inst.userInfo.Side = MySide.Righty;
        }

        Loading.Inst.HideLodingIndicator();
    }
	
    private void NotificationSetup()
    {
        GS.Inst.isCanTouchUI = false;
        Loading.Inst.ShowLodingIndicator();

        var cnt = new JSONObject();
        cnt.AddField("en", "NOTIFICATION");
        
        var dataDetail = new JSONObject();

        // The flag sent is the opposite of the current label: ON sends false and OFF sends true.
        if (btnNotiTxt.text == "ON")
        {
            dataDetail.AddField("flag", false);
        }
        else
        {
            dataDetail.AddField("flag", true);
        }

        cnt.AddField("data", dataDetail);
        SocketHandler.Inst.SendData(cnt);

        Invoke("ResetClickControll", GS.Inst.UIClickThresholdTime);
    }

    internal void SetPushNotification()
    {
        CancelInvoke("ResetClickControll");
        GS.Inst.isCanTouchUI = true;

        if (btnNotiTxt.text == "ON")
        {
			btnNotiTxt.text = "OFF";			
			btnNotiTxt.color = OFFColor;
			NotificIcon.sprite = NotiSprites [1];
        }
        else
        {
			btnNotiTxt.text = "ON";			
			btnNotiTxt.color = ONColor;
			NotificIcon.sprite = NotiSprites [0];
        }

        // NOTI is saved only here, after the reply, so the stored value follows the confirmed
        // toggle rather than the request.
        PlayerPrefs.SetString("NOTI", btnNotiTxt.text);
        Loading.Inst.HideLodingIndicator();
    }

    private void GenderSetup ()
	{
        GS.Inst.isCanTouchUI = false;
        Loading.Inst.ShowLodingIndicator();

        var cnt = new JSONObject();
        cnt.AddField("en", "SEX");
        
        var dataDetail = new JSONObject();

        // The request sends sex 0 while the label reads MALE and 1 for any other text, including
        // NOTSET.
        if (btnHandTxt.text == "MALE")
        {
            dataDetail.AddField("sex", 0);
        }
        else
        {
            dataDetail.AddField("sex", 1);
        }

        cnt.AddField("data", dataDetail);
        SocketHandler.Inst.SendData(cnt);

        Invoke("ResetClickControll", GS.Inst.UIClickThresholdTime); 
	}	
    private void CheckFemaleSetup()
    {
        // Male and NotSet may choose either side. Any other gender gets a disabled, dimmed side
        // button and the fixed caption "Righty".
        if (GS.Inst.userInfo.Gender == MyGender.Male || GS.Inst.userInfo.Gender == MyGender.NotSet)
        {
            UserSideBtn.enabled = true;
            UserSide.color = Color.white;
            sideTxt.text = "Righty/Lefty";
        }else
        {
            UserSideBtn.enabled = false;
            UserSide.color = BasicStuff.HexToColor("FFFFFF64");
            if (GS.Inst.userInfo.Side == MySide.Lefty)
            {
                // A Lefty user in this branch gets a side request sent with type 0, which locks
                // input until ChangeSide or the timed reset. This also happens when the panel
                // first starts, because SettingSetup calls this method.
                SideSetup();
            }
            sideTxt.text = "Righty";
        }
    }  

    internal void ChangeGender()
    {
        CancelInvoke("ResetClickControll");
        GS.Inst.isCanTouchUI = true;

        if (btnHandTxt.text == "MALE")
        {
            btnHandTxt.text = "FEMALE";
            UserType.sprite = UserSprites [0];
            GS.Inst.userInfo.Gender = MyGender.Female;
        } else
        {
            btnHandTxt.text = "MALE";
            UserType.sprite = UserSprites [1];
            GS.Inst.userInfo.Gender = MyGender.Male;
        }

        Loading.Inst.HideLodingIndicator();
        // After the gender flips, the side rules are checked again, which can start a side
        // request.
        CheckFemaleSetup();
    } 

	/// <summary>
	/// The session preference is cleared and a LOGOUT event with an empty data object is sent
	/// before the Login scene loads. This method does not check isCanTouchUI itself.
	/// </summary>
	internal void UserLogout ()
	{
		Loading.Inst.ShowLodingIndicator ();

        LoginProcess.Inst.LogOut();
		PlayerPrefs.SetString ("SSN", string.Empty);

        var cnt = new JSONObject();
        cnt.AddField("en", "LOGOUT");
        var dataDetail = new JSONObject();
        cnt.AddField("data", dataDetail);
        SocketHandler.Inst.SendData(cnt);

        GS.Inst.LoadNextScene("Login");        
	}
}
