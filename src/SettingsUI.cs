/*
 * Settings screen that lays out its controls, shows the music and sound-effect toggle sprites that
 * match SoundManager's mute flags, and returns to whichever scene is stored in backButtonScene.
 * Awake sets both sprites once from the current flags. Each toggle handler flips its flag through
 * SoundManager, then redraws its button from the new flag value.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsUI : MonoBehaviour
{
		public Image backing;
		public Button musicButton;
		public Button sfxButton;
		public Button restorePurchaseButton;
		public Button ralnozoButton;
		public Button backButton;
		
		[Space(4)]
		public Sprite musicOn;
		public Sprite musicOff;
		public Sprite sfxOn;
		public Sprite sfxOff;
	
		/// <summary>
		/// Static, so it carries over from the previous scene. A caller must set it before moving
		/// to Settings, as the title and win screens do, because OnPressBack passes it straight to
		/// TransitionCanvas.ToScene.
		/// </summary>
		public static string backButtonScene;

		void Awake()
		{		
				CameraControl.SetCameraOrthographic();
				CameraControl.FitCameraSize(gameObject,0);
				CameraControl.FitCameraSize(backing,1);
				CameraControl.TuckToCorner(backButton.image,CameraControl.Corner.TL,5);
				SoundManager.PlayMusic("green ninja intro", 0, true);
				
				
				//Button listeners for sound
				musicButton.onClick.AddListener(() => { SoundManager.UIButtonSound(); });
				sfxButton.onClick.AddListener(() => { SoundManager.UIButtonSound(); });
				restorePurchaseButton.onClick.AddListener(() => { SoundManager.UIButtonSound(); });
				ralnozoButton.onClick.AddListener(() => { SoundManager.UIButtonSound(); });
				backButton.onClick.AddListener(() => { SoundManager.UIButtonSound(); });
				
				if(SoundManager.muteSfx)
				{
						sfxButton.image.sprite = sfxOff;
				}
				else
				{
						sfxButton.image.sprite = sfxOn;
				}
				if(SoundManager.muteMusic)
				{
						musicButton.image.sprite = musicOff;
				}
				else
				{
						musicButton.image.sprite = musicOn;
				}
				// On web the restore button is hidden and the two sound buttons are centred as a
				// pair, each offset by half its width plus 7. With 40-wide buttons, music sits at
				// x -27 and sfx at +27, which leaves a 14-unit gap.
				if(InitGame.platform == InitGame.Platform.WEB)
				{
						restorePurchaseButton.enabled = restorePurchaseButton.image.enabled = false;
						musicButton.transform.localPosition = new Vector3(-((musicButton.image.rectTransform.sizeDelta.x*0.5f) + 7f), musicButton.transform.localPosition.y);
						sfxButton.transform.localPosition = new Vector3((sfxButton.image.rectTransform.sizeDelta.x*0.5f) + 7f, sfxButton.transform.localPosition.y);
				}
		}
		
		void Update()
		{
				// Escape does the same as the back button.
				if (Input.GetKeyDown (KeyCode.Escape))
						OnPressBack ();
		}
	
		public void OnPressBack()
		{
				TransitionCanvas.ToScene(backButtonScene);
		}

		public void OnPressMusicToggle()
		{
				SoundManager.ToggleMusic();
				if(SoundManager.muteMusic)
				{
						musicButton.image.sprite = musicOff;
				}
				else
				{
						musicButton.image.sprite = musicOn;
				}
		}

		public void OnPressSfxToggle()
		{
				SoundManager.ToggleSFX();
				if(SoundManager.muteSfx)
				{
						sfxButton.image.sprite = sfxOff;
				}
				else
				{
						sfxButton.image.sprite = sfxOn;
				}
		}

		public void OnPressRalnozo()
		{
				CrossPromotion.instance.OpenMoreRalnozo();
		}
	
		public void OnPressRestorePurchase()
		{
				GameServices.RestoreInApp();					
		}
}
