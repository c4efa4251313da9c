/*
 * Title screen that lays out its buttons, starts the intro music, and turns the play and settings
 * buttons into scene transitions. Both handlers do nothing while TransitionCanvas.current is set,
 * so taps during a running transition are dropped. Play goes straight into the first level until
 * that level is completed, and to level select after that.
 */
using UnityEngine;
using UnityEngine.UI;

public class TitleUI : MonoBehaviour
{
		public const float TITLE_OFFSET=30;
		public GameObject popUpHolder;
		public GameObject transitionCanvas;
		public Image backing;
		public Image anim;
		public SpriteMovie movie;
		public Button cogButton;
		public Button playButton;
		public Button googleServicesButton;
		public Image copyright;

		void Awake()
		{
				InitGame.Go(transitionCanvas);
				CameraControl.FitCameraSize(gameObject,0);
				CameraControl.FitCameraSize(backing,1);			
				CameraControl.TuckToCorner(cogButton.image,CameraControl.Corner.TR,5);
				CameraControl.TuckToCorner(googleServicesButton.image,CameraControl.Corner.TL,5);
				CameraControl.TuckToEdge(copyright,CameraControl.Edge.B,2);
				// Raises the animation by half the amount its sprite is taller than the camera
				// height, rounded and capped at 15. A sprite 40 units taller gives 20, which is
				// capped to 15.
				float animOffset=Mathf.Min(Mathf.Round((anim.sprite.bounds.size.y-CameraControl.HEIGHT)*0.5f),15);
				anim.transform.localPosition= new Vector3(0,animOffset);
				
				SoundManager.PlayMusic("green ninja intro", 0, true);
				
				//Button listeners for sound
				cogButton.onClick.AddListener(() => { SoundManager.UIButtonSound(); });
				playButton.onClick.AddListener(() => { SoundManager.UIButtonSound(); });

				// Only the image's alpha is set to zero; the button itself stays enabled.
				playButton.image.color = new Color(1f, 1f, 1f, 0);

				InitGame.InitGoogleServicesButton(googleServicesButton);
		}

		public void PlayGame()
		{				
				if(TransitionCanvas.current==null)
				{
						//this one should only run once when playing the level select screen for the first time
						//after that, the LevelSelect should run
						if(!LevelSelectUI.Completed(LevelSelectUI.LEVELS_PATH[0]))
						{
								GameController.selectedLevel=LevelSelectUI.LEVEL_LOOKUP[LevelSelectUI.LEVELS_PATH[0]];
								GameController.selectedLevelColumn=0;
								TransitionCanvas.ToScene("Main");
						}		
						else
						{
								TransitionCanvas.ToScene("LevelSelect");
								
						}
				}
		}
	
		void Update()
		{	
				// The sprite movie is held while the cross-promotion popup is showing.
				movie.paused = CrossPromotionPopup.visible;
				if (Input.GetKeyDown (KeyCode.Escape) && InitGame.platform == InitGame.Platform.ANDROID)
						GameServices.ShowExitConfirm();
		}

		public void Quit(string message)
		{				
				Application.Quit();
		}
	
		public void OpenSettings()
		{
				if(TransitionCanvas.current==null)
				{
						// Makes the settings back button return to this screen.
						SettingsUI.backButtonScene = "Title";
						TransitionCanvas.ToScene("Settings");
				}
		}
}
