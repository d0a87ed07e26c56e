using UnityEngine;


/// <summary>
/// Shoots while a forward ray hits the player, otherwise chases or turns toward the player.
/// </summary>
public class HumanState_Attack : BaseState
{
    private FiniteStateMachine<EnumStatesFSM.HumanStates> _fsm;
    private HumanFSM _self;

    private bool _IsOnSightPlayer;
    private float _CurrentTimer;
    private float _MaxWeaponTimer;
    private Animator _ani;

    private bool _FirstTimeAttack = true;

    public HumanState_Attack(FiniteStateMachine<EnumStatesFSM.HumanStates> f, HumanFSM s, Animator ani)
    {
        _fsm = f;
        _self = s;
        _ani = ani;
    }

    public override void OnStart()
    {
        _MaxWeaponTimer = _self.weaponinfo.WeaponInfo.AttackRate;
        // The timer starts full, but the first shot is fired by the _FirstTimeAttack path anyway.
        _CurrentTimer = _MaxWeaponTimer;
    }

    public override void OnUpdate()
    {
        if(PlayerDetected())
        {
            Attack();
            _ani.SetBool("TargetSight", true);
            return;
        }
        
            // Losing the ray resets the state, so the next sighting fires at once before the
            // interval timer applies.
            _FirstTimeAttack = true;
            _CurrentTimer = 0;
            Movement();
            _ani.SetBool("TargetSight", false);
      
    }

    public override void OnExit()
    {

    }

    /// <summary>
    /// Para la disparar la IA.
    /// </summary>
    public void Attack()
    {   
        // Comprueba si el booleano de disparar que se activa por un evento de animacion esta en true.
        if(!_self.CanShoot)
        { 
            // Waits for the animation event that sets CanShoot, so no shot lands before the aim
            // pose.
            return;
        }

        //Comprueba la primera vez de disparo.
        if (_FirstTimeAttack)
        {
            _self.weaponinfo.ShootAi();
            _FirstTimeAttack = false;
           
        }
        //cada intervalo de tiempo que le lleva cargar la siguiente bala, la IA vuelve a disparar.
        else
        {
            _CurrentTimer += Time.deltaTime;
            // With AttackRate 1, shots are spaced just over 1 s apart after the first one.
            if (_CurrentTimer > _MaxWeaponTimer)
            {
                _self.weaponinfo.ShootAi();
                _CurrentTimer = 0;
            }
        }   
    }

    /// <summary>
    /// Indica el movimiento de la IA dependiendo si esta viendo al jugador. El jugador la podra esquivar y la IA le girara.
    /// </summary>
    public void Movement()
    {
        //Comprueba si el jugador esta dentro del rango de vision de la IA.
        _self.SeeTargetFOV();

        // Si el jugador esta siendo detectado por la IA, la IA dejara de moverse y girara hacia el jugador siempre.
        if (_self.IsDetectingPlayer)
        {
            // Agent rotation is disabled so the manual Slerp toward the player is not overridden.
            _self.ai.isStopped = true;
            _self.ai.updateRotation = false;

            Vector3 direction = _self.player.transform.position - _self.transform.position;
            // Flattened so the guard only yaws and never tilts toward a higher or lower player.
            direction.y = 0f;

            if (direction != Vector3.zero)
            {
                Quaternion targetRot = Quaternion.LookRotation(direction);
                _self.transform.rotation = Quaternion.Slerp(_self.transform.rotation, targetRot, 5f * Time.deltaTime);
            }
        }
        //Si no esta detectado por el jugador, se movera hacia la posición del jugador.
        else
        {
            _self.ai.destination = _self.player.transform.position;
            _self.ai.isStopped = false;
            _self.ai.updateRotation = true;
        }
    }

    /// <summary>
    /// Le indica a la IA que si el jugador esta detras de un obstaculo, le atacara de igual modo. Para ello
    /// utilizara rayos que calculan si alguno de los objetos que reciben es el jugador.
    /// </summary>
    public bool PlayerDetected()
    {
        // Hits along the ray are all checked, so cover between guard and player does not block
        // this test up to 50 units.
        RaycastHit[] raycast = Physics.RaycastAll(_self.transform.position, _self.transform.forward, 50);
        foreach (RaycastHit sigthAtPlayer in raycast)
        {
            // Matches only the player's own collider object, not a child collider.
            if (sigthAtPlayer.collider.gameObject == _self.player)
            {
                return true;
            }
        }
        return false;
    }
}
