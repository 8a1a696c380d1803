using UnityEngine;

/// <summary>
/// A player in the match, on every client. Damage arrives through the DamageRemote RPC; the first
/// time health falls to 0 the room controller hears of the kill.
/// </summary>
public class PlayerManager : Photon.MonoBehaviour
{
    public PlayerWeapons playerWeapons;

    public int health = 100;

    [HideInInspector]
    public bool playerKilled;

    /// <summary>
    /// values[1] is the damage taken.
    /// </summary>
    [PunRPC]
    public void DamageRemote(int[] values, int killerID)
    {
        health -= values[1];
        if (health <= 0 && !playerKilled)
        {
            playerKilled = true;
            FindObjectOfType<RoomController>().PlayerKilled(GetComponent<PhotonView>().owner, killerID);
        }
    }
}
