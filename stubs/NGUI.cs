// Small replacement for the NGUI interface library: widgets with anchors, labels, buttons, and the
// helpers that add and remove child rows.
using System;
using UnityEngine;

public class UIRect : MonoBehaviour
{
    [Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public int absolute;
    }

    public AnchorPoint leftAnchor = new AnchorPoint();
    public AnchorPoint rightAnchor = new AnchorPoint();
}

public class UIWidget : UIRect { }

public class UILabel : UIWidget
{
    public string text = "";
}

public class UIButton : MonoBehaviour
{
    public Color defaultColor = Color.white;
}

public static class NGUITools
{
    /// <summary>A copy of the prefab placed under parent.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab, parent.transform.position, Quaternion.identity);
        go.transform.parent = parent.transform;
        return go;
    }

    /// <summary>Takes every child out at once and destroys it at the end of the frame.</summary>
    public static void DestroyChildren(Transform t)
    {
        foreach (Transform child in t)
        {
            child.parent = null;
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }
}
