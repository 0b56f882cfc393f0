using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The example's game in this process: same scene, same typed commands, game time.</summary>
public sealed class Game : IDisposable
{
    private static readonly TextWriter console = Console.Out;
    public readonly StringWriter Output = new();
    public readonly Session Session;

    public Game(bool dedicatedServer = false, string prefs = null)
    {
        Engine.Reset();
        Engine.CommandLine = dedicatedServer ? new[] { "-nographics" } : Array.Empty<string>();
        Engine.PlayerPrefsPath = prefs ?? Path.Combine(Path.GetTempPath(), $"wizard-race-{Guid.NewGuid()}.json");
        UnityEngine.Random.InitState(7);
        Console.SetOut(Output);
        Session = new Session();
        Run(0.1f);
    }

    public WizardRaceScene Scene => Session.Scene;
    public WizardPlayer Local => ScreenText.LocalPlayer();
    public WizardPlayer Player(ulong clientId) => All<WizardPlayer>().Single(p => p.OwnerClientId == clientId);
    public static T[] All<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsByType<T>(FindObjectsSortMode.None);
    public static T Field<T>(object target, string name) => Wiring.Peek<T>(target, name);

    public void Run(float seconds) => Session.Run(seconds);

    /// <summary>Frames until <paramref name="done"/>, at real time (for code that waits on Task.Delay).</summary>
    public void RunUntil(Func<bool> done, float realSeconds)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (!done() && clock.Elapsed.TotalSeconds < realSeconds)
        {
            Session.Frame(1f / 60f);
            System.Threading.Thread.Sleep(5);
        }
    }

    /// <summary>Reloads with the mouse gesture once the cooldown is over.</summary>
    public void Reload()
    {
        Run(1.6f);
        Do("mouse 960 800", "mouse 960 500", "mouse 960 800");
    }

    /// <summary>Each command, then a frame.</summary>
    public void Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            Session.Execute(command, Output);
            Session.Frame(1f / 60f);
        }
    }

    public string Show()
    {
        var screen = new StringWriter();
        ScreenText.Write(Scene, screen);
        return screen.ToString();
    }

    /// <summary>Puts a player somewhere, as its own movement or a remote client's update would.</summary>
    public void Put(WizardPlayer player, Vector3 position)
    {
        player.transform.position = position;
        player.GetComponent<Rigidbody>().velocity = Vector3.zero;
        Run(0.1f);
    }

    public int Count(string line) => Output.ToString().Split('\n').Count(l => l.Contains(line));

    public void Dispose()
    {
        Engine.Reset();
        Console.SetOut(console);
    }
}
