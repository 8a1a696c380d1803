// Stand-in for the Unity engine (UnityEngine): value types, PlayerPrefs kept in a text file, and the
// small engine services the scripts touch. The immediate-mode GUI draws nothing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero { get { return new Vector2(0, 0); } }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:0.0#}, {1:0.0#})", x, y); }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static float Distance(Vector3 a, Vector3 b)
        {
            Vector3 d = a - b;
            return (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * Math.Clamp(t, 0f, 1f); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:0.0#}, {1:0.0#}, {2:0.0#})", x, y, z); }
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }
        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            Quaternion q = new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t);
            float n = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return n > 0 ? new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n) : identity;
        }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1, 1, 1, 1); } }
        public static Color green { get { return new Color(0, 1, 0, 1); } }
        public static Color yellow { get { return new Color(1, 0.92f, 0.016f, 1); } }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "RGBA({0:0.###}, {1:0.###}, {2:0.###}, {3:0.###})", r, g, b, a); }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public bool Contains(Vector2 p) { return p.x >= x && p.x < x + width && p.y >= y && p.y < y + height; }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "(x:{0:0.##}, y:{1:0.##}, width:{2:0.##}, height:{3:0.##})", x, y, width, height); }
    }

    public static class Random
    {
        internal static System.Random generator = new System.Random();
        public static int Range(int min, int max) { return generator.Next(min, max); }
    }

    /// <summary>A real store of ints, floats and strings, kept in the text file at <see cref="path"/>.</summary>
    public static class PlayerPrefs
    {
        public static string path = "playerprefs.txt";
        internal static Dictionary<string, object> store;

        static Dictionary<string, object> Store()
        {
            if (store != null) return store;
            store = new Dictionary<string, object>();
            if (File.Exists(path))
                foreach (string line in File.ReadAllLines(path))
                {
                    string[] p = line.Split('\t');
                    if (p.Length != 3) continue;
                    store[p[0]] = p[1] == "int" ? int.Parse(p[2]) : p[1] == "float" ? float.Parse(p[2], CultureInfo.InvariantCulture) : (object)p[2];
                }
            return store;
        }

        /// <summary>
        /// Every set rewrites the whole file at once, unlike Unity, whose PlayerPrefs keeps changes
        /// in memory until PlayerPrefs.Save or quitting writes them.
        /// </summary>
        static void Set(string key, object value)
        {
            Store()[key] = value;
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, object> e in store)
                lines.Add(e.Key + "\t" + (e.Value is int ? "int" : e.Value is float ? "float" : "string") + "\t" + Convert.ToString(e.Value, CultureInfo.InvariantCulture));
            File.WriteAllLines(path, lines);
        }

        static T Get<T>(string key, T fallback)
        {
            object value;
            return Store().TryGetValue(key, out value) && value is T ? (T)value : fallback;
        }

        public static bool HasKey(string key) { return Store().ContainsKey(key); }
        public static int GetInt(string key) { return Get(key, 0); }
        public static float GetFloat(string key) { return Get(key, 0f); }
        public static string GetString(string key) { return Get(key, ""); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (Component c in Runtime.ActiveComponents()) if (c is Camera && c.tag == "MainCamera") return (Camera)c;
                return null;
            }
        }
    }

    public class AudioSource : Behaviour { public float volume = 1f; }
    public static class AudioListener { public static float volume = 1f; }
    public enum CursorLockMode { None, Locked, Confined }
    public static class Cursor { public static CursorLockMode lockState; public static bool visible = true; }
    /// <summary>
    /// A fixed string here, whereas Unity reports the running device's model.
    /// </summary>
    public static class SystemInfo { public static string deviceModel = "Stand-in device"; }
    public class Texture : Object { }
    public class Texture2D : Texture { }

    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class HideInInspector : Attribute { }

    public class GUISkin { }
    public class GUIStyle { }
    public class GUILayoutOption { }
    public class Event
    {
        public Vector2 mousePosition;
        /// <summary>
        /// One shared event that nothing updates, so mousePosition stays as last assigned; Unity
        /// replaces Event.current for each GUI event.
        /// </summary>
        public static Event current = new Event();
    }

    public static class GUI
    {
        public static GUISkin skin;
        public static bool enabled = true;
        public static Color color = Color.white;
        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        /// <summary>
        /// Returns the text unchanged, so no typing reaches it; in Unity it returns the text as the
        /// user has edited it.
        /// </summary>
        public static string TextField(Rect position, string text, int maxLength) { return text; }
        /// <summary>
        /// Never reports a click, while Unity returns true when the button is clicked.
        /// </summary>
        public static bool Button(Rect position, string text) { return false; }
        public static void Box(Rect position, string text) { }
        public static void DrawTexture(Rect position, Texture image) { }
    }

    public static class GUILayout
    {
        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static Vector2 BeginScrollView(Vector2 scroll, bool alwaysHorizontal, bool alwaysVertical, params GUILayoutOption[] options) { return scroll; }
        public static void EndScrollView() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void BeginHorizontal(string style, params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
    }

    public static class GUILayoutUtility
    {
        /// <summary>
        /// Always an empty rect, while Unity gives the rect of the last laid-out element during a
        /// repaint.
        /// </summary>
        public static Rect GetLastRect() { return new Rect(); }
    }
}
