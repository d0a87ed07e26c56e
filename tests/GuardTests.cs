/*
 * Exercises the guard and civilian AI in the game scene: the detection rings and the bar that
 * shows them, the Patrol, Suspition and Alert states with their thresholds, shooting after the aim
 * animation event, the unarmed human's panic, and bullet damage and range. Each test builds the
 * world through StartGame or Load, sets the player's transform directly, then advances time with
 * Host.Frame, Host.Run or PlayUntil. It then reads back detection values, FSM states, animator
 * flags and objects found in the scene. Some tests call SeeTargetFOV directly, once per frame or
 * in a loop, to bring detection to known values.
 */
using System.Linq;
using EnumStatesFSM;
using UnityEngine;
using Xunit;

public class GuardTests : GameTest
{
    [Fact]
    public void GuardSeesThePlayerAndItsBarFillsAndChangesColour()
    {
        Scenes.GameScene game = StartGame();
        // Waits until detection passes 40, then runs one more frame before reading, so the fill
        // and colour are compared with the detection value that frame left.
        Assert.True(PlayUntil(() => game.Guard.Look.GetDetectionRange() > 40, 5));
        Host.Frame();

        float detection = game.Guard.Look.GetDetectionRange();
        Assert.True(game.Guard.Brain.IsLookingAtPlayer());
        Assert.Equal(game.Player.transform.position, game.Guard.Brain.GetTargetPos());
        // The bar holds detection as a fraction of 100, to four decimals, and with detection above
        // 40 it shows the second entry of DetectionColors.
        Assert.Equal(detection / 100, game.Guard.DetectionFill.fillAmount, 4);
        Assert.Equal(Scenes.Human.DetectionColors[1], game.Guard.DetectionFill.color);
        Vector3 eyes = game.Guard.Brain.transform.position;
        // Three gizmo spheres centred on the guard's eyes give the ring radii 3, 6 and 10 that the
        // next test relies on.
        Assert.Equal(new[] { 3f, 6f, 10f }, Gizmos.drawn.Where(s => s.from == eyes && s.radius > 0).Select(s => s.radius));
    }

    [Fact]
    public void DetectionRingsFillAtTheirRatesUpToAHundredAndCoverOrTheConeEdgeHides()
    {
        Load(Scenes.GameName);
        AILook look = Scenes.Game.Guard.Look;
        Transform player = Scenes.Game.Player.transform;
        // Each Watch call moves the player, then runs 60 frames with one SeeTargetFOV call after
        // each, and returns how much detection rose over them.
        float Watch(Vector3 at)
        {
            player.position = at;
            float before = look.GetDetectionRange();
            for (int i = 0; i < 60; i++)
            {
                Host.Frame();
                look.SeeTargetFOV();
            }
            return look.GetDetectionRange() - before;
        }

        // At z 9 the player is in the 10 ring and gains 10; at z 11 it is outside every ring and
        // gains 0; (5.1, 0, 5) is about 7.1 away yet gains 0, past the cone's edge; (3.5, 0, 3.6)
        // is about 5.0 away, in the 6 ring, and gains 30, for a total of 40.
        Assert.Equal(10, Watch(new Vector3(0, 0, 9)), 2);
        Assert.Equal(0, Watch(new Vector3(0, 0, 11)), 2);
        Assert.Equal(0, Watch(new Vector3(5.1f, 0, 5)), 2);
        Assert.Equal(30, Watch(new Vector3(3.5f, 0, 3.6f)), 2);
        // A 4 by 4 by 0.5 box at z 1 on the obstacle layer lies between the guard and a player at
        // z 2, so nothing is gained, the guard stops looking at the player and its target stays at
        // the last point it saw.
        GameObject wall = Scenes.Make("Wall", new Vector3(0, 0, 1));
        wall.AddComponent<BoxCollider>().size = new Vector3(4, 4, 0.5f);
        wall.layer = Scenes.ObstacleLayer;
        Assert.Equal(0, Watch(new Vector3(0, 0, 2)), 2);
        Assert.False(look.IsLookingAtPlayer());
        Assert.Equal(new Vector3(3.5f, 0, 3.6f), look.GetTargetPos());
        // On layer 0 the box no longer blocks: z 2 is in the 3 ring and gains 60, taking the total
        // from 40 to exactly 100, after which another 60 frames add nothing.
        wall.layer = 0;
        Assert.Equal(60, Watch(new Vector3(0, 0, 2)), 2);
        Assert.Equal(0, Watch(new Vector3(0, 0, 2)), 2);
        Assert.Equal(100, look.GetDetectionRange());
    }

