/*
 * Sets up the level-failed screen: it fits the camera and layout, plays the lose music, adds a
 * click sound to every button and routes keys to other scenes. The skip button works only when a
 * video ad is available and the level is skippable. SkipAction marks the level complete, logs it,
 * shows the video ad and moves to the Win scene.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FailUI : MonoBehaviour {
	
	public Image backing;
	public Button achievementsButton;
	public Button shareButton;
	public Button retryButton;
	public Button levelSelectButton;
	public Button skipButton;
	public Button backButton;
	public Button cogButton;
	[Space(4)]
	public Sprite skipButtonDisabled;
	
	private void Awake() { 
		CameraControl.SetCameraOrthographic ();
		CameraControl.FitCameraSize(gameObject, 0);
		CameraControl.FitCameraSize(backing, 1.0f);
		CameraControl.TuckToCorner(cogButton.image, CameraControl.Corner.TR, 5.0f);
		CameraControl.TuckToCorner(backButton.image, CameraControl.Corner.TL, 5.0f);
		SoundManager.PlayMusic("lose-jingle", 0);

		achievementsButton.onClick.AddListener(delegate { SoundManager.UIButtonSound(); });
		shareButton.onClick.AddListener(delegate { SoundManager.UIButtonSound(); });
		retryButton.onClick.AddListener(delegate { SoundManager.UIButtonSound(); });
		levelSelectButton.onClick.AddListener(delegate { SoundManager.UIButtonSound(); });
		skipButton.onClick.AddListener(delegate { SoundManager.UIButtonSound(); });
		backButton.onClick.AddListener(delegate { SoundManager.UIButtonSound(); });
		cogButton.onClick.AddListener(delegate { SoundManager.UIButtonSound(); });
		
		if (GameServices.IsVideoAdAvailable() && LevelSelectUI.Skippable(GameController.selectedLevel.name, GameController.selectedLevelColumn)) {
			skipButton.interactable = true;
			// Skip gets a second listener after the sound one, so a tap plays the sound and then
			// skips.
			skipButton.onClick.AddListener(delegate { SkipAction("Fail"); });
		} else {
			skipButton.interactable = false;
			skipButton.image.sprite = skipButtonDisabled;
		}

		// On web, share, achievements and skip are hidden and disabled whatever the check above
		// decided.
		if (InitGame.platform == InitGame.Platform.WEB) {
			shareButton.image.enabled = shareButton.enabled = false;
			achievementsButton.image.enabled = achievementsButton.enabled = false;
			skipButton.image.enabled = skipButton.enabled = false;
		}
	}
	
	private void Update () {
		// Space retries and Escape returns to the title.
		if (Input.GetKeyDown(KeyCode.Space)) {
			OnPressRetry ();
		} else if (Input.GetKeyDown(KeyCode.Escape)) {
			OnPressBack();
		}
	}

	public void OnPressBack () {
		TransitionCanvas.ToScene ("Title");
	}
	
	public void OnPressCog () {
		// Tells Settings to return to this screen.
		SettingsUI.backButtonScene = "Fail";
		TransitionCanvas.ToScene ("Settings");
	}

	public void OnPressRetry () {
		TransitionCanvas.ToScene("Main");
	}

	public void OnPressLevelSelect () {
		TransitionCanvas.ToScene("LevelSelect");
	}
	
	public void OnPressAchievements () {
		GameServices.ShowAchievements();	
	}
	
	public void OnPressShare () {
		string shareMessage = "I stuck on level " + LevelSelectUI.LEVEL_NUM_LOOKUP[GameController.selectedLevel.name] + " in Green Ninja! Send help!  ";
		GameServices.SocialShare(GameServices.SocialServices.Generic, shareMessage);
	}

	/// <summary>
	/// Static so other screens can skip with their own name in the tracked event; the level is
	/// completed before the video ad plays and the scene changes.
	/// </summary>
	public static void SkipAction(string screen = "Fail") {
		string levelName = GameController.selectedLevel.name;
		LevelSelectUI.CompleteLevel(levelName, GameController.selectedLevelColumn);
		GameServices.TrackEvent("Skip Level", screen + ", level: " + LevelSelectUI.LEVEL_NUM_LOOKUP[levelName] + " " + levelName, null);
		GameServices.ShowVideoAd();
		TransitionCanvas.ToScene("Win");
	}
}
