using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Puts a picture on the Image beside it: one downloaded from a URL, a local one bundled with the
/// game (a path such as "images/flag/in.png"), or a sprite already at hand. Until a download ends,
/// and when it fails, the default picture shows.
/// </summary>
[RequireComponent(typeof(Image))]
public class IMGLoader : MonoBehaviour {

	Image image;
	Coroutine loading;

	void Awake () {
		image = GetComponent<Image> ();
	}

	internal void LoadIMG (string url, bool isLocal = false) {
		StopLoading ();
		if (isLocal) {
			Sprite local = Resources.Load<Sprite> (url.Substring (0, url.Length - System.IO.Path.GetExtension (url).Length));
			image.sprite = local != null ? local : Constant.DefaultImage;
			return;
		}
		image.sprite = Constant.DefaultImage;
		if (!string.IsNullOrEmpty (url) && gameObject.activeInHierarchy)
			loading = StartCoroutine (Download (url.Replace ("\\", string.Empty)));
	}

	internal void LoadIMG (Sprite sprite) {
		StopLoading ();
		image.sprite = sprite;
	}

	IEnumerator Download (string url) {
		WWW www = new WWW (url);
		yield return www;
		loading = null;
		Texture2D texture = string.IsNullOrEmpty (www.error) ? www.texture : null;
		if (texture != null)
			image.sprite = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), new Vector2 (0.5f, 0.5f));
	}

	void StopLoading () {
		if (image == null)
			image = GetComponent<Image> ();
		if (loading != null) {
			StopCoroutine (loading);
			loading = null;
		}
	}
}
