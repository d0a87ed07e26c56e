/*
 * Plays a list of dialog lines in a UI panel with a typewriter effect, driven by left mouse
 * clicks. StartDialog loads the lines from a DialogSequence, shows the panel and starts a
 * coroutine that reveals the current line one character at a time, with throttled typing sounds at
 * random pitches. A click while a line is typing shows the whole line at once. The next click
 * moves to the following line, and passing the last line ends the dialog, hides the panel and
 * raises onDialogFinished. The click handler and the coroutine share _index, _isTyping and
 * _typingRoutine. Each time typing stops, the sound source's pitch goes back to the value captured
 * in OnEnable.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

/// <summary>
/// One line of dialog; its Color tints the whole text component while the line is shown, not single
/// characters.
/// </summary>
[System.Serializable]
public class DialogLine
{
    [TextArea(2, 4)]
    public string Text;
    public Color Color = Color.white;
}

public class DialogPanelController : MonoBehaviour
{
    [Header("Config")]
    [SerializeField] private DialogSequence dialogSequence;

    [SerializeField] private bool autoStartOnEnable = true;
    /// <summary>
    /// TypeLine raises this to at least 1, so 35 gives about 0.029 s per character, and 0 or a
    /// negative value gives 1 s per character.
    /// </summary>
    [SerializeField] private float charactersPerSecond = 35f;

    [Header("Audio")]
    [SerializeField] private AudioSource sfxSource;
    [SerializeField] private AudioClip typeClip;
    [SerializeField] private AudioClip advanceClip;
    /// <summary>
    /// Minimum unscaled seconds between typing sounds; 0 or less turns them off. At 0.04 s with
    /// characters about 0.029 s apart, roughly every second character plays a sound.
    /// </summary>
    [SerializeField] private float typeSoundInterval = 0.04f;
    [SerializeField] private Vector2 typePitchRange = new Vector2(0.95f, 1.05f);
    private float _defaultPitch = 1f;

    [Header("UI References")]
    [SerializeField] private TMP_Text dialogText;
    [SerializeField] private CanvasGroup panelGroup;

    [Header("Events")]
    public UnityEvent onDialogStarted;
    public UnityEvent onDialogFinished;

    private int _index = 0;
    private bool _active;
    private bool _isTyping;
    private Coroutine _typingRoutine;
    private float _lastTypeSoundTime;
    private Color _currentLineColor = Color.white;

    private void OnEnable()
    {
        if (sfxSource != null)
        {
            _defaultPitch = sfxSource.pitch;
        }

        if (autoStartOnEnable && dialogSequence != null)
        {
            StartDialog(dialogSequence);
        }
    }

    private void Update()
    {
        if (!_active)
        {
            return;
        }

        // Accept click directly; do not depend on current input action map state.
        if (Mouse.current != null && Mouse.current.leftButton.wasPressedThisFrame)
        {
            TryAdvance();
        }
    }

    private void TryAdvance()
    {
        // A click during typing only finishes the current line, so skipping ahead takes two clicks
        // per line.
        if (_isTyping)
        {
            CompleteLine();
            return;
        }

        Advance();
        if (sfxSource != null && advanceClip != null)
        {
            sfxSource.pitch = _defaultPitch;
            sfxSource.PlayOneShot(advanceClip);
        }
    }

    public void StartDialog(DialogSequence sequence)
    {
        // A missing or empty sequence ends at once, which hides the panel and raises
        // onDialogFinished without onDialogStarted.
        _lines = sequence != null ? sequence.GetLines() : null;
        if (_lines == null || _lines.Count == 0)
        {
            EndDialog();
            return;
        }

        dialogSequence = sequence;
        _index = 0;
        _active = true;
        // The panel is shown before typing starts because, without panelGroup, the panel is this
        // GameObject, and a coroutine cannot start on an inactive object.
        ShowPanel(true);
        StartTypingCurrentLine();
        onDialogStarted?.Invoke();
    }

    private void Advance()
    {
        _index++;
        if (_index >= _lines.Count)
        {
            EndDialog();
            return;
        }

        StartTypingCurrentLine();
    }

    private void EndDialog()
    {
        _active = false;
        _isTyping = false;
        if (_typingRoutine != null)
        {
            StopCoroutine(_typingRoutine);
        }

        if (sfxSource != null)
        {
            sfxSource.pitch = _defaultPitch;
        }

        ShowPanel(false);
        onDialogFinished?.Invoke();
    }

    private List<DialogLine> _lines;

    private void SetText(string value)
    {
        if (dialogText != null)
        {
            dialogText.text = value;
        }
    }

    private void StartTypingCurrentLine()
    {
        if (dialogText == null)
        {
            return;
        }

        if (_typingRoutine != null)
        {
            StopCoroutine(_typingRoutine);
        }

        if (_lines == null || _index >= _lines.Count)
        {
            EndDialog();
            return;
        }

        DialogLine line = _lines[_index];
        _currentLineColor = line != null ? line.Color : Color.white;
        if (dialogText != null)
        {
            dialogText.color = _currentLineColor;
        }

        _typingRoutine = StartCoroutine(TypeLine(line != null ? line.Text : string.Empty));
    }

    private void CompleteLine()
    {
        if (!_isTyping)
        {
            return;
        }

        if (_typingRoutine != null)
        {
            StopCoroutine(_typingRoutine);
        }

        _typingRoutine = null;
        _isTyping = false;

        if (sfxSource != null)
        {
            sfxSource.pitch = _defaultPitch;
        }

        if (_lines != null && _index < _lines.Count)
        {
            SetText(_lines[_index].Text);
            if (dialogText != null)
            {
                dialogText.color = _currentLineColor;
            }
        }
    }

    private IEnumerator TypeLine(string line)
    {
        _isTyping = true;
        // Resetting to 0 lets the first character play a sound, since unscaledTime minus 0 already
        // exceeds the interval.
        _lastTypeSoundTime = 0f;
        SetText(string.Empty);

        if (string.IsNullOrEmpty(line))
        {
            _isTyping = false;
            yield break;
        }

        float delay = 1f / Mathf.Max(1f, charactersPerSecond);

        for (int i = 0; i < line.Length; i++)
        {
            if (dialogText != null)
            {
                // Each step writes a longer prefix: for "Hi!" the text becomes "H", then "Hi",
                // then "Hi!".
                dialogText.text = line.Substring(0, i + 1);
            }

            if (sfxSource != null && typeClip != null && typeSoundInterval > 0f &&
                Time.unscaledTime - _lastTypeSoundTime >= typeSoundInterval)
            {
                sfxSource.pitch = Random.Range(typePitchRange.x, typePitchRange.y);
                sfxSource.PlayOneShot(typeClip);
                _lastTypeSoundTime = Time.unscaledTime;
            }

            // WaitForSeconds follows Time.timeScale while the sound throttle uses unscaled time,
            // so with timeScale at 0 typing halts.
            yield return new WaitForSeconds(delay);
        }

        _isTyping = false;
        _typingRoutine = null;

        if (sfxSource != null)
        {
            sfxSource.pitch = _defaultPitch;
        }
    }

    private void ShowPanel(bool show)
    {
        if (panelGroup != null)
        {
            if (panelGroup.gameObject.activeSelf != show)
            {
                panelGroup.gameObject.SetActive(show);
            }
            panelGroup.alpha = show ? 1f : 0f;
            panelGroup.blocksRaycasts = show;
            panelGroup.interactable = show;
        }
        else
        {
            gameObject.SetActive(show);
        }
    }
}
