/*
 * Handles leaving a match. A back press either asks for confirmation through an animated alert box
 * or leaves at once, and SendPRC picks the exit route. Offline play, or online play with no
 * previous match, goes straight back to the dashboard. Online play with a previous match shows the
 * loading indicator and sends a PRC event with the user ID. If isCanExit is false when OK is
 * confirmed, the app also sends BCTP and quits.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackToLobby : MonoBehaviour {

	public static BackToLobby Inst;

	public Text message;
	public GameObject Header;
	public RectTransform AlertBox; 

	internal bool isCanExit;

	void Awake () {
		Inst = this;
		isCanExit = true;
	}

	public void OnBackToLobby(){

		if(!isCanExit)
			return;

		// Only opponent matches ask first. A bet_coin of 50 reads "You will lose 50 coins", and a
		// zero bet warns of losing the tournament.
		if(TossSelectionPool.Inst.isOpponentMatch){
			if(GS.Inst.curInningInfo.bet_coin > 0f){
				message.text = "Are you sure? \n You will lose "+GS.Inst.curInningInfo.bet_coin.ToString()+" coins if you exit this match.";
			}else{
				message.text = "Are you sure? You will lose this tournament.";
			}
			ShowAlertBox(true);
		}
		else{
			SendPRC();
		}

		SoundManager.Inst.PlaySFX(0);
	}

	internal void ShowAlertBox(bool isShow)
	{
		float scale_value = !isShow ?0:1;
		
		// With ignoretimescale the 0.7 s tween keeps running even while the game's time scale is
		// zero.
		iTween.ScaleTo(AlertBox.gameObject,iTween.Hash("x",scale_value,"y",scale_value,"z",scale_value,
		                                               "time",0.7f,"easetype",iTween.EaseType.easeOutExpo,"ignoretimescale",true));
	}
	 
	public void OnAlertBtnClick(string arg)
	{
		if(arg.Equals("OK"))
		{
			SendPRC();

			if(!isCanExit){
				TennisEventManager.SetLocalNotification(true);
			
				if(SocketHandler.Inst.IsConnected())
				{
					JSONObject data = new JSONObject();
					data.AddField("en","BCTP");
					var dic = new JSONObject();
					data.AddField("data",dic); 
					SocketHandler.Inst.SendData(data);
				}
				GS.Inst.isTournament = false;
				if(Application.isEditor){
					Debug.Break(); 
				}else{
					Application.Quit();
				}
			}
		}
		// Every button, OK or not, ends here: touch is re-enabled, the exit gate reopens and the
		// box shrinks away.
		GS.Inst.isCanTouchUI = true;
		isCanExit = true;
		ShowAlertBox(false);
	}

	void BackToDashBoard()
	{
		GS.Inst.SetPrevMatch(0);
		TennisEventManager.OpenScreen("DashBoard");
		UIHeader.Inst.gameObject.SetActive(true);
		Loading.Inst.HideLodingIndicator();
	}
	void SendPRC()
	{
		if(GS.Inst.gameMode!=GameMode.Online)
		{
			BackToDashBoard();
		}
		else
		{
			if(GS.Inst.PrevMatch>0){
				
				Loading.Inst.ShowLodingIndicator();
				
				var data = new JSONObject ();
				var dic = new JSONObject();
				data.AddField("en","PRC");
				
				dic.AddField("ID",GS.Inst.userInfo.ID);	
				
				data.AddField("data",dic); 
				SocketHandler.Inst.SendData(data);

				SocketEventReceiver.instance.CheckPrefebRemove("SAVEDATA");
			}
			else{
				BackToDashBoard();
			}
		}
		// Cleared on every route, so the next back press skips the confirmation until the flag is
		// set again.
		TossSelectionPool.Inst.isOpponentMatch = false;
	}
}
