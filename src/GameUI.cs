/*
 * Lays out the game screen's canvas at startup: it sizes the canvas to the camera dimensions, pins
 * the pause and reset buttons to opposite top corners, starts the music and adds a click sound to
 * both buttons. It also creates the tutorial overlay, using the keys version on WEB and the swipe
 * version elsewhere, and fades it away. It switches the reset button's warning animation on and
 * off.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameUI : MonoBehaviour {
	const float PAUSE_BUTTON_INSET = 5;
	
	public static bool firstPlay = true;
	
	public static GameController gc;
	public RectTransform canvasTransform;
	public Image swipePlate;
	public Button cogButton;
	public Button resetButton;
	public Animator resetAnim;
	public Sprite resetUpFrame;		
	
	public GameObject tutorialSwipePrefab;
	public GameObject tutorialKeysPrefab;
	public Transform tutorialHolder;
	
	public Text debugInfo;
	[HideInInspector]public FadeImages fadeTutorial;
	
	// Use this for initialization
	void Start () {
		canvasTransform.sizeDelta = new Vector2(CameraControl.WIDTH, CameraControl.HEIGHT);
		CameraControl.FitCameraSize(swipePlate, 0f);
		CameraControl.TuckToCorner(cogButton.image, CameraControl.Corner.TR, PAUSE_BUTTON_INSET);
		CameraControl.TuckToCorner(resetButton.image, CameraControl.Corner.TL, 3);
		SoundManager.PlayMusic("green ninja main", 0.05f, true);
		// y = HEIGHT/2 - textHeight/2. For example, HEIGHT 320 and a text height of 20 give y =
		// 150, so the text sits against the top edge.
		debugInfo.transform.localPosition = new Vector3(0, CameraControl.HEIGHT * 0.5f - debugInfo.rectTransform.sizeDelta.y * 0.5f, debugInfo.transform.localPosition.z);
		cogButton.onClick.AddListener(() => { SoundManager.UIButtonSound(); });
		resetButton.onClick.AddListener(() => { SoundManager.UIButtonSound(); });
	}
	
	public void InitTutorial() {
		GameObject prototype = null;
		if (InitGame.platform == InitGame.Platform.WEB) {
			prototype = Instantiate(tutorialKeysPrefab) as GameObject;
		} else {
			prototype = Instantiate(tutorialSwipePrefab) as GameObject;
		}
		fadeTutorial = prototype.GetComponent<FadeImages>();
		Transform t = prototype.transform;
		// Passing false keeps the prefab's local values, then zeroing the position centres it on
		// the holder.
		t.SetParent(tutorialHolder, false);
		t.localPosition = new Vector3();
	}
	
	public void KillTutorial() {
		firstPlay = false;
		// After the first call, fadeTutorial is null, so a later call only clears firstPlay again.
		if (fadeTutorial != null) {
			fadeTutorial.Fade();			
			fadeTutorial = null;
		}
	}
	
	public void ResetWarning() {
		resetAnim.enabled = true;
	}
	
	public void ResetWarningOff() {
		resetAnim.enabled = false;
		// Disabling the animator freezes whatever frame it last showed, so the resting sprite is
		// put back by hand.
		resetButton.image.sprite = resetUpFrame;
	}
}
