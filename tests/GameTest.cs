using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays the scene of host/GameScene.cs from a fresh start and an empty saved game,
/// through the console's commands; an exception the game logs fails the test.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string prefsPath = Path.Combine(Path.GetTempPath(), "bottle-test-" + Guid.NewGuid() + ".json");
    protected readonly List<string> log = new List<string>();
    readonly List<string> exceptions = new List<string>();

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", prefsPath);
        Application.logMessageReceived += OnLog;
        UnityEngine.Purchasing.UnityPurchasing.ClearReceipts();
        Restart();
    }

    /// <summary>
    /// The app is closed and started again: only the saved game stays.
    /// </summary>
    protected void Restart()
    {
        PlayerLoop.Reset();
        typeof(GameData).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(GdprUI).GetField("OnConsentDialogShownEvent", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Commands.Start();
    }

    void OnLog(string condition, string stackTrace, LogType type)
    {
        lock (log)
        {
            log.Add(condition);
            if (type == LogType.Exception)
            {
                exceptions.Add(condition + "\n" + stackTrace);
            }
        }
    }

    protected void Click(string name)
    {
        Assert.Equal("", Commands.Click(name));
    }

    protected void Wait(float seconds)
    {
        PlayerLoop.Run(seconds);
    }

    /// <summary>
    /// The text shown on the object named name, or null when none is on screen.
    /// </summary>
    protected string Text(string name)
    {
        string line = Commands.Show().FirstOrDefault(l => l.StartsWith(name + ": "));
        return line == null ? null : line.Substring(name.Length + 2);
    }

    protected bool Logged(string text)
    {
        lock (log)
        {
            return log.Any(l => l.Contains(text));
        }
    }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        PlayerLoop.Reset();
        File.Delete(prefsPath);
        Assert.Empty(exceptions);
    }
}
