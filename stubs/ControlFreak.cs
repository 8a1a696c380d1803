// Small replacement for the Control Freak touch controls: a controller with named zones and layout
// boxes that lays the shown zones out in pixels on a stand-in screen of 160 dpi.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class CFInput
{
    public static TouchController ctrl;
}

[Serializable]
public class TouchZone
{
    public string name;
    public Vector2 posCm, sizeCm;
    public bool shown = true;
    public Rect rect;

    public void Show() { shown = true; }
    public void Hide() { shown = false; }
}

public class TouchController : MonoBehaviour
{
    public enum LayoutAnchor { BOTTOM_LEFT, BOTTOM_CENTER, BOTTOM_RIGHT, MID_LEFT, MID_CENTER, MID_RIGHT, TOP_LEFT, TOP_CENTER, TOP_RIGHT }

    [Serializable]
    public class LayoutBox
    {
        public string name;
        public Vector2 normalizedPos, normalizedSize;
        public LayoutAnchor anchor;

        public LayoutBox(string name, float x, float y, float width, float height, LayoutAnchor anchor)
        {
            this.name = name;
            normalizedPos = new Vector2(x, y);
            normalizedSize = new Vector2(width, height);
            this.anchor = anchor;
        }

        LayoutBox() { }
    }

    /// <summary>
    /// Fixed at 160 here; Control Freak reads the screen's real dpi.
    /// </summary>
    public const float dpi = 160f;
    public LayoutBox[] layoutBoxes = new LayoutBox[0];
    public List<TouchZone> zones = new List<TouchZone>();

    void Awake() { CFInput.ctrl = this; }

    public TouchZone GetZone(string name) { return zones.Find(z => z.name == name); }

    public void Layout()
    {
        float pixelsPerCm = dpi / 2.54f;
        foreach (TouchZone z in zones)
            if (z.shown) z.rect = new Rect(z.posCm.x * pixelsPerCm, z.posCm.y * pixelsPerCm, z.sizeCm.x * pixelsPerCm, z.sizeCm.y * pixelsPerCm);
    }
}
