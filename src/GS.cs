/*
 * Holds the game-wide state that other components read and write through the static Inst
 * reference: the current match, player and opponent data, the game mode, many flags, and temporary
 * values. StartNewMatch, StartNewSplitMatch and startHelp set up match state before play.
 * LoadNextScene records the target scene and opens the Wait scene, and WaitScene then reads
 * NextScene and loads it. The previous-match marker is also kept in PlayerPrefs, so it lasts
 * across launches.
 */
using System.Collections;
using UnityEngine;

public class GS : MonoBehaviour {

	/// <summary>
	/// Set in Awake, so it is null until this component has awoken.
	/// </summary>
	public static GS Inst;

	/// <summary>
	/// WaitScene loads this scene after LoadNextScene has switched to the Wait scene.
	/// </summary>
	internal string NextScene = "Menu";
	internal string ShareURL = string.Empty;

	/// <summary>
	/// Replaced with a fresh instance by each StartNewMatch and startHelp call.
	/// </summary>
	internal MatchData curInningInfo;
	internal MatchData prevInningInfo;
	internal UserData userInfo;
	internal OppData OppInfo;

	internal GameMode gameMode;
	internal GameInfo gameInfo;

	internal HTHRequestInfo HthChallange;
	internal HTHRequestInfo HthChallangePlaying;

	internal IActionResponse CellActionHandler;
	internal JSONObject ResData;
	internal JSONObject NwErrorInfo;

	internal bool isPlayingWithFB = false;
	internal bool isCanCheck = false;
	internal bool isAcceptReqFromPlaying = false;
	internal bool isAnotherFBLogin = false;
	internal bool isCanRejoin = false;

	/// <summary>
	/// Mirrors the PlayerPrefs key "PrevMatch", and SetPrevMatch keeps the two in step. WaitScene
	/// plays its animation when this value is above zero outside online mode.
	/// </summary>
	internal int PrevMatch = 0;
	internal string PreviousWindow;
	internal int CoinCount = 0;
	internal bool isCanTouchUI = true;

	internal bool isRematchPressed = false;
	internal bool isCanRePlay = false;
	internal bool isResultDeclare = false;
	internal bool isBacktoLobby = false;
	internal bool isTournamentResult = false;
	internal bool isTossSelPending = false;
	internal bool isReceivedNwError = false;
	internal bool isReceivedNotEnoughCoin = false;
	internal bool isCoinavailable = false;
	internal bool isCanStartNewMatch = false;

	internal float UIClickThresholdTime = 20f;
	internal float MagicRacketValue = 0;

	#region Tmp values
	internal GameMode TempMode;
	internal float QuickCoin;
	internal bool QuickReplay;
	internal string QuickGuestName;
	internal string QuickGuestPicUrl;
	internal string offlineGameState;
	internal int nextserviceTimer;
	#endregion
	internal string FPRR_ID = string.Empty,BFRR_ID = string.Empty;

	internal float PauseTime = 0;
	internal bool _isHelp = false;
	internal bool _Gamepoint = false;
	internal int T_timer;
	internal bool isTournament = false;
	internal int TournamentRoundNumber;
	internal bool is_rate_tournament = false;
	internal bool is_replaytournament = false;
	internal bool isFirstTUD = false;
	internal bool isFBLoginFlow = false;
	internal int PassSecond = 0;

	internal int Turnid;
	internal string AT;
	internal string TOKEN;
	internal string PER;
	internal string DEVICE_ID;

	#region Awake
	void Awake () {
		Inst = this;
		DEVICE_ID = SystemInfo.deviceUniqueIdentifier;

		// Multi-touch is switched on and the screen is set never to sleep.
		if (!Input.multiTouchEnabled)
			Input.multiTouchEnabled = true;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		_Gamepoint = false;
		_isHelp = false;
		isTournament = false;
		isResultDeclare = false;
		isBacktoLobby = false;
		isRematchPressed = false;
		isReceivedNwError = false;
		is_replaytournament = false;
		isReceivedNotEnoughCoin = false;
		isCanRePlay = false;
		isTournamentResult = false;
		PauseTime = 0;
		// Defaults to online mode with fresh player, opponent, match and game info. prevInningInfo
		// is not set here.
		gameMode = GameMode.Online;
		userInfo = new UserData ();
		OppInfo = new OppData ();
		curInningInfo = new MatchData ();
		gameInfo = new GameInfo ();
		isCanTouchUI = true;
		PassSecond = 0;
		// Restores the marker saved by SetPrevMatch, and defaults to 0 when it was never saved.
		PrevMatch = PlayerPrefs.GetInt ("PrevMatch", 0);
		// Only a path under the persistent data folder is built here. This class neither reads nor
		// writes the file.
		offlineGameState = Application.persistentDataPath + "/atoz";
	}
	#endregion

