/*
 * Turns typed command lines into simulated keyboard, mouse, slider and button input for the scene
 * built by WizardRaceScene, and steps the engine. Execute writes device state with
 * InputState.Change. Frame then steps the engine once and releases every key tapped since the
 * previous frame, so a tap is held for exactly one step. Held input such as the movement keys and
 * the left mouse button stays until a later command changes it. Program calls Execute whenever its
 * wait has run out and calls Frame on every loop.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.UI;
using UnityStandIn;

/// <summary>
/// A running game: the scene, the frame loop, and the typed commands turned into keyboard, mouse,
/// window and UI input (plus one that connects another client).
/// </summary>
public sealed class Session
{
    public const string Help = "commands: move X Y | jump | fire | release | mouse X Y | key N | esc | click start|next|last | " +
                               "volume master|music|sfx V | resize W H | join NAME | wait SECONDS | show | quit";

    public readonly WizardRaceScene Scene;
    private readonly List<ButtonControl> tapped = new();

    public Session()
    {
        Scene = WizardRaceScene.Load();
        // The mouse starts at the screen centre, so on a 1920x1080 screen it sits at (960, 540)
        // until a "mouse" command moves it.
        InputState.Change(Mouse.current.position, new Vector2(Screen.width / 2f, Screen.height / 2f));
    }

    /// <summary>One frame; keys tapped by a command are let go after it.</summary>
    public void Frame(float deltaTime)
    {
        Engine.Step(deltaTime);
        // Keys are released only after the step, so the game sees each tapped key pressed during
        // that one frame.
        foreach (ButtonControl key in tapped) InputState.Change(key, 0f);
        tapped.Clear();
    }

    /// <summary>Game time at 60 frames a second, as fast as it runs.</summary>
    public void Run(float seconds)
    {
        // The frame count rounds up: 0.5 s gives 30 frames, 0.01 s still gives 1 frame, and zero
        // or negative seconds give none.
        for (int frames = (int)MathF.Ceiling(seconds * 60f); frames > 0; frames--) Frame(1f / 60f);
    }

    /// <summary>Carries out one command; gives the seconds to wait before the next, or null to quit.</summary>
    public float? Execute(string line, TextWriter output)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // A blank line waits 0 seconds, so the next command is taken on the next loop.
        if (words.Length == 0) return 0f;
        Keyboard keyboard = Keyboard.current;
        Mouse mouse = Mouse.current;
        try
        {
            switch (words[0])
            {
                case "move":
                    // Only the sign of each value matters. "move 1 -1" holds D and S and lets go
                    // of A and W, while "move 0 0" lets go of all four.
                    float x = Number(words[1]), y = Number(words[2]);
                    InputState.Change(keyboard.dKey, x > 0 ? 1f : 0f);
                    InputState.Change(keyboard.aKey, x < 0 ? 1f : 0f);
                    InputState.Change(keyboard.wKey, y > 0 ? 1f : 0f);
                    InputState.Change(keyboard.sKey, y < 0 ? 1f : 0f);
                    break;
                case "jump": Tap(keyboard.spaceKey); break;
                case "esc": Tap(keyboard.escapeKey); break;
                // Numbers 1 to 4 map to the digit keys. "key 0" or "key 5" raises
                // IndexOutOfRangeException and a non-number raises FormatException, and both end
                // in the help text.
                case "key": Tap(new[] { keyboard.digit1Key, keyboard.digit2Key, keyboard.digit3Key, keyboard.digit4Key }[int.Parse(words[1]) - 1]); break;
                case "fire": InputState.Change(mouse.leftButton, 1f); break;
                case "release": InputState.Change(mouse.leftButton, 0f); break;
                case "mouse": InputState.Change(mouse.position, new Vector2(Number(words[1]), Number(words[2]))); break;
                case "click": Click(words[1], output); break;
                case "volume":
                    Slider slider = words[1] switch { "master" => Scene.MasterSlider, "music" => Scene.MusicSlider, "sfx" => Scene.SfxSlider, _ => throw new FormatException() };
                    slider.value = Number(words[2]);
                    break;
                case "resize": Screen.SetResolution(int.Parse(words[1]), int.Parse(words[2]), false); break;
                case "join":
                    string payload = JsonUtility.ToJson(new UserData { userName = words[1] });
                    ulong clientId = NetworkManager.Singleton.ConnectRemoteClient(Encoding.UTF8.GetBytes(payload));
                    output.WriteLine($"{words[1]} connected as client {clientId}");
                    break;
                // The returned seconds are added to the current time by Program before the next
                // command is read.
                case "wait": return Number(words[1]);
                case "show": ScreenText.Write(Scene, output); break;
                case "quit": return null;
                default: output.WriteLine(Help); break;
            }
        }
        catch (Exception e) when (e is FormatException or IndexOutOfRangeException or OverflowException)
        {
            output.WriteLine(Help);
        }
        return 0f;
    }

    private static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    private void Tap(ButtonControl key)
    {
        InputState.Change(key, 1f);
        tapped.Add(key);
    }

    /// <summary>
    /// The "start" button is looked up on the local player's PlayerCanvas. With no local player it
    /// is null, so Shown fails and the not-on-screen message is written; an unknown name throws
    /// FormatException, which Execute catches.
    /// </summary>
    private void Click(string name, TextWriter output)
    {
        WizardPlayer local = ScreenText.LocalPlayer();
        Button button = name switch
        {
            "start" => local == null ? null : Wiring.Peek<Button>(local.GetComponent<PlayerCanvas>(), "startGameButton"),
            "next" => Scene.NextButton,
            "last" => Scene.LastButton,
            _ => throw new FormatException(),
        };
        if (!ScreenText.Shown(button))
        {
            output.WriteLine($"The {name} button is not on the screen.");
            return;
        }
        // Invoking onClick runs the button's listeners directly, including the persistent ones
        // added when the scene is built.
        button.onClick.Invoke();
    }
}
