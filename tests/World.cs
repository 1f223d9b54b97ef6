using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test boots the game through the start's own Host in a fresh world and a fresh
/// data folder, and fails if a script threw on the way.</summary>
public abstract class World : IDisposable
{
    protected readonly Host.Options options = new Host.Options { data = Path.Combine(Path.GetTempPath(), "tilehop-test-" + Guid.NewGuid().ToString("N")) };

    protected void Boot()
    {
        Host.Boot(options);
        UnityEngine.Random.InitState(7);
    }

    protected static void Wait(float seconds) => Host.Wait(seconds);
    /// <summary>Runs frames until the condition holds, for work that waits on this machine's network.</summary>
    protected static void WaitFor(Func<bool> condition, float seconds = 20)
    {
        for (int i = 0; i < seconds * 60 && !condition(); i++) Wait(1 / 60f);
    }

    protected static void Press(string spec, params string[] args) => Host.Press(spec, args);
    protected static T Find<T>(int n = 0) where T : Component => (T)Host.Find(typeof(T).Name, n);
    protected static string Screen() => Host.Screen();

    /// <summary>What the stand-ins print while the action runs.</summary>
    protected static string Printed(Action action)
    {
        var output = new StringWriter();
        var was = Console.Out;
        Console.SetOut(output);
        try { action(); } finally { Console.SetOut(was); }
        return output.ToString();
    }

    /// <summary>The song list's row of that song, as press names it.</summary>
    protected static string Row(string song) =>
        "SongItem#" + Engine.FindAll<SongItem>().ToList().FindIndex(r => r.songID == song);

    /// <summary>Plays the current song from Home and taps to start the run.</summary>
    protected void StartRun()
    {
        Press("HomeManager.Play");
        Wait(2);
        Assert.Equal("Theme" + CoreData.GetSelectedTheme(), Engine.sceneName);
        Host.Touch(540);
        Wait(0.1f);
    }

    /// <summary>Steers under each coming tile, the way a player watching the screen would: the
    /// finger, held since the run started, is dragged to put the ball over the next tile.</summary>
    protected static void Steer(float seconds, float offset = 0)
    {
        for (int i = 0; i < seconds * 60 && GameController.controller.game; i++)
        {
            var next = Engine.FindAll<BoxCollider>().Where(c => c.CompareTag("Block") && c.transform.position.z > Ball.b.transform.position.z - 0.3f)
                .OrderBy(c => c.transform.position.z).FirstOrDefault();
            if (next != null) Host.Drag(540 + (next.transform.position.x + offset) * UnityEngine.Screen.width / RemoteVariables.FingerSpeed);
            Wait(1 / 60f);
        }
    }

    /// <summary>Drags the ball far off the tiles and waits for the fall to end the run.</summary>
    protected static void Fall()
    {
        Host.Drag(2000);
        for (int i = 0; i < 120 && GameController.controller.game; i++) Wait(1 / 60f);
        Host.Release();
        Wait(1 / 60f);
    }

    protected static float TileWidth() =>
        Engine.FindAll<BoxCollider>().Where(c => c.CompareTag("Block")).Min(c => c.transform.lossyScale.x);

    public void Dispose()
    {
        var errors = Engine.errors.ToList();
        try { Directory.Delete(options.data, true); } catch (IOException) { }
        Assert.Empty(errors);
    }
}
