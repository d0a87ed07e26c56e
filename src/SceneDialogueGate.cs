/*
 * Disables the listed behaviours in Awake and enables them again when the dialog panel raises
 * onDialogFinished. The listener is added in OnEnable and removed in OnDisable, so the gate only
 * reacts while it is enabled.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps listed behaviours disabled until the dialog panel finishes.
/// </summary>
public class SceneDialogueGate : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private DialogPanelController dialogPanel;
    [Tooltip("Components to disable until the initial dialog finishes.")]
    [SerializeField] private List<Behaviour> behavioursToDisable = new List<Behaviour>();

    void Awake()
    {
        SetEnabled(false);
    }

    void OnEnable()
    {
        if (dialogPanel != null)
            dialogPanel.onDialogFinished.AddListener(OnDialogFinished);
    }

    void OnDisable()
    {
        if (dialogPanel != null)
            dialogPanel.onDialogFinished.RemoveListener(OnDialogFinished);
    }

    /// <summary>
    /// Public, so it can also be called directly; calling it more than once just enables the
    /// behaviours again.
    /// </summary>
    public void OnDialogFinished()
    {
        SetEnabled(true);
    }

    private void SetEnabled(bool value)
    {
        foreach (var behaviour in behavioursToDisable)
        {
            // Null entries in the list are skipped.
            if (behaviour != null)
                behaviour.enabled = value;
        }
    }
}
