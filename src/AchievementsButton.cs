/*
 * Runs an achievements button that is hidden on the web and elsewhere opens achievements or asks
 * for sign-in, its sprite tracking sign-in state each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementsButton : MonoBehaviour
{
    public Sprite buttonOff, buttonOn;
    public Button button;

    void Start()
    {
        // On WEB no listeners are attached; Update still swaps the sprite, unseen since the image
        // is disabled.
        if (InitGame.platform == InitGame.Platform.WEB)
        {
            // disable UI button on the web platform
            button.image.enabled = false;
            button.enabled = false;
        }
        else
        {
            // set up UI button on other platforms
            button.onClick.AddListener(() =>
            {
                OnPress();
            });
            button.onClick.AddListener(() =>
            {
                SoundManager.UIButtonSound();
            });
        }
    }

    void Update()
    {
        // Polled every frame, so the sprite follows sign-in changes from anywhere.
        if (GameServices.IsPlayerSignedIn())
        {
            button.image.sprite = buttonOn;
        }
        else
        {
            button.image.sprite = buttonOff;
        }
    }

    public static void OnPress()
    {
        if (GameServices.IsPlayerSignedIn())
        {
            GameServices.ShowAchievements();
        }
        else
        {
            GameServices.ForceSignIn();
        }
    }
}
