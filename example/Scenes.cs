/*
 * Rebuilds by hand the objects that each scene of the game holds and registers them with Host
 * under the scene names. Register loads the input actions first, builds one FMOD manager object
 * shared by all scenes, and registers one builder per scene. The menu and game builders wire their
 * components through Add, which sets serialized fields by name. Each builder publishes its scene
 * in Menu or Game and clears the other, and the final scene clears both, so at most one is
 * non-null. Play is the frame loop Program drives: Host advances a frame, the guard's animation
 * events fire in place of its clips, then the caller's callback runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Audio;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// The host's part that Unity plays: it loads the input actions, registers the scenes by the names
/// the game uses and builds in each what its scene file would hold, with the inspector values set.
/// </summary>
public static class Scenes
{
    public const string MenuName = "Scene_Menu", GameName = "Game", FinalName = "Scene_Final";
    /// <summary>
    /// Becomes the mask 1 &lt;&lt; 6 = 64 that each AILook is given for obstacles.
    /// </summary>
    public const int ObstacleLayer = 6;

    /// <summary>
    /// Program checks these two properties to tell which scene is loaded.
    /// </summary>
    public static MenuScene Menu { get; private set; }
    public static GameScene Game { get; private set; }

    /// <summary>
    /// Built once in Register and handed to every scene's FMODBootstrap, so all scenes share the
    /// same four music events.
    /// </summary>
    private static GameObject _FmodManagerPrefab;

    public static void Register()
    {
        // The actions asset is read from beside the executable. It must be set before any scene is
        // built, since GameScene and PlayerBase.Awake look actions up in it.
        string actions = Path.Combine(AppContext.BaseDirectory, "InputSystem_Actions.inputactions");
        InputSystem.actions = InputActionAsset.FromJson(File.ReadAllText(actions));
        Host.Build(() =>
        {
            _FmodManagerPrefab = Host.Prefab(new GameObject("FMODManager"));
            // The paths become event:/Music/Menu, event:/Music/Gameplay and so on, which Program's
            // Music trims to their last segment.
            Add<FMODManager>(_FmodManagerPrefab,
                ("menuEvent", Event("Menu")), ("gameplayEvent", Event("Gameplay")),
                ("finEvent", Event("Final")), ("ambienteEvent", Event("Ambiente")));
        });
        Host.RegisterScene(MenuName, () => { Game = null; Menu = new MenuScene(); });
        Host.RegisterScene(GameName, () => { Menu = null; Game = new GameScene(); });
        // The final scene holds only a camera and the FMOD bootstrap.
        Host.RegisterScene(FinalName, () => { Menu = null; Game = null; MainCamera(); Bootstrap(); });
    }

    /// <summary>Runs frames; the animator's events fire as their clips would.</summary>
    public static void Play(float seconds, Action afterFrame = null)
    {
        // Half a frame of slack keeps float error from adding a frame. For Play(1), t reaches
        // about 60/60, which is not below 0.992, so 60 frames run; Play(1/60) still runs one.
        for (float t = 0; t < seconds - 0.008f; t += 1f / 60f)
        {
            Host.Frame();
            // Runs only in the game scene, after Host.Frame, so animator values set during this
            // frame are seen.
            Game?.AnimationEvents();
            afterFrame?.Invoke();
        }
    }

    private static EventReference Event(string name) => new EventReference { Path = "event:/Music/" + name };

    public static GameObject Make(string name, Vector3 position = default, Transform parent = null)
    {
        var go = new GameObject(name);
        // Passing false keeps the local values, and the position is set after parenting, so it is
        // relative to the parent: the muzzle at (0, 1, 1.2) sits in front of its gun.
        go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        return go;
    }

    /// <summary>Adds a component with its inspector values.</summary>
    public static T Add<T>(GameObject go, params (string Field, object Value)[] fields) where T : Component
    {
        T component = go.AddComponent<T>();
        // Each pair names a serialized field of T and is set in the order given, so the names must
        // match the component's fields exactly.
        foreach ((string field, object value) in fields) Host.Set(component, field, value);
        return component;
    }

    /// <summary>
    /// Gives a bare named object with default values, used for the clips, mixer and texture that
    /// carry no data here.
    /// </summary>
    public static T Asset<T>(string name) where T : UnityEngine.Object, new() => new T { name = name };

    private static void MainCamera() => Make("Main Camera", new Vector3(0, 10, -10)).AddComponent<Camera>();

    private static void Bootstrap() => Add<FMODBootstrap>(Make("FMODBootstrap"), ("fmodManagerPrefab", _FmodManagerPrefab));

    private static CanvasGroup Group(string name, float alpha, Transform parent = null)
    {
        CanvasGroup group = Make(name, default, parent).AddComponent<CanvasGroup>();
        // The menu fade and intro fade start at 1 (opaque); the pause panel starts at 0 (clear).
        group.alpha = alpha;
        return group;
    }

    public sealed class MenuScene
    {
        public readonly MainMenuController Controller;
        public readonly CanvasGroup Fade;
        public readonly OptionsPanelController Options;
        public readonly Slider SfxSlider, MusicSlider;
        public readonly TextMeshProUGUI SfxLabel, MusicLabel;
        public readonly AudioMixer Mixer = Asset<AudioMixer>("Mixer");

        public MenuScene()
        {
            MainCamera();
            Bootstrap();
            // The config is created with default values and no fields set.
            var config = ScriptableObject.CreateInstance<MainMenuConfig>();
            Fade = Group("Fade", 1f);
            Controller = Add<MainMenuController>(Make("Menu"), ("config", config), ("fadeGroup", Fade),
                ("sfxSource", Make("MenuAudio").AddComponent<AudioSource>()),
                ("playClip", Asset<AudioClip>("Play")), ("quitClip", Asset<AudioClip>("Quit")));
            GameObject panel = Make("OptionsPanel");
            // The sliders and labels are children of the panel, and its controller receives them
            // as fields; Program sets MusicSlider and reads MusicLabel.
            SfxSlider = Make("SfxSlider", default, panel.transform).AddComponent<Slider>();
            MusicSlider = Make("MusicSlider", default, panel.transform).AddComponent<Slider>();
            SfxLabel = Make("SfxLabel", default, panel.transform).AddComponent<TextMeshProUGUI>();
            MusicLabel = Make("MusicLabel", default, panel.transform).AddComponent<TextMeshProUGUI>();
            Options = Add<OptionsPanelController>(panel, ("panelGroup", panel.AddComponent<CanvasGroup>()),
                ("sfxSource", panel.AddComponent<AudioSource>()), ("openClip", Asset<AudioClip>("Open")),
                ("closeClip", Asset<AudioClip>("Close")), ("unityMixer", Mixer),
                ("sfxVolumeSlider", SfxSlider), ("musicVolumeSlider", MusicSlider),
                ("sfxValueLabel", SfxLabel), ("musicValueLabel", MusicLabel),
                ("uiAudioSource", panel.AddComponent<AudioSource>()), ("sliderPreviewClip", Asset<AudioClip>("Preview")));
        }
    }

    public sealed class GameScene
    {
        public readonly GameObject Player;
        public readonly PlayerBase PlayerBase;
        public readonly PlayerPossessController Possess;
        public readonly Human Guard, Civilian;
        public readonly WorldStateAI World;
        public readonly GameObject Key, Door;
        public readonly TextMeshProUGUI AmmoText, LifeText;
        public readonly PauseController Pause;
        public readonly CanvasGroup IntroFade;
        public readonly VideoPlayer Video;
        public readonly DialogPanelController Dialog;
        public readonly TMP_Text DialogText;
        public readonly DialogSequence Sequence = ScriptableObject.CreateInstance<DialogSequence>();
        public readonly SceneDialogueGate Gate;

        public GameScene()
        {
            MainCamera();
            Bootstrap();

            // The player: a trigger box that finds guards to possess, keys and doors.
            Player = Make("Player", new Vector3(0, 0, 10));
            // Key checks this tag before it hands over the key.
            Player.tag = "Player";
            // Unity sends trigger messages such as Key.OnTriggerEnter only when one side of the
            // contact has a Rigidbody, hence the one added next.
            Add<BoxCollider>(Player, ("isTrigger", true), ("size", new Vector3(2, 4, 2)));
            Player.AddComponent<Rigidbody>();
            // PlayerBase.Awake copies MaxLife into the current life, which OnPossesion reports to
            // the life HUD.
            PlayerBase = Add<PlayerBase>(Player, ("MaxLife", 3));
            GameObject model = Make("PlayerModel", default, Player.transform);
            Possess = Add<PlayerPossessController>(Player, ("Model", model),
                ("hideRenderers", new[] { model.AddComponent<Renderer>() }),
                ("sfxSource", Player.AddComponent<AudioSource>()), ("possessClip", Asset<AudioClip>("Possess")));

            // The bullet prefab the guard's gun fires.
            GameObject bullet = Host.Prefab(Make("Bullet"));
            Add<BoxCollider>(bullet, ("isTrigger", true), ("size", new Vector3(0.2f, 0.2f, 0.2f)));
            // The guard's gun receives this object through Human's bullet argument.
            Add<Bullet>(bullet, ("BulletSpeed", 20f), ("MaxDistance", 60f), ("rb", bullet.AddComponent<Rigidbody>()));

            // An armed guard that patrols between two points, facing the player's side, and an
            // unarmed civilian at the far end, facing the wall.
            var info = ScriptableObject.CreateInstance<WeaponScriptable>();
            info.TypeOfWeapon = WeaponScriptable.WeaponType.Gun;
            info.Damage = 1;
            info.AttackRate = 1f;
            info.MaxAmmo = 30;
            info.ShootClip = Asset<AudioClip>("Shot");
            // The patrol points lie on the z axis, six units either side of the guard's start at
            // the origin.
            Transform[] points = { Make("PatrolPoint A", new Vector3(0, 0, 6)).transform, Make("PatrolPoint B", new Vector3(0, 0, -6)).transform };
            // The guard faces +z from the origin, toward the player at (0, 0, 10).
            Guard = new Human("Guard", Vector3.zero, Vector3.forward, 3, Player, points, info, bullet);
            // With no weapon, Gun stays null and reaches HumanFSM as weaponinfo, which is the case
            // HumanFSM.Awake answers with HumanState_Panic for Alert.
            Civilian = new Human("Civilian", new Vector3(3, 0, 14), Vector3.forward, 2, Player, new Transform[0]);

            // No player is given to the brains, so each brain's Start takes it from
            // WorldStateAI.instance. DesactivateAi later removes a brain from this list.
            World = Add<WorldStateAI>(Make("WorldState"), ("Player", Player), ("LivingHumans", new List<HumanFSM> { Guard.Brain, Civilian.Brain }));

            // The key on one side of the room, the door to the goal on the other.
            Key = Make("Key", new Vector3(5, 2, 7));
            // The key and the door stand on the row z 7, at x 5 and x -5, the spots Program's
            // MoveTo sends the player to.
            Add<BoxCollider>(Key, ("isTrigger", true), ("size", new Vector3(1, 2, 1)));
            Key.AddComponent<Key>();
            Door = Make("Door", new Vector3(-5, 2, 7));
            Add<BoxCollider>(Door, ("isTrigger", true), ("size", new Vector3(2, 4, 1)));
            Door.AddComponent<DoorKey>();
            // Once the player is let through, the door loads Scene_Final, which the third
            // registration builds.
            Add<GoalPoint>(Door, ("SceneName", FinalName));

            GameObject hud = Make("HUD");
            AmmoText = Make("AmmoText", default, hud.transform).AddComponent<TextMeshProUGUI>();
            LifeText = Make("LifeText", default, hud.transform).AddComponent<TextMeshProUGUI>();
            // Both HUD texts start hidden, and Program waits for the life text to turn on.
            AmmoText.enabled = LifeText.enabled = false;
            Add<UI_Manager>(hud, ("AmmoText", AmmoText), ("LifeText", LifeText));

            // Pause gets its own copy of this list, while Gate gets this instance, so a change to
            // one list does not reach the other.
            var gameplay = new List<Behaviour> { Guard.Brain, Civilian.Brain, Possess, PlayerBase };
            // FindAction relies on the actions Register loaded.
            Pause = Add<PauseController>(Make("Pause"), ("pauseAction", InputActionReference.Create(InputSystem.actions.FindAction("Pause"))),
                ("pausePanel", Group("PausePanel", 0f)), ("behavioursToDisable", new List<Behaviour>(gameplay)),
                ("uiAudioSource", hud.AddComponent<AudioSource>()), ("buttonClickClip", Asset<AudioClip>("Click")));

            // The intro: fade in, a video that a held click skips, then the dialog that lets play begin.
            Sequence.Lines.Add(new DialogLine { Text = "Where am I?" });
            // Only this line sets a color; the first keeps DialogLine's default.
            Sequence.Lines.Add(new DialogLine { Text = "That guard has the way out.", Color = Color.red });
            GameObject dialogPanel = Make("DialogPanel");
            DialogText = Make("DialogText", default, dialogPanel.transform).AddComponent<TextMeshProUGUI>();
            // With autoStartOnEnable off, the panel waits for the intro controller, which receives
            // the panel and the sequence below.
            Dialog = Add<DialogPanelController>(dialogPanel, ("autoStartOnEnable", false), ("dialogText", DialogText),
                ("panelGroup", dialogPanel.AddComponent<CanvasGroup>()), ("sfxSource", dialogPanel.AddComponent<AudioSource>()),
                ("typeClip", Asset<AudioClip>("Type")), ("advanceClip", Asset<AudioClip>("Advance")));
            GameObject videoPanel = Make("VideoPanel");
            // The clip lasts three seconds, longer than the 2.2 seconds Program holds the mouse.
            Video = Add<VideoPlayer>(videoPanel, ("clip", new VideoClip { name = "Intro", length = 3 }), ("targetTexture", Asset<RenderTexture>("IntroTexture")));
            IntroFade = Group("IntroFade", 1f);
            Add<SceneIntroController>(Make("Intro"), ("fadeGroup", IntroFade), ("fadeInDuration", 1f),
                ("dialogPanel", Dialog), ("dialogSequence", Sequence), ("dialogPanelRoot", dialogPanel),
                ("videoPanel", videoPanel), ("videoPlayer", Video), ("videoImage", videoPanel.AddComponent<RawImage>()));
            Gate = Add<SceneDialogueGate>(Make("DialogGate"), ("dialogPanel", Dialog), ("behavioursToDisable", gameplay));
        }

        /// <summary>
        /// Fires the events that the guard's animation clips hold: the aim pose once TargetSight is
        /// set, and the end of the possession clip.
        /// </summary>
        public void AnimationEvents()
        {
            // The !CanShoot test fires StartShoot once per aim, as a clip event would, rather than
            // every frame while TargetSight stays true.
            if (Guard.Animator.GetBool("TargetSight") && !Guard.Brain.CanShoot) Guard.Events.StartShoot();
            // Only the guard's events are fired here, never the civilian's.
            if (Guard.Animator.GetBool("IsInPossessAni") && !Guard.Body.FinishPossessAnimation) Guard.Events.FinishPossesionAni();
        }
    }

    /// <summary>
    /// A human as its prefab holds it: a possessable body, the brain, eyes with their detection bar,
    /// an animated model and, when armed, a gun.
    /// </summary>
    public sealed class Human
    {
        /// <summary>
        /// Green, yellow, orange, red, in the order Program's bar names follow by index.
        /// </summary>
        public static readonly Color[] DetectionColors = { Color.green, new Color(1, 1, 0), new Color(1, 0.5f, 0), Color.red };

        public readonly HumanFSM Brain;
        public readonly BaseHuman Body;
        public readonly AILook Look;
        public readonly Animator Animator;
        public readonly ExecuteAniActions Events;
        public readonly Image DetectionFill;
        public readonly Weapon Gun;

        public Human(string name, Vector3 position, Vector3 facing, int maxLife, GameObject player, Transform[] patrol,
            WeaponScriptable weapon = null, GameObject bullet = null)
        {
            GameObject human = Make(name, position);
            human.transform.rotation = Quaternion.LookRotation(facing);
            human.tag = "Possessable";
            // The box is centred one unit up, so the 1 by 2 by 1 box spans heights 0 to 2 above
            // the object's origin.
            Add<BoxCollider>(human, ("center", new Vector3(0, 1, 0)), ("size", new Vector3(1, 2, 1)));
            NavMeshAgent agent = Add<NavMeshAgent>(human, ("speed", 1.5f));
            GameObject model = Make("Model", default, human.transform);
            // The Animator sits on the model child, and ExecuteAniActions goes on the same object,
            // since Unity sends animation events to components on the Animator's object.
            Animator = model.AddComponent<Animator>();
            if (weapon != null)
            {
                GameObject gun = Make("Gun", default, human.transform);
                Gun = Add<Weapon>(gun, ("WeaponInfo", weapon), ("T_BulletPos", Make("Muzzle", new Vector3(0, 1, 1.2f), gun.transform).transform),
                    ("GO_bullet", bullet), ("sfxSource", gun.AddComponent<AudioSource>()));
            }
            // The bar floats half a unit above the top of the body box.
            GameObject bar = Make("DetectionBar", new Vector3(0, 2.5f, 0), human.transform);
            DetectionFill = Make("Fill", default, bar.transform).AddComponent<Image>();
            Add<AI_Ui>(bar, ("cnv", bar.AddComponent<Canvas>()), ("_Fillbar", DetectionFill), ("_Colors", DetectionColors), ("_Duration", 0.3f));
            // The arrays are listed with the nearest radius first, each holding one value per
            // radius.
            Look = Add<AILook>(human, ("_AngleFov", 90f), ("_CheckRadius", new[] { 3f, 6f, 10f }),
                ("_DetectionSpeed", new[] { 60f, 30f, 10f }), ("_DetectionDecreseSpeed", new[] { 10f, 10f, 10f }),
                ("ObstacleLayer", (LayerMask)(1 << ObstacleLayer)), ("Placeholder", player));
            // Gun is null for an unarmed human.
            Brain = Add<HumanFSM>(human, ("weaponinfo", Gun), ("ai", agent), ("PatrolPoints", patrol), ("_Look", Look), ("_Ani", Animator));
            // The same Animator fills both HumanAni and ani.
            Body = Add<BaseHuman>(human, ("MaxLife", maxLife), ("OwnWeapon", Gun), ("HumanAni", Animator),
                ("HeadPosition", Make("Head", new Vector3(0, 1.8f, 0), human.transform).transform), ("_Fsm", Brain), ("ani", Animator));
            human.AddComponent<ParentableId>();
            Events = Add<ExecuteAniActions>(model, ("bh", Body), ("_fsm", Brain), ("_Ani", Animator));
        }
    }
}
