/*
 * Runs the header bar. It shows friends, coins, rackets, name, picture and the inbox and
 * notification badges from GS.Inst.userInfo, routes header buttons to screens and plays racket fly
 * animations. Button handlers take GS.Inst.isCanTouchUI as a lock and show the loading indicator.
 * The invite path and its callback release that lock. Facebook invites check the stored permission
 * list first and may ask for permissions again, retrying the invite after a successful re-login.
 * lastOptID lets the highlight be restored after the invite or login popups.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Facebook.Unity;

public class UIHeader : MonoBehaviour {

	public static UIHeader Inst;
	
	public RectTransform _rectCoinIcon;
	public RectTransform _rectRacketIcon;
	public RectTransform _claimRacketBtn;
	public RectTransform _tournametRacketBtn;
	[SerializeField] RectTransform RacketPrefeb;
	
	[SerializeField] Image[] HeaderOptions;
	[SerializeField] Sprite[] OptionSelected;
	[SerializeField] Sprite[] OptionNormal;
	
	[SerializeField] Text TxtFrndz;
	[SerializeField] Text TxtCoin;
	[SerializeField] Text TxtRacket;
	[SerializeField] Text TxtName;
	
	[SerializeField] IMGLoader loader;
	[SerializeField] RectTransform FBLoginAlertBox;
	
	[SerializeField] Text InboxBuzzCount;
	[SerializeField] Text NotifBuzzCount;
	
	[SerializeField] GameObject TournamentBtnParticle;

	public GameObject InboxBuzz;
	public GameObject NotifBuzz;

	public Image ProfilePic;
	/// <summary>
	/// Last header button pressed other than invite (5), used to restore the highlight.
	/// </summary>
	int lastOptID;

	void Awake(){
		Inst = this;
	}
	
	void OnEnable(){
		// The user-icon event carries a sprite, which goes to the Sprite overload of
		// SetProfilePic.
		TennisEventManager.OnUpdateUserIcon+=SetProfilePic;
	}
	
	void OnDisable()
	{
		TennisEventManager.OnUpdateUserIcon-=SetProfilePic;
	}
	
	void Start(){
		
		SetData();
	}
	
	internal void SetData()
	{
		SetProfilePic();
		
		TxtFrndz.text = GS.Inst.userInfo.Frndz;
		
		// Parsed with the invariant culture and shown rounded with group separators, so "12345.6"
		// becomes "12,346".
		TxtCoin.text = float.Parse(GS.Inst.userInfo.Coins, CultureInfo.InvariantCulture).ToString("#,##0");
		
		TxtRacket.text = float.Parse(GS.Inst.userInfo.Rackets, CultureInfo.InvariantCulture).ToString("#,##0");
		
		TxtName.text = Constant.FilterTxt( GS.Inst.userInfo.Name);
		
		TennisEventManager.UpdateUserName(TxtName.text);
		
		InboxBuzzCount.text = GS.Inst.userInfo.Inbox;
		NotifBuzzCount.text = GS.Inst.userInfo.Notific;
		
		// These badges test the parsed number. SetNotificationBuzz and SetInboxBuzz compare the
		// raw string with "0" instead, so any text other than exactly "0" shows the badge there.
		InboxBuzz.SetActive(int.Parse(GS.Inst.userInfo.Inbox) > 0);
		NotifBuzz.SetActive(int.Parse(GS.Inst.userInfo.Notific) > 0);
	}
	
	internal void UpdateFriendCount()
	{
		TxtFrndz.text = GS.Inst.userInfo.Frndz;
	}

	internal void UpdateCoins()
	{
		TxtCoin.text = float.Parse(GS.Inst.userInfo.Coins, CultureInfo.InvariantCulture).ToString("#,##0");
	}
	
	internal void UpdateRackets()
	{
		TxtRacket.text = float.Parse(GS.Inst.userInfo.Rackets, CultureInfo.InvariantCulture).ToString("#,##0");
	}
	
	internal void SetNotificationBuzz()
	{
		NotifBuzzCount.text = GS.Inst.userInfo.Notific;
		NotifBuzz.SetActive(!GS.Inst.userInfo.Notific.Equals("0"));
	}
	
	internal void SetInboxBuzz(){
		
		InboxBuzzCount.text = GS.Inst.userInfo.Inbox;
		InboxBuzz.SetActive(!GS.Inst.userInfo.Inbox.Equals("0"));
	}
	
	void SetProfilePic(){
		
		loader.LoadIMG(GS.Inst.userInfo.PicUrl,false);
	}
	void SetProfilePic(Sprite sprite){
		
		loader.LoadIMG(sprite);
		
		TxtName.text = Constant.FilterTxt(GS.Inst.userInfo.Name);
	}
	
	public void OnButtonClick(int id){
		
		// Drops the click while another action holds the touch lock. The lock is taken before any
		// screen opens.
		if(!GS.Inst.isCanTouchUI)
		{
			return;
		}

		GS.Inst.isCanTouchUI = false;
		Loading.Inst.ShowLodingIndicator();
		SoundManager.Inst.PlaySFX(0);
		
		Buddies.Inst.ListIndex = 1;
		// Invite (5) is a popup, not a screen, so the previous option is kept for restoring its
		// highlight later.
		if(id!=5){
			lastOptID = id;
		}
		
		SelectCoin.Inst.RemoveAll();
		switch(id)
		{		
			case 0: //Home
				TennisEventManager.OpenScreen("DashBoard");
				break;
			case 1: //Inbox
				TennisEventManager.OpenScreen("Inbox");
				break;
			case 2: //Notification
				TennisEventManager.OpenScreen("Notification");

				// Opening notifications clears the count locally, both in userInfo and in the
				// badge.
				GS.Inst.userInfo.Notific="0";
				NotifBuzzCount.text = "0";
				NotifBuzz.SetActive(false);
				break;
			case 3: //Store
				TennisEventManager.OpenScreen("Store");
				break;
			case 4: //Friends
				TennisEventManager.OpenScreen("Buddies");
				break;
			case 5: //Invite Friend
				// The indicator is already up from the start of this method, so this call changes
				// nothing, since ShowLodingIndicator only acts while hidden.
				Loading.Inst.ShowLodingIndicator();
				OnInviteFBFrindz();
				break;
			case 6: //LeaderBoard
				TennisEventManager.OpenScreen("Leaderboard");
				break;
			case 7: //Settings
				TennisEventManager.OpenScreen("Setting");
				GS.Inst.PreviousWindow = "Setting";
				break;
			case 8: //Profile
				ProfileScreen.Inst.rUserID = string.Empty;
				GS.Inst.PreviousWindow = "DashBoard";
				TennisEventManager.OpenScreen("None");
				ProfileScreen.Inst.OpenScreen();
				break;
			
		}
		
		// For invite, this highlights option 5 until the callback or a login-box choice restores
		// lastOptID.
		HighLightOption(id);
	}

	public void OnFBLoginClicked(string arg)
	{
		SoundManager.Inst.PlaySFX(0);

		// Logout clears the saved SSN, sends a LOGOUT event and loads the Login scene. Any other
		// choice just restores the previous highlight. Both paths hide the login box.
		if(arg.Equals("Logout")){

			if(!GS.Inst.isCanTouchUI)
			{
				return;
			}
			
			GS.Inst.isCanTouchUI = false;
			Loading.Inst.ShowLodingIndicator();

			LoginProcess.Inst.LogOut();
			
			PlayerPrefs.SetString("SSN",string.Empty);
			
			var data = new JSONObject ();
			data.AddField("en","LOGOUT");
			var dic = new JSONObject();
			data.AddField("data",dic); 
			SocketHandler.Inst.SendData(data);
			
			GS.Inst.LoadNextScene("Login");
		}else{
			HighLightOption(lastOptID);
		}

		FBLoginAlertBox.localScale = Vector3.zero;
	}

	internal void MissingAndRepermission()
	{
		Loading.Inst.ShowLodingIndicator();
		var perms = new List<string>(){"public_profile", "email", "user_friends"};
		FB.LogInWithReadPermissions(perms, AuthCallbackForRepermission);
	}
	public void AuthCallbackForRepermission (ILoginResult result)
	{	
		Loading.Inst.HideLodingIndicator();
		
		// All checks must pass: a result, no error, an access token in the raw result and a live
		// login. Otherwise only the indicator is hidden.
		if (result != null && string.IsNullOrEmpty (result.Error) && result.RawResult.Contains("access_token") && FB.IsLoggedIn) {
			
			string _PER = Facebook.Unity.Utilities.ToCommaSeparateList(result.AccessToken.Permissions);
			
			GS.Inst.PER = _PER;
			
			// Saved to PlayerPrefs because OnInviteFBFrindz reads the permission list from there,
			// so the retry 0.5 s later can pass its user_friends check.
			PlayerPrefs.SetString("PER",GS.Inst.PER);
			PlayerPrefs.Save();
			Invoke("OnInviteFBFrindz",0.5f);
			
		}
	}
	
	internal void OnInviteFBFrindz(){
		
		// Non-Facebook sessions get the Facebook login box, and a Facebook session without
		// user_friends gets the missing-permission alert. Otherwise the invite dialog opens. Every
		// branch releases the touch lock.
		if(LoginProcess.Inst.Session.Equals("FB"))
		{
			if(!PlayerPrefs.GetString("PER").Contains("user_friends"))
			{	
				GS.Inst.isCanTouchUI = true;
				Loading.Inst.HideLodingIndicator();
				MainDashBoard.Inst.ShowMissingPerAlert();
			}
			else
			{
				GS.Inst.isCanTouchUI = true;
				Loading.Inst.ShowLodingIndicator();
			OpenInvitePopup();				
			}
		}
		else
		{
			GS.Inst.isCanTouchUI = true;
			Loading.Inst.HideLodingIndicator();
			FBLoginAlertBox.localScale = Vector3.one;
		}
	}

	internal void ClaimRacketAdded () 
	{
		StartCoroutine(RacketCollectAnimation());
	}

	IEnumerator RacketCollectAnimation()
	{
		Vector3 target = Inst._rectRacketIcon.position;
		
		int i = 10;
		
		// The pre-decrement gives nine passes (i from 9 to 1), one racket every 0.1 s. Each racket
		// flies 0.8 s to the racket icon and is destroyed by DestroyTempRocket on arrival.
		while(--i>0)
		{
			RectTransform _racket = Instantiate(RacketPrefeb); 
			_racket.SetParent(_claimRacketBtn,false);
			_racket.localScale =  Vector3.one * 1.5f;
			
			_racket.position = _claimRacketBtn.transform.position;
			
			iTween.MoveTo(_racket.gameObject,iTween.Hash("position",target,"time",0.8f,
			                                             "easetype",iTween.EaseType.easeOutExpo,"oncompletetarget",gameObject,
			                                             "oncomplete","DestroyTempRocket","oncompleteparams",_racket));
			
			iTween.ScaleTo(_racket.gameObject,iTween.Hash("scale",Vector3.one*2,"time",0.3f,
			                                              "delay",0.1f ));
			yield return new WaitForSeconds(0.1f);
		}
	}

	internal void DeducteRacket(int racket)
	{
		StartCoroutine(RacketDeductAnimation());
		TournamentBtnParticle.SetActive(true);
	}
	IEnumerator RacketDeductAnimation()
	{
		Vector3 target = _tournametRacketBtn.position;

		int i = 5;
		
		// Same pattern with four rackets (i from 4 to 1), flying from the racket icon to the
		// tournament button in 0.5 s while scaling from 3 down to 1.
		while(--i>0)
		{
			RectTransform _racket = Instantiate(RacketPrefeb); 
			_racket.SetParent(_tournametRacketBtn,false);
			_racket.localScale =  Vector3.one * 3;
			
			_racket.position = Inst._rectRacketIcon.position;
			
			iTween.MoveTo(_racket.gameObject,iTween.Hash("position",target,"time",0.5f,
			                                             "easetype",iTween.EaseType.easeOutExpo,"oncompletetarget",gameObject,
			                                             "oncomplete","DestroyTempRocket","oncompleteparams",_racket));
			
			iTween.ScaleTo(_racket.gameObject,iTween.Hash("scale",Vector3.one,"time",0.4f,
			                                              "delay",0.1f ));
			yield return new WaitForSeconds(0.1f);
		}
	}
	void DestroyTempRocket(RectTransform trans){
		Destroy(trans.gameObject);
	}



	void OpenInvitePopup(){

		string link   = "Let's play "+TennisConfig.Inst.GameName+",it's really awesome!";

		List<object> filters = new List<object>();
		// The filter limits the dialog to friends who do not use the app.
		filters.Add("app_non_users");

		FB.AppRequest(
			
			link,
			null,filters,null, 
            null,null,"Invite Friends",
			AppRequestInviteCallBack);
	}
	void AppRequestInviteCallBack(IAppRequestResult result){
		
		GS.Inst.isCanTouchUI = true;
		Loading.Inst.HideLodingIndicator();
		
		// Errors and cancels are only logged, and the confirmation shows only when a request ID
		// comes back. The lock release and highlight restore happen in every case.
		if (!string.IsNullOrEmpty(result.Error)) {
			
			print ("Error :"+ result.Error);
		} else if (result.Cancelled) {
			
			print ("Cancled :" + result.RawResult);
		} else if (!string.IsNullOrEmpty(result.RequestID)) {
			MainDashBoard.Inst.ShowConformationMessage(AlertType.invite);
		}
		HighLightOption(lastOptID);
	}
	internal void HighLightOption(int id){
		
		// OptionSelected and OptionNormal must be at least as long as HeaderOptions. An id outside
		// the range leaves every option normal.
		for(int i=0;i<HeaderOptions.Length;i++)
		{			
			if(i!=id){
				HeaderOptions[i].sprite = OptionNormal[i];
			}else{
				HeaderOptions[i].sprite = OptionSelected[i];
			}
		}
	}
}
