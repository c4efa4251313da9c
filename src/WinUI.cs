/*
 * Level-complete screen that lays out its buttons, plays a one-shot jingle, and sends each button
 * to a scene transition, a game-services call or a cross-promotion page. Retry and Play both start
 * a transition and then ask AdsManager to show an ad. The platform decides which buttons appear.
 * Web hides the store, share and achievement controls. Other platforms keep the ad and promotion
 * buttons but draw them transparent, next to a banner whose sprite follows hover state.
 */
using UnityEngine;
using UnityEngine.UI;

public class WinUI : MonoBehaviour
{
		public Image backing;
		public Image adBanner;
		public Button playButton;
		public Button retryButton;		
		public Button achievementsButton;
		public Button shareButton;
		public Button cogButton;
		public Button backButton;
		public Button ralnozoButton;
		public Button removeAdsButton;
		public Button ralnozoMobileButton;

		public RollOverOut removeAdsOverOut, ralnozoOverOut;

		[Space(4)]
		public Sprite adBannerButtons;
		public Sprite  removeAdAdBanner, ralnozoAdBanner;

		void Awake()
		{
            CameraControl.SetCameraOrthographic();
            CameraControl.FitCameraSize(gameObject, 0);
            CameraControl.FitCameraSize(backing, 1);
            CameraControl.TuckToCorner(cogButton.image, CameraControl.Corner.TR, 5);
            CameraControl.TuckToCorner(backButton.image, CameraControl.Corner.TL, 5);
            SoundManager.PlayMusic("win-jingle", 0, false);

            // Both hover trackers report through AdBannerChange, so the banner is redrawn whenever
            // either pointer state changes.
            removeAdsOverOut.change = AdBannerChange;
            ralnozoOverOut.change = AdBannerChange;

            //Button listeners for sound
            playButton.onClick.AddListener(() => { SoundManager.UIButtonSound(); });
            retryButton.onClick.AddListener(() => { SoundManager.UIButtonSound(); });
            achievementsButton.onClick.AddListener(() => { SoundManager.UIButtonSound(); });
            shareButton.onClick.AddListener(() => { SoundManager.UIButtonSound(); });
            cogButton.onClick.AddListener(() => { SoundManager.UIButtonSound(); });
            backButton.onClick.AddListener(() => { SoundManager.UIButtonSound(); });
            ralnozoButton.onClick.AddListener(() => { SoundManager.UIButtonSound(); });
            removeAdsButton.onClick.AddListener(() => { SoundManager.UIButtonSound(); });
            ralnozoMobileButton.onClick.AddListener(() => { SoundManager.UIButtonSound(); });


			//WEB
			if (InitGame.platform == InitGame.Platform.WEB) {
				achievementsButton.enabled = achievementsButton.image.enabled = false;
				shareButton.enabled = shareButton.image.enabled = false;
				removeAdsButton.enabled = removeAdsButton.image.enabled = false;
				ralnozoButton.enabled = ralnozoButton.image.enabled = false;
				adBanner.enabled = false;

			} else {
				// Only alpha is cleared, so these buttons stay enabled while drawing nothing of
				// their own. The mobile promotion button is shown only on web.
				Color invisible = new Color (1, 1, 1, 0);
				removeAdsButton.image.color = invisible;
				ralnozoButton.image.color = invisible;
				ralnozoMobileButton.enabled = ralnozoMobileButton.image.enabled = false;
			}

									
		}
		
		void Update()
		{
				// Space is checked first, so pressing Space and Escape in the same frame only
				// plays.
				if (Input.GetKeyDown (KeyCode.Space))
						OnPressPlay ();
				else if (Input.GetKeyDown (KeyCode.Escape))
						OnPressBack ();
		}
		
		public void OnPressBack()
		{
				TransitionCanvas.ToScene("Title");
		}

		public void OnPressCog()
		{
				// Makes the settings back button return to this screen.
				SettingsUI.backButtonScene = "Win";
				TransitionCanvas.ToScene("Settings");
		}


		public void OnPressRetry()
		{
				// GameController.selectedLevel is left as it is, so Main is entered with the same
				// selection.
				TransitionCanvas.ToScene("Main");
				AdsManager.instance.DisplayAd();
		}
		
		public void OnPressPlay()
		{
				TransitionCanvas.ToScene("LevelSelect");
				AdsManager.instance.DisplayAd();
		}

		public void OnPressAchievements()
		{				
				GameServices.ShowAchievements();
		}

		public void OnPressShare()
		{
				// The level number comes from LEVEL_NUM_LOOKUP, keyed by the selected level's
				// name, the same lookup the transition uses for screen tracking.
				string message = "I beat level " + LevelSelectUI.LEVEL_NUM_LOOKUP [GameController.selectedLevel.name] + " in Green Ninja!  ";
				GameServices.SocialShare ( GameServices.SocialServices.Generic, message);
		}

		public void OnPressRalnozo()
		{
				CrossPromotion.instance.OpenMoreRalnozo();
		}

		public void OnPressGetMobile()
		{
				CrossPromotion.instance.OpenMobileRalnozo();
		}

		public void OnPressRemoveAds()
		{
				GameServices.RemoveAdsInApp();				
		}

        public void AdBannerChange()
        {
                // Remove-ads hover wins if both are over; with neither over, the default button
                // banner is restored.
                if (removeAdsOverOut.over)
                {
                        adBanner.sprite = removeAdAdBanner;
                }
                else if (ralnozoOverOut.over)
                {
                        adBanner.sprite = ralnozoAdBanner;
                }
                else
                {
                        adBanner.sprite = adBannerButtons;
                }
        }
}
