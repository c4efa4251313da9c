using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs the intro screen: it starts game initialisation and fits the view, then counts 158
/// unskipped frames before moving to the Title scene. On WEB the studio button stays clickable but
/// fully transparent; elsewhere it is disabled and hidden.
/// </summary>
public class IntroUI : MonoBehaviour {
	
	public const int DELAY = 158;	

	public GameObject transitionCanvas;
	public Image backing;
	public Button ralnozoButton;
	
	int count;

	// Use this for initialization
	void Start () {
		InitGame.Go(transitionCanvas);		
		CameraControl.FitCameraSize(gameObject, 0f);
		CameraControl.FitCameraSize(backing, 1f);
		if (InitGame.platform == InitGame.Platform.WEB) {
			Color col = new Color(1,1,1,0);
			ralnozoButton.image.color = col;
		} else {
			ralnozoButton.enabled = ralnozoButton.image.enabled = false;
		}
	}
	
	void Update () {
		if (FrameSkip.yes) {
			return;
		}		
		if (count < DELAY) {
			count++;
			// count stops at DELAY, so this check fires at most once, and only when no transition
			// is already under way.
			if (count == DELAY && TransitionCanvas.current == null) {
				TransitionCanvas.ToScene("Title", null);
			}
		}
	}
	
	public void OnPressRalnozo() {
		CrossPromotion.instance.OpenMoreRalnozo();
	}
}
