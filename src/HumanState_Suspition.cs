using UnityEngine;

/// <summary>
/// Turns toward the player or last seen point; at 20 or below unseen it returns to Patrol, at 100
/// while seen it goes to Alert.
/// </summary>
public class HumanState_Suspition : BaseState
{
    private FiniteStateMachine<EnumStatesFSM.HumanStates> _fsm;
    private HumanFSM _self;
    private Animator _ani;

    /// <summary>
    /// Not reset in OnStart, so time left over from an earlier stay carries into the next one.
    /// </summary>
    float _Time;

    public HumanState_Suspition(FiniteStateMachine<EnumStatesFSM.HumanStates> f, HumanFSM s, Animator a)
    {
        _fsm = f;
        _self = s;
        _ani = a;
    }

    public override void OnStart()
    {
        WorldStateAI.instance?.TenseMusic();
    }

    public override void OnUpdate()
    {
        // Comprueba que el jugador este en el campo de vision.
        _self.SeeTargetFOV();
        
        //Gira a la IA hacia la última posicion vista del jugador dependiendo si se movió.
        Vector3 PosToLookAt = _self.GetTargetPos() - _self.transform.position;
        // LookRotation gets a zero vector when the target point equals the guard's position.
        _self.transform.rotation = Quaternion.Slerp(_self.transform.rotation, Quaternion.LookRotation(PosToLookAt), 1.5f * Time.deltaTime);

       

        //Si el jugador no esta dentro del campo de vision y el indicador de detección esta llenandose, cada tiempo de 7 segundos,
        //se le restará a la barra de detección.
        //Para la vuelta a partullar.
        //Si el indicador de detección sigue llenandose y el jugador aun esta en su campo de visión, el jugador pasa al estado Alert.
        if (!_self.IsLookingAtPlayer() && _self.GetDetectionRange() > 0)
        {
            // Same 3.5 s grace period as Patrol before detection drains.
            if (_Time >= 7)
            {
                _self.ReduceDetection(0);
            }
            else
            {
                _Time += Time.deltaTime * 2;
            }
        }
        else if (_self.IsLookingAtPlayer())
        {
            _Time = 0;
        }

        // 20 sits below Patrol's 25 entry threshold, so the guard does not bounce between the two
        // states.
        if (_self.GetDetectionRange() <= 20 && !_self.IsLookingAtPlayer())
        { 
            _fsm.ChangeState(EnumStatesFSM.HumanStates.Patrol); 
        }
        // Alert needs the bar to be full and the player to be in sight at the same time.
        if (_self.GetDetectionRange() >= 100 && _self.IsLookingAtPlayer())
        { 
            _fsm.ChangeState(EnumStatesFSM.HumanStates.Alert); 
        }
    }
}
