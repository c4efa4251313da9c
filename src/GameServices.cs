/*
 * Static wrappers pass each game-service request (analytics, interstitial ads, sharing,
 * leaderboards, achievements, sign-in, in-app purchases, install checks and rewarded video) to
 * static methods of the Java class named packageName + ".Main", through Unity's AndroidJavaClass
 * bridge, which reaches Java only in an Android player. Every call builds a fresh
 * AndroidJavaClass, and packageName is the only state kept between calls. Only IsPlayerSignedIn,
 * IsAppInstalled and IsVideoAdAvailable read a value back from Java. The class itself enforces no
 * call order.
 */
using UnityEngine;

public class GameServices : MonoBehaviour {
	
	/// <summary>
	/// Every bridged method joins this prefix with ".Main" to find its Java class, so changing it
	/// retargets every call at once.
	/// </summary>
	protected static string packageName = "com.ralnozo.greenninja";
	
	// Analytics
	public enum SocialServices { Generic, Twitter, Facebook }
	
	public static void StartGoogleAnalytics(string trackingId) {
		AndroidJavaClass mainClass = new AndroidJavaClass(packageName + ".Main");	
		mainClass.CallStatic("startGoogleAnalytics", trackingId);
	}
	
	public static void TrackEvent(string category, string action, string label) {
		AndroidJavaClass mainClass = new AndroidJavaClass(packageName + ".Main");	
		mainClass.CallStatic("trackEvent", category, action, label);	
	}
	
	/// <summary>
	/// The double is truncated toward zero before the call, so 2.9 arrives in Java as 2 and -2.9 as
	/// -2.
	/// </summary>
	public static void TrackEventWithValue(string category, string action, string label, double value) {		
		AndroidJavaClass mainClass = new AndroidJavaClass(packageName + ".Main");	
		mainClass.CallStatic("trackEventWithValue", category, action, label, (long)value);
	}
	
	/// <summary>
	/// The Java method called here is reportScreenView, not a name matching this wrapper.
	/// </summary>
	public static void TrackScreenView(string screenName) {
		AndroidJavaClass mainClass = new AndroidJavaClass(packageName + ".Main");	
		mainClass.CallStatic("reportScreenView", screenName);
	}
	
	// Ads
	
	public static void UseAppleAds() {
	}
	
	public static void LoadAd(string adUnitId) {
		AndroidJavaClass mainClass = new AndroidJavaClass(packageName + ".Main");
		mainClass.CallStatic("loadAds", adUnitId);
	}

	public static void ShowAd() {
		AndroidJavaClass mainClass = new AndroidJavaClass(packageName + ".Main");
		mainClass.CallStatic("displayInterstitial");
	}

	/// <summary>
	/// Returns a fixed true without asking the Java side.
	/// </summary>
	public static bool IsAdLoaded() {
		return true;
	}

	/// <summary>
	/// Returns a fixed false without asking the Java side.
	/// </summary>
	public static bool IsAdDisplayed() {
		return false;
	}
	
	public static void ShowExitConfirm() {
		AndroidJavaClass mainClass = new AndroidJavaClass(packageName + ".Main");
		mainClass.CallStatic("showExitConfirm");
	}
		
	// Social
	
	public static void SocialShare(SocialServices service, string message) {
		// Java receives only the message, through openSharePanel.
		AndroidJavaClass mainClass = new AndroidJavaClass(packageName + ".Main");
		mainClass.CallStatic("openSharePanel", message);
	}
	
	/// <summary>
	/// Makes the same openSharePanel call as SocialShare, passing only the message.
	/// </summary>
	public static void SocialShareWithScreenshot(SocialServices service, string message) {
		AndroidJavaClass mainClass = new AndroidJavaClass(packageName + ".Main");
		mainClass.CallStatic("openSharePanel", message);
	}
	
	
	// Leaderboards
	
	public static void SubmitScore(string leaderboardId, int score) {
		AndroidJavaClass mainClass = new AndroidJavaClass(packageName + ".Main");
		mainClass.CallStatic("submitScore", leaderboardId, score);
	}
	
	public static void ShowLeaderboard(string leaderboardId) {
		AndroidJavaClass mainClass = new AndroidJavaClass(packageName + ".Main");
		mainClass.CallStatic("showLeaderboard", leaderboardId);
	}
	
