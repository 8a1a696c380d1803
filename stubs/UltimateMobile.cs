// Plain stand-ins for outside services: the Ultimate Mobile ad and game-service (sign-in and
// leaderboard) plug-ins, and Google Analytics. Nothing is sent anywhere; each call prints a line.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class UM_AdManager
{
    static bool loaded;
    public static void Init() { Debug.Log("ads: init"); }
    public static void LoadInterstitialAd() { loaded = true; Debug.Log("ads: interstitial loaded"); }

    public static void ShowInterstitialAd()
    {
        Debug.Log(loaded ? "ads: interstitial shown" : "ads: no interstitial loaded");
        loaded = false;
    }

    public static void StartInterstitialAd() { LoadInterstitialAd(); ShowInterstitialAd(); }
    internal static void Reset() { loaded = false; }
}

public static class GoogleAnalytics
{
    public static void StartTracking() { Debug.Log("analytics: tracking started"); }
}

public class SA_Singleton<T> where T : new()
{
    static T instance;
    public static T Instance { get { if (instance == null) instance = new T(); return instance; } }
}

public enum UM_TimeSpan { ALL_TIME, WEEK, TODAY }
public enum UM_CollectionType { GLOBAL, FRIENDS }
public class UM_Score { public long LongScore; }
public class UM_ErrorInfo { public int Code; public string Description; }

public class UM_Leaderboard
{
    public long best;
    public UM_Score GetCurrentPlayerScore(UM_TimeSpan timeSpan, UM_CollectionType collection) { return new UM_Score { LongScore = best }; }
}

public class UM_LeaderboardResult
{
    public bool IsSucceeded;
    public UM_Leaderboard Leaderboard;
    public UM_ErrorInfo Error;
}

public class UM_GameServiceManager
{
    public static event Action OnPlayerConnected, OnPlayerDisconnected;
    public static event Action<UM_LeaderboardResult> ActionScoreSubmitted;
    static int connectFrame = -1;
    static bool connected;
    static Dictionary<string, UM_Leaderboard> boards = new Dictionary<string, UM_Leaderboard>();

    /// <summary>Signs in on the next frame.</summary>
    public void Connect() { connectFrame = Runtime.frameCount; }

    public void SubmitScore(string leaderboardId, long score)
    {
        UM_LeaderboardResult result = new UM_LeaderboardResult { IsSucceeded = connected };
        if (connected)
        {
            if (!boards.ContainsKey(leaderboardId)) boards[leaderboardId] = new UM_Leaderboard { best = score };
            result.Leaderboard = boards[leaderboardId];
            result.Leaderboard.best = Math.Max(result.Leaderboard.best, score);
            Debug.Log("game services: score " + score + " submitted to " + leaderboardId);
        }
        else result.Error = new UM_ErrorInfo { Code = 1, Description = "not signed in" };
        if (ActionScoreSubmitted != null) ActionScoreSubmitted(result);
    }

    public void ShowLeaderBoardsUI()
    {
        Debug.Log("game services: leaderboards");
        foreach (KeyValuePair<string, UM_Leaderboard> b in boards) Debug.Log("  " + b.Key + ": " + b.Value.best);
    }

    internal static void Tick()
    {
        if (connectFrame < 0 || connectFrame >= Runtime.frameCount) return;
        connectFrame = -1;
        connected = true;
        if (OnPlayerConnected != null) OnPlayerConnected();
    }

    internal static void Reset()
    {
        OnPlayerConnected = OnPlayerDisconnected = null;
        ActionScoreSubmitted = null;
        connectFrame = -1;
        connected = false;
        boards.Clear();
        UM_AdManager.Reset();
    }
}
