/*
 * Picks another game to promote in a popup. When the single surviving instance starts, it bumps
 * its own session counter and requests an XML list for this app and platform. Each slot with an
 * image and url becomes an AdUnit component, skipping games the device reports as installed. On
 * qualifying sessions, a counter kept in player prefs rotates through the remaining units. The
 * chosen unit becomes popupAd, which the popup screen shows once its image arrives and then marks
 * as displayed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Xml;

public class CrossPromotion : MonoBehaviour {
    protected int currentSession;
    protected int frequency = 1;
    protected int startSessionThreshold = 1;
    /// <summary>
    /// Hours after which the rotation restarts from the first slot.
    /// </summary>
    protected int resetPeriod = 24;
    protected int rollingCounter;
	/// <summary>
	/// -1 means no slot chosen, which leaves popupAd null.
	/// </summary>
	protected int currentSlotId = -1;
    protected bool crossPromotionDisplayed;
    protected string gameIdentifier = "greenninja";
    protected string crossPromotionConfigFileURL = "http://www.ralnozo.example/interchange/crosspromotion/xml/";
    protected string moreRalnozoURL = "http://www.ralnozo.example/";
    [HideInInspector]
    public List<AdUnit> units = new List<AdUnit>();
    [HideInInspector]
    public AdUnit popupAd;

    public static CrossPromotion instance;

    private void Awake() {
        if (!instance) {
			Init ();
            instance = this;
            DontDestroyOnLoad(gameObject);
        } else {
            Destroy(gameObject);
        }
    }

    private void Init() {
        currentSession = PlayerPrefs.GetInt("crossPromotionSessionNumber", 0);
        PlayerPrefs.SetInt("crossPromotionSessionNumber", currentSession + 1);
        PlayerPrefs.Save();
        DateTime epochStart = new System.DateTime(1970, 1, 1, 8, 0, 0, System.DateTimeKind.Utc);
        int currentEpochTime = (int)(System.DateTime.UtcNow - epochStart).TotalSeconds;

        // Also picks the page opened for more games; other platforms keep the web page.
        string platform = "browser";
        if (Application.platform == RuntimePlatform.Android) {
            platform = "play";
            moreRalnozoURL = "https://play.google.com/store/apps/developer?id=Ralnozo";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer) {
            platform = "ios";
            moreRalnozoURL = "https://itunes.apple.com/artist/ralnozo/id568079484";
        }

        // The timestamp parameter makes each request URL distinct.
        string url = crossPromotionConfigFileURL + "?app=" + gameIdentifier + "&type=" + platform + "&t=" + currentEpochTime;
        Debug.Log(url);
        StartCoroutine(WaitForXMLFileRequest(new WWW(url)));
    }

    private IEnumerator WaitForXMLFileRequest(WWW www) {
        yield return www;
        if (www.error == null) {
            LoadCrossPromotionParameters(www.text);
        }
    }

    private void LoadCrossPromotionParameters(string data) {
        XmlDocument xmlDoc = new XmlDocument();
        // External DTDs or entities are not resolved.
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(data);

        Debug.Log(data);
        XmlNodeList crossPromotionNodes = xmlDoc.GetElementsByTagName("crossPromotion");
        XmlNode crossPromotionNode = null;

        if (crossPromotionNodes.Count > 0) {
            crossPromotionNode = crossPromotionNodes.Item(0);
        }

        // Attributes missing from the first crossPromotion element keep their defaults: every
        // session from session 1, with a reset after 24 hours.
        if (crossPromotionNode != null && crossPromotionNode.Attributes.GetNamedItem("frequency") != null) {
            frequency = int.Parse(crossPromotionNode.Attributes.GetNamedItem("frequency").Value);
        }

        if (crossPromotionNode != null && crossPromotionNode.Attributes.GetNamedItem("start") != null) {
            startSessionThreshold = int.Parse(crossPromotionNode.Attributes.GetNamedItem("start").Value);
        }

        if (crossPromotionNode != null && crossPromotionNode.Attributes.GetNamedItem("reset") != null) {
            resetPeriod = int.Parse(crossPromotionNode.Attributes.GetNamedItem("reset").Value);
        }

        XmlNodeList slotNodes = xmlDoc.GetElementsByTagName("slot");
        // Slots lacking an image or url are ignored; the rest keep document order, which fixes
        // their rotation index.
        foreach (XmlNode slotNode in slotNodes) {
            if (slotNode.Attributes.GetNamedItem("image") != null && 
                slotNode.Attributes.GetNamedItem("url") != null
                ) {

                AdUnit unit = gameObject.AddComponent<AdUnit>();
                unit.Init(slotNode.Attributes.GetNamedItem("url").Value, slotNode.Attributes.GetNamedItem("image").Value);
                if (slotNode.Attributes.GetNamedItem("urlScheme") != null) {
                    unit.urlScheme = slotNode.Attributes.GetNamedItem("urlScheme").Value;
                }
                if (slotNode.Attributes.GetNamedItem("packageName") != null) {
                    unit.packageName = slotNode.Attributes.GetNamedItem("packageName").Value;
                }
                // Android checks by package name, iOS by URL scheme.
                if (IsGameInstalled(unit.urlScheme, unit.packageName)) {
                    continue;
                }
                unit.Load();
                units.Add(unit);
            }
        }

        SelectCurrentSlot();
    }

    private void SelectCurrentSlot() {
        // Time of the last rotation reset, 0 when never stored.
        int lastSessionTime = PlayerPrefs.GetInt("crossPromotionLastSessionTime", 0);
        DateTime epochStart = new System.DateTime(1970, 1, 1, 8, 0, 0, System.DateTimeKind.Utc);
        int currentEpochTime = (int)(System.DateTime.UtcNow - epochStart).TotalSeconds;
        int sessionDelta = currentEpochTime - lastSessionTime;

        // Frequency is tested first so the modulo never divides by zero. A session qualifies when
        // it is at least the start and a multiple of frequency past it: start 1 with frequency 2
        // gives sessions 1, 3 and 5.
        if (frequency > 0 &&
            ((currentSession - startSessionThreshold) % frequency == 0) &&
            currentSession >= startSessionThreshold) {

            // The stored time changes only here, so sessionDelta measures time since the last
            // reset, not since the last session.
            if (sessionDelta >= resetPeriod * 3600) { // reset at resetPeriod hours
                PlayerPrefs.SetInt("crossPromotionLastSessionTime", currentEpochTime);
                rollingCounter = 0;
            } else {
                // A missing counter reads as -1, so the first increment gives 0.
                rollingCounter = PlayerPrefs.GetInt("crossPromotionRollingCounter", -1) + 1;
            }
            PlayerPrefs.SetInt("crossPromotionRollingCounter", rollingCounter);

            if (units.Count > 0) {
                // With 3 units and counter 4, the slot is 1; the counter is saved even when no
                // unit exists.
                currentSlotId = rollingCounter % units.Count;
            }
        }

        // Non-qualifying sessions keep -1 and leave popupAd unset.
        if (currentSlotId >= 0) {
            popupAd = units[currentSlotId];
            popupAd.Load();
        }
    }

    public void SetCrossPromotionDisplayed(bool value) {
        crossPromotionDisplayed = value;
    }

    public bool GetCrossPromotionDisplayed() {
        return crossPromotionDisplayed;
    }

    public bool IsGameInstalled(string urlScheme, string packageName) {
        if (Application.platform == RuntimePlatform.Android) {
            return GameServices.IsAppInstalled(packageName);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer) {
            return GameServices.IsAppInstalled(urlScheme);
        }
        // Other platforms report nothing as installed, so every slot is kept.
        return false;
    }

    public void OpenMoreRalnozo() {
        if (moreRalnozoURL != null) {
            Application.OpenURL(moreRalnozoURL);
        }
    }

    public void OpenMobileRalnozo() {
        Application.OpenURL("http://www.ralnozo.example/mobile/?app=" + gameIdentifier);
    }
}
