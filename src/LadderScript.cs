using UnityEngine;

/// <summary>
/// Marks a ladder of the map; ConnectMenu adds it to each of the "Ladders" points.
/// </summary>
public class LadderScript : MonoBehaviour
{
}
