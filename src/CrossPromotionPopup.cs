/*
 * Shows the chosen promotion as a modal popup. Update polls CrossPromotion each frame. Once an
 * unshown popupAd has its image, it builds a sprite, disables the other UI's raycaster and fades
 * in. HidePopup fades out and hands input back when the popup is nearly transparent.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrossPromotionPopup : MonoBehaviour {
	public GraphicRaycaster otherUI;
    public Image overlay;
    public Button closeButton;
    public Button frame;
    public Image adTexture;
    public Canvas canvas;
    public static bool visible = false;
    protected float opacity;
    protected float targetOpacity;
    protected bool fingerDown;
    protected string url = "http://www.ralnozo.example";

    private void Start() {
        canvas.enabled = false;
        CameraControl.FitCameraSize(overlay, 5);
        CameraControl.FitCameraSize(gameObject, 0);
    }

	private void Update() {
        if (!CrossPromotion.instance.GetCrossPromotionDisplayed() &&
            CrossPromotion.instance.popupAd != null &&
            CrossPromotion.instance.popupAd.image != null
        ) {
            ShowPopup();
            url = CrossPromotion.instance.popupAd.url;
            CrossPromotion.instance.SetCrossPromotionDisplayed(true);
        }

        if (canvas.enabled) {
            // Eases by 25% of the remaining gap per frame: 0, 0.25, 0.4375 and so on toward the
            // target.
            opacity += (targetOpacity - opacity) * 0.25f;

            // Only on fade-out does the canvas close and the other UI regain input.
            if (opacity < 0.05f && targetOpacity == 0) {
                canvas.enabled = false;
				otherUI.enabled = true;
                opacity = 0;
            }

            SetOpacity(opacity);
        }
    }

    private void ShowPopup() {
        visible = true;

        canvas.enabled = true;
        otherUI.enabled = false;
        overlay.color = new Color(0, 0, 0, 0.6f);
       
        Texture2D texture = CrossPromotion.instance.popupAd.image;
        texture.filterMode = FilterMode.Point;
        // One pixel per unit and a size equal to the texture, so the image shows at its pixel
        // size.
        adTexture.sprite =	Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 1f);
        adTexture.enabled = true;
        RectTransform rectTransform = adTexture.GetComponent<RectTransform>();
        rectTransform.sizeDelta = new Vector2(texture.width, texture.height);

        opacity = 0;
        targetOpacity = 1;
        SetOpacity(opacity);
    }

    public void HidePopup() {
        visible = false;
        targetOpacity = 0;
    }

    public void TapAd() {
        // Nothing in this class clears fingerDown, so the link opens at most once per popup
        // instance.
        if (fingerDown) {
            return;
        }
        fingerDown = true;
        Application.OpenURL(url);
        GameServices.TrackEvent("Cross Promotion", url, null);
        HidePopup();
    }

    private void SetOpacity(float value) {
        overlay.color = new Color(0, 0, 0, 0.6f * value);
        closeButton.image.color = new Color(1, 1, 1, 1 * value);
        frame.image.color = new Color(1, 1, 1, 1 * value);
        adTexture.color = new Color(1, 1, 1, 1 * value);
    }
}
