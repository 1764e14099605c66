/*
 * Scores the tennis match, shows the messages between points and ends the match.
 * ScoreCalculation() records a won point in GS.Inst.gameInfo. scoreDisplay then normalizes and
 * labels the score and starts a chain of typewriter text animations: the score, then any game or
 * match notice, then the service message. Each step calls the next by name through iTween or a
 * coroutine, ending in initiate_Ball. That method either schedules Playingscript's next set or,
 * once a side has enough games, calls ReloadGame. The class also sets the court textures, saves an
 * unfinished practice match on pause and fills the tournament win screen.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Facebook.Unity;

public class Scorecard : MonoBehaviour {

	/// <summary>
	/// Set in Awake to the most recently woken instance.
	/// </summary>
	public static Scorecard Inst;
    public Text Show_help_text;

	public RectTransform _score_board, _bottomscore;
	public GameObject _centertxt;
	public TMPro.TextMeshPro Centertext;
	public Text UserScore, OppScore, UserPoint, OppPoint, UserName, OppName;

	public IMGLoader _userProfile, _oppProfile, userflag, oppflag;
	public Text _bottomscore_text;
	public Material Courtmat;
	public Material Groundmet;

	public Texture _green_ground, _clay_ground, _blue_ground;
	public Texture _green_court, _clay_court, _blue_court;

	public Image Userserve;
	public Image Oppserve;

	public RectTransform TournamentScrn;
	public RectTransform T_tournament_obj;
	public GameObject Tournament_win_particle;
	public Text T_UserName, T_OppName;
	public IMGLoader T_userProfile, T_oppProfile, T_userflag, T_oppflag;
	public Text T_coins_add;
	public Text T_tournament_time;
	internal bool _first_lbl;
	internal int pointId;

	/// <summary>
	/// The typewriter coroutine most recently assigned; TextAnimate starts or stops it, and each
	/// animation sets it back to null when it finishes.
	/// </summary>
	internal IEnumerator text_anim_routine;
	/// <summary>
	/// Result of the last win_declaration call in initiate_Ball; once it is true,
	/// OnApplicationPause no longer saves a practice match.
	/// </summary>
	private bool isResultDeclare;

	/// <summary>
	/// Everything starts hidden; a scoreboard scale of zero is what scoreDisplay later reads as
	/// "board not shown yet".
	/// </summary>
	void Awake(){
		Inst=this;
		_score_board.localScale=Vector3.zero;
		_bottomscore.gameObject.SetActive (false);
		Userserve.gameObject.SetActive (false);
		Oppserve.gameObject.SetActive (false);
		T_tournament_obj.transform.localScale = Vector3.zero;
		Tournament_win_particle.SetActive (false);
	}

	// Use this for initialization
	void Start () {
		// Constant.gound_type is only the fallback, because ground_type prefers a value saved in
		// PlayerPrefs.
		ground_type(Constant.gound_type);
		Centertext.text = string.Empty;
		Centertext.ForceMeshUpdate ();
		_bottomscore_text.text = string.Empty;
	}

    /// <summary>
    /// Picks the court textures. A saved "ground" preference overrides the argument, and the
    /// tutorial replaces either with a random type. Only 1, 2 and 3 change the materials; any other
    /// value leaves them as they were but is still saved. Outside the tutorial the choice is saved,
    /// and ReloadGame deletes it, so it lasts until the match ends.
    /// </summary>
    public void ground_type(int ground_type)
    {
        if (PlayerPrefs.HasKey("ground"))
        {
            ground_type = PlayerPrefs.GetInt("ground");
        }
        if (GS.Inst._isHelp)
        {
            // Random.Range with int bounds excludes the upper bound, so this yields 1, 2 or 3.
            ground_type = UnityEngine.Random.Range(1, 4);
        }
        switch (ground_type)
        {
            case 1://blue
                Courtmat.mainTexture = _blue_ground;
                Groundmet.mainTexture = _blue_court;
                break;
            case 2://clay
                Courtmat.mainTexture = _clay_ground;
                Groundmet.mainTexture = _clay_court;
                break;
            case 3://green
                Courtmat.mainTexture = _green_ground;
                Groundmet.mainTexture = _green_court;
                break;
        }
        if (!GS.Inst._isHelp)
        {
            PlayerPrefs.SetInt("ground", ground_type);
        }
        PlayerPrefs.Save();
    }

	/// <summary>
	/// Constant.who_out false credits the user and true credits the opponent. Each branch asks
	/// BasicStuff.ScoreAndPointUpdate for the winner's next value and compares it with the loser's
	/// current score. From that it decides between winning the game, cancelling an advantage or
	/// just advancing. The winner's offline stats are updated in every case.
	/// </summary>
	public void ScoreCalculation(){
		if (! Constant.who_out) {
			// Game won when the next value wraps to 0 while the opponent has at most 40, or
			// reaches 50 while the opponent is below 40. The game count rises, the serve flips,
			// Service_Change asks initiate_Ball for the service-change message, and both scores
			// restart at 0.
			if ((BasicStuff.ScoreAndPointUpdate (GS.Inst.gameInfo.UserScore) == 0 && GS.Inst.gameInfo.OppScore <= 40) || (BasicStuff.ScoreAndPointUpdate (GS.Inst.gameInfo.UserScore) == 50 && GS.Inst.gameInfo.OppScore < 40)) {
				SoundManager.Inst.PlaySFX(11);
				GS.Inst.gameInfo.UserFinalPoint++;
                Constant.Service_Change = true;
                updateOfflineResult(GS.Inst.gameInfo._userofflinedata);
                Constant.First_Service = !Constant.First_Service;
				GS.Inst.gameInfo.UserScore = GS.Inst.gameInfo.OppScore = 0;
            }else if (BasicStuff.ScoreAndPointUpdate(GS.Inst.gameInfo.UserScore) == 50 && GS.Inst.gameInfo.OppScore == 50)
            {
                GS.Inst.gameInfo.UserScore = GS.Inst.gameInfo.OppScore = 40;
                updateOfflineResult(GS.Inst.gameInfo._userofflinedata);
            }
            else {
				GS.Inst.gameInfo.UserScore = BasicStuff.ScoreAndPointUpdate (GS.Inst.gameInfo.UserScore);
                updateOfflineResult(GS.Inst.gameInfo._userofflinedata);
            }
		} else {
			// Mirror of the user branch with the roles swapped.
			if ((BasicStuff.ScoreAndPointUpdate (GS.Inst.gameInfo.OppScore) == 0 && GS.Inst.gameInfo.UserScore <= 40) || (BasicStuff.ScoreAndPointUpdate (GS.Inst.gameInfo.OppScore) == 50 && GS.Inst.gameInfo.UserScore < 40)) {
				SoundManager.Inst.PlaySFX(11);
                Constant.Service_Change = true;
                GS.Inst.gameInfo.OppFinalPoint++;
                updateOfflineResult(GS.Inst.gameInfo._oppofflinedata);
                Constant.First_Service = !Constant.First_Service;
				GS.Inst.gameInfo.UserScore = GS.Inst.gameInfo.OppScore = 0;
			}else if (BasicStuff.ScoreAndPointUpdate(GS.Inst.gameInfo.OppScore) == 50 && GS.Inst.gameInfo.UserScore == 50)
            {
                GS.Inst.gameInfo.UserScore = GS.Inst.gameInfo.OppScore = 40;
                updateOfflineResult(GS.Inst.gameInfo._oppofflinedata);
            }
            else {
				GS.Inst.gameInfo.OppScore = BasicStuff.ScoreAndPointUpdate (GS.Inst.gameInfo.OppScore);
                updateOfflineResult(GS.Inst.gameInfo._oppofflinedata);
            }
		}
        SoundManager.Inst.PlaySFX(BasicStuff.FetchClipIndex());
    }
    /// <summary>
    /// Every point counts toward TotalPoints; Ace_Check adds an ace and a ServiceCount of 2 adds a
    /// double fault, both on top of the point.
    /// </summary>
    void updateOfflineResult(offlineWindata data)
    {
            data.TotalPoints++;
            if (Constant.Ace_Check)
            {
                data.Aces++;
            }
            if (Constant.ServiceCount == 2)
            {
                data.DoubleFault++;
            }
    }

	/// <summary>
	/// A side at 50 against under 40, or at 60 against 40 or less, has already taken the game, so
	/// both scores reset to 0 before display. The flag only selects this overload.
	/// </summary>
	public void ScoreCalculation(bool online){
		if ( ( GS.Inst.gameInfo.UserScore == 50 && GS.Inst.gameInfo.OppScore < 40 )  || ( GS.Inst.gameInfo.UserScore == 60 && GS.Inst.gameInfo.OppScore <= 40 ) ) {
			GS.Inst.gameInfo.UserScore = GS.Inst.gameInfo.OppScore = 0;
		} else if (( GS.Inst.gameInfo.OppScore == 50 && GS.Inst.gameInfo.UserScore < 40) || (GS.Inst.gameInfo.OppScore == 60 && GS.Inst.gameInfo.UserScore <= 40)){
			GS.Inst.gameInfo.UserScore = GS.Inst.gameInfo.OppScore = 0;
		}
	}

	/// <summary>
	/// Updates the labels and shows str in grey at the center. When the scoreboard is fully shown
	/// (scale one), it starts the chain centerText, then Point_Text, then initiate_Ball; otherwise
	/// it goes straight to initiate_Ball.
	/// </summary>
	public void scoreDisplay(string str){
		Show_Score_Point(str);
        Centertext.text = str;
		_centertxt.transform.localScale=Vector3.one;
		Centertext.fontMaterial.color=Color.grey;
		if(_score_board.localScale.Equals(Vector3.one)){
			// Texts of up to six characters stay 0.8 s after typing, longer ones 0.6 s.
			text_anim_routine=AnimateTextWithNextAnim(0.04f, Centertext.text.Length<=6 ? 0.8f : 0.6f,"centerText");
			TextAnimate(true);
		}
		else{
			initiate_Ball();
		}
	}

	internal void Show_Score_Point(string str){

		// Runs first so that a finished game shows as 0–0 rather than 50 or 60.
		ScoreCalculation(true);
		if(GS.Inst.gameInfo.UserScore==40 && GS.Inst.gameInfo.OppScore==40){
			showbottomscore("DEUCE",4f);
		    UserScore.text = GS.Inst.gameInfo.UserScore.ToString();
		    OppScore.text = GS.Inst.gameInfo.OppScore.ToString();
        }
		else if(GS.Inst.gameInfo.UserScore==40 && GS.Inst.gameInfo.OppScore == 50){
			showbottomscore("GAME POINT OPP",4f);
			UserScore.text = GS.Inst.gameInfo.UserScore.ToString();
			OppScore.text = "AD";
		}
		else if(GS.Inst.gameInfo.UserScore==50 && GS.Inst.gameInfo.OppScore == 40){
			showbottomscore("GAME POINT YOU",4f);
            OppScore.text = GS.Inst.gameInfo.OppScore.ToString();
            UserScore.text = "AD";
		}else {
			UserScore.text = GS.Inst.gameInfo.UserScore.ToString();
			OppScore.text = GS.Inst.gameInfo.OppScore.ToString();
			if(GS.Inst.gameInfo.UserScore==40 && GS.Inst.gameInfo.OppScore <40){
				showbottomscore("GAME POINT YOU",4f);
			}else if(GS.Inst.gameInfo.UserScore<40 && GS.Inst.gameInfo.OppScore==40){
				showbottomscore("GAME POINT OPP",4f);
			}else if(GS.Inst.gameInfo.UserScore!=0 || GS.Inst.gameInfo.OppScore!=0 || GS.Inst.gameInfo.UserFinalPoint!=0 || GS.Inst.gameInfo.OppFinalPoint!=0){
				if(!str.Equals("FAULT")){
                    string subName = "POINT - " + (!Constant.who_out ? "YOU" : GS.Inst.gameInfo.Oppname);
                    // "POINT - " is 8 characters, so an opponent name of 10 or more makes 18 or
                    // more; that is cut to the first 16 characters plus "..". "YOU" never reaches
                    // the cap.
                    if (subName.Length >= 18)
                    {
                       subName = subName.Substring(0, 16) + "..";
                    }
                    showbottomscore(subName, 3f);
				}
			}

		}
		UserPoint.text = GS.Inst.gameInfo.UserFinalPoint.ToString();
		OppPoint.text = GS.Inst.gameInfo.OppFinalPoint.ToString();
	}

	/// <summary>
	/// GAME becomes MATCH when BasicStuff.check_matchpoint reports true. Text containing " POINT"
	/// with the leading space, such as "GAME POINT YOU", is not auto-hidden and stays until
	/// ReloadGame hides the banner. "DEUCE" and "POINT - YOU" hide after the given seconds.
	/// </summary>
	void showbottomscore(string str, float time){
		if(str.Contains("GAME") && BasicStuff.check_matchpoint()){
			str=str.Replace("GAME","MATCH");
		}
		_bottomscore_text.text=str;
		_bottomscore.gameObject.SetActive(true);
		if(!str.Contains(" POINT"))
			Invoke("hidebottomscore",time);
	}
	void hidebottomscore(){
		_bottomscore.gameObject.SetActive(false);
	}
	/// <summary>
	/// Called by iTween once the center text has shrunk. Centertext.text still holds what
	/// scoreDisplay set, which is how FAULT is recognised. At 0–0, just after a game, nothing is
	/// animated and Point_Text runs at once. Otherwise the score is typed, for example "40 : AD"
	/// when the opponent holds 50.
	/// </summary>
	void centerText(){
		bool _anim=false;
		Centertext.color = Color.white;
		if(GS.Inst.gameInfo.UserScore==40 && GS.Inst.gameInfo.OppScore==40){
			Centertext.text = "DEUCE";
			_anim=true;
		}else if(GS.Inst.gameInfo.UserScore==0 && GS.Inst.gameInfo.OppScore==0){
			UnityEngine.Debug.Log("One Round Complete !!");
		}else if(!Centertext.text.Equals("FAULT")){
			_anim=true;
			Centertext.text = (GS.Inst.gameInfo.UserScore<50 ?  GS.Inst.gameInfo.UserScore.ToString() : "AD")  + " : " + (GS.Inst.gameInfo.OppScore<50 ?  GS.Inst.gameInfo.OppScore.ToString() : "AD");
		}
		if(_anim){
			_centertxt.transform.localScale=Vector3.one;
			text_anim_routine=AnimateTextWithNextAnim(0.04f,0.6f,"Point_Text");
			TextAnimate(true);
		}
		else{
			Point_Text();
		}
	}
	/// <summary>
	/// Replays a GAME or MATCH banner in the center before initiate_Ball; otherwise goes straight
	/// on.
	/// </summary>
	void Point_Text(){
		bool _anim = false;
		if(_bottomscore_text.text.Contains("GAME") || _bottomscore_text.text.Contains("MATCH")){
			_anim=true;
			Centertext.text = _bottomscore_text.text;
		}
		if(_anim){
			_centertxt.transform.localScale = Vector3.one;
			text_anim_routine=AnimateTextWithNextAnim(0.03f,0.6f,"initiate_Ball");
			TextAnimate(true);
		}
		else{
			initiate_Ball();
		}
	}

	/// <summary>
	/// Text containing "SERVE" goes straight to the serving text. Other text, such as "SERVICE
	/// CHANGE", is typed first, and AnimateTextWithServeAnim calls back here with "SERVE" 0.5 s
	/// after it finishes. The flag is cleared so the next point does not repeat the message.
	/// </summary>
	void ServiceChangeMsg(string str){
		_centertxt.transform.localScale=Vector3.one;
        if (str.Contains("SERVE"))
        {
            ServingTxt();

        }
        else
        {
            Centertext.text = str;
            _centertxt.transform.localScale = Vector3.one;
            text_anim_routine = AnimateTextWithServeAnim(0.03f);
            TextAnimate(true);
        }
        Constant.Service_Change = false;
	}

    /// <summary>
    /// Starting runs whatever was last stored in text_anim_routine, so callers assign it first;
    /// stopping also blanks the center text.
    /// </summary>
    internal void TextAnimate(bool isOn)
    {
        if (isOn)
        {
            StartCoroutine(text_anim_routine);
        }
        else
        {
			if(text_anim_routine!=null){
				StopCoroutine(text_anim_routine);
			}
            text_anim_routine = null;
            Centertext.text = string.Empty;
            Centertext.ForceMeshUpdate();
        }
    }

    /// <summary>
    /// Each step reveals one more character, waiting in unscaled time. Example: "DEUCE" with 0.04
    /// shows 0 to 5 characters over 5 waits, about 0.2 s. Then "scaleDown" hides the text after 0.5
    /// s; any other name is held for time1, shrunk, and then called by iTween.
    /// </summary>
    private IEnumerator AnimateTextWithNextAnim(float time, float time1,string str)
    {
        Centertext.ForceMeshUpdate();
        int totalvisiblechar = Centertext.textInfo.characterCount;
        int count = 0;
        while (true)
        {
            // The loop exits on reaching the total, so the modulo never wraps.
            int visiblecounter = count % (totalvisiblechar + 1);
            Centertext.maxVisibleCharacters = visiblecounter;

            if(visiblecounter >= totalvisiblechar)
            {
                if(!str.Equals("scaleDown"))
                   StartCoroutine(goto_nextanimation(time1,str));
                else
                    Invoke("scaleDown", 0.5f);
                text_anim_routine = null;
                yield break;
            }
            count += 1;
            yield return new WaitForSecondsRealtime(time);
        }
    }

    /// <summary>
    /// Same reveal, then after 0.5 s hands over to ServiceChangeMsg("SERVE") to name the server.
    /// </summary>
    private IEnumerator AnimateTextWithServeAnim(float time)
    {
        Centertext.ForceMeshUpdate();
        int totalvisiblechar = Centertext.textInfo.characterCount;
        int count = 0;
        while (true)
        {
            int visiblecounter = count % (totalvisiblechar + 1);
            Centertext.maxVisibleCharacters = visiblecounter;

            if (visiblecounter >= totalvisiblechar)
            {
                yield return new WaitForSecondsRealtime(0.5f);
                text_anim_routine = null;
                ServiceChangeMsg("SERVE");
                yield break;
            }
            count += 1;
            yield return new WaitForSecondsRealtime(time);
        }
    }

    /// <summary>
    /// Same reveal for the serving text. In the tutorial or offline the text is scaled away 1 s
    /// later; in live play it is left showing.
    /// </summary>
    private IEnumerator AnimateTextWithCompleteAnim(float time)
    {
        Centertext.ForceMeshUpdate();
        int totalvisiblechar = Centertext.textInfo.characterCount;
        int count = 0;
        while (true)
        {
            int visiblecounter = count % (totalvisiblechar + 1);
            Centertext.maxVisibleCharacters = visiblecounter;
            
            if (visiblecounter >= totalvisiblechar)
            {
                if (GS.Inst._isHelp || !Constant._isLive) {
                    Invoke("scaleDown", 1f);
                }
                text_anim_routine = null;
                yield break;
            }
            count += 1;
            yield return new WaitForSecondsRealtime(time);
        }
    }

    /// <summary>
    /// Holds the finished text for time seconds, then shrinks it over half that time with a random
    /// ease type, so the named method runs after about 1.5 × time.
    /// </summary>
    IEnumerator goto_nextanimation(float time,string method){
		yield return new WaitForSecondsRealtime(time);
		hideCenterText(method,time);
	}

	void hideCenterText(string str,float time){
		iTween.ScaleTo(_centertxt,iTween.Hash("time",time/2,"scale",Vector3.zero,"easetype",(iTween.EaseType)UnityEngine.Random.Range(1,24),"oncomplete",str,"oncompletetarget",gameObject,"ignoretimescale",true));
	}

	/// <summary>
	/// In the tutorial, two or more rounds end it through ReloadGame, and one round flips the
	/// serve. Otherwise a decided match goes to ReloadGame. An undecided one shows the
	/// service-change or serving text and schedules Playingscript.Start_New_Set after 1 s offline,
	/// 3 s in the tutorial or 0.5 s live.
	/// </summary>
	internal void initiate_Ball(){
		if (GS.Inst._isHelp) {
			if (Constant.Help_Season_length >= 2) {
				ReloadGame ();
				return;
			} else if (Constant.Help_Season_length >= 1) {
				Constant.First_Service = !Constant.First_Service;
			}
		}
		isResultDeclare=win_declaration ();
		if (!isResultDeclare) {
			if(Constant.Service_Change){
				ServiceChangeMsg("SERVICE CHANGE");
			}
			else{
				ServingTxt ();
			}

			if(!Constant._isLive)
            Playingscript.Inst.Invoke("Start_New_Set", !GS.Inst._isHelp ? 1f : 3f);
            else
            Playingscript.Inst.Invoke("Start_New_Set",0.5f);

        } else {
			ReloadGame ();
		}
	}

	internal void ServingTxt(){
		_centertxt.transform.localScale=Vector3.one;
		if(Constant.First_Service)
			Centertext.text = "YOUR SERVICE";
		else
			Centertext.text = "OPPONENT SERVICE";
        text_anim_routine = AnimateTextWithCompleteAnim(0.02f);
        TextAnimate(true);
        // Set just before the test, so the block below runs on every call.
        _first_lbl =true;
		if (_first_lbl) {
				  if(Constant._isLive){
				 Playingscript.Inst.TimerObj.SetActive (true);
				}
			Playingscript.Inst.showWait_Time (true);
		}
	}

	/// <summary>
	/// A side wins on reaching Gameset / 2 + 1 with integer division: 3 needs 2 and 5 needs 3. The
	/// comparison is exact equality.
	/// </summary>
	private bool win_declaration(){
		if (GS.Inst.gameInfo.UserFinalPoint.Equals (GS.Inst.gameInfo.Gameset / 2 + 1) || GS.Inst.gameInfo.OppFinalPoint.Equals (GS.Inst.gameInfo.Gameset / 2 + 1)) {
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Hides the board and resets the player animators. Offline outside tournaments, the tutorial
	/// shows its alert after 2 s. Otherwise win_loss uses &gt;=, so a tie counts for the user, and
	/// in the Tennis scene the set counts are stored and the result follows after 1 s. The saved
	/// ground is deleted so the next match picks again.
	/// </summary>
	internal void ReloadGame(){
		_bottomscore.gameObject.SetActive (false);
		_score_board.localScale = Vector3.zero;
		Playingscript.Inst.ResetPlayerAnimator(true,true);

		if (!Constant._isLive && !GS.Inst.isTournament) {
			if (GS.Inst._isHelp) {
				Constant.time_start_stop = false;
				Invoke ("ShowAlertTutorial", 2f);
				Constant.ResetGlobalVariable ();
			} else {
                           Constant.re_Join = false;
                Constant.win_loss = GS.Inst.gameInfo.UserFinalPoint>= GS.Inst.gameInfo.OppFinalPoint;
				if (GS.Inst.GetCurrentScene.Equals ("Tennis")) {
                    GS.Inst.gameInfo._oppofflinedata.Winset = GS.Inst.gameInfo.OppFinalPoint;
                    GS.Inst.gameInfo._userofflinedata.Winset = GS.Inst.gameInfo.UserFinalPoint;
                    // ResetGlobalVariable runs inside OfflineGameResult, after GameResult has
                    // received the data.
                    Invoke ("OfflineGameResult",1f);
				}else{
					Constant.ResetGlobalVariable ();
				}
			}
		}

		if (PlayerPrefs.HasKey ("ground")) {
			PlayerPrefs.DeleteKey ("ground");
		
		}
		PlayerPrefs.Save ();
	}

	private void OfflineGameResult(){
		GameResult.Inst.OnCheckFinalStatus (BasicStuff.GettempdataOffline());
		Constant.ResetGlobalVariable ();
	}


	private void ShowAlertTutorial(){
		HUDManager.Inst.ShowAlertBox (true);
	}

	internal void scaleDown(){
        _centertxt.transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// On pause, an unfinished practice match is saved and marked with the "practice" key. Any
    /// other pause, and every resume, removes the key, so it stays set only between such a pause
    /// and the next resume.
    /// </summary>
    void OnApplicationPause(bool isPause)
    {
        if (isPause)
        {
            if (GS.Inst.gameMode == GameMode.Practice && !isResultDeclare)
            {
                SaveData();
                PlayerPrefs.SetInt("practice", 1);
                PlayerPrefs.Save();
            }
            else
            {
                PlayerPrefs.DeleteKey("practice");
                PlayerPrefs.Save();
            }
            
        }
        else {
			PlayerPrefs.DeleteKey("practice");
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Copies the current serve, bet and target sets into gameInfo, then binary-serializes it to
    /// GS.Inst.offlineGameState, replacing any earlier file. A serialization error is only logged,
    /// and the file is closed either way.
    /// </summary>
    void SaveData()
  {
  	BinaryFormatter bf = new BinaryFormatter();
	FileStream file = File.Create(GS.Inst.offlineGameState);

	try
	{
		GS.Inst.gameInfo.isMyService = Constant.First_Service;
		GS.Inst.gameInfo.GameCoin=GS.Inst.curInningInfo.bet_coin;
		GS.Inst.gameInfo.Gameset = GS.Inst.curInningInfo.targetSets;
		bf.Serialize(file, GS.Inst.gameInfo);
	}
	catch (System.Exception ex)
	{
		UnityEngine.Debug.Log (ex.Message);
	}
	file.Close();  
  }

	/// <summary>
	/// "userInfo" and "compInfo" each give a name (un), a profile image (pp) and a flag image (cc),
	/// and "coins" fills the pool amount. Each value is converted with ToString and trimmed with
	/// BasicStuff.trim_char_arry. The tournament flag is cleared, a full-screen ad is shown and the
	/// particle effect is switched on.
	/// </summary>
	internal void SetTournamentData(JSONObject data){
		SoundManager.Inst.StopBG ();
		SoundManager.Inst.StopSFX ();
		TournamentScrn.localScale = Vector3.one;
		JSONObject User_info = data.GetField ("userInfo");
		T_UserName.text = User_info.GetField ("un").ToString ().Trim (BasicStuff.trim_char_arry);
		T_userProfile.LoadIMG (User_info.GetField ("pp").ToString ().Trim (BasicStuff.trim_char_arry),false);
		T_userflag.LoadIMG (User_info.GetField ("cc").ToString ().Trim (BasicStuff.trim_char_arry),false);
		JSONObject Opp_info = data.GetField ("compInfo");
		T_OppName.text = Opp_info.GetField ("un").ToString ().Trim (BasicStuff.trim_char_arry);
		T_oppProfile.LoadIMG (Opp_info.GetField ("pp").ToString ().Trim (BasicStuff.trim_char_arry),false);
		T_oppflag.LoadIMG (Opp_info.GetField ("cc").ToString ().Trim (BasicStuff.trim_char_arry),false);
		//set tournament pool amount
		T_coins_add.text = data.GetField("coins").ToString ().Trim (BasicStuff.trim_char_arry);
	
        GS.Inst.isTournament = false;
		Tournament_win_particle.SetActive (true);

        AdMobAdsManager.Inst.ShowFullScreenAd();
        Invoke("ShowWinAnim", 2f);
    }

    void ShowWinAnim()
    {
        Tournament_win_particle.SetActive(true);
    }

	/// <summary>
	/// "home" returns to the menu. "tournament" also removes the round1 and round2 prefabs and sets
	/// the replay flag. "share" opens the share popup with GS.Inst.ShareURL on a new line. Any
	/// other name does nothing.
	/// </summary>
	public void OnTournamentBtnClicks(string str){
		switch (str) {
		case "home":
			GS.Inst.isTournament = false;
			GS.Inst.LoadNextScene ("Menu");
			break;
		case "tournament":
			SocketEventReceiver.instance.CheckPrefebRemove ("round1");
			SocketEventReceiver.instance.CheckPrefebRemove ("round2");
			GS.Inst.is_replaytournament = true;
			GS.Inst.isTournament = false;
			GS.Inst.LoadNextScene ("Menu");
			break;
		case "share":
			string shareText = "Join me on Most Popular & Traditional Tennis in Multiplayer Mode and compete with your friends and real players from all around the World!";
			AndroidNativeAccessor.Inst.ShowSharingPopups (shareText + "\n" + GS.Inst.ShareURL, 1);
			break;
		}
	}

}
