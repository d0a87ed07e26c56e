/*
 * Runs the main menu. On load it resets time scale and cursor, starts menu music and fades a
 * full-screen CanvasGroup from opaque to clear. Play and Quit share one coroutine slot, so the
 * first press wins and any later press of either is ignored. Each fades the group back to opaque;
 * Play then waits the configured delay, starts gameplay music and loads the game scene, while Quit
 * exits the application. Fades run on unscaled time and take their durations from MainMenuConfig.
 * Without a config or a group, no fade animation plays.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuController : MonoBehaviour
{
    [Header("Config")]
    [SerializeField] private MainMenuConfig config;

    [Header("UI References")]
    [SerializeField] private CanvasGroup fadeGroup;

    [Header("Audio")]
    [SerializeField] private AudioSource sfxSource;
    [SerializeField] private AudioClip playClip;
    [SerializeField] private AudioClip quitClip;

    private Coroutine _playRoutine;

    private void Awake()
    {
        // Restores normal time and a free, visible cursor, whatever state the previous scene left
        // them in.
        Time.timeScale = 1f;
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        ApplyConfig();
        if (fadeGroup != null)
        {
            // The group starts opaque and blocks input, so the menu stays hidden and unclickable
            // until FadeIn clears it.
            fadeGroup.alpha = 1f;
            fadeGroup.blocksRaycasts = true;
            fadeGroup.interactable = false;
        }

        if (FMODManager.Instance != null)
        {
            FMODManager.Instance.PlayMenuMusic();
        }
    }

    private void OnEnable()
    {
        if (fadeGroup != null)
        {
            StartCoroutine(FadeIn());
        }
    }

    private void ApplyConfig()
    {
        if (config == null)
        {
            return;
        }

        if (fadeGroup != null)
        {
            fadeGroup.alpha = 1f;
            fadeGroup.blocksRaycasts = true;
            fadeGroup.interactable = false;
        }
    }

    public void Play()
    {
        if (_playRoutine != null)
        {
            return;
        }

        if (sfxSource != null && playClip != null)
        {
            sfxSource.PlayOneShot(playClip);
        }

        _playRoutine = StartCoroutine(PlaySequence());
    }

    public void Quit()
    {
        if (_playRoutine != null)
        {
            return;
        }

        if (sfxSource != null && quitClip != null)
        {
            sfxSource.PlayOneShot(quitClip);
        }

        _playRoutine = StartCoroutine(QuitSequence());
    }

    private IEnumerator PlaySequence()
    {
        SetButtonsInteractable(false);

        yield return FadeOut();

        if (config != null && config.PostFadeDelay > 0f)
        {
            // A realtime wait, so the delay still ends when timeScale is 0.
            yield return new WaitForSecondsRealtime(config.PostFadeDelay);
        }

        // Gameplay music starts only when a scene is actually about to load.
        if (config != null && !string.IsNullOrWhiteSpace(config.GameSceneName))
        {
            if (FMODManager.Instance != null)
            {
                FMODManager.Instance.StartGameplayMusic();
            }

            SceneManager.LoadScene(config.GameSceneName);
        }
        else
        {
            Debug.LogWarning("MainMenuController: GameSceneName is not set in config.");
        }

        _playRoutine = null;
    }

    private IEnumerator QuitSequence()
    {
        SetButtonsInteractable(false);

        yield return FadeOut();

        Application.Quit();
        _playRoutine = null;
    }

    private IEnumerator FadeIn()
    {
        // Without a config the group is cleared at once instead of fading, so the menu stays
        // usable.
        if (fadeGroup == null || config == null)
        {
            if (fadeGroup != null)
            {
                fadeGroup.alpha = 0f;
                fadeGroup.blocksRaycasts = false;
                fadeGroup.interactable = false;
            }

            yield break;
        }

        // The 0.01 s floor avoids dividing by zero. With 0.5 s and 0.1 s frames, alpha goes 0.8,
        // 0.6, 0.4, 0.2, 0.
        float duration = Mathf.Max(0.01f, config.FadeInDuration);
        float t = 0f;

        while (t < duration)
        {
            t += Time.unscaledDeltaTime;
            fadeGroup.alpha = 1f - Mathf.Clamp01(t / duration);
            yield return null;
        }

        fadeGroup.alpha = 0f;
        fadeGroup.blocksRaycasts = false;
        fadeGroup.interactable = false;
    }

    private IEnumerator FadeOut()
    {
        if (fadeGroup == null || config == null)
        {
            yield break;
        }

        // Blocking raycasts as the fade-out starts stops further clicks on the menu beneath.
        fadeGroup.blocksRaycasts = true;
        fadeGroup.interactable = false;

        float duration = Mathf.Max(0.01f, config.FadeOutDuration);
        float t = 0f;

        while (t < duration)
        {
            t += Time.unscaledDeltaTime;
            fadeGroup.alpha = Mathf.Clamp01(t / duration);
            yield return null;
        }
    }

    private void SetButtonsInteractable(bool value)
    {
    }

    private void PlaySfx(AudioClip clip)
    {
        if (sfxSource != null && clip != null)
        {
            sfxSource.PlayOneShot(clip);
        }
    }
}
