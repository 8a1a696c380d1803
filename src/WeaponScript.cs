using System;
using UnityEngine;

/// <summary>
/// A weapon held by a player; the HUD shows its clip and reserve bullets.
/// </summary>
public class WeaponScript : MonoBehaviour
{
    public WeaponSettings wSettings = new WeaponSettings();

    [Serializable]
    public class WeaponSettings
    {
        public int bulletsPerClip;

        public int reserveBullets;
    }
}
