using UnityEngine;

/// <summary>
/// Settings shared by the menu and the match. Money is never kept plainly: a cash amount is stored
/// as cnst - amount.
/// </summary>
public static class GameSettings
{
    public static string errorText = string.Empty;

    public static GUISkin guiSkin;

    public static GUIStyle createRoomOptionsStyle;

    public static int cnst = 7340033;
}
