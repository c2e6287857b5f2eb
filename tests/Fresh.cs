/*
 * Puts every test on a reset engine, an empty EventManager and a new temporary persistent-data
 * directory; tests run one at a time because all three are process-wide.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts on an empty engine and its own persistentDataPath.</summary>
public abstract class Fresh
{
    protected Fresh()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dir);
        Engine.Reset();
        VELVEREN.Event.EventManager.ClearEventListener();
    }

    protected static void Run(float seconds, float step = 0.05f)
    {
        // Rounds to whole frames: Run(0.55) runs 11 frames of 0.05 s.
        for (int i = (int)Math.Round(seconds / step); i > 0; i--) Engine.Frame(step);
    }
}
