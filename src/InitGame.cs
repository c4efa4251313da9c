/*
 * Does one-time global setup when first called from GameController.Awake, sets the platform from
 * Application.platform, and registers mobile store and analytics services. It also offers a
 * sign-in toggle button and a single ad preload.
 */
using UnityEngine;
using UnityEngine.UI;

public class InitGame {

  public static bool initialized;
  public static bool loadedAds = false;

  public enum Platform {
    IOS, ANDROID, WEB
  }

  private static Platform _platform;
  public static Platform platform {get { return _platform; } }

  public static string GOOGLE_LEADERBOARD = "YOUR_GOOGLE_LEADERBOARD_ID";
  public static string IOS_LEADERBOARD = "YOUR_IOS_LEADERBOARD_ID";
  public static string WEB_LEADERBOARD = "url for high score board";

  public static void Go(GameObject transitionPrefab) {

    // Runs on every call, before the guard, so the camera constants are set for each new
    // controller.
    CameraControl.Init();

    if (initialized) {
      return;
    }

    // Any runtime other than Android or iPhone is treated as WEB.
    switch (Application.platform) {
    case RuntimePlatform.Android:
      _platform = Platform.ANDROID;
      break;
    case RuntimePlatform.IPhonePlayer:
      _platform = Platform.IOS;
      break;
    default:
      _platform = Platform.WEB;
      break;
    }

    Achievements.Init(new string[] {
      "levels_completed",
      "dead_ninjas",
      "broke_blocks"
    });

    Tile.InitRotationConstants();

    // Set before the remaining steps run, so a failure in them is not retried on a later call.
    initialized = true;

    Rng.Init(0);

    SoundManager.Init();

    LevelSelectUI.InitLevels();

    Application.targetFrameRate = 60;

    FrameSkip.Create();

    // Stored for TransitionCanvas to use when it creates transitions.
    TransitionCanvas.prefab = transitionPrefab;

    if (GameCenterSingleton.Instance == null) {
    }

    // Store products and analytics are set up only on mobile. Player sign-in is requested only on
    // Android.
    if (platform == Platform.ANDROID || platform == Platform.IOS) {
      string[] products = new string[] { "YOUR_REMOVE_ADS_PRODUCT_ID" };
      GameServices.FetchInAppProducts(products);

      if (platform == Platform.ANDROID) {
        GameServices.GooglePlayServicesUserSignIn();
      }

      GameServices.StartGoogleAnalytics("YOUR_GOOGLE_ANALYTICS_ID");
    }
  }

  /// <summary>
  /// On other platforms the button is disabled and its image is hidden.
  /// </summary>
  public static void InitGoogleServicesButton(Button b) {

    if (platform != Platform.ANDROID) {
      b.enabled = false;
      b.image.enabled = false;
    }
    else {
      b.onClick.AddListener(() => {
        ToggleGoogleSignIn();
      });
    }
  }
  public static void ToggleGoogleSignIn() {
    if (GameServices.IsPlayerSignedIn()) {
      GameServices.ForceSignOut();
    }
    else {
      GameServices.ForceSignIn();
    }
  }

  /// <summary>
  /// The loadedAds flag makes a second call return without loading anything.
  /// </summary>
  public static void LoadAds() {

    if (loadedAds) {
      return;
    }
    loadedAds = true;

    // Load Chartboost ad
    if (platform == Platform.IOS) {
      GameServices.LoadVideoAd("YOUR_IOS_VIDEO_AD_ID");
    }
    else if (platform == Platform.ANDROID) {
      GameServices.LoadVideoAd("YOUR_ANDROID_VIDEO_AD_ID");
    }

    // Load ADMob ad
    if (platform == Platform.ANDROID) {
      GameServices.LoadAd("YOUR_ANDROID_ADMOB_UNIT_ID");
    }
    else if (platform == Platform.IOS) {
      GameServices.LoadAd("YOUR_IOS_ADMOB_UNIT_ID");
    }
  }
}
