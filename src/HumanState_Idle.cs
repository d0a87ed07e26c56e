/*
 * Idle state for HumanFSM: it keeps references to the machine and its owner, but OnStart, OnUpdate
 * and OnExit are empty, so nothing happens while it is active.
 */
using UnityEngine;

public class HumanState_Idle : BaseState
{
    private FiniteStateMachine<EnumStatesFSM.HumanStates> _fsm;
    private HumanFSM _self;

    public HumanState_Idle(FiniteStateMachine<EnumStatesFSM.HumanStates> f, HumanFSM s)
    {
        _fsm = f;
        _self = s;
    }

    public override void OnStart()
    {

    }

    public override void OnUpdate()
    {

    }

    public override void OnExit()
    {

    }
}
