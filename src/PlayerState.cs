/*
 * Lists three player modes: Normal, Possesed and OnAnimation.
 */
using UnityEngine;

public enum PlayerState
{
    Normal,
    Possesed,
    OnAnimation
}
