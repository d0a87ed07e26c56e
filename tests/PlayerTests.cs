/*
 * Checks the player's possession of the guard, the life and ammo HUD texts, the player's death
 * with the level restart, and the key and door. Each test sets the player's transform, presses
 * input actions by name and advances frames. Possession completes only after game.AnimationEvents
 * fires the guard's pending animation event. Results are read from the PlayerBase state, the
 * guard's parent transform, animator bools, the HUD texts and the active scene.
 */
using EnumStatesFSM;
using UnityEngine;
using Xunit;

public class PlayerTests : GameTest
{
    /// <summary>The game with the player standing by the guard, who is still at its post.</summary>
    private static Scenes.GameScene ByTheGuard()
    {
        Scenes.GameScene game = StartGame();
        // One frame runs with the player at (0, 0, 1), beside the guard, before any action is
        // pressed.
        game.Player.transform.position = new Vector3(0, 0, 1);
        Host.Frame();
        return game;
    }

    [Fact]
    public void PlayerPossessesTheGuardAfterItsAnimationAndReleasingKillsIt()
    {
        Scenes.GameScene game = ByTheGuard();
        // Possess parents the guard under the player, stops its agent and starts the possess
        // animation, but PlayerBase stays Normal until the animation event.
        Press("Possess");
        Host.Frame();
        Assert.True(game.Guard.Brain.ai.isStopped);
        Assert.True(game.Guard.Animator.GetBool("IsInPossessAni"));
        Assert.Equal(game.Player.transform, game.Guard.Brain.transform.parent);
        Assert.Equal(PlayerState.Normal, game.PlayerBase.State);

        // The event completes possession and shows the life HUD reading 3.
        game.AnimationEvents();
        Host.Frame();
        Assert.Equal(PlayerState.Possesed, game.PlayerBase.State);
        Assert.Equal("3", game.LifeText.text);
        Assert.True(game.LifeText.enabled);

        // A second Possess releases: the guard is unparented, its body destroyed and Death set,
        // and the ammo HUD is hidden.
        Press("Possess");
        Host.Frame();
        Assert.Equal(PlayerState.Normal, game.PlayerBase.State);
        Assert.Null(game.Guard.Brain.transform.parent);
        Assert.True(game.Guard.Body == null);
        Assert.True(game.Guard.Animator.GetBool("Death"));
        Assert.False(game.AmmoText.enabled);
    }

    [Fact]
    public void ReleaseWorksWhenTheTriggerLeftOrTheTargetHasNoBaseHuman()
    {
        // A short player box stops touching the guard once it rides its head.
        Scenes.GameScene game = ByTheGuard();
        game.Player.GetComponent<BoxCollider>().size = new Vector3(2, 2, 2);
        Host.Frame();
        Press("Possess");
        Host.Frame();
        // The release press needs no frame before it and still unparents and kills the guard,
        // although the overlap has ended.
        Press("Possess");
        Assert.Null(game.Guard.Brain.transform.parent);
        Assert.True(game.Guard.Animator.GetBool("Death"));

        game = ByTheGuard();
        // With the guard's body destroyed, possession still parents it, and the release, pressed
        // without a frame between, unparents it.
        Object.Destroy(game.Guard.Body);
        Host.Frame();
        Press("Possess");
        Host.Frame();
        Assert.Equal(game.Player.transform, game.Guard.Brain.transform.parent);
        Press("Possess");
        Assert.Null(game.Guard.Brain.transform.parent);
    }

    [Fact]
    public void PossessionIsRefusedWithoutParentableId()
    {
        Scenes.GameScene game = ByTheGuard();
        // Without ParentableId both presses do nothing: no parent, the agent keeps moving, the
        // body lives and the guard stays in Patrol.
        Object.Destroy(game.Guard.Brain.GetComponent<ParentableId>());
        Host.Frame();
        Press("Possess");
        Press("Possess");
        Host.Frame();
        Assert.Null(game.Guard.Brain.transform.parent);
        Assert.False(game.Guard.Brain.ai.isStopped);
        Assert.NotNull(game.Guard.Body);
        Assert.Equal(HumanStates.Patrol, game.Guard.Brain.CurrentState);
    }

    [Fact]
    public void PossessedGuardsGunFiresAFullMagazineWithTheAmmoHud()
    {
        Scenes.GameScene game = ByTheGuard();
        // Attack before possession spawns no bullet; the three ShootAi calls fire as the AI, and
        // after possession the magazine still reads 30/30.
        Press("Attack");
        Host.Frame();
        Assert.Null(Object.FindAnyObjectByType<Bullet>());
        for (int i = 0; i < 3; i++) game.Guard.Gun.ShootAi();

        Press("Possess");
        Host.Frame();
        game.AnimationEvents();
        Host.Frame();
        Assert.True(game.AmmoText.enabled);
        Assert.Equal("30/30", game.AmmoText.text);
        Press("Attack");
        Assert.Equal("29/30", game.AmmoText.text);
        // The first press fired one shot (29/30), and 30 more presses fire the other 29 and leave
        // 0/30, the last finding the magazine empty. Sounds: 3 AI shots plus that first press make
        // 4, plus 29.
        for (int i = 0; i < 30; i++) Press("Attack");
        Assert.Equal("0/30", game.AmmoText.text);
        Assert.Equal(4 + 29, game.Guard.Gun.GetComponent<AudioSource>().played.Count);
    }

    [Fact]
    public void GuardShotsLowerTheLifeHudUntilThePlayerDiesAndTheLevelRestarts()
    {
        Scenes.GameScene game = StartGame();
        // Where StartGame leaves the player, the life HUD appears reading 2, is hidden while
        // reading 1, and the next frame replaces Scenes.Game with a fresh scene of the same name.
        Assert.True(PlayUntil(() => game.LifeText.enabled, 15));
        Assert.Equal("2", game.LifeText.text);

        Assert.True(PlayUntil(() => !game.LifeText.enabled, 5));
        Assert.Equal("1", game.LifeText.text);
        Host.Frame();
        Assert.NotSame(game, Scenes.Game);
        Assert.Equal(Scenes.GameName, Scene());
    }

    [Fact]
    public void DoorOpensOnlyWithTheKey()
    {
        Load(Scenes.GameName);
        Scenes.GameScene game = Scenes.Game;
        // WalkTo flattens the target to height 0 and plays 0.1 seconds there.
        void WalkTo(Vector3 to)
        {
            game.Player.transform.position = new Vector3(to.x, 0, to.z);
            Host.Run(0.1f);
        }

        // At the door without the key the scene stays; the key is taken and destroyed; back at the
        // door the Final scene loads.
        WalkTo(game.Door.transform.position);
        Assert.Same(game, Scenes.Game);
        WalkTo(game.Key.transform.position);
        Assert.True(game.PlayerBase.HasKey);
        Assert.True(game.Key == null);
        WalkTo(game.Door.transform.position);
        Assert.Equal(Scenes.FinalName, Scene());
    }
}
