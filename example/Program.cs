/*
 * Drives the game's code from a console: Main routes output through CollapsingWriter, Host.Start
 * loads the menu scene, and each line read from standard input goes to Host.Execute until input
 * ends. Execute splits a line on spaces and maps its first word to waiting, a button press, typing
 * into a label, a key press, a printout of the scene, or adding a room, another player or a bomb
 * on the network. Click and Type find their target by reflection over the live MonoBehaviours, and
 * Show prints the object tree from its roots down.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// Does Unity's part: loads the menu scene, runs the frames and turns typed commands into the
/// button presses, keys and other clients that a player would bring.
/// </summary>
public static class Host
{
    /// <summary>
    /// Thirty frames per second; click and key run exactly one frame of this length.
    /// </summary>
    public const float FrameTime = 1f / 30f;

    public static void Start(string prefsPath)
    {
        // Set before anything else runs, so every preference read or written later uses this file.
        PlayerPrefs.path = prefsPath;
        Scenes.Register();
        // The name must match the one Scenes.Register passes to Runtime.AddScene, so Register has
        // to run first.
        Application.LoadLevel("_MaintMenu");
        Runtime.Frame(FrameTime);
        Runtime.Frame(FrameTime);
    }

    public static void Execute(string line)
    {
        // Runs of spaces count as one separator. A missing argument makes w[1] or later throw
        // IndexOutOfRangeException, which the catch below prints.
        string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0)
        {
            return;
        }
        try
        {
            switch (w[0])
            {
                // A bare "wait" passes 1.
                case "wait": Runtime.Run(w.Length > 1 ? Number(w[1]) : 1f); break;
                case "click": Click(w[1], w.Length > 2 ? w[2] : null); break;
                // The text is everything after the field name and one space: for "type lbl_Name
                // Bob" the trimmed line has 17 characters and the field name 8, 17 > 13, so
                // Substring(14) gives "Bob"; "type lbl_Name" alone gives an empty string.
                case "type": Type(w[1], line.Trim().Length > 5 + w[1].Length ? line.Trim().Substring(6 + w[1].Length) : string.Empty); break;
                // The key name must match a KeyCode member exactly; Enum.Parse throws otherwise.
                case "key": Runtime.PressKey(Enum.Parse<KeyCode>(w[1])); Runtime.Frame(FrameTime); break;
                case "show": Show(); break;
                // Arguments in order: room name, map, game mode, max players, player count.
                case "room": Room(w[1], w[2], w[3], int.Parse(w[4]), int.Parse(w[5])); break;
                case "player": Player(w); break;
                // Arguments are x, y and z of the bomb.
                case "bomb": PhotonNetwork.Instantiate("Bomb", new Vector3(Number(w[1]), Number(w[2]), Number(w[3])), Quaternion.identity, 0); break;
                default: Console.WriteLine("unknown command: " + w[0]); break;
            }
        }
        catch (Exception e)
        {
            // Every parse error, missing argument or exception from the game code ends here, so
            // one bad line never stops the input loop.
            Console.WriteLine("bad command or argument: " + line.Trim() + " (" + e.Message + ")");
        }
    }

    /// <summary>
    /// Lazy: Click and Type stop pulling as soon as they find a match, so only the first live
    /// behaviour in Runtime's order is used.
    /// </summary>
    static System.Collections.Generic.IEnumerable<MonoBehaviour> Active()
    {
        foreach (Behaviour b in Runtime.Behaviours())
        {
            if (b is MonoBehaviour && Runtime.Live(b))
            {
                yield return (MonoBehaviour)b;
            }
        }
    }

    static float Number(string text)
    {
        // Invariant culture so "1.5" parses the same whatever the machine's locale.
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    /// <summary>A button press: the public method on the active behaviour that has it, then one frame.</summary>
    static void Click(string method, string argument)
    {
        foreach (MonoBehaviour b in Active())
        {
            // GetMethod by name alone throws AmbiguousMatchException when the type has overloads
            // of that name; Execute reports it.
            MethodInfo m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public);
            if (m == null)
            {
                continue;
            }
            ParameterInfo[] parameters = m.GetParameters();
            // Only the first parameter gets a value. A click without an argument passes null,
            // which ChangeType returns as is for reference types but rejects for value types such
            // as int.
            object[] args = parameters.Length == 0 ? null : new object[] { Convert.ChangeType(argument, parameters[0].ParameterType, CultureInfo.InvariantCulture) };
            try
            {
                m.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                // An exception thrown inside the called method is printed here and the frame below
                // still runs.
                Console.WriteLine(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
            }
            Runtime.Frame(FrameTime);
            return;
        }
        Console.WriteLine("no active button calls " + method);
    }

    /// <summary>Typing into an input: the text of the UILabel that a behaviour's field holds.</summary>
    static void Type(string field, string text)
    {
        foreach (MonoBehaviour b in Active())
        {
            // GetField without flags finds public fields only.
            FieldInfo f = b.GetType().GetField(field);
            // The field's type must be exactly UILabel; a subclass field is skipped. No frame is
            // run after typing.
            if (f != null && f.FieldType == typeof(UILabel))
            {
                ((UILabel)f.GetValue(b)).text = text;
                return;
            }
        }
        Console.WriteLine("no input " + field);
    }

    static void Room(string name, string map, string mode, int maxPlayers, int players)
    {
        ExitGames.Client.Photon.Hashtable properties = new ExitGames.Client.Photon.Hashtable();
        properties["MapName"] = map;
        properties["GameMode"] = mode;
        // Stored as a float: RoomController.Start unboxes it with (float), which would throw on an
        // int.
        properties["RoundDuration"] = 600f;
        if (mode == "FFA")
        {
            // Only the FFA mode gets a kill limit.
            properties["KillLimit"] = 50;
        }
        PhotonCloud.AddRoom(name, properties, maxPlayers, players);
    }

    static void Player(string[] w)
    {
        if (PhotonNetwork.room == null)
        {
            Console.WriteLine("not in a room");
            return;
        }
        ExitGames.Client.Photon.Hashtable properties = new ExitGames.Client.Photon.Hashtable();
        // Team 1 and 2 are the two teams RoomController.Update counts; Team, Kills, Deaths and
        // Ping must be ints because RoomController casts them with (int).
        properties["Team"] = int.Parse(w[2]);
        properties["Kills"] = 0;
        properties["Deaths"] = 0;
        properties["Ping"] = 0;
        PhotonPlayer player = PhotonCloud.AddPlayer(w[1], properties);
        // The player is added before the position is parsed, so a line with only one or two
        // coordinates still adds the player and then throws.
        if (w.Length > 3)
        {
            PhotonCloud.Spawn(player, "Player", new Vector3(Number(w[3]), Number(w[4]), Number(w[5])));
        }
    }

    /// <summary>The screen: each active object with its label text or button colour, and the touch layout.</summary>
    static void Show()
    {
        foreach (GameObject go in Runtime.objects)
        {
            // Only roots start a walk; children are reached through the recursion.
            if (go.transform.parent == null)
            {
                Show(go, string.Empty);
            }
        }
        TouchController tc = UnityEngine.Object.FindObjectOfType<TouchController>();
        if (tc)
        {
            foreach (TouchZone z in tc.zones)
            {
                Console.WriteLine("zone " + z.name + (z.shown ? " shown" : " hidden") + " pos " + z.posCm + " size " + z.sizeCm + " rect " + z.rect);
            }
            // Index 5 is the sixth layout box, "Bottom-Right-Qrtr" in the boxes Scenes.Joystick
            // builds; a controller with fewer boxes throws here.
            TouchController.LayoutBox box = tc.layoutBoxes[5];
            Console.WriteLine("box 5 " + box.name + " pos " + box.normalizedPos + " size " + box.normalizedSize + " " + box.anchor);
        }
    }

    static void Show(GameObject go, string path)
    {
        // An inactive object is skipped together with everything under it.
        if (!go.activeSelf)
        {
            return;
        }
        // Paths read like "/Menu/menuScreen/menuLobbyScreen".
        path += "/" + go.name;
        StringBuilder line = new StringBuilder(path);
        UILabel label = go.GetComponent<UILabel>();
        if (label)
        {
            line.Append(" \"" + label.text + "\"");
        }
        UIButton button = go.GetComponent<UIButton>();
        if (button)
        {
            // Pure green and white print by name; any other colour prints its ToString.
            line.Append(" " + (button.defaultColor.Equals(Color.green) ? "green" : button.defaultColor.Equals(Color.white) ? "white" : button.defaultColor.ToString()));
        }
        // Zero positions are left out to keep lines short; world and local position are printed
        // separately.
        if (!go.transform.position.Equals(Vector3.zero))
        {
            line.Append(" at " + go.transform.position);
        }
        if (!go.transform.localPosition.Equals(Vector3.zero))
        {
            line.Append(" local " + go.transform.localPosition);
        }
        Console.WriteLine(line.ToString());
        foreach (Transform child in go.transform)
        {
            Show(child.gameObject, path);
        }
    }
}

/// <summary>Collapses repeated log lines, as Unity's console does.</summary>
class CollapsingWriter : TextWriter
{
    /// <summary>
    /// Every line that is not a repeat goes to this writer.
    /// </summary>
    readonly TextWriter output;
    /// <summary>
    /// The last line written, compared with the next one.
    /// </summary>
    string last;
    int repeats;

    public CollapsingWriter(TextWriter output)
    {
        this.output = output;
    }

    public override Encoding Encoding { get { return output.Encoding; } }

    public override void WriteLine(string value)
    {
        if (value == last)
        {
            // For A, A, A, B the writer prints A, then on B prints "(repeated 2 more times)" and
            // B. The count is only written once a different line follows.
            repeats++;
            return;
        }
        if (repeats > 0)
        {
            output.WriteLine("  (repeated " + repeats + " more times)");
        }
        last = value;
        repeats = 0;
        output.WriteLine(value);
    }

    /// <summary>
    /// Single characters pass straight through without touching the repeat state.
    /// </summary>
    public override void Write(char value)
    {
        output.Write(value);
    }
}

public static class Program
{
    public static void Main(string[] args)
    {
        Console.SetOut(new CollapsingWriter(Console.Out));
        // With no argument the preferences live in playerprefs.txt in the working directory.
        Host.Start(args.Length > 0 ? args[0] : "playerprefs.txt");
        string line;
        // ReadLine gives null at end of input, which ends the program.
        while ((line = Console.ReadLine()) != null)
        {
            Host.Execute(line);
        }
    }
}
