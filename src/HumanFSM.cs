using EnumStatesFSM;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Guard brain: runs the current state every frame and hands vision queries on to the guard's
/// AILook.
/// </summary>
public class HumanFSM : MonoBehaviour
{
    public Weapon weaponinfo;
    public NavMeshAgent ai;
    public GameObject player;
    public Transform[] PatrolPoints = new Transform[0];

    [SerializeField]private AILook _Look;
    [SerializeField]private Animator _Ani;

    private FiniteStateMachine<HumanStates> _Fsm;
    private bool _IsActive = true;

    /// <summary>
    /// Set by the aim animation event through ExecuteAniActions.StartShoot.
    /// </summary>
    public bool CanShoot { get; private set; }

    public bool IsDetectingPlayer => _Look.IsLookingAtPlayer();

    public HumanStates CurrentState => _Fsm.CurrentState;

    private void Awake()
    {
        if (ai == null)
        {
            ai = GetComponent<NavMeshAgent>();
        }
        if (_Look == null)
        {
            _Look = GetComponent<AILook>();
        }
        if (_Ani == null)
        {
            _Ani = GetComponentInChildren<Animator>();
        }

        _Fsm = new FiniteStateMachine<HumanStates>();
        _Fsm.AddState(HumanStates.Idle, new HumanState_Idle(_Fsm, this));
        _Fsm.AddState(HumanStates.Patrol, new HumanState_Patrol(_Fsm, this, _Ani));
        _Fsm.AddState(HumanStates.Suspition, new HumanState_Suspition(_Fsm, this, _Ani));
        // A human without a weapon panics instead of attacking.
        if (weaponinfo != null)
        {
            _Fsm.AddState(HumanStates.Alert, new HumanState_Attack(_Fsm, this, _Ani));
        }
        else
        {
            _Fsm.AddState(HumanStates.Alert, new HumanState_Panic(_Fsm, this, _Ani));
        }
    }

    /// <summary>
    /// The player is read here, after WorldStateAI.instance has been set in its Awake.
    /// </summary>
    private void Start()
    {
        if (player == null)
        {
            player = WorldStateAI.instance.GetPlayer();
        }
        _Fsm.ChangeState(HumanStates.Patrol);
    }

    private void Update()
    {
        if (_IsActive)
        {
            _Fsm.OnUpdate();
        }
    }

    public void SetShoot(bool value)
    {
        CanShoot = value;
    }

    public void SetState(HumanStates state)
    {
        _Fsm.ChangeState(state);
    }

    /// <summary>
    /// Stops the agent and the state machine for good, and takes this human off the living list.
    /// </summary>
    public void DesactivateAi()
    {
        _IsActive = false;
        ai.isStopped = true;
        WorldStateAI.instance?.RemoveLivingBeing(this);
    }

    public void SeeTargetFOV() => _Look.SeeTargetFOV();

    public bool IsLookingAtPlayer() => _Look.IsLookingAtPlayer();

    public float GetDetectionRange() => _Look.GetDetectionRange();

    public void ReduceDetection(int ArrayNumber) => _Look.ReduceDetection(ArrayNumber);

    public Vector3 GetTargetPos() => _Look.GetTargetPos();
}
