/*
 * Drives a loading screen: it shows a random slogan every two seconds without repeats until the
 * list is empty, and animates a radial fill bar back and forth in five-second sweeps. After a
 * random delay of five to nine whole seconds, it hides the loader if no internet connection is
 * found.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AssetLoader : MonoBehaviour {

    public static AssetLoader Inst;
    [SerializeField]
    Image loading;
    [SerializeField]
    Text sloganTxt;
    public GameObject LoadingObj;
    List<string> slogans = new List<string>();

    private void Awake()
    {
        Inst = this;
    }

    void Start()
    {
        SetSlogans();
        DisplaySlogan();
        ShowLoading();
        Invoke("ShowNwAlert", Random.Range(5, 10));
    }

    void SetSlogans()
    {
        slogans.Add("Connecting to server");
        slogans.Add("Preparing & cleaning tennis court surface");
        slogans.Add("Pressure washing a tennis court");
        slogans.Add("Tennis court repair & resurfacing");
        slogans.Add("Fetching your online friends");
        slogans.Add("Preparing your dashboard");
        slogans.Add("Loading your profile");
    }

    void DisplaySlogan()
    {
        if(slogans.Count > 0)
        {
            // The shown slogan is removed, so each one appears once per cycle; when all seven have
            // been used, the list is refilled.
            int index = Random.Range(0, slogans.Count);
            sloganTxt.text = slogans[index];
            slogans.RemoveAt(index);
            Invoke("DisplaySlogan", 2f);
        } else
        {
            SetSlogans();
            DisplaySlogan();
        }
    }

    void ShowNwAlert()
    {
        if (!NetworkCheck.IsInternetConnection())
        {
            LoadingObj.SetActive(false);
            iTween.Stop(gameObject);
            NetworkPreLoader.Inst.OnNwConnetionSlow();
            return;
        }
    }
    void ShowLoading()
    {
        LoadingObj.SetActive(true);
        float from = loading.fillOrigin;
        loading.fillAmount = from;
        // The fill animates from the current origin value toward the opposite end: origin 0 sweeps
        // from 0 to 1, and origin 1 sweeps from 1 to 0.
        float to = from < 1f ? 1 : 0;
        iTween.ValueTo(gameObject, iTween.Hash("from", from, "to", to, "time", 5, "easetype", iTween.EaseType.linear,
            "onupdate", "LoadingAnimation", "onupdatetarget", gameObject,
            "oncomplete", "Replay", "oncompletetarget", gameObject));
    }
    void LoadingAnimation(float val)
    {
        loading.fillAmount = val;
    }
    void Replay()
    {
        int origin = loading.fillOrigin;
        // Flipping the origin before replaying makes the next sweep run the other way, so the
        // animation loops forever.
        loading.fillOrigin = origin >= 1 ? 0 : 1;
        ShowLoading();
    }
}
