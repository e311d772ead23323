using System;
using System.IO;
using System.Linq;
using Xunit;

// The engine stand-in is static: one game at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A start of the game on its own save folder, played through the host's typed commands.</summary>
public sealed class Play : IDisposable
{
    /// <summary>
    /// Each Play has its own save folder, so tests never share saves. Restart reuses the folder on
    /// purpose.
    /// </summary>
    public readonly string Folder = Path.Combine(Path.GetTempPath(), "towerdefence-" + Guid.NewGuid().ToString("N"));

    public Host Host { get; private set; }

    public Play(bool mobile = false)
    {
        Host = new Host(Folder, mobile);
    }

    /// <summary>Runs command lines; returns all they printed. A test fails when the game logs an exception meanwhile.</summary>
    public string Run(params string[] lines)
    {
        // string.Join enumerates in order, so the commands run one after another.
        string said = string.Join("\n", lines.Select(Host.Run));
        Assert.DoesNotContain("exception: ", said);
        return said;
    }

    /// <summary>Plays until the condition holds (at most the given seconds).</summary>
    public void Until(Func<bool> condition, float seconds = 60)
    {
        // The loop steps 0.1 s at a time. The assert after it fails the test when time runs out.
        for (float t = 0; t < seconds && !condition(); t += 0.1f) Run("wait 0.1");
        Assert.True(condition());
    }

    /// <summary>Plays until the status (`show`) holds the text.</summary>
    public void Until(string shown, float seconds = 60) => Until(() => Run("show").Contains(shown), seconds);

    /// <summary>A second start of the program on the same save folder.</summary>
    public void Restart()
    {
        // A restart is never mobile, whatever the first start was.
        Host = new Host(Folder);
    }

    public string ToMenu()
    {
        // Expects the Warning scene. The 1.2 s wait covers the transition to the Menu.
        return Run("press Continue", "wait 1.2");
    }

    /// <summary>From the warning to a game of the mode on the map (both owned).</summary>
    public string StartGame(string map = "PartyRoom", string mode = "Classic")
    {
        return ToMenu() + Run("press Play", "press Map." + map, "press Mode." + mode, "wait 1.2");
    }

    public void Dispose()
    {
        // Removes the save folder and everything in it.
        if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
    }
}
