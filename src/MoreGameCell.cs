/*
 * One entry in the more-games list: a title, an icon downloaded from a URL, and a spinning
 * preloader shown until the icon arrives. The list sets TopParent and bundleId. Tapping the icon
 * uses the Android activity's package manager. If the package is installed, its app is launched.
 * If not, its Play Store page opens. Either way, the whole list is removed shortly after.
 */
using System.Collections;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class MoreGameCell : MonoBehaviour {

    [SerializeField]
    Text Title;

    [SerializeField]
    Image Icon;

    [SerializeField]
    GameObject preloader;

    internal GameObject TopParent;

    bool isLoaded = false;
    RectTransform _rectLoader;

    internal string bundleId = string.Empty;
    internal string Schema = string.Empty;

    void Awake()
    {
        _rectLoader = preloader.GetComponent<RectTransform>();
    }

    /// <summary>
    /// Backslashes are stripped because JSON-escaped slashes can reach the URL. On an error nothing
    /// changes, so the preloader stays and keeps spinning.
    /// </summary>
    internal IEnumerator LoadIcon(string url)
    {
        url = url.Replace("\\",string.Empty);
        WWW www = new WWW(url);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            // Setting isLoaded before destroying the preloader makes Update stop touching
            // _rectLoader, whose object is gone after this.
            isLoaded = true;
            Texture2D texture = www.texture;
            var rec = new Rect(0, 0, texture.width, texture.height);
            // Builds a sprite from the whole texture, pivoted at its centre.
            Icon.sprite = Sprite.Create(texture, rec, new Vector2(0.5f, 0.5f));
            Destroy(preloader);
        }
    }

    internal void SetTitle(string val)
    {
        // For example, "tennis clash" becomes "Tennis Clash" under the current culture.
        Title.text = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(val);
    }

    public void OnClickIcon()
    {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject unityActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject packageMgr = unityActivity.Call<AndroidJavaObject>("getPackageManager", new object[] { });

        AndroidJavaObject launchIntent = null;
        // Check if application is installed.
        try
        {
            launchIntent = packageMgr.Call<AndroidJavaObject>("getLaunchIntentForPackage", bundleId);
        }
        catch (System.Exception e)
        {
            Debug.Log("exception" + e.Message);
        }
        
        if (launchIntent == null)
        {
            // Open app in Google Play.
            Application.OpenURL("https://play.google.com/store/apps/details?id=" + bundleId);
        }
        else
        {
            unityActivity.Call("startActivity", launchIntent);
        }
        Destroy(TopParent, 0.2f);
    }

    void Update()
    {
        if (isLoaded)
        {
            return;
        }
        // Turns the preloader 2 degrees per frame until the icon loads.
        _rectLoader.Rotate(_rectLoader.forward, -2);
    }

}
