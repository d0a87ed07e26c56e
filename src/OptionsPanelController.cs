/*
 * Shows and hides an options panel and drives two volume settings: SFX through a Unity AudioMixer
 * parameter in decibels, and music through the volume of an FMOD bus. Awake hides the panel,
 * resolves the bus, loads both saved values from PlayerPrefs, applies them, sets the sliders
 * without firing their events, and only then marks the controller initialized. After that, slider
 * changes arrive through listeners registered in Awake, OnEnable or Start. Each change is applied,
 * clamped, saved and shown as a percentage label, and an SFX change also plays a preview clip
 * scaled to the new level.
 */
using UnityEngine;
using UnityEngine.UI;
using FMODUnity;
using FMOD.Studio;
using UnityEngine.Audio;
using TMPro;

/// <summary>
/// Handles options panel visibility plus SFX and Music sliders.
/// Wire OnSfxVolumeChanged / OnMusicVolumeChanged to each slider's OnValueChanged (dynamic float).
/// </summary>
public class OptionsPanelController : MonoBehaviour
{
    /// <summary>
    /// When set, visibility is controlled by this group's alpha, raycast and interaction flags;
    /// otherwise this GameObject is activated or deactivated.
    /// </summary>
    [SerializeField] private CanvasGroup panelGroup;

    [Header("Audio")]
    [SerializeField] private AudioSource sfxSource;
    [SerializeField] private AudioClip openClip;
    [SerializeField] private AudioClip closeClip;

    [Header("Mixer (Unity)")]
    [SerializeField] private AudioMixer unityMixer;
    /// <summary>
    /// Name of the exposed mixer parameter that receives the SFX level in decibels.
    /// </summary>
    [SerializeField] private string sfxVolumeParam = "SFXVolume";

    [Header("UI Sliders")]
    [SerializeField] private Slider sfxVolumeSlider;
    [SerializeField] private Slider musicVolumeSlider;

    [Header("UI Labels (optional)")]
    [SerializeField] private TextMeshProUGUI sfxValueLabel;
    [SerializeField] private TextMeshProUGUI musicValueLabel;

    [Header("UI Audio (optional)")]
    [SerializeField] private AudioSource uiAudioSource;
    [SerializeField] private AudioClip sliderPreviewClip;

    /// <summary>
    /// Resolved in Awake and again on demand whenever the cached handle is invalid; the music
    /// slider sets this bus's volume.
    /// </summary>
    [Header("FMOD Buses")]
    [SerializeField] private string fmodMasterBusPath = "bus:/";

    /// <summary>
    /// Keys under which the slider values are stored, always clamped to 0-1 by SaveVolume.
    /// </summary>
    private const string SfxPrefKey = "Audio.Sfx";
    private const string MusicPrefKey = "Audio.Music";

    private Bus fmodMasterBus;
    /// <summary>
    /// Set at the end of InitializeVolumes; until then both slider callbacks return without
    /// applying or saving anything.
    /// </summary>
    private bool initialized;
    /// <summary>
    /// Guards against adding the same listener twice, since Awake, OnEnable and Start all call
    /// RegisterSliderListeners.
    /// </summary>
    private bool listenersRegistered;
    /// <summary>
    /// These flags make the missing-reference and missing-bus warnings appear at most once per
    /// instance.
    /// </summary>
    private bool warnedMissing;
    private bool warnedBusMissing;

    [Header("Debug")]
    [SerializeField] private bool logChanges;

    /// <summary>
    /// The bus is cached before InitializeVolumes so the loaded music level can be applied straight
    /// away, and listeners are added after the sliders are set.
    /// </summary>
    void Awake()
    {
        SetVisible(false);
        CacheFmodBuses();
        InitializeVolumes();
        RegisterSliderListeners();
    }

    void Start()
    {
        // Returns at once when Awake or OnEnable already registered the listeners.
        RegisterSliderListeners();
    }

    public void Show()
    {
        SetVisible(true);
        PlayClip(openClip);
    }

    public void Hide()
    {
        SetVisible(false);
        PlayClip(closeClip);
    }

    public void Toggle()
    {
        // Uses the same test as IsHidden: with a CanvasGroup an alpha below 0.5 counts as hidden,
        // and without one the active flag decides.
        bool show = panelGroup == null
            ? !gameObject.activeSelf
            : panelGroup.alpha < 0.5f;

        SetVisible(show);
        PlayClip(show ? openClip : closeClip);
    }

    void OnEnable()
    {
        RegisterSliderListeners();
        WarnIfMissingRefs();
    }

