/*
 * On entry, fires the animator's SetPanicState trigger and reports the owner to WorldStateAI as in
 * chaos, skipping the report when no instance exists. OnUpdate, Run, TryToEscape and Scared have
 * empty bodies.
 */
using UnityEngine;

public class HumanState_Panic : BaseState
{
    private FiniteStateMachine<EnumStatesFSM.HumanStates> _fsm;
    private HumanFSM _self;
    private Animator _ani;

    float _Time;

    public HumanState_Panic(FiniteStateMachine<EnumStatesFSM.HumanStates> f, HumanFSM s, Animator a)
    {
        _fsm = f;
        _self = s;
        _ani = a;
    }

    public override void OnStart()
    {
        _ani.SetTrigger("SetPanicState");
        WorldStateAI.instance?.SetInChaos(_self);
    }

    public override void OnUpdate()
    {

    }

    public void Run()
    {

    }

    public void TryToEscape()
    {

    }

    public void Scared()
    {

    }
}
