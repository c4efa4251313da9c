/*
 * Keeps achievement unlock state and saved named counters, and reports unlocks to the platform's
 * game service. Init must run first: it creates both dictionaries and loads each named counter
 * from PlayerPrefs. After that, Track raises and saves a counter, and Unlock reports an ID at most
 * once until the next Init. Unlock state lives only in memory, so a later Init clears it and an ID
 * may be reported again.
 */
using UnityEngine;
using System.Collections.Generic;

public class Achievements
{
    public enum ID {
        FOUR_NINJAS_ONE_KICK,
        TWO_NINJAS_ONE_BARREL,
        HUNDRED_DEAD_NINJAS,
        HUNDRED_BROKE_BLOCKS,
        FIVE_OR_LESS,
        COMPLETE_LAST_LEVEL,
        COMPLETE_ALL_LEVELS,
        COMPLETE_20_LEVELS,
        COMPLETE_40_LEVELS,
        SCRAPE_THE_BARREL
    }

    /// <summary>
    /// Platform achievement identifiers for each ID. Unlock reads googleIds on ANDROID and iosIds
    /// on every other platform, so both tables need an entry for every ID.
    /// </summary>
    static public Dictionary<ID, string> googleIds = new Dictionary<ID, string> {
        { ID.FOUR_NINJAS_ONE_KICK,      "GOOGLE_ACHIEVEMENT_ID_FOUR_NINJAS_ONE_KICK" },
        { ID.TWO_NINJAS_ONE_BARREL,     "GOOGLE_ACHIEVEMENT_ID_TWO_NINJAS_ONE_BARREL" },
        { ID.HUNDRED_DEAD_NINJAS,       "GOOGLE_ACHIEVEMENT_ID_HUNDRED_DEAD_NINJAS" },
        { ID.HUNDRED_BROKE_BLOCKS,      "GOOGLE_ACHIEVEMENT_ID_HUNDRED_BROKE_BLOCKS" },
        { ID.FIVE_OR_LESS,              "GOOGLE_ACHIEVEMENT_ID_FIVE_OR_LESS" },
        { ID.COMPLETE_LAST_LEVEL,       "GOOGLE_ACHIEVEMENT_ID_COMPLETE_LAST_LEVEL" },
        { ID.COMPLETE_ALL_LEVELS,       "GOOGLE_ACHIEVEMENT_ID_COMPLETE_ALL_LEVELS" },
        { ID.COMPLETE_20_LEVELS,        "GOOGLE_ACHIEVEMENT_ID_COMPLETE_20_LEVELS" },
        { ID.COMPLETE_40_LEVELS,        "GOOGLE_ACHIEVEMENT_ID_COMPLETE_40_LEVELS" },
        { ID.SCRAPE_THE_BARREL,         "GOOGLE_ACHIEVEMENT_ID_SCRAPE_THE_BARREL" }
    };

    static public Dictionary<ID, string> iosIds = new Dictionary<ID, string> {
        { ID.FOUR_NINJAS_ONE_KICK,      "IOS_ACHIEVEMENT_ID_FOUR_NINJAS_ONE_KICK" },
        { ID.TWO_NINJAS_ONE_BARREL,     "IOS_ACHIEVEMENT_ID_TWO_NINJAS_ONE_BARREL" },
        { ID.HUNDRED_DEAD_NINJAS,       "IOS_ACHIEVEMENT_ID_HUNDRED_DEAD_NINJAS" },
        { ID.HUNDRED_BROKE_BLOCKS,      "IOS_ACHIEVEMENT_ID_HUNDRED_BROKE_BLOCKS" },
        { ID.FIVE_OR_LESS,              "IOS_ACHIEVEMENT_ID_FIVE_OR_LESS" },
        { ID.COMPLETE_LAST_LEVEL,       "IOS_ACHIEVEMENT_ID_COMPLETE_LAST_LEVEL" },
        { ID.COMPLETE_ALL_LEVELS,       "IOS_ACHIEVEMENT_ID_COMPLETE_ALL_LEVELS" },
        { ID.COMPLETE_20_LEVELS,        "IOS_ACHIEVEMENT_ID_COMPLETE_20_LEVELS" },
        { ID.COMPLETE_40_LEVELS,        "IOS_ACHIEVEMENT_ID_COMPLETE_40_LEVELS" },
        { ID.SCRAPE_THE_BARREL,         "IOS_ACHIEVEMENT_ID_SCRAPE_THE_BARREL" }
    };

    /// <summary>
    /// IDs reported since the last Init. Only the presence of a key is checked; the bool value is
    /// never read.
    /// </summary>
    static public Dictionary<ID, bool> unlocked;
    /// <summary>
    /// Counter values keyed by name, mirrored in PlayerPrefs under "tracking_" plus the name.
    /// </summary>
    static public Dictionary<string, int> tracking;

    static public void Init(string[] trackingNames=null)
    {
        unlocked = new Dictionary<ID, bool>();
        tracking = new Dictionary<string, int>();

        if(trackingNames != null) {
            for(int i=0; i<trackingNames.Length; ++i) {
                // PlayerPrefs.GetInt yields 0 for a key never saved, so new counters start at
                // zero.
                tracking[trackingNames[i]] = PlayerPrefs.GetInt("tracking_"+trackingNames[i]);
            }
        }
    }

    static public int /* new value of tracking[ name ] */ Track(string name) {
        // The name must have been passed to Init. An unknown name throws KeyNotFoundException
        // here, before anything is saved.
        tracking[name]++;
        PlayerPrefs.SetInt("tracking_"+name, tracking[name]);
        return tracking[name];
    }

    static public void Unlock(ID id)
    {
        if(unlocked.ContainsKey(id)) {
            return;
        }

        // The ID is marked before reporting, so an ID whose report throws still counts as done and
        // is not sent again until the next Init.
        unlocked[id] = true;

        string identifier;
        if(InitGame.platform == InitGame.Platform.ANDROID)
            identifier = googleIds[id];
        else
            identifier = iosIds[id];

        Debug.Log("Achievement! " + id);
        try {
            GameServices.ReportAchievement(identifier);
        }
        catch(System.Exception e) {
            Debug.Log(e.ToString());
        }
    }
}
