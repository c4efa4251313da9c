/*
 * Decides when to show interstitial ads. A single surviving instance counts sessions in player
 * prefs and fetches an XML config. The config entries matching this platform set the mode, the
 * display trigger, the delay, and session-dependent start and frequency values. Ads are then gated
 * either by elapsed seconds or by counted game ends. EndOfGame or RestartPressed, depending on the
 * display mode, run the check. A passing check schedules ShowAd after the delay and raises a flag
 * that callers poll through ShouldWaitForAds, and LoadAd preloads an ad with the same gate minus
 * the loaded check.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using System.Collections.Generic;
using System;

public class AdsManager : MonoBehaviour {
    public enum AdsDisplayMode {
        OnRestart,
        OnEndScreen
    }

    public enum AdsMode {
        TimeBased,
        GameBased
    }

    public const string androidAdMobID = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";
    public const string iosAdMobID = "ca-app-pub-XXXXXXXXXXXXXXXX/YYYYYYYYYY";

    /// <summary>
    /// Number of earlier sessions, read before the stored counter is incremented, so the first run
    /// sees 0.
    /// </summary>
    protected int currentSession;
    protected AdsMode mode = AdsMode.GameBased;
    protected AdsDisplayMode displayMode;
    protected int endOfGameCount;
    protected double startTime;
    protected double lastAdDisplayedTime;
    protected bool active = true;
    /// <summary>
    /// In game mode, ads repeat every this many game ends; in time mode it is the minimum number of
    /// seconds between ads.
    /// </summary>
    protected int frequency = 3;
    /// <summary>
    /// Game ends (game mode) or seconds since start (time mode) before the first ad; the config can
    /// replace it per session.
    /// </summary>
    protected int startThreshold = 2;
    protected float delayBeforeDisplayingAd;
    /// <summary>
    /// True from scheduling an ad until half a second after ShowAd runs.
    /// </summary>
    protected bool adsDelayedFlag;
    public bool forceCrossPromotion;
    public bool popUpDisplayed;
    protected string adsConfigURL = "http://www.ralnozo.example/dev/greenninja/admob_config.xml";
    protected string platformFilter = "android";

    public static AdsManager instance;

    private void Awake() {
        // The first instance initializes and persists across scene loads; later copies destroy
        // themselves so the counter increment and config fetch are not repeated.
        if (!instance) {
			Init ();
            instance = this;
            DontDestroyOnLoad(gameObject);
        } else {
            Destroy(gameObject);
        }
    }

    private void Init() {
        currentSession = PlayerPrefs.GetInt("sessionNumber", 0);
        PlayerPrefs.SetInt("sessionNumber", currentSession + 1);
        PlayerPrefs.Save();

        if (Application.platform == RuntimePlatform.Android) {
            platformFilter = "android";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer) {
            platformFilter = "ios";
        }

        // Seconds from a fixed epoch; the timestamp query parameter makes each request URL
        // distinct.
        DateTime epochStart = new System.DateTime(1970, 1, 1, 8, 0, 0, System.DateTimeKind.Utc);
        int currentEpochTime = (int)(System.DateTime.UtcNow - epochStart).TotalSeconds;
        StartCoroutine(WaitForXMLFileRequest(new WWW(adsConfigURL + "?t=" + currentEpochTime)));
        // Reference point for time mode: ads become due once now is at least startTime plus
        // startThreshold seconds.
        startTime = (System.DateTime.UtcNow - epochStart).TotalSeconds;
        endOfGameCount = 0;
    }

    private IEnumerator WaitForXMLFileRequest(WWW www) {
        yield return www;
        // On a network error the field defaults stay in effect.
        if (www.error == null) {
            SetAdsParameters(www.text);
        }
    }

    private void SetAdsParameters(string data) {
        // Keyed by the session attribute (0 when absent) and sorted, so the later loops can pick
        // the entry for the highest session not above the current one.
        SortedDictionary<int, int> frequencyEntries = new SortedDictionary<int, int>();
        SortedDictionary<int, int> thresholdEntries = new SortedDictionary<int, int>();

        XmlDocument xmlDoc = new XmlDocument();
        // With no resolver, external DTDs or entities in the downloaded XML are not fetched.
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(data);
        XmlNodeList adsNodes = xmlDoc.GetElementsByTagName("ads");
        XmlNode adsNode = null;
        if (adsNodes.Count > 0) {
            adsNode = adsNodes.Item(0);
        }

        bool useAppleAds = false;

        foreach (XmlNode node in adsNode.ChildNodes) {
            if (node.Name == "config") {
                // Ignore other platforms
                if (node.Attributes.GetNamedItem("platform") != null 
                    && node.Attributes.GetNamedItem("platform").Value != platformFilter) {
                    continue;
                }

                // A config with no platform attribute applies everywhere; when several match,
                // later values overwrite earlier ones and their start and frequency entries are
                // merged.
                foreach (XmlNode subNode in node.ChildNodes) {
                    if (subNode.Name == "mode") {
                        // Any text other than "time" selects game mode.
                        mode = subNode.InnerText == "time" ? AdsMode.TimeBased : AdsMode.GameBased;
                    } else if (subNode.Name == "display") {
                        // Anything other than "onRestart" selects end-screen display; the delay is
                        // parsed culture-invariant, so "1.5" reads the same under any locale.
                        displayMode = (subNode.InnerText == "onRestart" ? AdsDisplayMode.OnRestart : AdsDisplayMode.OnEndScreen);
                        if (subNode.Attributes.GetNamedItem("delay") != null) {
                            delayBeforeDisplayingAd = float.Parse(subNode.Attributes.GetNamedItem("delay").Value, System.Globalization.CultureInfo.InvariantCulture);
                        }
                    } else if (subNode.Name == "enabled") {
                        active = subNode.InnerText == "true";
                    } else if (subNode.Name == "forceCrossPromotion") {
                        // Never forced in the first session, since currentSession is 0 there.
                        forceCrossPromotion = subNode.InnerText == "true" && currentSession > 0;
                    } else if (subNode.Name == "useAppleAds") {
                        useAppleAds = subNode.InnerText == "true";
                    } else if (subNode.Name == "start") {
                        int session = 0;
                        if (subNode.Attributes.GetNamedItem("session") != null) {
                            session = int.Parse(subNode.Attributes.GetNamedItem("session").Value);
                        }
                        // Add throws if a second entry has the same session value.
                        thresholdEntries.Add(session, int.Parse(subNode.InnerText));
                    } else if (subNode.Name == "frequency") {
                        int session = 0;
                        if (subNode.Attributes.GetNamedItem("session") != null) {
                            session = int.Parse(subNode.Attributes.GetNamedItem("session").Value);
                        }
                        frequencyEntries.Add(session, int.Parse(subNode.InnerText));
                    }
                }
            }
        }

		// Ascending keys mean the last entry with a key at most currentSession wins: with entries
		// 0:3 and 5:2, session 3 gets 3 and session 7 gets 2. If no key qualifies, the default
		// stays.
		foreach (KeyValuePair<int, int> entry in frequencyEntries) {
			if (entry.Key <= currentSession) { // dictionary is sorted
				frequency = entry.Value;
			}
		}
		foreach (KeyValuePair<int, int> entry in thresholdEntries) {
			if (entry.Key <= currentSession) { // dictionary is sorted
				startThreshold = entry.Value;
			}
		}

        if (useAppleAds) {
            GameServices.UseAppleAds();
        }
    }

    protected void DisplayAdsIfNeeded() {
        if (AreAdsRemoved()) {
            return;
        }

        if (mode == AdsMode.TimeBased) {
            DateTime epochStart = new System.DateTime(1970, 1, 1, 8, 0, 0, System.DateTimeKind.Utc);
            int currentEpochTime = (int)(System.DateTime.UtcNow - epochStart).TotalSeconds;
            // lastAdDisplayedTime starts at 0, so the first ad only waits for the start threshold.
            // With frequency 60, an ad shown at second S blocks further ads until after S+60.
            if (currentEpochTime >= startTime + startThreshold && currentEpochTime > lastAdDisplayedTime + frequency && GameServices.IsAdLoaded()) {
                adsDelayedFlag = true;
                Invoke("ShowAd", delayBeforeDisplayingAd);
                lastAdDisplayedTime = currentEpochTime;
            }
        } else if (mode == AdsMode.GameBased) {
            // Checked before the count increments, so the first call sees 0. With startThreshold 2
            // and frequency 3, counts 2, 5 and 8 pass, which are the 3rd, 6th and 9th calls. A
            // pass with no loaded ad waits for the next matching count.
            if (endOfGameCount >= startThreshold &&
                (endOfGameCount - startThreshold) % frequency == 0 &&
                GameServices.IsAdLoaded()) {
					adsDelayedFlag = true;
                	Invoke("ShowAd", delayBeforeDisplayingAd);
			}
			endOfGameCount++;
        } else {
            adsDelayedFlag = false;
        }

    }

    /// <summary>
    /// Runs via Invoke after the configured delay; the flag stays raised for another half second.
    /// </summary>
    protected void ShowAd() {
        GameServices.ShowAd();
        Invoke("DisableDelayFlag", 0.5f);
    }

    protected void DisableDelayFlag() {
        adsDelayedFlag = false;
    }

    public void EndOfGame() {
        if (displayMode == AdsDisplayMode.OnEndScreen) {
            DisplayAdsIfNeeded();
        }
    }

    public void RestartPressed() {
        if (displayMode == AdsDisplayMode.OnRestart) {
            DisplayAdsIfNeeded();
        }
    }

    /// <summary>
    /// Runs the gate whatever the display mode is.
    /// </summary>
    public void DisplayAd() {
        DisplayAdsIfNeeded();
    }

    public bool AreAdsRemoved() {
        string adsRemoved = PlayerPrefs.GetString("AdsRemoved");
        // True if the removal flag is stored or the config disabled ads.
        return adsRemoved == "true" || !active;
    }

    public bool ShouldWaitForAds() {
        return adsDelayedFlag;
    }

    public int GetCurrentSession() {
        return currentSession;
    }

    /// <summary>
    /// Same gate as DisplayAdsIfNeeded, but without the loaded check and without advancing the game
    /// count, so calling it before EndOfGame tests the count the next check will use.
    /// </summary>
    protected bool ShouldLoadAd() {
        if (AreAdsRemoved()) {
            return false;
        }

        if (mode == AdsMode.TimeBased) {
            DateTime epochStart = new System.DateTime(1970, 1, 1, 8, 0, 0, System.DateTimeKind.Utc);
            int currentEpochTime = (int)(System.DateTime.UtcNow - epochStart).TotalSeconds;
            if (currentEpochTime >= startTime + startThreshold && currentEpochTime > lastAdDisplayedTime + frequency) {
                return true;
            }
        } else if (mode == AdsMode.GameBased) {
			if (endOfGameCount >= startThreshold &&
				(endOfGameCount - startThreshold) % frequency == 0) {
				return true;
			}
		} 
        return false;
    }

    public void LoadAd() {
        if (ShouldLoadAd()) {
            // Other platforms load nothing.
            if (Application.platform == RuntimePlatform.Android) {
                GameServices.LoadAd(androidAdMobID);
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer) {
                GameServices.LoadAd(iosAdMobID);
            }
        }
    }
}
