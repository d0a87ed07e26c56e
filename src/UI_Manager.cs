/*
 * Updates an ammo counter and a life counter from static events raised by Weapon and PlayerBase,
 * subscribing in OnEnable and unsubscribing in OnDisable. The ammo text shows current over max,
 * where max is the value from the last ShowText call that enabled the display.
 */
using TMPro;
using UnityEngine;

public class UI_Manager : MonoBehaviour
{
    [Header("Player Ammo")]
    [SerializeField] private TextMeshProUGUI AmmoText;

    private int _MaxAmmo;

    [Header("Player Possesion")]
    [SerializeField] private TextMeshProUGUI LifeText;

    private void OnEnable()
    {
        Weapon.ShowText += SetActiveAmmoText;
        Weapon.UpdateText += AmmoUpdateText;
        PlayerBase.UpdateLifeUI += SetLifeText;
    }

    private void OnDisable()
    {
        Weapon.ShowText -= SetActiveAmmoText;
        Weapon.UpdateText -= AmmoUpdateText;
        PlayerBase.UpdateLifeUI -= SetLifeText;
    }

    /// <summary>
    /// Enabling resets the display to full, for example 12 shows "12/12"; disabling only hides the
    /// text and keeps _MaxAmmo.
    /// </summary>
    public void SetActiveAmmoText(bool enable, int MaxAmmo)
    {
        if (enable)
        {
            AmmoText.enabled = enable;
            AmmoText.SetText(MaxAmmo.ToString() + "/" + MaxAmmo.ToString());
            _MaxAmmo = MaxAmmo;
            return;
        }

        AmmoText.enabled = enable;
    }

    public void AmmoUpdateText(int currentAmmo)
    {
        // Uses the max stored by the last enabling call, so a count of 7 after "12/12" shows
        // "7/12".
        AmmoText.SetText(currentAmmo.ToString() + "/" + _MaxAmmo.ToString());
    }

    public void SetLifeText(int newlife)
    {
        // Life at zero or below hides the text instead of showing the number.
        if (newlife <= 0) { LifeText.enabled = false; return; }
        if (LifeText.enabled == false) LifeText.enabled = true;

        LifeText.SetText(newlife.ToString());
    }

}