	#region StartNewMatch
	internal void StartNewMatch (GameMode mode, int Sets, float bet_coin) {
		gameMode = mode;
		// Constant._isLive is true only for Online, so Practice and other modes run with it false.
		Constant._isLive = mode.Equals (GameMode.Online);
		curInningInfo = new MatchData ();
		curInningInfo.targetSets = Sets;
		curInningInfo.bet_coin = bet_coin;
		// Marks a match as started. ReMatch sets the marker back to 0 when the opponent declines.
		SetPrevMatch (1);
	}
	#endregion

	internal void StartNewSplitMatch (GameMode mode, int Sets, float bet_coin) {
		// Split play resets global values and fills gameInfo with fixed player names instead of
		// building a new MatchData. gameMode is not changed here.
		Constant.ResetGlobalVariable ();
		Inst.gameInfo.Username = "First User";
		Inst.gameInfo.Oppname = "Second User";
		Inst.gameInfo.Gameset = Sets;
		Inst.gameInfo.GameCoin = bet_coin;
	}

	internal void startHelp () {
		_isHelp = true;
		curInningInfo = new MatchData ();
		// Help always starts as a 2-set, 100-coin practice match in which the player serves.
		curInningInfo.isMyService = true;
		curInningInfo.targetSets = 2;
		curInningInfo.bet_coin = 100;
		gameMode = GameMode.Practice;
		Constant._isLive = false;
		// The opponent's gender and side are picked through BasicStuff.GiveRandomNumber(0, 2) and
		// cast to the enums.
		Inst.OppInfo.Gender = (MyGender)BasicStuff.GiveRandomNumber (0,2);
		Inst.OppInfo.Side = (MySide)BasicStuff.GiveRandomNumber (0,2);
		Constant.is_Robot = false;
	}

	IEnumerator lerpPosition(Vector3 start, Vector3 end, float lerptime) {
		float startTimer = Time.time;
		float endtime = lerptime + startTimer;
		
		while (Time.time < endtime) {
			float timeProgress = (Time.time - startTimer) / lerptime;
			Debug.Log ("Timer Progress => " + timeProgress);
			yield return new WaitForFixedUpdate();
		}
	}

	internal void ResetTouch () {
		// PauseScreen invokes this by name with a one-second delay, so renaming it breaks that
		// call.
		Constant.isPSO = false;
	}

	internal void ScaleObj (RectTransform trans, Vector3 scale) {
		trans.localScale = scale;
	}

	internal void ScaleObj (GameObject go, Vector3 scale, float wait) {
		// Scales over 0.5 s after the given delay and ignores timescale, so it still animates when
		// Time.timeScale is 0.
		iTween.ScaleTo(go, iTween.Hash("scale", scale, "time", 0.5f, "ignoretimescale" , true, "delay", wait,"easetype", iTween.EaseType.easeOutExpo));
	}

	internal void SetPrevMatch (int id) {
		PrevMatch = id;
		// Saved at once, so Awake reads the same value back on the next launch.
		PlayerPrefs.SetInt ("PrevMatch", id);
	}

	#region GetCurrentScene
	internal string GetCurrentScene {
		get {
			// Read fresh from SceneManager on each access.
			return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
		}
	}
	#endregion

	#region LoadNextScene
	internal void LoadNextScene(string scene) {
		NextScene = scene;
		// The Wait scene loads first. WaitScene then loads NextScene asynchronously after a short
		// real-time pause.
		UnityEngine.SceneManagement.SceneManager.LoadScene ("Wait");
	}
	#endregion
}
