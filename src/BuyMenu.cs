using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The armory's weapon table, on the room controller. Slot 1 is primary, 2 secondary, 3 special.
/// </summary>
public class BuyMenu : MonoBehaviour
{
    public List<PlayerWeapons.WeaponSet> primaryWeaponsTmp = new List<PlayerWeapons.WeaponSet>();

    public List<PlayerWeapons.WeaponSet> secondaryWeaponsTmp = new List<PlayerWeapons.WeaponSet>();

    public List<PlayerWeapons.WeaponSet> specialWeaponsTmp = new List<PlayerWeapons.WeaponSet>();

    [HideInInspector]
    public int selectedPrimary;

    [HideInInspector]
    public int selectedSecondary;

    [HideInInspector]
    public int selectedSpecial;

    [HideInInspector]
    public int lastSelectedWeapon;

    /// <summary>
    /// The weapon selected for the given slot.
    /// </summary>
    public PlayerWeapons.WeaponSet SelectedSet(int weaponType)
    {
        if (weaponType == 1)
        {
            return primaryWeaponsTmp[selectedPrimary];
        }
        if (weaponType == 2)
        {
            return secondaryWeaponsTmp[selectedSecondary];
        }
        return specialWeaponsTmp[selectedSpecial];
    }

    /// <summary>
    /// Puts the weapon last bought into our player's hands, replacing the one it held.
    /// </summary>
    public void InvokeApplyWeapon()
    {
        PlayerWeapons playerWeapons = GetComponent<RoomController>().ourPlayer.playerWeapons;
        if (playerWeapons.currentSelectedWeapon)
        {
            Destroy(playerWeapons.currentSelectedWeapon.gameObject);
        }
        Transform hands = playerWeapons.transform;
        GameObject weapon = Instantiate(SelectedSet(lastSelectedWeapon).weapon.gameObject, hands.position, hands.rotation) as GameObject;
        weapon.transform.parent = hands;
        playerWeapons.currentSelectedWeapon = weapon.GetComponent<WeaponScript>();
    }
}
