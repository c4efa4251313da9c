/*
 * Runs the end-of-game screen: Awake fits the camera and backing, starts music and makes both
 * buttons play a click sound. Escape or OnPressBack returns to the Title scene, and OnPressShare
 * posts a fixed message through GameServices.
 */
using UnityEngine;
using UnityEngine.UI;

public class CongratsUI : MonoBehaviour
{
    public Image backing;
    public Button shareButton;
    public Button backButton;

	void Awake()
    {
        CameraControl.SetCameraOrthographic();
        CameraControl.FitCameraSize(gameObject, 0);
        CameraControl.FitCameraSize(backing, 1);

        SoundManager.PlayMusic("green ninja intro", 0, true);		

		shareButton.onClick.AddListener(() => { SoundManager.UIButtonSound(); });		
		backButton.onClick.AddListener(() => { SoundManager.UIButtonSound(); });		

		// On WEB the share button is disabled and hidden, and the back button moves to x = 0 while
		// keeping its height.
		if(InitGame.platform == InitGame.Platform.WEB)
        {
			shareButton.enabled = shareButton.image.enabled = false;
			backButton.transform.localPosition = new Vector3(0, backButton.transform.localPosition.y);
		}
	}
	
	void Update()
    {
		if (Input.GetKeyDown(KeyCode.Escape))
			OnPressBack();
	}
	
	public void OnPressBack()
    {
		TransitionCanvas.ToScene("Title");
	}
	
	public void OnPressShare()
    {
		string shareString = "I beat Green Ninja!  ";
		GameServices.SocialShare(GameServices.SocialServices.Generic, shareString);
	}
}
