/*
 * Forwards calls on the animated object to its owner: FinishPossesionAni marks the BaseHuman's
 * possess animation as done, and StartShoot enables shooting on HumanFSM. Awake fills in a missing
 * Animator or BaseHuman, but _fsm must be assigned in the inspector.
 */
using UnityEngine;

public class ExecuteAniActions : MonoBehaviour
{
    [SerializeField]private BaseHuman bh;
    [SerializeField]private HumanFSM _fsm;
    [SerializeField]private Animator _Ani;

    private void Awake()
    {
        if (_Ani == null)
        {
            _Ani = GetComponent<Animator>();

        }
        if (bh == null)
        {
            bh = GetComponentInParent<BaseHuman>();

        }
    }

    public void FinishPossesionAni()
    {
        bh.FinishPossesAni();
    }

    public void StartShoot()
    {
        _fsm.SetShoot(true);
    }

}
