/*
 * Builds in code the objects Unity would load from files. Register first makes the prefabs, then
 * registers a builder for the menu scene and one shared builder for all three maps, so every map
 * has the same layout. The menu builder creates the camera and ConnectMenu with its nested screens
 * and hands the remaining empty fields to Fill; the map builder lays out reference points and the
 * HUD. Resources.Load calls use the same names as the objects given to Runtime.MakePrefab, so
 * prefabs must exist before any scene is built.
 */
using System.Reflection;
using UnityEngine;

/// <summary>
/// What Unity's scene and prefab files would hold: the menu scene, the three map scenes and the
/// prefabs they instantiate.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Each name becomes a scene and one ConnectMenu map entry, in this order.
    /// </summary>
    public static readonly string[] Maps = { "Desert", "Forest", "Combat" };

    public static void Register()
    {
        // Must come before the scene builders run, since Menu and Map load these prefabs by name.
        MakePrefabs();
        Runtime.AddScene("_MaintMenu", Menu);
        foreach (string map in Maps)
        {
            Runtime.AddScene(map, Map);
        }
    }

    static void Menu()
    {
        GameObject cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.AddComponent<AudioSource>();

        GameObject menu = new GameObject("Menu");
        ConnectMenu cm = menu.AddComponent<ConnectMenu>();
        cm.networkVersion = "1.0";
        cm.bugReportLing = "https://bugs.example/report";
        cm.availableMaps = new ConnectMenu.AvailableMaps[Maps.Length];
        // One AvailableMaps entry per map name, in the order of Maps.
        for (int i = 0; i < Maps.Length; i++)
        {
            cm.availableMaps[i] = new ConnectMenu.AvailableMaps();
            cm.availableMaps[i].mapName = Maps[i];
        }
        cm.roomControllerPrefab = (GameObject)Resources.Load("RoomController");
        cm.buySpotPrefab = (GameObject)Resources.Load("BuySpot");
        cm.roomItemPrefab = (GameObject)Resources.Load("RoomRow");
        // The screens are nested: the menu holds menuScreen, which holds the lobby and create
        // screens; the lobby holds roomItemScroll, which holds roomItemGrid.
        cm.menuScreen = Child(menu, "menuScreen");
        cm.menuLobbyScreen = Child(cm.menuScreen, "menuLobbyScreen");
        cm.menuCreateScreen = Child(cm.menuScreen, "menuCreateScreen");
        cm.roomItemScroll = Child(cm.menuLobbyScreen, "roomItemScroll");
        cm.roomItemGrid = Child(cm.roomItemScroll, "roomItemGrid");
        cm.joystick = Joystick(menu);

        GameServices_Manager gs = menu.AddComponent<GameServices_Manager>();
        gs.cMenu = cm;
        // Fill runs after the explicit assignments because it skips fields that are already set,
        // so those objects survive.
        Fill(cm);
        Fill(gs);
        // menuErrorTextScreen, joystickScreen, joystickManager, btn_JoinServer and btn_RestartApp
        // are not set above; they exist only because Fill created them, else SetActive would throw
        // on null.
        foreach (GameObject hidden in new GameObject[] { cm.menuScreen, cm.menuCreateScreen, cm.menuErrorTextScreen, cm.joystickScreen, cm.joystick, cm.joystickManager, cm.btn_JoinServer, cm.btn_RestartApp })
        {
            hidden.SetActive(false);
        }
    }

    static void Map()
    {
        GameObject points = new GameObject("_ReferencePoints");
        // Child sets world positions; the parents here sit at the origin.
        Child(points, "WelcomeCamera", 0, 10, -10);
        GameObject buySpots = Child(points, "BuySpots");
        Child(buySpots, "BuySpot1", 5, 0, 0);
        Child(buySpots, "BuySpot2", 45, 0, 0);
        Child(Child(points, "Ladders"), "Ladder1", 20, 0, 0);
        GameObject spawns = Child(points, "SpawnPoints");
        // Team A spawns at x 0 and 2, team B at x 40 and 42, far from each other.
        Child(spawns, "TeamASpawn1", 0, 0, 0);
        Child(spawns, "TeamASpawn2", 2, 0, 0);
        Child(spawns, "TeamBSpawn1", 40, 0, 0);
        Child(spawns, "TeamBSpawn2", 42, 0, 0);

        GameObject hudObject = new GameObject("HUD");
        RoomNGUI_Controller hud = hudObject.AddComponent<RoomNGUI_Controller>();
        hud.isMobile = true;
        // The chat component starts disabled.
        hudObject.AddComponent<MultiplayerChat>().enabled = false;
        hud.joystick = Joystick(hudObject);
        // All three score lists use the same TeamRow prefab.
        hud.delta_scroll_player = hud.bravo_scroll_player = hud.dm_scroll_player = (GameObject)Resources.Load("TeamRow");
        hud.report_prefab = (GameObject)Resources.Load("ReportRow");
        Fill(hud);
        // pauseScreen, armoryScreen and btnArmory are made by Fill just above; the joystick was
        // set explicitly.
        hud.pauseScreen.SetActive(false);
        hud.armoryScreen.SetActive(false);
        hud.btnArmory.SetActive(false);
        hud.joystick.SetActive(false);
    }

    static void MakePrefabs()
    {
        // The room list row: four labels, plus a join button carrying its own label.
        GameObject roomRow = Row("RoomRow", "lbl_Name", "lbl_Map", "lbl_Mode", "lbl_Players");
        GameObject joinButton = Child(roomRow, "btn_Join");
        joinButton.AddComponent<UIButton>();
        Child(joinButton, "lbl_Join").AddComponent<UILabel>();
        Runtime.MakePrefab(roomRow);
        // The team row's labels line up with the Kills, Deaths and Ping player properties.
        Runtime.MakePrefab(Row("TeamRow", "lbl_Name", "lbl_Kills", "lbl_Deaths", "lbl_Ping"));
        Runtime.MakePrefab(Row("ReportRow", "lbl_Report"));

        GameObject buySpot = new GameObject("BuySpot");
        buySpot.AddComponent<AmmoSpot>();
        Runtime.MakePrefab(buySpot);

        GameObject player = new GameObject("Player");
        player.tag = "Player";
        player.AddComponent<PhotonView>();
        // PlayerWeapons sits on the player root, so BuyMenu parents bought weapons to the player
        // object itself.
        player.AddComponent<PlayerManager>().playerWeapons = player.AddComponent<PlayerWeapons>();
        Runtime.MakePrefab(player);

        GameObject bomb = new GameObject("Bomb");
        bomb.AddComponent<PhotonView>();
        BombManager bombManager = bomb.AddComponent<BombManager>();
        bombManager.radius = 5;
        bombManager.damage = 100;
        bombManager.explodeTime = 3;
        bombManager.bombFX = Child(bomb, "FX");
        // The effect child starts hidden; the graphic child stays visible.
        bombManager.bombFX.SetActive(false);
        bombManager.bombGrap = Child(bomb, "Graphic");
        Runtime.MakePrefab(bomb);

        GameObject roomController = new GameObject("RoomController");
        // RoomController.SpawnPlayer instantiates by playerPrefab.name, which is "Player", the
        // same name this prefab was made under.
        roomController.AddComponent<RoomController>().playerPrefab = player;
        BuyMenu bm = roomController.AddComponent<BuyMenu>();
        roomController.AddComponent<PhotonView>();
        // Seven primaries, two secondaries and one special; BuyMenu's selected indexes start at 0,
        // so UMP40, USP and KNIFE are selected at first.
        bm.primaryWeaponsTmp.Add(Weapon("UMP40", 1200, 25, 100));
        bm.primaryWeaponsTmp.Add(Weapon("HK", 1500, 30, 120));
        bm.primaryWeaponsTmp.Add(Weapon("REMINGTON870", 1700, 8, 32));
        bm.primaryWeaponsTmp.Add(Weapon("M16", 3100, 30, 90));
        bm.primaryWeaponsTmp.Add(Weapon("AK47", 2700, 30, 90));
        bm.primaryWeaponsTmp.Add(Weapon("AWP05", 4750, 10, 30));
        bm.primaryWeaponsTmp.Add(Weapon("MK11", 4200, 20, 60));
        bm.secondaryWeaponsTmp.Add(Weapon("USP", 500, 12, 36));
        bm.secondaryWeaponsTmp.Add(Weapon("M9", 400, 15, 45));
        bm.specialWeaponsTmp.Add(Weapon("KNIFE", 100, 0, 0));
        Runtime.MakePrefab(roomController);
    }

    static PlayerWeapons.WeaponSet Weapon(string name, int price, int clip, int reserve)
    {
        GameObject weapon = new GameObject(name);
        PlayerWeapons.WeaponSet set = new PlayerWeapons.WeaponSet();
        set.weapon = weapon.AddComponent<WeaponScript>();
        set.weapon.wSettings.bulletsPerClip = clip;
        set.weapon.wSettings.reserveBullets = reserve;
        set.weaponCost = price;
        // RoomController.SubstractCash gets the price back as cnst minus this value: for the M9,
        // cnst - (cnst - 400) = 400.
        set.obfuscatedPrice = GameSettings.cnst - price;
        // Each weapon is its own prefab, named after the weapon.
        Runtime.MakePrefab(weapon);
        return set;
    }

    static GameObject Row(string name, params string[] labels)
    {
        GameObject row = new GameObject(name);
        // Rows are widgets; each listed name becomes a child holding a UILabel.
        row.AddComponent<UIWidget>();
        foreach (string label in labels)
        {
            Child(row, label).AddComponent<UILabel>();
        }
        return row;
    }

    static GameObject Joystick(GameObject parent)
    {
        GameObject joystick = Child(parent, "joystick");
        TouchController tc = joystick.AddComponent<TouchController>();
        foreach (string zone in new string[] { "Throw", "Reload", "Aim", "changeWeapon", "Jump", "Fire", "FireLeft" })
        {
            TouchZone z = new TouchZone();
            z.name = zone;
            // With the stub's 160 dpi, a 1 cm zone lays out at about 63 by 63 pixels (160 / 2.54).
            z.sizeCm = new Vector2(1, 1);
            tc.zones.Add(z);
        }
        tc.layoutBoxes = new TouchController.LayoutBox[6];
        string[] boxes = { "Full-Screen", "Left-Half", "Right-Half", "Top-Half", "Bottom-Left-Qrtr", "Bottom-Right-Qrtr" };
        for (int i = 0; i < boxes.Length; i++)
        {
            // All six boxes cover the whole screen from the bottom-left corner; only their names
            // differ.
            tc.layoutBoxes[i] = new TouchController.LayoutBox(boxes[i], 0, 0, 1, 1, TouchController.LayoutAnchor.BOTTOM_LEFT);
        }
        joystick.AddComponent<ApplySettings>();
        return joystick;
    }

    static GameObject Child(GameObject parent, string name, float x = 0, float y = 0, float z = 0)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        // Set after parenting, so these are world coordinates whatever the parent's position.
        child.transform.position = new Vector3(x, y, z);
        return child;
    }

    /// <summary>
    /// Gives each null public GameObject, UILabel and UIButton field of the behaviour a child object
    /// named after the field, with that component.
    /// </summary>
    static void Fill(MonoBehaviour behaviour)
    {
        foreach (FieldInfo field in behaviour.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            // Only exact GameObject, UILabel and UIButton types qualify; subclasses such as
            // UIWidget fields stay null.
            if (field.GetValue(behaviour) != null || (field.FieldType != typeof(GameObject) && field.FieldType != typeof(UILabel) && field.FieldType != typeof(UIButton)))
            {
                continue;
            }
            GameObject child = Child(behaviour.gameObject, field.Name);
            // A GameObject field gets the bare child; a label or button field gets the component
            // added to the child.
            field.SetValue(behaviour, field.FieldType == typeof(GameObject) ? child : (object)child.AddComponent(field.FieldType));
        }
    }
}
