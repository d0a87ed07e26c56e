/*
 * Runs an intro sequence once, as a coroutine: it hides the dialog panel, fades a CanvasGroup from
 * opaque to clear and optionally plays a video that can be skipped by holding an input. It then
 * shows the dialog panel and starts the configured dialog sequence. The fade and the skip timer
 * use unscaled time, so both still advance while Time.timeScale is 0.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.InputSystem;

/// <summary>
/// Controls fade-in and, optional intro video before starting dialogue.
/// </summary>
public class SceneIntroController : MonoBehaviour
{
    [Header("Fade")]
    [SerializeField] private CanvasGroup fadeGroup;
    [SerializeField] private float fadeInDuration = 5f;

    [Header("Dialog")]
    [SerializeField] private DialogPanelController dialogPanel;
    [SerializeField] private DialogSequence dialogSequence;
    [SerializeField] private GameObject dialogPanelRoot;
    [Header("Video (optional)")]
    [SerializeField] private GameObject videoPanel;
    [SerializeField] private VideoPlayer videoPlayer;
    [SerializeField] private RawImage videoImage;
    [SerializeField] private bool autoPlayVideo = true;
    [SerializeField] private bool hideVideoAfterPlay = true;
    [SerializeField] private InputActionReference skipAction;
    [SerializeField] private float skipHoldSeconds = 2f;


    /// <summary>
    /// Set on the first OnEnable, so enabling the component again does not restart the intro.
    /// </summary>
    private bool _started;

    void OnEnable()
    {
        if (_started) return;
        _started = true;
        if (skipAction != null)
            skipAction.action.Enable();
        StartCoroutine(PlayIntro());
    }

    void OnDisable()
    {
        if (skipAction != null)
            skipAction.action.Disable();
    }

    private IEnumerator PlayIntro()
    {
        if (dialogPanelRoot != null)
        {
            dialogPanelRoot.SetActive(false);
        }

        if (videoPanel != null)
        {
            videoPanel.SetActive(true);
        }

        if (fadeGroup != null)
        {
            if (!fadeGroup.gameObject.activeSelf)
                fadeGroup.gameObject.SetActive(true);

            fadeGroup.alpha = 1f;
            // The overlay blocks clicks while fading and stops blocking once it is clear.
            fadeGroup.blocksRaycasts = true;
            fadeGroup.interactable = false;

            // The 0.01 floor avoids dividing by zero; at 60 fps the default 5 seconds takes about
            // 300 frames to reach alpha 0.
            float duration = Mathf.Max(0.01f, fadeInDuration);
            float t = 0f;

            while (t < duration)
            {
                t += Time.unscaledDeltaTime;
                float a = Mathf.Clamp01(t / duration);
                fadeGroup.alpha = 1f - a;
                yield return null;
            }

            fadeGroup.alpha = 0f;
            fadeGroup.blocksRaycasts = false;
            fadeGroup.interactable = false;
        }

        if (videoPlayer != null)
        {
            // Yielding the IEnumerator runs PlayVideo as a nested coroutine and waits for it to
            // end before the dialog starts.
            yield return PlayVideo();
        }

        if (dialogPanelRoot != null)
        {
            dialogPanelRoot.SetActive(true);
        }

        if (dialogPanel != null && dialogSequence != null)
        {
            dialogPanel.StartDialog(dialogSequence);
        }
    }

    private IEnumerator PlayVideo()
    {
        if (videoPlayer == null) yield break;

        if (videoPanel != null)
            videoPanel.SetActive(true);

        if (videoImage != null)
        {
            videoImage.enabled = true;
            // The player's render texture is used as a fallback only when the RawImage has no
            // texture of its own.
            if (videoImage.texture == null && videoPlayer.targetTexture != null)
                videoImage.texture = videoPlayer.targetTexture;

            // RawImage requires alpha > 0 to render.
            Color c = videoImage.color;
            c.a = 1f;
            videoImage.color = c;
        }

        videoPlayer.Prepare();
        // Waits one frame at a time until preparation completes.
        while (!videoPlayer.isPrepared)
            yield return null;

        // If autoPlayVideo is off and nothing else starts playback, isPlaying is false, so the
        // loop below is skipped and the intro continues.
        if (autoPlayVideo && !videoPlayer.isPlaying)
            videoPlayer.Play();

        float hold = 0f;
        while (videoPlayer.isPlaying)
        {
            // A skip needs an unbroken hold: the skip action read above 0.5 or, without an action,
            // the left mouse button. Any frame without input resets the timer, so with 2 seconds,
            // releasing at 1.5 seconds starts the count over.
            bool skipHeld = false;
            if (skipAction != null)
            {
                var act = skipAction.action;
                if (act != null && act.enabled)
                {
                    if (act.ReadValue<float>() > 0.5f)
                        skipHeld = true;
                }
            }
            else
            {
                var mouse = Mouse.current;
                if (mouse != null && mouse.leftButton.isPressed)
                    skipHeld = true;
            }

            if (skipHeld)
            {
                hold += Time.unscaledDeltaTime;
                if (hold >= skipHoldSeconds)
                {
                    videoPlayer.Stop();
                    break;
                }
            }
            else
            {
                hold = 0f;
            }

            yield return null;
        }

        // The panel is hidden whether the video ended on its own or was skipped.
        if (hideVideoAfterPlay && videoPanel != null)
            videoPanel.SetActive(false);
    }
}
