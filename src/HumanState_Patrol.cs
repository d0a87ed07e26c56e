using UnityEngine;

/// <summary>
/// Walks the waypoints in a loop and hands off to Suspition once detection reaches 25.
/// </summary>
public class HumanState_Patrol : BaseState
{
    private FiniteStateMachine<EnumStatesFSM.HumanStates> _fsm;
    private HumanFSM _self;
    private Animator _ani;

    /// <summary>
    /// Kept across re-entries, so returning from Suspition resumes at the same waypoint.
    /// </summary>
    private int _CurrentWaypoint;
    private bool HasWaypoint;

    private float _CurrentTimerToDetect;

    public HumanState_Patrol(FiniteStateMachine<EnumStatesFSM.HumanStates> f, HumanFSM s, Animator a)
    {
        _fsm = f;
        _self = s;
        _ani = a;
    }

    public override void OnStart()
    {
        //Comprueba si la IA tiene waypoints en ellos.
        HasWaypoint = System.Linq.Enumerable.Any(_self.PatrolPoints);
        if (HasWaypoint) { _self.ai.destination = _self.PatrolPoints[_CurrentWaypoint].transform.position; }
        WorldStateAI.instance?.AmbientMusicAfterTense();
    }

    public override void OnUpdate()
    {
        //Comprueba si el jugador esta dentro del campo de vision.
        _self.SeeTargetFOV();

        //Si el jugador no esta dentro del campo de vision y el indicador de detección esta llenandose, cada tiempo de 7 segundos,
        //se le restará a la barra de detección.
        if (!_self.IsLookingAtPlayer() && _self.GetDetectionRange() > 0)
        {
            // Decay starts after 3.5 s unseen, since the timer advances at double speed to 7.
            if(_CurrentTimerToDetect >= 7)
            {
                _self.ReduceDetection(0);
            }else
            { 
                _CurrentTimerToDetect += Time.deltaTime * 2;
            }
        }else if(_self.IsLookingAtPlayer())
        { 
            // Seeing the player again restarts the grace period before decay.
            _CurrentTimerToDetect = 0;
        }
        //Si el indicador de detección se llena, el estado de la IA pasa a ser de sospecha.
        if (_self.GetDetectionRange() >= 25)
        {
            // The rest of this update still runs after the change is requested.
            _fsm.ChangeState(EnumStatesFSM.HumanStates.Suspition);
        }
        //Si la IA no tiene waypoints, la IA que estara quieta y toca hasta que el jugador vaya a por ella.
        if (!HasWaypoint)
        {
            if (_ani != null)
            { _ani.SetBool("IsMoving", false); }
            return;
        }

        // Si la IA tiene waypoints, patrullara siguiendo un orden y una vez llegados al último waypoint, volvera a empezar.
        if (_ani != null)
        {
            _ani.SetBool("IsMoving", true);
        }
        // The 0.5 threshold must be above the agent's stopping distance, or a waypoint is never
        // reached.
        if (Vector3.Distance(_self.transform.position, _self.PatrolPoints[_CurrentWaypoint].transform.position) < 0.5f)
        {
            if (_CurrentWaypoint >= _self.PatrolPoints.Length - 1)
            { _CurrentWaypoint = 0; }
            else
            { _CurrentWaypoint++; }

            _self.ai.destination = _self.PatrolPoints[_CurrentWaypoint].transform.position;
        }
    }

    public override void OnExit()
    {

    }
}
