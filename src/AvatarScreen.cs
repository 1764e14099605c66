/*
 * Runs the profile-editing screen, where the user changes their display name and picture. Opening
 * the screen sends an AVATAR request when nothing is cached. The reply fills AvatarInfo and a
 * coroutine builds one cell per avatar. Picking a cell stores its URL in newPicUrl. Picking a
 * gallery photo stores PNG bytes in Icondata and sets isPickFromGalary. On continue, a valid name
 * sends UPDATEAPROFILE. Avatar changes finish when the server confirms. A gallery photo is
 * uploaded over HTTP, and the screen closes once that upload succeeds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class AvatarScreen : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the instance that woke most recently; other classes call this screen through
    /// it.
    /// </summary>
    public static AvatarScreen Inst;
    public RectTransform AvatarPanel;
    public GameObject CellPrefeb;
    public InputField TxtFieldUserName;
    public Text Name;
    public Image userpp;
    private RectTransform _rectTrans;

    /// <summary>
    /// One avatar entry from the server; its index in AvatarInfo equals the Id given to its cell.
    /// </summary>
    private struct AvatarContent
    {
        public string ID;
        public string  Url;
    }
    private List<AvatarContent> AvatarInfo;
    private List<AvatarCell> _cells;
    /// <summary>
    /// PNG bytes of the picked gallery photo, written by OnPhotoPick and read by UploadFile.
    /// </summary>
    private byte[] Icondata;
    /// <summary>
    /// True after a gallery pick and false after an avatar pick; the profile request and its reply
    /// branch on it.
    /// </summary>
    private bool isPickFromGalary;
    /// <summary>
    /// URL of the chosen avatar, sent as pp. BackToDashBoard only overwrites the stored PicUrl when
    /// this is non-empty.
    /// </summary>
    private string newPicUrl = string.Empty;

    internal event System.Action<int> OnSelectAvatar;
    internal event System.Action OnDestroyAvatar;

    void Awake()
    {
        Inst = this;
        _rectTrans = GetComponent<RectTransform>();
    }

    void OnEnable()
    {
        TennisEventManager.OnUpdateUserName += UpdateUserName;
        AndroidNativeAccessor.OnPickPhotoFromGallery += OnPhotoPick;
    }
    void OnDisable()
    {
        TennisEventManager.OnUpdateUserName -= UpdateUserName;
        AndroidNativeAccessor.OnPickPhotoFromGallery -= OnPhotoPick;
    }

    /// <summary>
    /// Blocks other UI touches until CloseScreen. The list is fetched only when nothing is cached,
    /// so reopening reuses the built cells and just hides the loader.
    /// </summary>
    internal void OpenScreen()
    {
        GS.Inst.isCanTouchUI = false;
        GS.Inst.ScaleObj(_rectTrans, Vector3.one);
        TxtFieldUserName.text = GS.Inst.userInfo.Name;
        if (AvatarInfo.Count < 1)
            RequestAvtarDataToServer();
        else
            Loading.Inst.HideLodingIndicator();
    }
	internal void CloseScreen()
    {
        GS.Inst.ScaleObj(_rectTrans, Vector3.zero);
        GS.Inst.isCanTouchUI = true;
    }

    internal void UpdateProfilePic(Sprite sprite)
    {
        userpp.sprite = sprite;
    }

    void UpdateUserName(string nm) { Name.text = nm; }

    void Start ()
    {
        // The lists are created here, so OpenScreen relies on Start having run.
        AvatarInfo = new List<AvatarContent>();
        _cells = new List<AvatarCell>();
	}
    
    #region Server Communication

    void RequestAvtarDataToServer()
    {
        Loading.Inst.ShowLodingIndicator();

        JSONObject makeRequest = new JSONObject();
        makeRequest.AddField("en", "AVATAR");
        JSONObject Data = new JSONObject();
        makeRequest.AddField("data", Data);
        SocketHandler.Inst.SendData(makeRequest);
    }
    /// <summary>
    /// Copies the data array, clears both lists and fires OnDestroyAvatar before rebuilding. It
    /// then reads _id and AvatarImage from each entry and builds the cells over several frames.
    /// </summary>
    internal void ReceivedAvatarDataFromServer(JSONObject obj)
    {
        JSONObject Data = obj.GetField("data");
        JSONObject dataAry = new JSONObject(JSONObject.Type.ARRAY);
        for (int i = 0; i < Data.Count; i++)
            dataAry.Add(Data[i]);
        AvatarInfo.Clear();
        _cells.Clear();
        if (OnDestroyAvatar != null)
            OnDestroyAvatar();
        for (int j = 0; j < dataAry.Count; j++)
        {
            AvatarContent avatar = new AvatarContent();
            avatar.ID = dataAry[j].GetField("_id").ToString().Trim(BasicStuff.trim_char_arry);
            avatar.Url = dataAry[j].GetField("AvatarImage").ToString().Trim(BasicStuff.trim_char_arry);
            AvatarInfo.Add(avatar);
        }        
        
        Loading.Inst.HideLodingIndicator();
        StartCoroutine(GenerateAvatarIcons());
    }
    /// <summary>
    /// Creates one cell every 0.05 s, so 20 avatars take about one second. Cell Id i is the index
    /// SelectAvatar later uses in both _cells and AvatarInfo.
    /// </summary>
    IEnumerator GenerateAvatarIcons()
    {
        for (int i = 0; i < AvatarInfo.Count; i++)
        {
            GameObject go = Instantiate(CellPrefeb);
            go.GetComponent<RectTransform>().SetParent(AvatarPanel,false);
            AvatarCell cell = go.GetComponent<AvatarCell>();
            cell.Id = i;
            cell.loader.LoadIMG(AvatarInfo[i].Url, false);
            _cells.Add(cell);
            yield return new WaitForSeconds(0.05f);
        }
    }

    /// <summary>
    /// Shows the chosen cell's sprite and keeps its URL for the next profile update, leaving the
    /// gallery path.
    /// </summary>
    internal void SelectAvatar(int id)
    {
        isPickFromGalary = false;
        userpp.sprite = _cells[id].Icon.sprite;
        newPicUrl = AvatarInfo[id].Url;
        if (OnSelectAvatar != null)
            OnSelectAvatar(id);
    }

    #endregion

    #region Button Functionality

    public void OnUpdateUserName()
    {
        Name.text = TxtFieldUserName.text;
    }

    public void OnTakeFromGallery()
    {
        SoundManager.Inst.PlaySFX(SOUND.UI_CLICK);
		AndroidNativeAccessor.Inst.OnGalleryOpen ();
    }

    /// <summary>
    /// LoadImage resizes the 2x2 texture to the file's dimensions. Re-encoding to PNG gives
    /// UploadFile one format whatever the picked file was.
    /// </summary>
    public void OnPhotoPick(string filePath)
    {
        Debug.Log ("OnPhotoPick ===> "+filePath);
        isPickFromGalary = true;
        Texture2D texture = new Texture2D(2, 2);
        byte[] bytes = File.ReadAllBytes(filePath);
        texture.LoadImage(bytes);
        Icondata = texture.EncodeToPNG();
        userpp.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
        Loading.Inst.HideLodingIndicator();
    }

    /// <summary>
    /// Posts the user ID and the PNG bytes as a multipart form. Only a reply with isUploaded true
    /// and an image field stores PicUrl, rebuilds the sprite, closes the screen and opens
    /// DashBoard. The loader is hidden either way.
    /// </summary>
    IEnumerator UploadFile()
    {
        WWWForm postForm = new WWWForm();
        postForm.headers["enctype"] = "multipart/form-data";
        postForm.AddField("id", GS.Inst.userInfo.ID);
        postForm.AddBinaryData("photos", Icondata);
        WWW upload = new WWW(TennisConfig.Inst.BaseURL + "upload", postForm);        
        yield return upload;

        JSONObject json = new JSONObject(upload.text);
        if (json.HasField("isUploaded") && bool.Parse(json.GetField("isUploaded").ToString().Trim(BasicStuff.trim_char_arry)) && json.HasField("image"))
        {
            GS.Inst.userInfo.PicUrl = json.GetField("image").ToString().Trim(BasicStuff.trim_char_arry);
            Texture2D texture = new Texture2D(1, 1);
            texture.LoadImage(Icondata);
            Rect rect = new Rect(0, 0, texture.width, texture.height);
            Sprite newSprite = Sprite.Create(texture, rect, new Vector2(0.5f, 0.5f));
            UpdateProfilePic(newSprite);
            TennisEventManager.UpdateUserIcon(newSprite);
            CloseScreen();
            TennisEventManager.OpenScreen("DashBoard");
        }

        Loading.Inst.HideLodingIndicator();

    }

    /// <summary>
    /// Stores the name only when it has more than 4 characters; for example, "Alex" (4 characters)
    /// is ignored.
    /// </summary>
    public void SubmitTextFromInputField() 
    {
        SoundManager.Inst.PlaySFX(SOUND.UI_CLICK);
        if (Name.text.Length > 4)
            GS.Inst.userInfo.Name = Name.text;
    }

    /// <summary>
    /// Trims spaces at both ends, then needs more than 3 characters. For example, "  Bob " becomes
    /// "Bob" (3) and shows the name alert, while "Anna" is sent.
    /// </summary>
    public void OnChangeAndContinueButtonClick() 
    {
        SoundManager.Inst.PlaySFX(SOUND.UI_CLICK);
        string userName = Name.text;
        userName = userName.TrimStart(' ');
        userName = userName.TrimEnd(' ');

        if (userName.Length > 3)
        {
            Name.text = userName;
            ProfileUpdateRequestToSetver();
        }
        else
        {            
            MainDashBoard.Inst.ShowConformationMessage(AlertType.NameValidation);
        }
    }

    public void OnCancel()
    {        
        CloseScreen();
        TennisEventManager.OpenScreen("DashBoard");
        Loading.Inst.HideLodingIndicator();
    }

    #endregion

    #region Server Communication
    /// <summary>
    /// For a gallery photo the upload coroutine starts and newPicUrl is cleared, so the request
    /// sent right after carries an empty pp. UploadFile stores the uploaded image's URL instead.
    /// </summary>
    void ProfileUpdateRequestToSetver()
    {
        if (isPickFromGalary)
        {
            StartCoroutine(UploadFile());
            newPicUrl = string.Empty;
        }

        JSONObject makeRequest = new JSONObject();
        JSONObject Data = new JSONObject();

        makeRequest.AddField("en", "UPDATEAPROFILE");
        Data.AddField("un", Name.text);
        Data.AddField("pp", newPicUrl);
        makeRequest.AddField("data", Data);
        SocketHandler.Inst.SendData(makeRequest);

        Loading.Inst.ShowLodingIndicator();
    }
    /// <summary>
    /// For an avatar or unchanged picture, the screen finishes now. For a gallery photo, only the
    /// name is kept, because UploadFile closes the screen on success.
    /// </summary>
    internal void ReceivedProfileUpdateFromServer()
    {
        if (!isPickFromGalary)
            BackToDashBoard();
        else
            GS.Inst.userInfo.Name = Name.text;
    }

    void BackToDashBoard()
    {
        GS.Inst.userInfo.Name = Name.text;
        if (!string.IsNullOrEmpty(newPicUrl))
            GS.Inst.userInfo.PicUrl = newPicUrl;
        TennisEventManager.UpdateUserIcon(userpp.sprite);
        CloseScreen();
        TennisEventManager.OpenScreen("DashBoard");
        Loading.Inst.HideLodingIndicator();
    }

    #endregion
}