	// Achievements
	
	public static void ReportAchievement(string achievementId) {
		AndroidJavaClass mainClass = new AndroidJavaClass(packageName + ".Main");
		mainClass.CallStatic("reportAchievement", achievementId);
	}
	
	
	public static void ShowAchievements() {
		AndroidJavaClass mainClass = new AndroidJavaClass(packageName + ".Main");
		mainClass.CallStatic("showAchievements");
	}
		
		
	/// <summary>
	/// Calls leaderboardSignIn, while ForceSignIn below calls a different Java method,
	/// leaderboardUserSignIn.
	/// </summary>
	public static void GooglePlayServicesUserSignIn() {
		AndroidJavaClass mainClass = new AndroidJavaClass(packageName + ".Main");
		mainClass.CallStatic("leaderboardSignIn");
	}

	/// <summary>
	/// CallStatic&lt;bool&gt; hands back the Java method's boolean result directly.
	/// </summary>
	public static bool IsPlayerSignedIn() {
		AndroidJavaClass mainClass = new AndroidJavaClass(packageName + ".Main");	
		return mainClass.CallStatic<bool>("isPlayerSignedIn");
	}
	
	public static void ForceSignIn() {
		AndroidJavaClass mainClass = new AndroidJavaClass(packageName + ".Main");	
		mainClass.CallStatic("leaderboardUserSignIn");		
	}
	
	public static void ForceSignOut() {
		AndroidJavaClass mainClass = new AndroidJavaClass(packageName + ".Main");	
		mainClass.CallStatic("googlePlayServicesSignOut");		
	}
	
	// In app purchases
	
	public static void RemoveAdsInApp() {
		AndroidJavaClass mainClass = new AndroidJavaClass(packageName + ".Main");	
		mainClass.CallStatic("removeAds");
	}
	

	/// <summary>
	/// Joins the ids with ";" and no trailing separator: {"a","b","c"} becomes "a;b;c", and a
	/// single id {"a"} becomes "a". The Java side receives the whole list as one string.
	/// </summary>
	public static void FetchInAppProducts(string[] products) {
		string productString = string.Empty;
		for(int i = 0; i < products.Length - 1; i++) {
			productString += products[i] + ";";
		}
		productString += products[products.Length - 1];
		
		AndroidJavaClass mainClass = new AndroidJavaClass(packageName + ".Main");	
		mainClass.CallStatic("fetchInAppInfo", productString);			
	}
	
	public static void RestoreInApp() {
		AndroidJavaClass mainClass = new AndroidJavaClass(packageName + ".Main");	
		mainClass.CallStatic("removeAds");
	}	
	
	public static void PurchaseInApp(string inAppId) {
		AndroidJavaClass mainClass = new AndroidJavaClass(packageName + ".Main");
		mainClass.CallStatic("purchaseProduct", inAppId);
	}
	
	/// <summary>
	/// Consumables go through a separate Java entry point from PurchaseInApp.
	/// </summary>
	public static void PurchaseConsumableInApp(string inAppId) {
		AndroidJavaClass mainClass = new AndroidJavaClass(packageName + ".Main");
		mainClass.CallStatic("purchaseConsumableInApp", inAppId);		
	}
	
	
	// Cross promoting
	public static bool IsAppInstalled(string appPackageName) {
		// Passes another app's package name to Java and returns its boolean answer.
		AndroidJavaClass mainClass = new AndroidJavaClass(packageName + ".Main");
		return mainClass.CallStatic<bool>("getIsPackagedInstalled", appPackageName);
	}
	
	// Video Ads
	public static void LoadVideoAd(string adId) {
		
	}
	
	public static void ShowVideoAd() {
		AndroidJavaClass mainClass = new AndroidJavaClass(packageName + ".Main");
		mainClass.CallStatic("showRewardedVideo");
	}
	
	/// <summary>
	/// Asks Java on each call, so the answer reflects the current state of the Java side.
	/// </summary>
	public static bool IsVideoAdAvailable() {
		AndroidJavaClass mainClass = new AndroidJavaClass(packageName + ".Main");
		return mainClass.CallStatic<bool>("isRewardedVideoAvailable");	
	}
}
