/*
 * Asset holding one weapon's settings, created from the Create menu. Weapon reads its Damage,
 * MaxAmmo, ShootClip and ShootPitchRange.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "WeaponScriptable", menuName = "Scriptable Objects/WeaponScriptable")]
public class WeaponScriptable : ScriptableObject
{
    public enum WeaponType { Melee, Gun }
    public WeaponType TypeOfWeapon;
    public int Damage;
    public float AttackRate;
    public float NoiseRange;

    [Header("Parammeters if the weapon type is a gun")]
    public int MaxAmmo;
    public Vector2 Recoil;
    public float RechargeTime;

    [Header("Audio")]
    public AudioClip ShootClip;          // drag in Inspector
    /// <summary>
    /// Lower and upper bounds of the random pitch picked for each shot.
    /// </summary>
    public Vector2 ShootPitchRange = new Vector2(0.95f, 1.05f);
}