    void OnDisable()
    {
        // Removing listeners here and adding them in OnEnable keeps one subscription per slider
        // across disable and enable cycles.
        UnregisterSliderListeners();
    }

    /// <summary>
    /// Hiding only zeroes alpha and turns off raycasts and interaction; the object stays active so
    /// listeners and the audio source keep working. Without a CanvasGroup the object itself is
    /// activated or deactivated.
    /// </summary>
    private void SetVisible(bool show)
    {
        if (panelGroup != null)
        {
            // The group's object is reactivated if something turned it off, because hiding depends
            // on alpha rather than on activation.
            if (!panelGroup.gameObject.activeSelf)
                panelGroup.gameObject.SetActive(true);

            panelGroup.alpha = show ? 1f : 0f;
            panelGroup.blocksRaycasts = show;
            panelGroup.interactable = show;
            return;
        }

        // Fallback if no CanvasGroup is wired.
        if (gameObject.activeSelf != show)
            gameObject.SetActive(show);
    }

    private void CacheFmodBuses()
    {
        // A blank path skips the lookup, and a lookup failure is only logged; either way the
        // handle stays invalid and SetFmodMasterVolume tries again later.
        if (!string.IsNullOrWhiteSpace(fmodMasterBusPath))
        {
            try
            {
                fmodMasterBus = RuntimeManager.GetBus(fmodMasterBusPath);
            }
            catch (BusNotFoundException)
            {
                Debug.LogWarning($"OptionsPanelController: FMOD bus not found at '{fmodMasterBusPath}'. Check FMOD bus path in FMOD Studio.", this);
            }
        }
    }

    private void InitializeVolumes()
    {
        // 0.85 is used for either setting when nothing has been saved under its key yet.
        float sfx = LoadVolume(SfxPrefKey, 0.85f);
        float music = LoadVolume(MusicPrefKey, 0.85f);

        ApplySfxVolume(sfx);
        ApplyMusicVolume(music);

        // SetValueWithoutNotify keeps the loaded values from being saved again or playing the
        // preview clip.
        SetSlider(sfxVolumeSlider, sfx);
        SetSlider(musicVolumeSlider, music);
        UpdateValueLabels(sfx, music);
        initialized = true;
    }

    public bool IsHidden()
    {
        if (panelGroup != null)
            return panelGroup.alpha < 0.5f;

        return !gameObject.activeSelf;
    }

    private void PlayClip(AudioClip clip)
    {
        if (sfxSource == null || clip == null) return;
        // PlayOneShot is only attempted on a source that is both active and enabled.
        if (!sfxSource.isActiveAndEnabled) return;

        sfxSource.PlayOneShot(clip);
    }

    private void RegisterSliderListeners()
    {
        // The flag is cleared only by UnregisterSliderListeners, so the calls from Awake, OnEnable
        // and Start add each listener once.
        if (listenersRegistered) return;

        if (sfxVolumeSlider != null)
            sfxVolumeSlider.onValueChanged.AddListener(OnSfxVolumeChanged);

        if (musicVolumeSlider != null)
            musicVolumeSlider.onValueChanged.AddListener(OnMusicVolumeChanged);

        listenersRegistered = true;
    }

    private void UnregisterSliderListeners()
    {
        if (!listenersRegistered) return;

        if (sfxVolumeSlider != null)
            sfxVolumeSlider.onValueChanged.RemoveListener(OnSfxVolumeChanged);

        if (musicVolumeSlider != null)
            musicVolumeSlider.onValueChanged.RemoveListener(OnMusicVolumeChanged);

        listenersRegistered = false;
    }

    public void OnSfxVolumeChanged(float value)
    {
        // Only the SFX label is refreshed; passing null leaves the music label as it was.
        if (!initialized) return;
        ApplySfxVolume(value);
        SaveVolume(SfxPrefKey, value);
        UpdateValueLabels(sfx: value, null);
        // The preview volume follows the new slider value, so the user hears roughly the level
        // they picked.
        PlayUiClip(sliderPreviewClip, PreviewVolume(value));
        if (logChanges) Debug.Log($"SFX slider -> {value:0.00}", this);
    }

    public void OnMusicVolumeChanged(float value)
    {
        if (!initialized) return;
        ApplyMusicVolume(value);
        SaveVolume(MusicPrefKey, value);
        UpdateValueLabels(null, music: value);
        if (logChanges) Debug.Log($"Music slider -> {value:0.00}", this);
    }

    private void ApplySfxVolume(float value)
    {
        SetUnityVolume(sfxVolumeParam, value);
    }

