/*
 * Shows a loading animation by scaling it to one and hides it by scaling it to zero, with a timed
 * auto-hide. Hiding also raises the connection error while the socket is down, except in practice
 * play in the Tennis or Menu scenes.
 */
using UnityEngine;

public class Loading : MonoBehaviour {

	public static Loading Inst;	

	RectTransform trans;
	Animator anim;

	void Awake(){		
		Inst = this;
		trans = GetComponent<RectTransform>();
		anim = GetComponent<Animator>();
	}


	internal void ShowLodingIndicator(){

		// Acts only while hidden, so repeated calls neither restart the animation nor push back
		// the auto-hide.
		if(trans.localScale.x<1f)
		{		
			trans.localScale = Vector3.one;
			
			string param = GS.Inst.GetCurrentScene.Equals("Menu")? "PlayHD" : "Play";
			anim.SetTrigger(param);
			
			Invoke("HideLodingIndicator",GS.Inst.UIClickThresholdTime);
		}
	}

	internal void HideLodingIndicator(){

		if(IsInvoking("HideLodingIndicator")) 
			CancelInvoke("HideLodingIndicator");

		trans.localScale = Vector3.zero;

		anim.SetTrigger("Stop");

		if(!SocketHandler.Inst.IsConnected() && NetworkPreLoader.Inst!=null)
		{	
			if(GS.Inst.gameMode.Equals(GameMode.Practice) 
			   && ( GS.Inst.GetCurrentScene.Equals("Tennis") 
			    	|| GS.Inst.GetCurrentScene.Equals("Menu") )) return;
			
			NetworkPreLoader.Inst.ShowConnetionError(); 
		}
	}
}
