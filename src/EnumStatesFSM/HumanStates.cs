/*
 * Names the four states a human's state machine can take.
 */
using UnityEngine;

namespace EnumStatesFSM
{
    public enum HumanStates
    {
        Idle,
        Patrol,
        Suspition,
        Alert
    }
}
