/*
 * Runs the splash animation and then loads the "Loading" scene. Start pops the icon to full size
 * over 1 second. After a 1-second delay, Start also slides the logo's x from -460 to -5 over 1.5
 * seconds through OnMove. When the slide ends, OnFade starts LoadNextScene. That coroutine removes
 * the mask, lifts the icon to y 300, grows the logo and starts the scene load.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class Splash : MonoBehaviour {
  [SerializeField]
  private RectTransform Logo, LogoIcon;
  [SerializeField]
  private Image ImgLogoIcon, LogoMask;

  List<string> MainList, SubList;
  void Start () {
    iTween.ScaleTo(LogoIcon.gameObject, iTween.Hash("x", 1, "y", 1, "time", 1f, "easetype", iTween.EaseType.easeOutBack));
    // iTween calls "OnMove" and "OnFade" by name on this object, so renaming either method
    // silently stops the slide or the scene load.
    iTween.ValueTo(gameObject, iTween.Hash("from", -460f, "to", -5, "delay", 1f, "time", 1.5f, "easetype", iTween.EaseType.easeOutExpo, "onupdate", "OnMove", "onupdatetarget", gameObject,"oncomplete","OnFade"));
  }

  void OnMove(float val){
    Vector2 pos = Logo.anchoredPosition;
    pos.x = val;
    Logo.anchoredPosition = pos;
  }

  void OnFade(){
    StartCoroutine(LoadNextScene());
  }


  IEnumerator LoadNextScene(){
    LogoMask.enabled = false;
    iTween.ValueTo(LogoIcon.gameObject, iTween.Hash("from", LogoIcon.anchoredPosition.y, "to", 300, "time", 0.6f, "easetype", iTween.EaseType.linear, "onupdate", "OnUpLogo", "onupdatetarget", gameObject));
    iTween.ScaleTo(Logo.gameObject, iTween.Hash("x", 1.3f, "y", 1.3f, "time", 1f, "easetype", iTween.EaseType.linear));
    // The scene load begins 0.4 seconds in, while the 0.6-second lift and the 1-second scale are
    // still running. Realtime waiting ignores Time.timeScale.
    yield return new WaitForSecondsRealtime(0.4f);
    AsyncOperation op = SceneManager.LoadSceneAsync("Loading");
    yield return op;
  }

  void OnUpLogo(float val) {
    Vector2 pos = LogoIcon.anchoredPosition;
    pos.y = val;
    LogoIcon.anchoredPosition = pos;
  }
}
