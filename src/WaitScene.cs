/*
 * Runs in the Wait scene that GS.LoadNextScene opens. It starts or hides the loading animation,
 * waits 0.2 s of real time and then loads GS.Inst.NextScene asynchronously.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class WaitScene : MonoBehaviour {

	[SerializeField]
	Animator anim;

	IEnumerator Start () {
		// Offline play with a saved match marker skips the socket check. Otherwise, a missing
		// connection hides the animation and reports a slow network.
		if (GS.Inst.PrevMatch > 0 && GS.Inst.gameMode != GameMode.Online) {
			anim.SetTrigger ("Play");
		} else if (!SocketHandler.Inst.IsConnected ()) {
			NetworkPreLoader.Inst.OnNwConnetionSlow ();
			anim.StopPlayback ();
			anim.gameObject.SetActive (false);
		} else {
			anim.SetTrigger ("Play");
		}
		yield return new WaitForSecondsRealtime (0.2f);
		// A NextScene of "Wait" stops here instead of loading this scene again.
		if (GS.Inst.NextScene.Equals ("Wait"))
			yield break;
		AsyncOperation op = SceneManager.LoadSceneAsync (GS.Inst.NextScene);
		yield return op;
	}
}
