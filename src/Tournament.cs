/*
 * Draws the tournament bracket from server payloads and runs the start countdown. Tournament_Show
 * reads the round and remaining wait time, starts the wait timer and fills bracket slots through
 * TournamentMapSetup, LoadObjData and FetchIndex. When the last-round flag is set it starts a
 * 3-2-1-GO countdown. The panel shows itself when the opened screen name matches its GameObject's
 * name, then hides every loader and replays the payload saved under SAVEDATA. While visible it
 * keeps the header's inbox and notification badges hidden.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// One bracket slot: picture, flag loader and name. The users list is indexed by the slot index
/// FetchIndex returns, so round 3 needs at least 14 entries.
/// </summary>
[System.Serializable]
public class user_Tournament
{
	public Image user_obj;
	public IMGLoader url_loader;
	public IMGLoader country_url_loader;
	public Text user_name;
}

public class Tournament : MonoBehaviour {
	
	public static Tournament instance = null;

	public List<user_Tournament> users = new List<user_Tournament>();

	public RectTransform _rectTrans;

	public GameObject UserHighlightedA1;
	public GameObject UserHighlightedW1;
	public GameObject UserHighlightedF1;

	public Text count_down_text;
	public Text T_waiting_countdown;
	public RectTransform[] ProfileLoader;
	public RectTransform[] CoutryLoader;
	public Text RoundNotificationtxt;

	/// <summary>
	/// Seconds left in the start countdown: 3 down to 1 show digits, 0 shows "GO", and -1 ends it.
	/// </summary>
	private int countdown;
	
	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		count_down_text.gameObject.SetActive(false);
		RoundNotificationtxt.transform.localScale = Vector3.zero;

		if(TimerController.Inst.IsInvoking_UpdateTournamentWaitTimer())
		{
			TimerController.Inst.CancelInvoke_UpdateTournamentWaitTimer();
		}

		T_waiting_countdown.text = "Waiting for other opponents to join the tournament";
		T_waiting_countdown.transform.localScale = Vector3.zero;
	}

	void OnEnable(){
		
		TennisEventManager.OnOpenUIScreen+=OnOpenScreen;
	}
	
	void OnDisable()
	{		
		TennisEventManager.OnOpenUIScreen-=OnOpenScreen;
	}

	void Update()
	{
		// Runs every frame while the panel has nonzero scale, so badges switched on elsewhere are
		// switched off again at once.
		if(_rectTrans.localScale.x > 0){
			if(UIHeader.Inst.NotifBuzz.activeSelf){
				UIHeader.Inst.NotifBuzz.SetActive(false);
			}
			if(UIHeader.Inst.InboxBuzz.activeSelf){
				UIHeader.Inst.InboxBuzz.SetActive(false);
			}
		}
	}
	
	void HideLoaders()
	{	
		FrndReqAlertBox.Inst.HideAlert();

		// CoutryLoader must have at least as many entries as ProfileLoader.
		for(int i = 0; i< ProfileLoader.Length; i++)
		{
			ProfileLoader[i].localScale = Vector3.zero;
			CoutryLoader[i].localScale = Vector3.zero;
		}
		
		// Replaying the saved payload brings the loaders back, because LoadObjData scales them to
		// one for each player it finds.
		if(PlayerPrefs.HasKey("SAVEDATA"))
		{
			Tournament_Show (new JSONObject(PlayerPrefs.GetString("SAVEDATA")));
		}
	}
	
    void OnOpenScreen(string str)
    {
		if(name.Equals(str))
		{
			GS.Inst.ScaleObj(_rectTrans,Vector3.one);
			HideLoaders();
		}
		else
		{
			GS.Inst.ScaleObj(_rectTrans,Vector3.zero);				
		}
    }	
		
	internal void Tournament_Show (JSONObject data)
	{	
		Debug.Log("Show Data !!!");

		JSONObject _obj = data.GetField("data");

		JSONObject is_last_round = _obj.GetField("als");

		GS.Inst.TournamentRoundNumber = int.Parse( _obj.GetField("round").ToString());

		string isLast = is_last_round.ToString();

		// On the first payload the waiting text is still at zero scale from Start, so the timer
		// starts. Filling a group then sets the text to one, so later payloads skip this block.
		if(T_waiting_countdown.transform.localScale.x != 1){

			// The timer counts whole seconds, so a fractional remainTime such as 4.5 starts it at 4.
			if(float.Parse(_obj.GetField("remainTime").ToString().Trim(BasicStuff.trim_char_arry)) > 0){	

				int seconds_remainning = (int)float.Parse(_obj.GetField("remainTime").ToString().Trim(BasicStuff.trim_char_arry));
				TimerController.Inst.StartTournamentWaitTimer(seconds_remainning);
			}
		}

		TournamentMapSetup(data);

		// The countdown starts after 0.5 s. Each cycle shrinks the text in 0.5 s and grows it back
		// in 0.5 s, so 3, 2, 1 and GO each show for about a second.
		if(bool.Parse(isLast.Trim(BasicStuff.trim_char_arry)))
		{
			RoundNotificationtxt.transform.localScale = Vector3.one;
			T_waiting_countdown.transform.localScale = Vector3.zero;
			TimerController.Inst.CancelInvoke_UpdateTournamentWaitTimer();
			countdown = 3;
			count_down_text.text = countdown.ToString();
			count_down_text.gameObject.SetActive(true);

			Invoke("ShowCountDown",0.5f);
		}
	}

	internal void TournamentMapSetup (JSONObject data)
	{
		JSONObject _obj = data.GetField("data");
		JSONObject null_arry_obj = new JSONObject(JSONObject.Type.ARRAY); 
		JSONObject group2_obj = null_arry_obj;
		JSONObject group3_obj = null_arry_obj;

		// Each group is read as text, trimmed with BasicStuff.trim_char_arry and parsed again as
		// its own JSON.
		JSONObject	group1_obj = new JSONObject(_obj.GetField("group1").ToString().Trim(BasicStuff.trim_char_arry));

		group2_obj = new JSONObject(_obj.GetField("group2").ToString().Trim (BasicStuff.trim_char_arry));
		group3_obj = new JSONObject(_obj.GetField("group3").ToString().Trim (BasicStuff.trim_char_arry));
	
		// Rounds 0 and 1 fill only group1, round 2 adds group2 and round 3 adds group3. Any other
		// round fills nothing. Rounds 0 and above 3 set no notification text.
		if(GS.Inst.TournamentRoundNumber == 0 || GS.Inst.TournamentRoundNumber == 1)
		{
			Set_tournament_data (group1_obj,1);
		}
		
		if(GS.Inst.TournamentRoundNumber == 2)
		{
			Set_tournament_data (group1_obj,1);
			Set_tournament_data (group2_obj,2);
		}
		
		if(GS.Inst.TournamentRoundNumber == 3) 
		{
			Set_tournament_data (group1_obj,1);
			Set_tournament_data (group2_obj,2);
			Set_tournament_data (group3_obj,3);
		}

		switch(GS.Inst.TournamentRoundNumber)
		{
			case 1:
				RoundNotificationtxt.text = "Starting the 1st round..";
				break;
			case 2:
				RoundNotificationtxt.text = "Starting the 2nd round..";
				break;
			case 3:
				RoundNotificationtxt.text = "Starting the 3rd round..";
				break;

		}
	}
	void Set_tournament_data (JSONObject obj, int round)
	{
		// Showing the waiting text here is what tells Tournament_Show, on later payloads, that the
		// wait timer already runs.
		if(T_waiting_countdown.transform.localScale.x == 0)
		{
			T_waiting_countdown.transform.localScale = Vector3.one;
		}
		LoadObjData (round,obj);
	
	}
	void LoadObjData (int round, JSONObject obj)
	{	
		// Each element of obj holds a list of player entries. Null items and entries without
		// group_name are skipped.
		for (int i=0; i <obj.Count; i++) 
		{
			if(obj[i]!=null)
			{
				JSONObject _obj = obj[i];
				
				for(int j=0; j <_obj.Count; j++)
				{
					if(_obj[j] != null)
					{
						if(_obj[j].HasField("group_name"))
						{
							int Index = FetchIndex (round,_obj[j].GetField("group_name").ToString().Trim(BasicStuff.trim_char_arry));

							ProfileLoader[Index].localScale = Vector3.one;
							CoutryLoader[Index].localScale = Vector3.one;

							// A slot is filled only while its name is empty, so a repeated player
							// in a later payload does not reload images or add a second highlight;
							// its picture and flag are shown again above, after HideLoaders.
							if(users[Index].user_name.text == string.Empty)
							{
								string userId = _obj[j].GetField("userId").ToString().Trim(BasicStuff.trim_char_arry);

								users[Index].user_name.text = _obj[j].GetField("un").ToString().Trim(BasicStuff.trim_char_arry);
								users[Index].url_loader.LoadIMG(_obj[j].GetField("pp").ToString().Trim(BasicStuff.trim_char_arry),false);
								users[Index].country_url_loader.LoadIMG(_obj[j].GetField("countryFlag").ToString().Trim(BasicStuff.trim_char_arry),false);

								if(GS.Inst.userInfo.ID == userId)
								{
									GameObject highlight = null;
									// The highlight prefab follows the slot range: 0 to 7 use
									// UserHighlightedA1, 8 to 11 use UserHighlightedW1, and 12 and
									// 13 use UserHighlightedF1.
									if(Index > 7){
										if(Index > 11)
											highlight = Instantiate(UserHighlightedF1,Vector3.zero,Quaternion.identity);
										else
											highlight = Instantiate(UserHighlightedW1,Vector3.zero,Quaternion.identity);
									}else{
										highlight = Instantiate(UserHighlightedA1,Vector3.zero,Quaternion.identity);
									}
									// Parented with worldPositionStays false, so it keeps its
									// local layout inside the picture slot.
									highlight.transform.SetParent(users[Index].url_loader.transform,false);
								}
							}
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Maps a group name to a slot: round 1 gives 0 to 7, round 2 gives 8 to 11, round 3 gives 12
	/// or 13, and any other round gives 0. The checks run in order with Contains. In round 1, "D2"
	/// or any unmatched name lands on 7. In round 3, any name holding A or B goes to 12.
	/// </summary>
	int FetchIndex (int round, string groupname)
	{
		switch(round)
		{
			case 1:
			{
				if(groupname.Contains("A1"))
				{
					return 0;
				}
				else if(groupname.Contains("A2"))
				{
					return 1;
				}
				else if(groupname.Contains("B1"))
				{
					return 2;
				}
				else if(groupname.Contains("B2"))
				{
					return 3;
				}
				else if(groupname.Contains("C1"))
				{
					return 4;
				}
				else if(groupname.Contains("C2"))
				{
					return 5;
				}
				else if(groupname.Contains("D1"))
				{
					return 6;
				}
				else
				{
					return 7;
				}
			}
			case 2:
			{
				if(groupname.Contains("A"))
				{
					return 8;
				}
				else if(groupname.Contains("B"))
				{
					return 9;
				}
				else if(groupname.Contains("C"))
				{
					return 10;
				}
				else
				{
					return 11;
				}
			}
			case 3:
			{
				if(groupname.Contains("A") || groupname.Contains("B"))
				{
					return 12;
				}
				else
				{
					return 13;
				}
			}
		}
		return 0;
	}


	void ShowCountDown()
	{
		iTween.ScaleTo(count_down_text.gameObject,iTween.Hash("time",0.5f,"scale",new Vector3(0.5f,0.5f,0.5f),
		                                                      "easetype",iTween.EaseType.easeOutExpo,"oncomplete","NextText","oncompletetarget",gameObject,"ignoretimescale",true));
	}
	/// <summary>
	/// Called by iTween when the shrink ends, and the grow tween calls ShowCountDown again, looping
	/// until countdown drops below zero. Trace: 3 shrinks and becomes 2, then 1, then 0 shows "GO",
	/// and -1 hides the text.
	/// </summary>
	void NextText()
	{
		countdown--;
		if(countdown >=0)
		{
			iTween.ScaleTo(count_down_text.gameObject,iTween.Hash("time",0.5f,"scale",Vector3.one,
			                                                      "easetype",iTween.EaseType.easeOutExpo,"oncomplete","ShowCountDown","oncompletetarget",gameObject, 
			                                                      "ignoretimescale",true));

			if(countdown == 0){
				count_down_text.text = "GO";
			}else{
				count_down_text.text = countdown.ToString();
			}
		}
		else
		{
			count_down_text.gameObject.SetActive(false);
		}
	}
}
