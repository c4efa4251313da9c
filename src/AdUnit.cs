/*
 * Holds one promoted game's link, image address and install identifiers; Load fetches the image in
 * a coroutine and sets image only when the download finished without error.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class AdUnit : MonoBehaviour {
    public string url;
    public string imageUrl;
    public Texture2D image;
    public string urlScheme;
    public string packageName;

    public void Init(string url, string imageUrl) {
        this.url = url;
        this.imageUrl = imageUrl;
    }

    public void Load() {
        StartCoroutine(LoadImage(new WWW(imageUrl)));
    }

    private IEnumerator LoadImage(WWW www) {
        yield return www;
        if (www != null && www.error == null) {
            image = www.texture;
        }
    }
}
