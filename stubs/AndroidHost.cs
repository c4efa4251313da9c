// Stand-in for the bridge to the Android host (AndroidJavaClass) and for the host activity that the
// game's GameServices calls through it (AndroidHostMain, the ".Main" class). Every call is printed as
// "android: name(arg1, arg2)" (a repeated query with the same answer only once) and kept in
// AndroidHostMain.calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace UnityEngine
{
    public class AndroidJavaClass
    {
        public AndroidJavaClass(string className) { }

        public void CallStatic(string methodName, params object[] args)
        {
            AndroidHostMain.Call(methodName, args);
        }

        // The host's answer if it is a ReturnType, else default(ReturnType).
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            object result = AndroidHostMain.Call(methodName, args);
            return result is ReturnType ? (ReturnType)result : default(ReturnType);
        }
    }
}

// The host activity: sign-in state (leaderboardUserSignIn signs in, googlePlayServicesSignOut
// signs out, isPlayerSignedIn answers it; the automatic leaderboardSignIn does not sign in), a
// rewarded video that is always available and always watched (showRewardedVideo sends VideoWatched
// to the object named CALLBACK_OBJECT), billing that never answers (removeAds, purchaseProduct,
// purchaseConsumableInApp, fetchInAppInfo call nothing back), no other app installed.
public static class AndroidHostMain
{
    // Name of the object holding IcentivizedAdListener and InAppPurchaseListener.
    public const string CALLBACK_OBJECT = "GameServices";

    // Printed calls, without the "android: " prefix.
    public static readonly List<string> calls = new List<string>();

    public static bool signedIn;

    static readonly Dictionary<string, string> lastQueries = new Dictionary<string, string>();

    public static void Reset()
    {
        calls.Clear();
        lastQueries.Clear();
        signedIn = false;
    }

    public static object Call(string method, object[] args)
    {
        string line = method + "(" + string.Join(", ", Array.ConvertAll(args ?? new object[0], Format)) + ")";
        calls.Add(line);
        object answer = null;
        switch (method)
        {
            case "isPlayerSignedIn":
                answer = signedIn;
                break;
            case "isRewardedVideoAvailable":
                answer = true;
                break;
            case "getIsPackagedInstalled":
                answer = false;
                break;
        }
        // A query that the game polls every frame is printed only when the call or its answer
        // changes.
        string previous;
        if (answer == null || !lastQueries.TryGetValue(method, out previous) || previous != line + answer)
        {
            Console.Out.WriteLine("android: " + line);
            Console.Out.Flush();
        }
        if (answer != null)
        {
            lastQueries[method] = line + answer;
            return answer;
        }
        switch (method)
        {
            case "leaderboardUserSignIn":
                signedIn = true;
                return null;
            case "googlePlayServicesSignOut":
                signedIn = false;
                return null;
            case "showRewardedVideo":
                GameObject listener = GameObject.Find(CALLBACK_OBJECT);
                if (listener != null) listener.SendMessage("VideoWatched");
                return null;
            default:
                return null;
        }
    }

    static string Format(object arg)
    {
        if (arg == null) return "null";
        if (arg is bool) return (bool)arg ? "true" : "false";
        IFormattable f = arg as IFormattable;
        return f != null ? f.ToString(null, CultureInfo.InvariantCulture) : arg.ToString();
    }
}
