using System;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

/// <summary>
/// The player: life, key and state; while possessing it holds the guard's weapon and animator, and
/// the Attack action fires that weapon.
/// </summary>
public class PlayerBase : MonoBehaviour, IHealth
{
    [SerializeField]private int MaxLife = 3;
    private int _CurrentLife;

    public bool HasKey { get; set; }
    public PlayerState State { get; private set; }

    public static Action<int> UpdateLifeUI;

    private Weapon _HumanWeapon;
    private Animator _HumanAni;
    private InputAction _AttackInput;

    private void Awake()
    {
        _CurrentLife = MaxLife;
        _AttackInput = InputSystem.actions.FindAction("Attack");
    }

    private void OnEnable()
    {
        if (_AttackInput != null)
        {
            _AttackInput.Enable();
            _AttackInput.performed += OnAttackInput;
        }
    }

    private void OnDisable()
    {
        if (_AttackInput != null)
        {
            _AttackInput.performed -= OnAttackInput;
            _AttackInput.Disable();
        }
    }

    /// <summary>
    /// Only a possessing player with a weapon in hand shoots.
    /// </summary>
    private void OnAttackInput(InputAction.CallbackContext ctx)
    {
        if (State == PlayerState.Possesed && _HumanWeapon != null)
        {
            _HumanWeapon.ShootPlayer();
        }
    }

    public void SetState(PlayerState state)
    {
        State = state;
    }

    /// <summary>
    /// Keeps the possessed guard's weapon and animator; nulls clear them on release.
    /// </summary>
    public void GetHumanComponents(Weapon weapon, Animator ani)
    {
        _HumanWeapon = weapon;
        _HumanAni = ani;
    }

    public void OnPossesion()
    {
        UpdateLifeUI?.Invoke(_CurrentLife);
    }

    public void GetHit(int damage)
    {
        _CurrentLife -= damage;
        UpdateLifeUI?.Invoke(_CurrentLife);
        if (_CurrentLife <= 0)
        {
            Death();
        }
    }

    /// <summary>
    /// Restarts the level by reloading the active scene.
    /// </summary>
    public void Death()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
