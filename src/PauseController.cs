/*
 * Toggles a paused state from an input action or from UI buttons. Pausing sets Time.timeScale to
 * 0, shows a CanvasGroup panel and disables the listed behaviours, and resuming reverses all
 * three. The isPaused flag makes repeated Pause or Resume calls do nothing. Disabling this
 * component removes the input handler and resumes, so the game is not left frozen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Pauses the game and disables the listed behaviours while the pause panel is shown.
/// Hook <see cref="pauseAction"/> to an Input Action (button) and wire UI buttons to Resume/Quit.
/// </summary>
public class PauseController : MonoBehaviour
{
    [Header("Input")]
    [SerializeField] private InputActionReference pauseAction;

    [Header("UI")]
    [SerializeField] private CanvasGroup pausePanel;

    [Header("Behaviours To Disable On Pause")]
    [SerializeField] private List<Behaviour> behavioursToDisable = new List<Behaviour>();

    [Header("UI Audio")]
    [SerializeField] private AudioSource uiAudioSource;
    [SerializeField] private AudioClip buttonClickClip;

    /// <summary>
    /// Toggle, Pause and Resume all read this flag, so they stay consistent whichever path
    /// triggered them.
    /// </summary>
    private bool isPaused;

    void OnEnable()
    {
        if (pauseAction != null && pauseAction.action != null)
        {
            // The handler is subscribed before the action is enabled; OnDisable undoes both.
            pauseAction.action.performed += OnPausePerformed;
            pauseAction.action.Enable();
        }
    }

    void OnDisable()
    {
        if (pauseAction != null && pauseAction.action != null)
        {
            pauseAction.action.performed -= OnPausePerformed;
            pauseAction.action.Disable();
        }

        // Ensure we don't get stuck paused if disabled while paused.
        Resume();
    }

    private void OnPausePerformed(InputAction.CallbackContext ctx)
    {
        Toggle();
    }

    public void Toggle()
    {
        if (isPaused) Resume();
        else Pause();
    }

    public void Pause()
    {
        if (isPaused) return;
        isPaused = true;

        Time.timeScale = 0f;
        SetPanelVisible(true);
        SetBehavioursEnabled(false);
    }

    public void Resume()
    {
        if (!isPaused) return;
        isPaused = false;

        Time.timeScale = 1f;
        SetPanelVisible(false);
        SetBehavioursEnabled(true);
    }

    public void QuitGame()
    {
        // Time scale is restored before quitting; isPaused and the panel are left as they are.
        Time.timeScale = 1f;
        Application.Quit();
    }

    public void PlayButtonClick()
    {
        PlayUiClip(buttonClickClip, 1f);
    }

    private void SetPanelVisible(bool show)
    {
        if (pausePanel == null) return;

        // The panel object stays active, and hidden means alpha 0 with raycasts and interaction
        // turned off.
        if (!pausePanel.gameObject.activeSelf)
            pausePanel.gameObject.SetActive(true);

        pausePanel.alpha = show ? 1f : 0f;
        pausePanel.blocksRaycasts = show;
        pausePanel.interactable = show;
    }

    private void PlayUiClip(AudioClip clip, float volumeScale)
    {
        if (uiAudioSource == null || clip == null) return;
        uiAudioSource.PlayOneShot(clip, Mathf.Clamp01(volumeScale));
    }

    private void SetBehavioursEnabled(bool enabled)
    {
        // Null entries are skipped, and on resume every listed behaviour is enabled, whatever its
        // state was before pausing.
        foreach (var behaviour in behavioursToDisable)
        {
            if (behaviour == null) continue;
            behaviour.enabled = enabled;
        }
    }
}
