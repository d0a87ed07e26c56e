using System;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;

// The stand-in engine is one static world, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh world with the game's scenes registered, as the start does.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected GameTest()
    {
        Host.Reset();
        Scenes.Register();
    }

    public void Dispose() => Host.Reset();

    /// <summary>Loads a scene as the game does and runs its first frame.</summary>
    protected static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Host.Frame();
    }

    /// <summary>The game scene with its intro dialog over, so play has begun.</summary>
    protected static Scenes.GameScene StartGame()
    {
        Load(Scenes.GameName);
        Scenes.Game.Gate.OnDialogFinished();
        return Scenes.Game;
    }

    /// <summary>Plays frames, with the guard's animation events, until the condition holds or time runs out.</summary>
    protected static bool PlayUntil(Func<bool> done, float seconds)
    {
        for (float t = 0; t < seconds && !done(); t += 1f / 60f) Scenes.Play(1f / 60f);
        return done();
    }

    protected static string Scene() => SceneManager.GetActiveScene().name;

    protected static void Press(string action) => InputSystem.actions.FindAction(action).Press();

    protected static void Click()
    {
        Mouse.current.leftButton.Press();
        Mouse.current.leftButton.Release();
        Host.Frame();
    }
}
