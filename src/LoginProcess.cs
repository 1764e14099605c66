using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Logs the player in: as a guest by this device, or through Facebook. A saved session
/// (PlayerPrefs "SSN": "GUEST" or "FB") logs in again by itself; without one the Login scene
/// opens. The server answers LOGIN with user_data and config.
/// </summary>
public class LoginProcess : MonoBehaviour {

	public static LoginProcess Inst;

	internal string Session = string.Empty;
	internal bool LastCallFB = false;

	readonly List<string> permissions = new List<string> () { "public_profile", "email", "user_friends" };

	void Awake () {
		Inst = this;
		Session = PlayerPrefs.GetString ("SSN");
	}

	internal void InitFB () {
		if (!FB.IsInitialized)
			FB.Init ();
		else
			FB.ActivateApp ();
	}

	internal void CheckAndLogin () {
		Session = PlayerPrefs.GetString ("SSN");
		if (Session.Equals ("GUEST")) {
			LoginGuest ();
		} else if (Session.Equals ("FB")) {
			if (FB.IsLoggedIn)
				SendLogin ("fb");
			else
				LoginFB ();
		} else {
			GS.Inst.LoadNextScene ("Login");
		}
	}

	internal void LoginGuest () {
		LastCallFB = false;
		SendLogin ("guest");
	}

	internal void LoginFB () {
		LastCallFB = true;
		FB.LogInWithReadPermissions (permissions, OnFBLogin);
	}

	void OnFBLogin (ILoginResult result) {
		GS.Inst.isFBLoginFlow = false;
		if (result == null || result.Cancelled || !string.IsNullOrEmpty (result.Error) || !FB.IsLoggedIn) {
			LastCallFB = false;
			if (LoginScreen.Instance != null) {
				LoginScreen.Instance.ShowAlert ("Login Failed", result != null && result.Cancelled ? "Facebook login was cancelled." : "Facebook login failed. Please try again.");
			} else {
				GS.Inst.LoadNextScene ("Login");
			}
			return;
		}
		SendLogin ("fb");
	}

	/// <summary>
	/// The LOGIN request carries what the game prepared for it: the device, the Facebook token and
	/// permissions, the platform and the version.
	/// </summary>
	void SendLogin (string ult) {
		if (ult.Equals ("fb")) {
			AccessToken token = AccessToken.CurrentAccessToken;
			GS.Inst.AT = token.TokenString;
			GS.Inst.TOKEN = token.UserId;
			GS.Inst.PER = Utilities.ToCommaSeparateList (token.Permissions);
			PlayerPrefs.SetString ("PER", GS.Inst.PER);
		}
		JSONObject data = new JSONObject ();
		data.AddField ("ult", ult);
		data.AddField ("did", GS.Inst.DEVICE_ID);
		data.AddField ("fid", ult.Equals ("fb") ? GS.Inst.TOKEN : string.Empty);
		data.AddField ("at", ult.Equals ("fb") ? GS.Inst.AT : string.Empty);
		data.AddField ("per", ult.Equals ("fb") ? GS.Inst.PER : string.Empty);
		data.AddField ("dvc", Constant.DVCInfo);
		data.AddField ("os", Constant.OSInfo);
		data.AddField ("det", TennisConfig.Inst.deviceTyp);
		data.AddField ("ver", TennisConfig.Inst.Version);
		data.AddField ("dtoken", TennisConfig.Inst.deviceTokenPushNotific);
		JSONObject root = new JSONObject ();
		root.AddField ("en", "LOGIN");
		root.AddField ("data", data);
		SocketHandler.Inst.SendData (root);
	}

	internal void LogOut () {
		if (FB.IsLoggedIn)
			FB.LogOut ();
		Session = string.Empty;
	}
}
