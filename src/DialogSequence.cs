/*
 * Stores a dialog's lines as an asset. GetLines returns the colored Lines list when it has
 * entries, and otherwise builds white lines from the hidden LegacyLines strings.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "UI/Dialog Sequence", fileName = "DialogSequence")]
public class DialogSequence : ScriptableObject
{
    [Header("Lines")]
    public List<DialogLine> Lines = new List<DialogLine>();

    [Header("Legacy (auto)")]
    [HideInInspector]
    public List<string> LegacyLines = new List<string>();

    public List<DialogLine> GetLines()
    {
        if (Lines != null && Lines.Count > 0)
        {
            return Lines;
        }

        // Built anew on each call; it stays empty when both lists are empty.
        List<DialogLine> converted = new List<DialogLine>();
        if (LegacyLines != null)
        {
            foreach (string line in LegacyLines)
            {
                converted.Add(new DialogLine { Text = line, Color = Color.white });
            }
        }

        return converted;
    }
}
