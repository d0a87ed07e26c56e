/*
 * Checks the FMOD music the game drives: which events play in each scene, the menu fade-in, the
 * Estados mood parameter of the Gameplay event, and that one FMODManager survives scene loads. The
 * helpers read RuntimeManager.Instances, in the order the events were created. Playing joins the
 * short names of those now playing, and Last picks the newest instance with a given name, so after
 * several loads the current copy is read.
 */
using System.Linq;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using Xunit;

public class MusicTests : GameTest
{
    /// <summary>
    /// Keeps the text after the last slash of the event path, so a path ending in /Menu gives Menu.
    /// </summary>
    private static string Name(EventInstance i) => i.Path.Substring(i.Path.LastIndexOf('/') + 1);

    private static string Playing() => string.Join(" ", RuntimeManager.Instances
        .Where(i => i.getPlaybackState(out PLAYBACK_STATE s) == FMOD.RESULT.OK && s == PLAYBACK_STATE.PLAYING).Select(Name));

    /// <summary>
    /// Enumerable.Last throws when no instance has that name, which fails the test.
    /// </summary>
    private static EventInstance Last(string name) => RuntimeManager.Instances.Last(i => Name(i) == name);

    private static float Volume(string name)
    {
        Last(name).getVolume(out float volume);
        return volume;
    }

    /// <summary>
    /// Reads Estados from the newest Gameplay instance; the tests expect 0 at start, 1 when tense,
    /// 2 in possession and 3 in chaos.
    /// </summary>
    private static float Mood()
    {
        Last("Gameplay").getParameterByName("Estados", out float mood);
        return mood;
    }

    [Fact] // Job 10: the bootstrapped manager survives loads and plays each scene's music.
    public void MusicFollowsTheScene()
    {
        Load(Scenes.MenuName);
        FMODManager manager = FMODManager.Instance;
        Assert.Equal("Menu", Playing());
        // The menu music starts near silent and reaches full volume within 1.6 seconds.
        Assert.True(Volume("Menu") < 0.1f);
        Host.Run(1.6f);
        Assert.Equal(1f, Volume("Menu"));
        Load(Scenes.GameName);
        Assert.Same(manager, FMODManager.Instance);
        // The game scene plays two events at once, Gameplay then Ambiente, with the mood at 0.
        Assert.Equal("Gameplay Ambiente", Playing());
        Assert.Equal(0f, Mood());
        Load(Scenes.FinalName);
        Assert.Equal("Final", Playing());
    }

    [Fact] // Job 11: suspicion, possession, chaos and the last death set the gameplay mood.
    public void MoodFollowsPlay()
    {
        Scenes.GameScene g = StartGame();
        // Waits up to 10 seconds for play to first raise the mood, which must then be 1.
        PlayUntil(() => Mood() != 0f, 10);
        Assert.Equal(1f, Mood());
        // Standing on the guard's body for 0.1 seconds, then pressing Possess and playing a
        // second, raises the mood to 2.
        g.Player.transform.position = g.Guard.Body.transform.position;
        Scenes.Play(0.1f);
        Press("Possess");
        Scenes.Play(1f);
        Assert.Equal(2f, Mood());
        // The player is turned flat toward the civilian so that Attack hits it: chaos gives 3, and
        // the second shot leaves only Ambiente playing.
        Vector3 aim = g.Civilian.Body.transform.position - g.Player.transform.position;
        g.Player.transform.rotation = Quaternion.LookRotation(new Vector3(aim.x, 0, aim.z));
        Press("Attack");
        Scenes.Play(1f);
        Assert.Equal(3f, Mood());
        Press("Attack");
        Scenes.Play(1f);
        Assert.Equal("Ambiente", Playing());
    }

    [Fact] // One manager however many bootstraps or managers; final music wins when it is also the menu scene.
    public void OneManagerAndFinalWinsOverMenu()
    {
        Load(Scenes.MenuName);
        Load(Scenes.GameName);
        // After the menu and then the game, exactly three instances exist, so the game load added
        // Gameplay and Ambiente and made no second Menu.
        Assert.Equal(new[] { "Menu", "Gameplay", "Ambiente" }, RuntimeManager.Instances.Select(Name));
        FMODManager manager = FMODManager.Instance;
        // The copied manager is destroyed on the next load, which is why it then compares equal to
        // null, while Instance stays the first manager.
        GameObject copy = Object.Instantiate(manager.gameObject);
        Load(Scenes.MenuName);
        Assert.True(copy == null);
        Assert.Same(manager, FMODManager.Instance);
        Assert.Equal("Menu", Playing());
        // Host.Set writes the private finalSceneName field, so the menu also counts as the final
        // scene and loading it plays Final rather than Menu.
        Host.Set(manager, "finalSceneName", Scenes.MenuName);
        Load(Scenes.GameName);
        Load(Scenes.MenuName);
        Assert.Equal("Final", Playing());
    }

    [Fact] // The mood moves only along its allowed transitions; possession fades out unless chaos came.
    public void MoodTransitionsAreGuarded()
    {
        Load(Scenes.GameName);
        WorldStateAI w = Scenes.Game.World;
        // Before any tension, AmbientMusicAfterTense leaves both events playing.
        w.AmbientMusicAfterTense();
        Assert.Equal("Gameplay Ambiente", Playing());
        w.TenseMusic();
        Assert.Equal(1f, Mood());
        // While in possession at 2, TenseMusic and AmbientMusicAfterTense leave the mood at 2.
        w.SetPossesionMusic();
        w.TenseMusic();
        w.AmbientMusicAfterTense();
        Assert.Equal(2f, Mood());
        // Ending possession without chaos leaves only Ambiente playing after 3.1 seconds.
        w.SetPossesionMusicOff();
        Host.Run(3.1f);
        Assert.Equal("Ambiente", Playing());
        w.SetPossesionMusic();
        w.SetPossesionMusicOff();
        // With chaos set after possession ends, later calls leave the mood at 3 and Gameplay still
        // plays after 3.1 seconds.
        w.SetInChaos(Scenes.Game.Guard.Brain);
        Host.Run(3.1f);
        w.SetPossesionMusic();
        w.TenseMusic();
        w.AmbientMusicAfterTense();
        Assert.Equal(3f, Mood());
        Assert.Equal("Gameplay Ambiente", Playing());
    }
}
