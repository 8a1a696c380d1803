using UnityEngine;

/// <summary>
/// A buy spot placed by ConnectMenu at each of the map's "BuySpots" points.
/// </summary>
public class AmmoSpot : MonoBehaviour
{
    public RoomController rc;

    public Transform thisT;
}