    private void ApplyMusicVolume(float value)
    {
        SetFmodMasterVolume(value);
    }

    private void SetUnityVolume(string parameter, float value)
    {
        if (unityMixer == null || string.IsNullOrWhiteSpace(parameter)) return;

        // UI sliders are 0-1; Unity mixer is typically -80 dB .. 0 dB.
        float dB = LinearToDecibel(value);
        unityMixer.SetFloat(parameter, dB);
    }

    private void SetFmodMasterVolume(float value)
    {
        // A default or unresolved handle is invalid; each call makes one new lookup, and the
        // warning is logged only on the first failure.
        if (!fmodMasterBus.isValid())
        {
            CacheFmodBuses();
            if (!fmodMasterBus.isValid())
            {
                if (!warnedBusMissing)
                {
                    Debug.LogWarning("OptionsPanelController: FMOD master bus is not valid. Check bus path and that banks are loaded.", this);
                    warnedBusMissing = true;
                }
                return;
            }
        }

        // FMOD volume is 0-1
        fmodMasterBus.setVolume(Mathf.Clamp01(value));
    }

    private void PlayUiClip(AudioClip clip, float volumeScale)
    {
        if (uiAudioSource == null || clip == null) return;
        // The scale is clamped to 0-1 before it reaches PlayOneShot.
        uiAudioSource.PlayOneShot(clip, Mathf.Clamp01(volumeScale));
    }

    /// <summary>
    /// Maps 0-1 onto 0.2-1: a slider value of 0 gives 0.2, 0.5 gives 0.6 and 1 gives 1.
    /// </summary>
    private float PreviewVolume(float value)
    {
        // Keep a modest preview level even at low settings.
        return Mathf.Clamp01(0.2f + 0.8f * Mathf.Clamp01(value));
    }

    private void WarnIfMissingRefs()
    {
        // Runs on the first OnEnable only and reports optional references as well as required
        // ones.
        if (warnedMissing) return;

        if (sfxVolumeSlider == null)
            Debug.LogWarning("OptionsPanelController: SFX Volume Slider is not assigned.", this);

        if (musicVolumeSlider == null)
            Debug.LogWarning("OptionsPanelController: Music Volume Slider is not assigned.", this);

        if (sfxValueLabel == null)
            Debug.LogWarning("OptionsPanelController: SFX Value Label is not assigned (optional, for % display).", this);

        if (musicValueLabel == null)
            Debug.LogWarning("OptionsPanelController: Music Value Label is not assigned (optional, for % display).", this);

        if (uiAudioSource == null)
            Debug.LogWarning("OptionsPanelController: UI Audio Source is not assigned (needed for slider preview sound).", this);

        if (sliderPreviewClip == null)
            Debug.LogWarning("OptionsPanelController: Slider Preview Clip is not assigned (needed for slider preview sound).", this);

        warnedMissing = true;
    }

    private float LinearToDecibel(float value)
    {
        // Clamp to avoid -infinity.
        if (value <= 0.0001f) return -80f;
        // Values at or below 0.0001 give -80 dB, matching 20 × log10(0.0001); 0.5 gives about -6
        // dB, and anything above 1 is clamped to 0 dB.
        return Mathf.Log10(Mathf.Clamp(value, 0.0001f, 1f)) * 20f;
    }

    private float LoadVolume(string key, float fallback)
    {
        return PlayerPrefs.GetFloat(key, fallback);
    }

    private void SaveVolume(string key, float value)
    {
        // Save runs on every change, so dragging a slider writes the preferences once per value
        // change.
        PlayerPrefs.SetFloat(key, Mathf.Clamp01(value));
        PlayerPrefs.Save();
    }

    private void SetSlider(Slider slider, float value)
    {
        if (slider == null) return;
        slider.SetValueWithoutNotify(Mathf.Clamp01(value));
    }

    /// <summary>
    /// Nullable arguments let a caller refresh one label and leave the other untouched.
    /// </summary>
    private void UpdateValueLabels(float? sfx, float? music)
    {
        if (sfx.HasValue) SetLabel(sfxValueLabel, sfx.Value);
        if (music.HasValue) SetLabel(musicValueLabel, music.Value);
    }

    private void SetLabel(TextMeshProUGUI label, float value)
    {
        if (label == null) return;
        // For example, 0.856 is rounded to 86 and shown as "86%".
        int percent = Mathf.RoundToInt(Mathf.Clamp01(value) * 100f);
        label.SetText("{0}%", percent);
    }
}