    [Fact]
    public void GuardPatrolsThenGrowsSuspiciousThenAlerts()
    {
        Scenes.GameScene game = StartGame();
        Transform guard = game.Guard.Brain.transform;
        // With the player 40 away, the guard spends 6 seconds in Patrol and ends between z 1 and z
        // 5.
        game.Player.transform.position = new Vector3(0, 0, 40);
        Host.Run(6);
        Assert.Equal(HumanStates.Patrol, game.Guard.Brain.CurrentState);
        Assert.InRange(guard.position.z, 1, 5);

        // With the player 5 units short of the guard along z, the guard leaves Patrol for
        // Suspition with detection just past 25, then reaches Alert with the bar full.
        game.Player.transform.position = new Vector3(0, 0, guard.position.z - 5);
        Assert.True(PlayUntil(() => game.Guard.Brain.CurrentState != HumanStates.Patrol, 6));
        Assert.Equal(HumanStates.Suspition, game.Guard.Brain.CurrentState);
        Assert.InRange(game.Guard.Look.GetDetectionRange(), 25, 26);
        Assert.True(PlayUntil(() => game.Guard.Brain.CurrentState != HumanStates.Suspition, 6));
        Assert.Equal(HumanStates.Alert, game.Guard.Brain.CurrentState);
        Assert.Equal(100, game.Guard.Look.GetDetectionRange());
    }

    [Fact]
    public void SuspicionEndsOnlyAtItsThresholds()
    {
        Scenes.GameScene game = StartGame();
        HumanFSM guard = game.Guard.Brain;
        Assert.True(PlayUntil(() => guard.CurrentState == HumanStates.Suspition, 5));

        // Full bar while unseen: no alert.
        game.Player.transform.position = guard.transform.position + guard.transform.forward * 2;
        while (game.Guard.Look.GetDetectionRange() < 100) game.Guard.Look.SeeTargetFOV();
        // Over 3 seconds at 40 away, detection holds at 100 rather than starting to drain.
        game.Player.transform.position = new Vector3(0, 0, 40);
        Host.Run(3);
        Assert.Equal(HumanStates.Suspition, guard.CurrentState);
        Assert.Equal(100, guard.GetDetectionRange());

        // Draining while unseen: back to Patrol at 20, not before.
        Assert.True(PlayUntil(() => guard.GetDetectionRange() <= 21, 15));
        Assert.Equal(HumanStates.Suspition, guard.CurrentState);
        // The drain from 21 crosses 20 within a second, and Patrol comes only with detection
        // between 19.5 and 20.
        Assert.True(PlayUntil(() => guard.CurrentState == HumanStates.Patrol, 1));
        Assert.InRange(guard.GetDetectionRange(), 19.5f, 20);
    }

