/*
 * Keeps one persistent music manager that picks FMOD Studio event instances by scene name. The
 * final scene plays the closing event and the menu scene plays the menu event. Any other scene
 * plays gameplay music, plus ambience unless it matches lastSceneName. Each event has its own
 * instance and playing flag: Play methods return early when the flag is set, and Stop methods
 * stop, release and clear it, so repeated calls are harmless. The gameplay state is held in
 * pendingGameplayState so it can be set before the gameplay instance exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using FMOD.Studio;
using FMODUnity;

public class FMODManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first manager to wake, and cleared in OnDestroy only by that same object.
    /// </summary>
    public static FMODManager Instance { get; private set; }

    [Header("Event References")]
    [SerializeField] private EventReference menuEvent;
    [SerializeField] private EventReference gameplayEvent;
    [SerializeField] private EventReference finEvent;
    [SerializeField] private EventReference ambienteEvent;

    [Header("Ambiente Music")]
    [SerializeField] private string lastSceneName = "";
    [SerializeField] private string finalSceneName = "Scene_Final";

    [Header("Gameplay Parameters")]
    [SerializeField] private string gameplayStateParam = "Estados";
    [SerializeField] private float defaultGameplayState = 0;

    [Header("Auto Scene Switch")]
    [SerializeField] private string menuSceneName = "Scene_Menu";
    [SerializeField] private bool autoSwitchOnSceneLoad = true;

    private FMOD.Studio.EventInstance menuInstance;
    private FMOD.Studio.EventInstance gameplayInstance;
    private FMOD.Studio.EventInstance ambienteInstance;
    private FMOD.Studio.EventInstance finInstance;

    private bool menuPlaying = false;
    private bool gameplayPlaying = false;
    private bool ambientePlaying = false;
    private bool finPlaying = false;

    /// <summary>
    /// Holds the last value passed to SetGameplayState and is applied when gameplay music starts,
    /// so callers may set it before the instance exists.
    /// </summary>
    private float pendingGameplayState;

    void Start()
    {
        // Runs for the scene active at creation; if sceneLoaded already handled it, the playing
        // flags make this call a no-op.
        EnsureMusicForScene(SceneManager.GetActiveScene());
        SetGameplayState(defaultGameplayState);
    }
    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (!autoSwitchOnSceneLoad)
            return;

        EnsureMusicForScene(scene);
    }

    void Awake()
    {

        // A second manager destroys itself and returns before subscribing; its OnDestroy then
        // finds all of its own flags false and stops nothing.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;

        DontDestroyOnLoad(gameObject);

        if (autoSwitchOnSceneLoad)
        {
            // Subscription is decided once here; changing autoSwitchOnSceneLoad later only changes
            // whether OnSceneLoaded acts.
            SceneManager.sceneLoaded += OnSceneLoaded;
        }
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;

        SceneManager.sceneLoaded -= OnSceneLoaded;

        // Passing false stops each instance without a fadeout before its handle is released.
        StopMenuMusic(false);
        StopGameplayMusic(false);
        StopAmbienteMusic(false);
        StopFinalMusic(false);
    }
    public void SetGameplayState(float value)
    {
        pendingGameplayState = value;

        // Before gameplay music starts the handle is invalid, so only the stored value changes.
        if (gameplayInstance.isValid())
        {
            gameplayInstance.setParameterByName(gameplayStateParam, pendingGameplayState, true);
        }
    }
    public void EnableGameplaySounds(bool value)
    {
        // Starts or stops the existing instance without touching gameplayPlaying or releasing it,
        // so a later StopGameplayMusic still releases it.
        if (value)
            gameplayInstance.start();
        else
            gameplayInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }
    private void EnsureMusicForScene(Scene scene)
    {
        // A blank configured name never matches, which turns that case off; final wins over menu
        // if both names match.
        bool isMenu = !string.IsNullOrWhiteSpace(menuSceneName) && scene.name == menuSceneName;
        bool isRoom = !string.IsNullOrWhiteSpace(lastSceneName) && scene.name == lastSceneName;
        bool isFinal = !string.IsNullOrWhiteSpace(finalSceneName) && scene.name == finalSceneName;

        if (isFinal)
        {
            StopMenuMusic(true);
            StopGameplayMusic(true);
            StopAmbienteMusic(true);
            PlayFinalMusic();
        }
        else if (isMenu)
        {
            StopGameplayMusic(true);
            StopAmbienteMusic(true);
            StopFinalMusic(true);
            PlayMenuMusic();
        }
        else
        {
            // Any other scene counts as gameplay; StartGameplayMusic does nothing when gameplay
            // music already runs, so moving between gameplay scenes keeps it playing.
            StopMenuMusic(true);
            StopFinalMusic(true);
            StartGameplayMusic();

           
                if (isRoom)
                {
                    // In the scene named lastSceneName, ambience fades out while gameplay music
                    // continues.
                    StopAmbienteMusic(true);
                }else
                {
                    PlayAmbienteMusic();
                }
            
            

           
        }
    }
    // ----------------- MENU -----------------
    public void PlayMenuMusic()
    {
        if (menuPlaying) return;

        if (menuEvent.IsNull)
        {
            Debug.LogWarning("FMODManager: Menu event is not assigned.", this);
            return;
        }

        menuInstance = RuntimeManager.CreateInstance(menuEvent);
        // The menu event starts silent and FadeInstanceVolume raises it to full volume over 1.5
        // seconds.
        menuInstance.setVolume(0f);
        menuInstance.start();

        StartCoroutine(FadeInstanceVolume(menuInstance, 1f, 1.5f));

        menuPlaying = true;
    }

    public void StopMenuMusic(bool allowFadeout = true)
    {
        if (!menuPlaying) return;

        if (menuInstance.isValid())
        {
            // The handle is released right after stop; with ALLOWFADEOUT, FMOD lets the instance
            // finish fading before freeing it.
            menuInstance.stop(allowFadeout ? STOP_MODE.ALLOWFADEOUT : STOP_MODE.IMMEDIATE);
            menuInstance.release();
        }

        // The flag is cleared even if the handle was invalid, so the next Play call creates a
        // fresh instance.
        menuPlaying = false;
    }

    // ----------------- Final -----------------
    public void PlayFinalMusic()
    {
        if (finPlaying) return;

        if (finEvent.IsNull)
        {
            Debug.LogWarning("FMODManager: Final event is not assigned.", this);
            return;
        }

        finInstance = RuntimeManager.CreateInstance(finEvent);
        finInstance.start();

        finPlaying = true;
    }

    public void StopFinalMusic(bool allowFadeout = true)
    {
        if (!finPlaying) return;

        if (finInstance.isValid())
        {
            finInstance.stop(allowFadeout ? STOP_MODE.ALLOWFADEOUT : STOP_MODE.IMMEDIATE);
            finInstance.release();
        }

        finPlaying = false;
    }

    // ----------------- GAMEPLAY -----------------
    public void StartGameplayMusic()
    {
        if (gameplayPlaying) return;

        if (gameplayEvent.IsNull)
        {
            Debug.LogWarning("FMODManager: Gameplay event is not assigned.", this);
            return;
        }

        // Evita overlap: detiene el menú con fade
        StopMenuMusic(allowFadeout: true);

        gameplayInstance = RuntimeManager.CreateInstance(gameplayEvent);
        gameplayInstance.start();

        gameplayPlaying = true;

        if (!string.IsNullOrWhiteSpace(gameplayStateParam))
        {
            // Applies the stored state at once, ignoring seek speed, so the new instance starts in
            // the requested state.
            gameplayInstance.setParameterByName(gameplayStateParam, pendingGameplayState, true);
        }
    }

    public void StopGameplayMusic(bool allowFadeout = true)
    {
        if (!gameplayPlaying) return;

        if (gameplayInstance.isValid())
        {
            gameplayInstance.stop(allowFadeout ? STOP_MODE.ALLOWFADEOUT : STOP_MODE.IMMEDIATE);
            gameplayInstance.release();
        }

        gameplayPlaying = false;
    }

    // ----------------- Ambiente -----------------
    public void PlayAmbienteMusic()
    {
        if (ambientePlaying) return;

        if (ambienteEvent.IsNull)
        {
            Debug.LogWarning("FMODManager: Ambiente event is not assigned.", this);
            return;
        }

        ambienteInstance = RuntimeManager.CreateInstance(ambienteEvent);
        ambienteInstance.start();

        ambientePlaying = true;
    }

    public void StopAmbienteMusic(bool allowFadeout = true)
    {
        if (!ambientePlaying) return;

        if (ambienteInstance.isValid())
        {
            ambienteInstance.stop(allowFadeout ? STOP_MODE.ALLOWFADEOUT : STOP_MODE.IMMEDIATE);
            ambienteInstance.release();
        }

        ambientePlaying = false;
    }

    // ----------------- Fade (FMOD) -----------------
    private IEnumerator FadeInstanceVolume(FMOD.Studio.EventInstance inst, float target, float duration)
    {
        inst.getVolume(out float startVol);

        // Example: fading from 0 to 1 over 1.5 seconds with 0.5-second frames sets the volume to
        // about 0.33, 0.67 and 1.
        float t = 0f;
        while (t < duration)
        {
            t += Time.deltaTime;
            float v = Mathf.Lerp(startVol, target, t / duration);
            inst.setVolume(v);
            yield return null;
        }

        // Lerp clamps past the end, and this final set also covers a duration of zero, where the
        // loop never runs.
        inst.setVolume(target);
    }
}
