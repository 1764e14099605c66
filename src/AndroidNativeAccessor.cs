/*
 * Bridges Unity to Android Java plugin classes. Each public opener fetches the current activity
 * from UnityPlayer and calls a static plugin method to open the camera, the gallery or a share
 * popup, logging any exception instead of throwing it. OnPhotoPick forwards a picked file path to
 * whoever subscribes to the static OnPickPhotoFromGallery event.
 */
using UnityEngine;
using System;

public class AndroidNativeAccessor : MonoBehaviour
{
	public static event Action<string> OnPickPhotoFromGallery;
	/// <summary>
	/// Set in Awake to the most recently awakened instance; it stays null until one has run.
	/// </summary>
	public static AndroidNativeAccessor Inst;

	void Awake () {
		Inst = this;
	}

	public void OnCameraOpen ()
	{
		try {
			AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject> ("currentActivity");
			AndroidJavaObject mu2t = new AndroidJavaObject ("com.pelravo_imagegetter.UnituBinder");
            mu2t.CallStatic("OpenGallery",activity);
		}
		catch (Exception e){
			Debug.Log ("OnCamera Exception " + e.Message);
		}
	}

	public void OnGalleryOpen()
	{
		try {
			AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject> ("currentActivity");
			AndroidJavaObject mu2t = new AndroidJavaObject ("com.pelravo_imagegetter.UnituBinder");
			mu2t.CallStatic ("OpenGallery_real", activity);
		} catch (Exception e) {
			Debug.Log ("OnGallery Exception "+e.Message);
		}
	}

	public void OnPhotoPick (string filePath)
	{
		print ("AndroidNativeAccessor ->"+filePath);
		// With no subscriber the event is null, and raising it would throw NullReferenceException.
		if (OnPickPhotoFromGallery != null)
			OnPickPhotoFromGallery (filePath);
	}
		
	/// <summary>
	/// imgOrvideo is passed unchanged to Share_call, so its meaning is settled on the Java side.
	/// </summary>
	public void ShowSharingPopups (string data, int imgOrvideo)
	{
		try {
			AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject> ("currentActivity");
			AndroidJavaObject mu2t = new AndroidJavaObject ("com.pelravo_share_final.UnityConnect_share_final");
            mu2t.CallStatic("Share_call", activity, data, imgOrvideo);
		}
		catch (Exception e){
			Debug.Log ("Sharing Exception "+e.Message);
		}
	}
}