    [Fact]
    public void ArmedGuardShootsOnlyAfterItsAimEventAndTurnsToThePlayer()
    {
        Scenes.GameScene game = StartGame();
        HumanFSM guard = game.Guard.Brain;
        Assert.True(PlayUntil(() => guard.CurrentState == HumanStates.Alert, 10));
        // One second into Alert the animator's TargetSight flag is set, but no bullet exists until
        // the animation event fires.
        Host.Run(1);
        Assert.True(game.Guard.Animator.GetBool("TargetSight"));
        Assert.Null(Object.FindAnyObjectByType<Bullet>());

        // Firing the pending animation events makes the gun spawn a bullet and play its audio
        // source once.
        game.AnimationEvents();
        Host.Frame();
        Assert.NotNull(Object.FindAnyObjectByType<Bullet>());
        Assert.Single(game.Guard.Gun.GetComponent<AudioSource>().played);

        // Off the line of fire but in sight, it stops and turns to the player.
        game.Player.transform.position = guard.transform.position + new Vector3(3, 0, 3);
        Host.Frame();
        Assert.False(game.Guard.Animator.GetBool("TargetSight"));
        Assert.True(PlayUntil(() => game.Guard.Animator.GetBool("TargetSight"), 2));
        Assert.True(guard.ai.isStopped);

        // Out of sight, it chases.
        Vector3 from = guard.transform.position;
        // A -8 by -8 offset puts the player out of sight, so within a second the agent moves again
        // and the guard ends nearer the player than where it started.
        game.Player.transform.position = from + new Vector3(-8, 0, -8);
        Host.Run(1);
        Assert.False(guard.ai.isStopped);
        Assert.True(Vector3.Distance(guard.transform.position, game.Player.transform.position) < Vector3.Distance(from, game.Player.transform.position));
    }

    [Fact]
    public void UnarmedHumanPanicsAndSendsTheOthersToAlert()
    {
        Scenes.GameScene game = StartGame();
        // At (3, 0, 18) the civilian reaches Alert with its panic flag set, and the guard is in
        // Alert too, although it is not looking at the player.
        game.Player.transform.position = new Vector3(3, 0, 18);

        Assert.True(PlayUntil(() => game.Civilian.Brain.CurrentState == HumanStates.Alert, 10));
        Assert.True(game.Civilian.Animator.GetBool("SetPanicState"));
        Assert.Equal(HumanStates.Alert, game.Guard.Brain.CurrentState);
        Assert.False(game.Guard.Look.IsLookingAtPlayer());
    }

    [Fact]
    public void BulletsHurtUntilTheyKill()
    {
        Load(Scenes.GameName);
        Scenes.GameScene game = Scenes.Game;
        // The civilian at z 4 takes the guard's shots: the first leaves its body and puts it in
        // Alert; the second destroys the body, sets Death, disables its collider, stops its agent
        // and leaves no bullet behind.
        game.Civilian.Brain.transform.position = new Vector3(0, 0, 4);
        game.Guard.Gun.ShootAi();
        Host.Run(0.5f);
        Assert.NotNull(game.Civilian.Body);
        Assert.Equal(HumanStates.Alert, game.Civilian.Brain.CurrentState);

        game.Guard.Gun.ShootAi();
        Host.Run(0.5f);
        // Uses == rather than Assert.Null, since a destroyed body equals null only through the
        // Object operator.
        Assert.True(game.Civilian.Body == null);
        Assert.True(game.Civilian.Animator.GetBool("Death"));
        Assert.False(game.Civilian.Brain.GetComponent<Collider>().enabled);
        Assert.True(game.Civilian.Brain.ai.isStopped);
        Assert.Null(Object.FindAnyObjectByType<Bullet>());
    }

    [Fact]
    public void BulletEndsAtItsMaxDistance()
    {
        Load(Scenes.GameName);
        // Facing -z, the bullet is still in flight after 2.9 seconds and gone by 3.1, which
        // brackets where its maximum distance ends it.
        Scenes.Game.Guard.Brain.transform.rotation = Quaternion.LookRotation(-Vector3.forward);
        Scenes.Game.Guard.Gun.ShootAi();
        Host.Run(2.9f);
        Assert.NotNull(Object.FindAnyObjectByType<Bullet>());
        Host.Run(0.2f);
        Assert.Null(Object.FindAnyObjectByType<Bullet>());
    }
}
