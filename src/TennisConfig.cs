/*
 * Starts the network side of the app. Start picks a base URL from serverTyp, then PingOnServer
 * polls its "check" endpoint every three seconds until the reply is "true". It then calls
 * LoginProcess.InitFB and runs CheckHTTPCall, which polls "chooseServer" until the reply contains
 * "host". That reply either leads to maintenance handling or stores the socket address and version
 * data and calls CheckForVersionUpdate, which shows the update prompt or creates the socket and
 * logs in.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TennisConfig : MonoBehaviour {
	public static TennisConfig Inst;

	#region Server configuration

	/// <summary>
	/// These names must match the cases in OnChooseConnectionType, because Start passes
	/// serverTyp.ToString().
	/// </summary>
	public enum ServerTyp {
		Local = 0,
		Dev = 1,
		Live = 2
	}
	public ServerTyp serverTyp;

	internal int CoinTimerInterval;
	internal int MaxCoinsToGain;
	internal int TimeIntervalCoin;
	internal int Reference_coin;

	internal int dailyRacket;

	#endregion
	/// <summary>
	/// Created in Start, so it is null during Awake.
	/// </summary>
	internal ServerConfig _serverConfig;
	/// <summary>
	/// Parsed from Application.version with float.Parse, so it compares numerically with the
	/// server's AV and IV.
	/// </summary>
	internal float Version = 0;
	// App configuration

	internal string GameName = "Tennis";
	internal string deviceTyp = string.Empty;
	internal string deviceTokenPushNotific = string.Empty;

	// Official App Rating URL
	internal string RateME_iOS = "https://itunes.apple.com/us/app/idYOUR_IOS_APP_ID?mt=8";
	internal string RateME_Android = "https://play.google.com/store/apps/details?id=YOUR_ANDROID_APP_ID";

	// More Apps URL
	internal string MoreApps_Android = "http://www.gameserver.example/marketing/moreGame.php?det=android&id=tennis";
	internal string MoreApps_iOS = "http://www.gameserver.example/marketing/moreGame.php?det=ios&id=tennis";

	internal string[] allserver = new string[3] {
		"https://tennis.gameserver.example:4000/",
		"https://dev.gameserver.example:4000/",
		"http://192.168.0.72:4040/"
	};

	internal string BaseURL = string.Empty;
	internal string S3URL = string.Empty;
	string connectionTYP = string.Empty;
	internal string ServerUrl = string.Empty;
	bool isCanCheckHTTPCall = false;

	void Awake () {
		Inst = this;
		SetDeviceType ();
		Version = float.Parse (Application.version);
		// Defaults to 2 when the "RTI" key was never saved.
		CoinTimerInterval = PlayerPrefs.GetInt ("RTI", 2);
	}

	void Start () {
		_serverConfig = new ServerConfig ();
		OnChooseConnectionType (serverTyp.ToString ());
	}

	public void OnChooseConnectionType (string arg) {
		switch (arg) {
		case "Local":
			// For Local, an environment variable can override the fixed default. An unmatched arg
			// leaves BaseURL unchanged but still starts the ping.
			BaseURL = System.Environment.GetEnvironmentVariable ("TENNIS_LOCAL_SERVER") ?? "http://192.168.0.72:4040/";
			break;
		case "Dev":
			BaseURL = "https://dev.gameserver.example:4000/";
			break;
		case "Live":
			BaseURL = "https://tennis.gameserver.example:4000/";
			break;
		}
		StartCoroutine (PingOnServer ());
	}

	internal IEnumerator PingOnServer () {
		while (true) {
			WWW www = new WWW (BaseURL + "check");
			yield return www;
			// Any reply other than exactly "true", including empty text after a failed request,
			// reports a slow connection and retries after three seconds.
			if (www.text.Equals ("true")) {
				break;
			} else {
				NetworkPreLoader.Inst.OnNwConnetionSlow ();
				yield return new WaitForSeconds (3f);
			}
		}
		LoginProcess.Inst.InitFB ();
		StartCoroutine (CheckHTTPCall ());
	}

	#region Check Out forMaintence
	/// <summary>
	/// Platforms other than Android and iOS, such as the editor, report "android".
	/// </summary>
	void SetDeviceType () {
		if (Application.platform == RuntimePlatform.Android) {
			deviceTyp = "android";
		} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
			deviceTyp = "ios";
		} else {
			deviceTyp = "android";
		}
	}

	internal IEnumerator CheckHTTPCall () {
		while (true) {
			string URL = string.Empty;
			switch (Application.platform) {
			case RuntimePlatform.Android:
				// For example, Version 1.5 on iOS appends "chooseServer?det=ios&v=1.5" to BaseURL.
				URL = BaseURL + "chooseServer?det=android&v=" + Version;
				break;
			case RuntimePlatform.IPhonePlayer:
				URL = BaseURL + "chooseServer?det=ios&v=" + Version;
				break;
			default:
				URL = BaseURL + "chooseServer?det=android&v=" + Version;
				break;
			}

			WWW www = new WWW (URL);
			yield return www;
			// Replies without "host" are retried every 0.1 s. The loop ends after the first reply
			// that contains it.
			if (www.text.Contains ("host")) {
				JSONObject _data = new JSONObject (www.text);

				// Values arrive as quoted JSON strings, so the quotes are trimmed before parsing.
				_serverConfig.m_Mode = bool.Parse (_data.GetField ("m_mode").ToString ().Trim ('"'));
				if (_serverConfig.m_Mode) {
					_serverConfig.removeAfter = int.Parse (_data.GetField ("RemoveAfter").ToString ().Trim ('"'));
					// In maintenance mode the host and version fields are not read and no socket
					// is created.
					HandleMMode (_serverConfig.removeAfter);
				}else{
					string _host = _data.GetField ("host").ToString ().Trim ('"'), _port = _data.GetField ("port").ToString().Trim('"');
					if (Application.platform == RuntimePlatform.IPhonePlayer) {
						_serverConfig.IV = float.Parse (_data.GetField ("IV").ToString ().Trim ('"'));
						_serverConfig.IFDNV = bool.Parse (_data.GetField ("IFDNV").ToString ().Trim ('"'));
						_serverConfig.m_Mode = bool.Parse (_data.GetField ("m_mode").ToString ().Trim ('"'));
					} else if (Application.platform == RuntimePlatform.Android) {
						_serverConfig.AV = float.Parse (_data.GetField ("AV").ToString ().Trim ('"'));
						_serverConfig.AFDNV = bool.Parse (_data.GetField ("AFDNV").ToString ().Trim ('"'));
						_serverConfig.m_Mode = bool.Parse (_data.GetField ("m_mode").ToString ().Trim ('"'));
					} else {
						_serverConfig.AV = float.Parse (_data.GetField ("AV").ToString ().Trim ('"'));
						_serverConfig.AFDNV = bool.Parse (_data.GetField ("AFDNV").ToString ().Trim ('"'));
						_serverConfig.m_Mode = bool.Parse (_data.GetField ("m_mode").ToString ().Trim ('"'));
					}
					ServerUrl = "wss://" + _host + ":" + _port + "/socket.io/?EIO=4&transport=websocket";
					CheckForVersionUpdate ();
				}
				break;
			} else {
				yield return new WaitForSeconds (0.1f);
			}
		}
	}

	void HandleMMode (int sec) {
		// A positive RemoveAfter restarts the maintenance countdown with that many seconds. Zero
		// or less skips the timer but still loads Login.
		if (sec > 0) {
			TimerController.Inst.StopMModeTimer ();
			TimerController.Inst.StartMMRTimer (sec);
		}
		GS.Inst.LoadNextScene ("Login");
	}

	IEnumerator CheckMaintanenceMode () {
		while (true) {
			// While maintenance is on, losing the connection arms the flag, and regaining it
			// starts one new CheckHTTPCall.
			if (_serverConfig.m_Mode) {
				if (NetworkCheck.IsInternetConnection ()) {
					if (isCanCheckHTTPCall) {
						isCanCheckHTTPCall = false;
						StartCoroutine (CheckHTTPCall ());
					}
				} else {
					if (!isCanCheckHTTPCall) {
						isCanCheckHTTPCall = true;
					}
				}
			}
			yield return new WaitForSecondsRealtime (3f);
		}
	}

	void CheckForVersionUpdate () {
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			// A newer server version shows the update prompt with the platform's flag; otherwise
			// the socket is created and login runs. iOS invokes login after one second and Android
			// calls it at once, while other platforms do neither.
			if (_serverConfig.IV > Version) {
				VersionUpdate.Inst.Show (_serverConfig.IFDNV);
			} else {
				SocketHandler.Inst.Create ();
				LoginProcess.Inst.Invoke ("CheckAndLogin", 1);
			}
		}
		if (Application.platform == RuntimePlatform.Android) {
			if (_serverConfig.AV > Version) {
				VersionUpdate.Inst.Show (_serverConfig.AFDNV);
			} else {
				SocketHandler.Inst.Create ();
				LoginProcess.Inst.CheckAndLogin ();
			}
		}
	}

	public void OnButtonClick (string arg) {
		// "update" opens the store page. Any other arg skips the update, creates the socket and
		// schedules login one second later.
		if (arg.Equals ("update")) {
			if (Application.platform == RuntimePlatform.IPhonePlayer) {
				Application.OpenURL (RateME_iOS);
			} else {
				Application.OpenURL (RateME_Android);
			}
		} else {
			SocketHandler.Inst.Create ();
			LoginProcess.Inst.Invoke ("CheckAndLogin", 1);
			VersionUpdate.Inst.Hide ();
		}
	}
	#endregion
}
