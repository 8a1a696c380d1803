using UnityEngine;

/// <summary>
/// The in-match chat, enabled by RoomNGUI_Controller once the room controller has been linked.
/// </summary>
public class MultiplayerChat : MonoBehaviour
{
    public RoomController rc;
}
