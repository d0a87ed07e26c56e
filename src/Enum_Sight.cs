/*
 * Three sight ranges, ordered from Close through Medium to Far.
 */
using UnityEngine;

public enum Enum_Sight
{
    Close,
    Medium,
    Far
}
