using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Loops frames on the Image of this object, one frame every frameDelay frames, holding while
/// paused.
/// </summary>
public class SpriteMovie : MonoBehaviour {
	
	public bool paused;
	public Sprite[] frames = new Sprite[0];
	public int frameDelay = 4;
	
	private Image image;
	private int frame;
	private int count;
	
	void Awake() {
		image = GetComponent<Image>();
	}
	
	void Update() {
		if (FrameSkip.yes || paused || frames.Length == 0) {
			return;
		}
		count++;
		if (count >= frameDelay) {
			count = 0;
			frame = (frame + 1) % frames.Length;
			image.sprite = frames[frame];
		}
	}
}
