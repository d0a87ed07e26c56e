/*
 * Asset holding the scene that the main menu loads and the fade timings, in seconds, that
 * MainMenuController reads.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "UI/Main Menu Config", fileName = "MainMenuConfig")]
public class MainMenuConfig : ScriptableObject
{
    [Header("Scene Flow")]
    public string GameSceneName = "Game";

    [Tooltip("Fade in duration when the menu scene starts.")]
    public float FadeInDuration = 0.5f;
    [Tooltip("Fade out duration before loading the game scene.")]
    public float FadeOutDuration = 1f;
    [Tooltip("Extra delay after fade out before loading the game scene.")]
    public float PostFadeDelay = 0.5f;
}
