using UnityEngine;


/// <summary>
/// Guard body: health, possession hand-off and death; AI decisions live in HumanFSM.
/// </summary>
public class BaseHuman : MonoBehaviour, IHealth
{
    [SerializeField]private int MaxLife;

    /// <summary>
    /// Starts at MaxLife in Awake; a hit that takes it to 0 or below goes through Death.
    /// </summary>
    private int _CurrentLife;

    private bool _Possesed; 
    public bool FinishPossessAnimation { get; private set; }

    public Weapon OwnWeapon;

    public Animator HumanAni;

    public Key key;

    [SerializeField] private Transform HeadPosition;

    [Header("Ai Components")]
    [SerializeField]private HumanFSM _Fsm;
    [SerializeField]private Animator ani;

    [HideInInspector] public Transform parent;

    PlayerPossessController _pc;

    /// <summary>
    /// Starts at full life and caches the original parent so it can be restored later; CacheParent
    /// refreshes it.
    /// </summary>
    private void Awake()
    {
        _CurrentLife = MaxLife;
        if (parent == null)
        {
            parent = transform.parent;
        }
        if (_Fsm == null)
        {
            _Fsm = GetComponent<HumanFSM>();
        }

    }

    public void CacheParent()
    {
        parent = transform.parent;
    }

    /// <summary>
    /// Si el enemigo es poseido, se desactiva la IA de este, se activa la animacion de poseido y se prepara el jugador para ser poseido.
    /// </summary>
    /// <param name="ppc"></param>
    public void OnPossesion(PlayerPossessController ppc)
    {
        // Stops the AI first so the FSM does not fight the possession animation.
        _Fsm.DesactivateAi();
        HumanAni.SetTrigger("IsInPossessAni");       
        _pc = ppc;
        if(OwnWeapon != null)
        { 
            OwnWeapon.CallUi(true);
        }
        _Possesed = true;
    }

    /// <summary>
    /// Cuando se da la animacion de poseido, a traves de un evento se indica que ha finalizado y se indica que ha finalizado la animación,
    /// se utiliza junto aExecuteAni para reproducir las acciones necesarias.
    /// </summary>
    public void FinishPossesAni()
    {
        // Called by an animation event through ExecuteAniActions when the possession clip ends.
        FinishPossessAnimation = true;
    }

    public Animator GetAni()
    {
        return ani;
    }
    /// <summary>
    /// Si la IA recibe daño, se le resta la vida y se le cambia el estado a alerta.
    /// </summary>
    /// <param name="damage"></param>
    public void GetHit(int damage)
    {
        _CurrentLife -= damage;
        Debug.Log("Got hit " + gameObject);
        // Death returns before the alert switch, because the FSM has already been shut down.
        if (_CurrentLife <= 0)
        {
            Death();
            return;
        }
        _Fsm.SetState(EnumStatesFSM.HumanStates.Alert);
    }

    /// <summary>
    /// Si la IA muere, se indica que ya no esta posseida, apaga la IA y se reproduce la animacion de muerte.
    /// </summary>
    public void Death()
    {
        // A possessed guard is released through the controller; otherwise its own AI is turned
        // off.
        if (_pc != null)
        { 
            _pc.UnPossess(); 
        }else
        {
            _Fsm.DesactivateAi();
        }
        if (OwnWeapon != null && _Possesed)
        { 
            OwnWeapon.CallUi(false); 
        }
        HumanAni.applyRootMotion = true;
        HumanAni.SetTrigger("Death");
        // The collider is disabled so the body no longer blocks or takes hits.
        GetComponent<Collider>().enabled= false;
        // Removes only this component; the animated body stays in the scene.
        Destroy(this);
    }

    public void ReduceTimePerTime(float rate)
    {
        //Moria en el pasado
    }

    public Transform GetHeadPos => HeadPosition;

}
