using System;
using UnityEngine;

/// <summary>
/// The weapon a player holds. A WeaponSet is one entry of the armory: the weapon prefab and its
/// price, kept also as cnst - weaponCost.
/// </summary>
public class PlayerWeapons : MonoBehaviour
{
    public WeaponScript currentSelectedWeapon;

    [Serializable]
    public class WeaponSet
    {
        public WeaponScript weapon;

        public int weaponCost;

        public int obfuscatedPrice;
    }
}
