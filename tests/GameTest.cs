/*
 * Sets up and tears down each game test: every instance redirects console output into its own log
 * and gives the game a fresh temporary prefs file, and Dispose puts the console back and deletes
 * that file. Start resets the runtime and the shared error text before the host starts, and
 * EnterRoom builds on it to create and enter a room named Mine in the given mode.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Resets the stand-ins, keeps the log, and drives the game as the example host does.</summary>
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// Saved once for the whole process so Dispose can restore the real console after the
    /// constructor's redirect; parallel tests are turned off because this redirect is global.
    /// </summary>
    static readonly TextWriter console = Console.Out;
    protected readonly StringWriter log = new StringWriter();
    readonly string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");

    protected GameTest()
    {
        Console.SetOut(log);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        File.Delete(prefs);
    }

    /// <summary>Starts the game at its menu, again on the same prefs file when called twice.</summary>
    protected void Start()
    {
        Runtime.Reset();
        GameSettings.errorText = string.Empty;
        Host.Start(prefs);
    }

    protected void EnterRoom(string mode)
    {
        Start();
        Do("type lbl_RoomName Mine", "click act_CreateGameMode " + mode, "click act_CreateBattle", "wait 2");
    }

    protected static void Do(params string[] lines)
    {
        foreach (string line in lines)
        {
            Host.Execute(line);
        }
    }

    protected static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    protected static List<T> All<T>()
    {
        // Only behaviours whose game object is active in the hierarchy count, and the cast through
        // object lets an unconstrained T convert.
        return Runtime.Behaviours().FindAll(b => b is T && b.gameObject.activeInHierarchy).ConvertAll(b => (T)(object)b);
    }

    protected static string[] Texts(GameObject row)
    {
        return Array.ConvertAll(row.GetComponentsInChildren<UILabel>(), l => l.text);
    }

    protected static object Property(string key)
    {
        return PhotonNetwork.player.customProperties[key];
    }
}
