/*
 * Runs the feedback and report form. It listens for OnOpenUIScreen. When the event names this
 * object, the form scales in, fills in a saved email and hooks both inputs to OnUpdate. For any
 * other name it scales out, clears the form and drops those listeners. SetTitle switches between
 * report mode, which shows a reason dropdown, and plain feedback. OnSendButtonClick checks the
 * email, builds the message and sends a FEEDBACK request, and OnReceiveSuccess hides the loader
 * and shows the matching confirmation.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Handles the feedback window meathods and reference 
/// </summary>
public class FeedBackScreen : MonoBehaviour {

    public static FeedBackScreen Inst;

    /// <summary>
    /// Compared with "REPORT" in OnSendButtonClick, so it must be set before Send is pressed.
    /// </summary>
    internal string type;

    [SerializeField]
    private Text Title;
    [SerializeField]
    private InputField EmailIDTxt;
    [SerializeField]
    private Text OptionTitle;
    [SerializeField]
    private Text DescripTitle;
    [SerializeField]
    private InputField DescriptionTxt;

    [SerializeField]
    private Dropdown options;
    [SerializeField]
    private Button sendBtn;

    [SerializeField]
    private Text AlertMsg;
    
    /// <summary>
    /// Selected id for report screen option
    /// </summary>
    private int SelectedID;

    private RectTransform _rectTrans;
    /// <summary>
    /// User being reported; it is sent only in report mode.
    /// </summary>
    internal string rUserID = string.Empty;

    void Awake()
    {
        Inst = this;
        _rectTrans = GetComponent<RectTransform>();

        AlertMsg.text = string.Empty;
    }

    void OnEnable()
    {
        TennisEventManager.OnOpenUIScreen += OnOpenScreen;
    }

    void OnDisable()
    {
        TennisEventManager.OnOpenUIScreen -= OnOpenScreen;
    }


    private void OnOptionSelect(int val)
    {
        SelectedID = val;
    }

    private void OnOpenScreen(string str)
    {
        // name is this GameObject's name. Every screen receives the event, so the else branch is
        // what hides this form when another screen opens.
        if (name.Equals(str))
        {
            GS.Inst.ScaleObj(_rectTrans, Vector3.one);
            String savedEmail = PlayerPrefs.GetString("Email");
            // Listeners are added on each open and removed on close.
            EmailIDTxt.onValueChanged.AddListener(delegate
            { OnUpdate(); });

            DescriptionTxt.onValueChanged.AddListener(delegate
            { OnUpdate(); });

            if (!string.IsNullOrEmpty(savedEmail))
            {
                EmailIDTxt.text = savedEmail;
                // A saved email is shown and locked so it cannot be edited.
                EmailIDTxt.interactable = false;
            }
            options.value = 0;
            // Send stays disabled until OnUpdate sees at least two characters in both fields.
            sendBtn.interactable = false;
        }
        else
        {
            GS.Inst.ScaleObj(_rectTrans, Vector3.zero);
            AlertMsg.text = string.Empty;
            DescriptionTxt.text = EmailIDTxt.text = string.Empty;
            EmailIDTxt.onValueChanged.RemoveAllListeners();
            DescriptionTxt.onValueChanged.RemoveAllListeners();
        }
    }

    internal void SetTitle(string val)
    {
        Title.text = val;
        ShowDropDownOptions(val.Equals("REPORT"));


        // The dropdown and its label are visible only for "REPORT"; the dropdown part repeats what
        // ShowDropDownOptions just did.
        options.gameObject.SetActive(val.Equals("REPORT"));
        OptionTitle.gameObject.SetActive(val.Equals("REPORT"));

        DescriptionTxt.gameObject.SetActive(true);
        DescripTitle.gameObject.SetActive(true);

        if (val.Equals("REPORT"))
        {
            options.onValueChanged.AddListener(OnOptionSelect);
        }
        else
        {
            // In feedback mode the handler is removed, so dropdown changes no longer update
            // SelectedID.
            options.onValueChanged.RemoveListener(OnOptionSelect);
        }
    }


  private void ShowDropDownOptions(bool val)
    {
        options.gameObject.SetActive(val);
    }


    public void OnUpdate()
    {
        AlertMsg.text = string.Empty;
        // Length > 1 means each field holds at least two characters.
        if (DescriptionTxt.text.Length > 1 && EmailIDTxt.text.Length > 1)
        {
            sendBtn.interactable = true;
        }
        else
        {
            sendBtn.interactable = false;
        }
    }


    bool isValidEmail(string email)
    {
       return Regex.IsMatch(email, @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z", RegexOptions.IgnoreCase);
    }


    public void OnSendButtonClick()
    {
        if(!isValidEmail(EmailIDTxt.text))
        {
            AlertMsg.text = "Invalid Email Id";
            return;
        }
        AlertMsg.text = string.Empty;

        // Tabs and line breaks become the marker "#@#", so the sent text holds no raw line breaks.
        string descriptionTxt = Regex.Replace(DescriptionTxt.text, @"\t|\n|\r", "#@#");
        // For reasons 0 to 2, the preset text replaces the typed description; any higher option
        // keeps the typed text.
        if (type.Equals("REPORT") && SelectedID < 3)
        {
            descriptionTxt = GetSelectedMsg();
        }
        // Only spaces are trimmed, and the text must then be longer than one character to be sent.
        descriptionTxt = descriptionTxt.Trim(' ');
        if (descriptionTxt.Length>1)
        {
            JSONObject request = new JSONObject();

            JSONObject data = new JSONObject();
            request.AddField("en", "FEEDBACK");
            data.AddField("username", GS.Inst.userInfo.Name);
            data.AddField("email", EmailIDTxt.text);
            data.AddField("message", descriptionTxt);
            data.AddField("type", type);

            if (type.Equals("REPORT"))
            {
                data.AddField("rUserID", rUserID);
            }

            data.AddField("det", TennisConfig.Inst.deviceTyp);
            request.AddField("data", data);
            SocketHandler.Inst.SendData(request);
            // Goes back to the previous window right after sending; the loader stays up until
            // OnReceiveSuccess hides it.
            TennisEventManager.OpenScreen(GS.Inst.PreviousWindow);

            DescriptionTxt.text = string.Empty;
            Loading.Inst.ShowLodingIndicator();

        }
        else
        {
            AlertMsg.text = "Enter some description";
            return;
        }
    }


   

    /// <summary>
    /// Option Key Message handler for report screen
    /// </summary>
    /// <returns></returns>
    private string GetSelectedMsg()
    {
        string msg = string.Empty;
        switch (SelectedID)
        {
            case 0:
                msg = "Cheating";
                break;
            case 1:
                msg = "Abusing";
                break;
            case 2:
                msg = "Inappropriate Profile Picture";
                break;
        }
        return msg;
    }


    internal void OnReceiveSuccess(JSONObject data)
    {
   
        Loading.Inst.HideLodingIndicator();

        // The branch is chosen from the shown title, not from type.
        if(Title.text.Equals("REPORT"))
        {
            MainDashBoard.Inst.ShowConformationMessage(AlertType.report);
        }
        else
        {
            
            MainDashBoard.Inst.ShowConformationMessage(AlertType.feedback);
            // Only feedback replies update isFeedBackSent, from data.flag, which must parse as a
            // bool.
            GS.Inst.userInfo.isFeedBackSent = bool.Parse(data.GetField("data").GetField("flag").ToString().Trim(BasicStuff.trim_char_arry));
        }
    }
}
