/*
 * Runs the game through one scripted session. Main loads the menu, then presses UI buttons, input
 * actions and the mouse as a player would, and moves the player's transform by hand. Run advances
 * time between these steps. After every frame, Report reads scene, music, UI, AI and player values
 * from the objects Scenes built and passes each to Show under a name. Show keeps the last printed
 * value per name, so only changes appear. Values Report cannot name, such as a half-finished fade,
 * come back null and are skipped.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: one run through the game, the host pressing the actions and the mouse as a player
/// would. Each line printed is something that changed, read from the game's own objects.
/// </summary>
public static class Program
{
    /// <summary>
    /// These names follow the order of Scenes.Human.DetectionColors, so the index found for the
    /// bar's fill color picks its name.
    /// </summary>
    private static readonly string[] _BarColors = { "green", "yellow", "orange", "red" };
    /// <summary>
    /// Holds the last value printed under each name for the whole run, across scene loads.
    /// </summary>
    private static readonly Dictionary<string, string> _Shown = new Dictionary<string, string>();

    public static void Main()
    {
        Scenes.Register();
        SceneManager.LoadScene(Scenes.MenuName);
        Run(1f);

        Scenes.MenuScene menu = Scenes.Menu;
        Say("opens the options and moves the music slider to half");
        menu.Options.Show();
        menu.MusicSlider.value = 0.5f;
        Run(0.2f);
        Say("presses Play");
        menu.Controller.Play();
        Run(2f);

        // Read once, two seconds after Play, so the game scene must already be built; a null here
        // fails at the first use of game below.
        Scenes.GameScene game = Scenes.Game;
        Run(1.2f);
        Say("holds the mouse down to skip the video");
        Mouse.current.leftButton.Press();
        Run(2.2f);
        Mouse.current.leftButton.Release();
        // Each press and release happens between frames, and half a second of frames follows each
        // click.
        for (int i = 0; i < 4; i++)
        {
            Say("clicks");
            Mouse.current.leftButton.Press();
            Mouse.current.leftButton.Release();
            Run(0.5f);
        }
        Press("Pause");
        Press("Pause");

        Say("waits in front of the guard");
        // The loop stops once the life HUD is enabled, checked before each frame, or after 20
        // seconds if it never is.
        Run(20f, () => game.LifeText.enabled);
        Say("walks up to the guard");
        // The player jumps rather than walks, from z 10 to z 7, and a tenth of a second of frames
        // follows before Possess.
        game.Player.transform.position = new Vector3(0, 0, 7);
        Run(0.1f);
        Press("Possess");
        Press("Attack");
        Say("turns to the civilian");
        // From (0, 0, 7), the civilian at (3, 0, 14) lies along (3, 0, 7), so this turns the
        // player straight toward it.
        game.Player.transform.rotation = Quaternion.LookRotation(new Vector3(3, 0, 7));
        Press("Attack");
        Press("Attack");
        // Door, key, door: the first visit finds HasKey false, the key then sets it, and the
        // second visit reaches the door holding it.
        MoveTo(game, game.Door);
        MoveTo(game, game.Key);
        MoveTo(game, game.Door);
        Run(0.5f);
    }

    private static void Run(float seconds, Func<bool> until = null)
    {
        // A null until never ends the loop early. One second at steps of 1/60 gives about 60
        // frames, each one asked of Scenes.Play with Report run after it.
        for (float t = 0; t < seconds && !(until?.Invoke() ?? false); t += 1f / 60f)
        {
            Scenes.Play(1f / 60f, Report);
        }
    }

    private static void Press(string action)
    {
        Say("presses " + action);
        InputSystem.actions.FindAction(action).Press();
        Run(1f);
    }

    private static void MoveTo(Scenes.GameScene game, GameObject target)
    {
        Say("walks to the " + target.name.ToLowerInvariant());
        Vector3 to = target.transform.position;
        // The player takes the target's x and z but keeps its own height, so the key at (5, 2, 7)
        // puts a player at y 0 at (5, 0, 7).
        game.Player.transform.position = new Vector3(to.x, game.Player.transform.position.y, to.z);
        Run(0.5f);
    }

    private static void Say(string action) => Console.WriteLine("> player " + action);

    private static void Report()
    {
        Show("scene", SceneManager.GetActiveScene().name);
        Show("music", string.Join(", ", RuntimeManager.Instances.Where(Playing).Select(Music)));
        if (Scenes.Menu is Scenes.MenuScene menu)
        {
            Show("menu fade", Fade(menu.Fade));
            Show("options", menu.Options.IsHidden() ? "hidden" : "shown");
            Show("music volume", menu.MusicLabel.text);
        }
        if (Scenes.Game is Scenes.GameScene game)
        {
            Show("intro fade", Fade(game.IntroFade));
            Show("video", game.Video.isPlaying ? "playing" : "stopped");
            string line = game.DialogText.text;
            // A closed panel prints closed. Open text that equals no whole line of the sequence
            // gives null and prints nothing, so only complete lines appear.
            Show("dialog", !game.Dialog.gameObject.activeInHierarchy ? "closed" : game.Sequence.Lines.Any(l => l.Text == line) ? line : null);
            Show("time scale", Time.timeScale.ToString(CultureInfo.InvariantCulture));
            Show("guard", game.Guard.Brain.CurrentState.ToString());
            // The range is truncated to a multiple of 25 so small changes stay quiet: 63.2 / 25 =
            // 2.528, cast to 2, times 25 gives 50.
            Show("detection", ((int)(game.Guard.Look.GetDetectionRange() / 25) * 25).ToString());
            // A color that is none of the four gives -1, which prints nothing.
            int color = Array.FindIndex(Scenes.Human.DetectionColors, c => c == game.Guard.DetectionFill.color);
            Show("detection bar", color < 0 ? null : _BarColors[color]);
            Show("civilian", game.Civilian.Body == null ? "dead" : game.Civilian.Brain.CurrentState.ToString());
            Show("player", game.PlayerBase.State + (game.PlayerBase.HasKey ? " with the key" : ""));
            Show("ammo HUD", game.AmmoText.enabled ? game.AmmoText.text : "hidden");
            Show("life HUD", game.LifeText.enabled ? game.LifeText.text : "hidden");
        }
    }

    private static bool Playing(EventInstance instance) =>
        instance.getPlaybackState(out PLAYBACK_STATE state) == FMOD.RESULT.OK && state == PLAYBACK_STATE.PLAYING;

    // The event's name, and the mood parameter where the event has one.
    private static string Music(EventInstance instance)
    {
        // Keeps the text after the last slash: event:/Music/Gameplay gives Gameplay.
        string name = instance.Path.Substring(instance.Path.LastIndexOf('/') + 1);
        return instance.getParameterByName("Estados", out float mood) == FMOD.RESULT.OK ? name + " (Estados " + mood + ")" : name;
    }

    /// <summary>
    /// Only the two ends are named; an alpha between 0 and 1 gives null, so a running fade prints
    /// nothing until it finishes.
    /// </summary>
    private static string Fade(CanvasGroup group) => group.alpha <= 0f ? "clear" : group.alpha >= 1f ? "opaque" : null;

    /// <summary>Prints a value when it differs from the one last printed under its name.</summary>
    private static void Show(string name, string value)
    {
        // A null value is neither printed nor stored, so the comparison keeps using the last value
        // actually printed.
        if (value == null || (_Shown.TryGetValue(name, out string shown) && shown == value)) return;
        _Shown[name] = value;
        Console.WriteLine(name + ": " + value);
    }
}
