/*
 * Spawns bullets at a muzzle transform using settings from a WeaponScriptable asset and plays a
 * shot sound at a random pitch. Player and AI shots keep separate ammo counts, both filled to
 * MaxAmmo in Start. Only player shots check the count and report it through the static UpdateText
 * event, while CallUi raises ShowText with the maximum ammo.
 */
using System;
using UnityEngine;

public class Weapon : MonoBehaviour
{
    public WeaponScriptable WeaponInfo;
    [SerializeField] private Transform T_BulletPos;
    [SerializeField] private GameObject GO_bullet;
    [SerializeField] private AudioSource sfxSource;
    private int _CurrentAmmoEnemy;
    private int _CurrentAmmoForPlayer;
    /// <summary>
    /// Static events shared by every Weapon instance; UI_Manager subscribes to both.
    /// </summary>
    public static Action<bool, int> ShowText;
    public static Action<int> UpdateText;

    void Start()
    {
        if (WeaponInfo == null)
        {
            Debug.Log("This gameobject doesnt have info: " + gameObject);
            this.enabled = false;
            return;
        }
        _CurrentAmmoEnemy = WeaponInfo.MaxAmmo;
        _CurrentAmmoForPlayer = WeaponInfo.MaxAmmo;
    }

    public void CallUi(bool enable)
    {
        ShowText?.Invoke(enable, WeaponInfo.MaxAmmo);
    }

    public void ShootPlayer()
    {
        // An empty count silently skips the shot, with no sound and no UI update.
        if (_CurrentAmmoForPlayer <= 0) return;

        var bullet = Instantiate(GO_bullet, T_BulletPos.position, T_BulletPos.rotation);

        // Passing 0 keeps the prefab's bullet speed, so only the damage comes from WeaponInfo.
        bullet.GetComponent<Bullet>().SetParammeters(0f, WeaponInfo.Damage);

        _CurrentAmmoForPlayer--;

        UpdateText?.Invoke(_CurrentAmmoForPlayer);

        PlayShootSfx();
    }

    /// <summary>
    /// Uses no ammo check and counts the guard's own ammo. The bullet damage comes from WeaponInfo
    /// and its speed from the prefab.
    /// </summary>
    public void ShootAi()
    {
        var bullet = Instantiate(GO_bullet, T_BulletPos.position, T_BulletPos.rotation);
        bullet.GetComponent<Bullet>().SetParammeters(0f, WeaponInfo.Damage);
        _CurrentAmmoEnemy--;
        PlayShootSfx();
    }

    private void PlayShootSfx()
    {
        if (sfxSource == null || WeaponInfo == null) return;
        AudioClip clip = WeaponInfo.ShootClip;
        if (clip == null) return;
        // The source's pitch is saved so it can be put back right after the shot is started.
        float originalPitch = sfxSource.pitch;
        Vector2 r = WeaponInfo.ShootPitchRange;
        // A new pitch is picked for each shot; with the default range it lies between 0.95 and
        // 1.05.
        sfxSource.pitch = UnityEngine.Random.Range(r.x, r.y);
        sfxSource.PlayOneShot(clip);
        sfxSource.pitch = originalPitch;
    }
}
