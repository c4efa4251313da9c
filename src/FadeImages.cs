using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades every Image under this object out over FADE_FRAMES frames once Fade is called, then
/// destroys the object.
/// </summary>
public class FadeImages : MonoBehaviour {
	
	public const int FADE_FRAMES = 20;
	
	private Image[] images;
	private float[] alphas;
	private int count;
	
	public void Fade() {
		images = GetComponentsInChildren<Image>();
		alphas = new float[images.Length];
		for (int i = 0; i < images.Length; i++) {
			alphas[i] = images[i].color.a;
		}
		count = FADE_FRAMES;
	}
	
	void Update() {
		if (FrameSkip.yes) {
			return;
		}
		if (count > 0) {
			count--;
			float amount = (float)count / FADE_FRAMES;
			for (int i = 0; i < images.Length; i++) {
				Color col = images[i].color;
				col.a = alphas[i] * amount;
				images[i].color = col;
			}
			if (count == 0) {
				Destroy(gameObject);
			}
		}
	}
}
