/*
 * Runs the multiplayer main menu on Photon and NGUI, taking the player from saved stats to a
 * loaded match map. Start reads the kill and death counts from encrypted prefs, derives the rating
 * and rank shown on the profile labels, picks the player and room names and the create-room
 * defaults, and starts RefreshRooms. RefreshRooms reconnects to Photon, fetches the lobby's room
 * list and has ShowRoomLists rebuild the NGUI rows; pressing a row or the create button sends the
 * room's settings to JoinCreateRoom. JoinCreateRoom publishes the map, mode, round time and kill
 * limit as lobby-visible room properties, which are the same keys ShowRoomLists and act_JoinRoom
 * read back. Photon callbacks then load the map scene, or write the static GameSettings.errorText,
 * which Update uses to switch between the connecting screen and the menu. Several handlers call
 * StopAllCoroutines, which cancels any pending refresh, join or restart timer at once.
 */
using System;
using System.Collections;
using UnityEngine;

public class ConnectMenu : Photon.MonoBehaviour
{
    [HideInInspector]
    public ConnectMenu.CurrentWindow currentWindow;

    public GameObject roomControllerPrefab;

    public GameObject buySpotPrefab;

    public Texture2D background;

    public Texture2D defaultMapPreview;

    public ConnectMenu.AvailableMaps[] availableMaps;

    /// <summary>
    /// True while the create-room form is open instead of the room browser; act_CreateRoom sets it
    /// and act_JoinServer clears it.
    /// </summary>
    private bool createRoom;

    private int selectedPlayerLimit;

    private int selectedGameMode;

    private int selectedMap;

    /// <summary>
    /// Once set, Update keeps driving the menu and error screens from GameSettings.errorText on
    /// every frame.
    /// </summary>
    private bool loadingMap;

    /// <summary>
    /// True from the start of RefreshRooms until its new list has been drawn.
    /// </summary>
    private bool refreshingRooms;

    private string tmpPlayerName;

    /// <summary>
    /// Holds the rating recomputed in Start from kills and deaths, not a separately stored score.
    /// </summary>
    public int rating;

    /// <summary>
    /// The three create fields are the choices from the NGUI create screen that act_CreateBattle
    /// passes to JoinCreateRoom; Start sets them to FFA, 8 players and Desert.
    /// </summary>
    private int createMaxPlayer;

    private string createGameMode;

    private string createMapName;

    [Header("NGUI Menu Screens")]
    public GameObject mainScreen;

    public GameObject menuScreen;

    public GameObject menuLobbyScreen;

    public GameObject menuCreateScreen;

    public GameObject menuErrorTextScreen;

    public GameObject joystickScreen;

    public GameObject joystick;

    public GameObject joystickManager;

    [Header("NGUI Menu Labels")]
    public UILabel lbl_OnlinePlayers;

    public UILabel lbl_TotalRooms;

    public UILabel lbl_TotalPlayersRoom;

    public UILabel lbl_RoomName;

    public UILabel lbl_Error;

    public UILabel lbl_PlayerName;

    public UILabel lbl_Ranking;

    public UILabel lbl_Rating;

    public UILabel lbl_Kills;

    public UILabel lbl_Deaths;
    
    [Header("NGUI Menu Buttons")]
    public GameObject btn_JoinServer;

    public UIButton btn_4Player;

    public UIButton btn_8Player;

    public UIButton btn_12Player;

    public UIButton btn_16Player;

    public UIButton btn_TDM;

    public UIButton btn_DM;

    public GameObject btn_RestartApp;

    public GameObject btn_NoInternet;

    public UIButton btn_Desert;

    public UIButton btn_Forest;

    public UIButton btn_Combat;

    [Header("NGUI ScrollView")]
    public GameObject roomItemScroll;

    public GameObject roomItemGrid;

    public GameObject roomItemPrefab;

    /// <summary>
    /// Passed to ConnectUsingSettings as the game version when connecting to Photon.
    /// </summary>
    public string networkVersion = string.Empty;

    /// <summary>
    /// The address act_BugReport opens in the browser.
    /// </summary>
    public string bugReportLing = string.Empty;

    private Vector2 browseWindowSize = new Vector2(750f, 500f);

    private Vector2 roomBrowserScroll = Vector2.zero;

    private CloudRegionCode selectedRegion = CloudRegionCode.us;

    private string roomName = string.Empty;

    /// <summary>
    /// Choices for the player limit, indexed by selectedPlayerLimit; Start's default index is
    /// Length / 2 = 4, which gives 10 players.
    /// </summary>
    private int[] playerLimits = new int[]
    {
        2,
        4,
        6,
        8,
        10,
        12,
        14,
        16
    };

    /// <summary>
    /// Index 0 is TDM and index 1 is FFA; the same index picks the round length in roundDurations.
    /// </summary>
    private string[] gameModes = new string[]
    {
        "TDM",
        "FFA"
    };

    /// <summary>
    /// Round lengths paired by index with gameModes: 600 for TDM, 900 for FFA.
    /// </summary>
    private int[] roundDurations = new int[]
    {
        600,
        900
    };

    /// <summary>
    /// Kill limit choices, used only for FFA; selectedKillLimit starts at 1, which gives 50.
    /// </summary>
    private int[] killLimits = new int[]
    {
        25,
        50,
        75,
        100
    };

    private int selectedKillLimit = 1;

    /// <summary>
    /// Row index under the mouse in the room browser, or -1 when the mouse is over none.
    /// </summary>
    private int roomFieldCurrentlyHovering = -1;

    /// <summary>
    /// -1 means no room is selected, and RefreshRooms resets it to that because the list it indexes
    /// is about to be replaced.
    /// </summary>
    private int selectedRoom = -1;

    /// <summary>
    /// Stays -1 until RefreshRooms measures the ping once the connection is up.
    /// </summary>
    private int currentPing = -1;

    /// <summary>
    /// Starts empty, so ShowRoomLists has no rows to draw before the first refresh finishes.
    /// </summary>
    private RoomInfo[] availableRooms = new RoomInfo[0];

    private string playerName = string.Empty;

    /// <summary>
    /// These four are the PlayerPrefs keys under which the name and the last create-room choices
    /// are saved.
    /// </summary>
    private string playerNamePrefsName = "PlayerName";

    private string playerLimitPrefsName = "SelectedPlayerLimit";

    private string gameModePrefsName = "SelectedGameMode";

    private string selectedMapPrefsName = "SelectedMap";

    /// <summary>
    /// Vertical offset for the next row in ShowRoomLists, reset to 0 on each rebuild.
    /// </summary>
    private float positiony = 260f;

    /// <summary>
    /// Counts the rows drawn by ShowRoomLists; each row's join button is named with this value, and
    /// act_JoinRoom receives it as the room's index.
    /// </summary>
    private int sira;

    public enum CurrentWindow
    {
        Main,
        PlayNow,
        Profile,
        None
    }

    [Serializable]
    public class AvailableMaps
    {
        public string mapName;

        public Texture mapPreview;
    }

    private void Start()
    {
        // The key array is assigned before any of the encrypted-pref reads and writes below, all
        // of which depend on it.
        EncryptedPlayerPrefs.keys = new string[5];
        EncryptedPlayerPrefs.keys[0] = "KEY_PLACEHOLDER_1";
        EncryptedPlayerPrefs.keys[1] = "KEY_PLACEHOLDER_2";
        EncryptedPlayerPrefs.keys[2] = "KEY_PLACEHOLDER_3";
        EncryptedPlayerPrefs.keys[3] = "KEY_PLACEHOLDER_4";
        EncryptedPlayerPrefs.keys[4] = "KEY_PLACEHOLDER_5";
        
        // Each stat is seeded only when missing, so a first launch starts at 0 kills, 0 deaths and
        // the lowest rank.
        if (!EncryptedPlayerPrefs.HasKey("rating"))
        {
            EncryptedPlayerPrefs.SetInt("rating", 1500);
        }
        if (!EncryptedPlayerPrefs.HasKey("kills"))
        {
            EncryptedPlayerPrefs.SetInt("kills", 0);
        }
        if (!EncryptedPlayerPrefs.HasKey("deaths"))
        {
            EncryptedPlayerPrefs.SetInt("deaths", 0);
        }
        if (!EncryptedPlayerPrefs.HasKey("rank"))
        {
            EncryptedPlayerPrefs.SetString("rank", "Private");
        }

        // The stored rating is recomputed on every start as 1500 plus kills minus deaths, so the
        // seed value above is always overwritten; for example, 80 kills and 20 deaths give 1560.
        EncryptedPlayerPrefs.SetInt("rating", 1500 + (EncryptedPlayerPrefs.GetInt("kills") - EncryptedPlayerPrefs.GetInt("deaths")));

        lbl_Rating.text = EncryptedPlayerPrefs.GetInt("rating").ToString();
        lbl_Kills.text = EncryptedPlayerPrefs.GetInt("kills").ToString();
        lbl_Deaths.text = EncryptedPlayerPrefs.GetInt("deaths").ToString();
        rating = EncryptedPlayerPrefs.GetInt("rating");

        // Checked from the lowest threshold up, so the first bound the rating falls below wins;
        // 1560 is under 1600 but not under 1550, so it reads Specialist, and anything from 2500
        // upward is MVP.
        if (rating < 1550)
        {
            lbl_Ranking.text = "Private";
        }
       else if (rating < 1600)
        {
            lbl_Ranking.text = "Specialist";
        }
        else if (rating < 1700)
        {
            lbl_Ranking.text = "Corporal";
        }
        else if (rating < 1800)
        {
            lbl_Ranking.text = "Sergeant";
        }
        else if (rating < 1900)
        {
            lbl_Ranking.text = "Captain";
        }
        else if (rating < 2200)
        {
            lbl_Ranking.text = "Lieutenant General";
        }
        else if (rating < 2500)
        {
            lbl_Ranking.text = "General";
        }
        else
        {
            lbl_Ranking.text = "MVP";
        }
        // The rank is saved back, so the stored rank always matches the rating computed on this
        // start.
        EncryptedPlayerPrefs.SetString("rank", lbl_Ranking.text);

        Application.targetFrameRate = 30;
        AudioListener.volume = 0.5f;
        // Keeps the menu object alive across the map load so OnLevelWasLoaded can set up the new
        // scene; it destroys this object when it is done.
        UnityEngine.Object.DontDestroyOnLoad(base.gameObject);

        // GameSettings.errorText is static, so an error left from earlier in the session is still
        // set here, and loadingMap lets Update bring the menu back and clear the label.
        if (GameSettings.errorText != string.Empty)
        {
            this.loadingMap = true;
        }

        PhotonNetwork.PhotonServerSettings.PreferredRegion = this.selectedRegion;
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        // Random.Range with ints excludes the upper bound, so the suffix runs from 11111 to 99998.
        lbl_RoomName.text = "Gaming Room " + UnityEngine.Random.Range(11111, 99999).ToString();
        playerName = "Player " + UnityEngine.Random.Range(11111, 99999).ToString();
        // A saved name replaces the random one; without one, the profile window is chosen and its
        // edit field starts from the random name.
        if (PlayerPrefs.HasKey(playerNamePrefsName))
        {
            playerName = PlayerPrefs.GetString(playerNamePrefsName);
        }
        else
        {
            this.currentWindow = ConnectMenu.CurrentWindow.Profile;
            this.tmpPlayerName = this.playerName;
        }
        lbl_PlayerName.text = this.playerName;
        // The create defaults are FFA (gameModes[1]), 8 players (playerLimits[3]) and Desert, and
        // the three buttons below are highlighted to match; the DM button stands for FFA, as
        // act_CreateGameMode shows.
        createGameMode = gameModes[1];
        createMaxPlayer = playerLimits[3];
        createMapName = "Desert";

        btn_Desert.defaultColor = Color.green;
        btn_8Player.defaultColor = Color.green;
        btn_DM.defaultColor = Color.green;

        // Each saved index is read and then clamped: a value outside its array falls back to the
        // default, so a stored 9 for the player limit becomes 4.
        selectedPlayerLimit = PlayerPrefs.HasKey(this.playerLimitPrefsName) ? PlayerPrefs.GetInt(this.playerLimitPrefsName) : this.playerLimits.Length / 2;
        selectedPlayerLimit = (this.selectedPlayerLimit > -1 && this.selectedPlayerLimit < this.playerLimits.Length) ? this.selectedPlayerLimit : this.playerLimits.Length / 2;
        selectedGameMode = PlayerPrefs.HasKey(this.gameModePrefsName) ? PlayerPrefs.GetInt(this.gameModePrefsName) : 0;
        selectedGameMode = (this.selectedGameMode > -1 && this.selectedGameMode < this.gameModes.Length) ? this.selectedGameMode : 0;
        selectedMap = PlayerPrefs.HasKey(this.selectedMapPrefsName) ? PlayerPrefs.GetInt(this.selectedMapPrefsName) : 0;
        selectedMap = (this.selectedMap > -1 && this.selectedMap < this.availableMaps.Length) ? this.selectedMap : 0;

        UM_AdManager.Init();

        // This first refresh also makes the first Photon connection; Update shows the no-internet
        // button until OnJoinedLobby replaces it with the join button.
        base.StartCoroutine(this.RefreshRooms());

        GoogleAnalytics.StartTracking();
    }

    private void Update()
    {
        // With errorText empty a join is in progress and the connecting message shows; once a
        // failure callback sets errorText, the menu returns and the label is cleared.
        if (this.loadingMap)
        {
            if (GameSettings.errorText == string.Empty)
            {
                this.menuScreen.SetActive(false);
                this.menuErrorTextScreen.SetActive(true);
                this.lbl_Error.text = "Connecting, please wait...";
            }
            else
            {
                this.menuScreen.SetActive(true);
                this.menuErrorTextScreen.SetActive(false);
                this.lbl_Error.text = string.Empty;
            }
        }
        // Only hides the join button; OnJoinedLobby is what shows it again.
        if (!PhotonNetwork.connected)
        {
            this.btn_JoinServer.SetActive(false);
            this.btn_NoInternet.SetActive(true);
        }
    }
    /// <summary>
    /// Opens the joystick settings screen and mutes the main camera's AudioSource; act_MenuReturn
    /// reverses both, so the camera must carry an AudioSource.
    /// </summary>
    public void act_Settings()
    {
        this.menuScreen.SetActive(false);
        this.joystickScreen.SetActive(true);
        this.joystick.SetActive(true);
        this.joystickManager.SetActive(true);
        Camera.main.gameObject.GetComponent<AudioSource>().volume = 0;
    }

    public void act_MenuReturn()
    {
        this.menuScreen.SetActive(true);
        this.joystickScreen.SetActive(false);
        this.joystick.SetActive(false);
        this.joystickManager.SetActive(false);
        Camera.main.gameObject.GetComponent<AudioSource>().volume = 1;
    }

    public void act_BugReport()
    {
        Application.OpenURL(bugReportLing);
    }
    public void act_Community()
    {
        Application.OpenURL("https://community.example/");
    }

    /// <summary>
    /// Saves whatever the name label shows and reads it back into playerName, which JoinCreateRoom
    /// sends as the Photon player name.
    /// </summary>
    public void ChangeName()
    {
        PlayerPrefs.SetString(this.playerNamePrefsName, lbl_PlayerName.text);
        this.playerName = PlayerPrefs.GetString(this.playerNamePrefsName);
    }

    /// <summary>
    /// Switches from the main screen to the room menu and starts a fresh room refresh; the
    /// parameter is not read.
    /// </summary>
    public void act_JoinServer(int no)
    {
        this.currentWindow = ConnectMenu.CurrentWindow.PlayNow;
        this.createRoom = false;
        base.StartCoroutine(this.RefreshRooms());
        mainScreen.SetActive(false);
        menuScreen.SetActive(true);

        // The interstitial ad is shown unless the encrypted pref menuReklam holds "0".
        if (EncryptedPlayerPrefs.GetString("menuReklam") != "0")
        {
            UM_AdManager.StartInterstitialAd();
            print("show ad");
        }
    }

    /// <summary>
    /// Started after JoinOrCreateRoom; unless StopAllCoroutines cancels it first, the restart
    /// button appears 15 seconds later.
    /// </summary>
    private IEnumerator resetAppTimer()
    {
        yield return new WaitForSeconds(15f);
        this.btn_RestartApp.SetActive(true);
    }

    /// <summary>
    /// Stopping every coroutine first keeps two RefreshRooms from running at once, but it also
    /// cancels a pending join or restart timer.
    /// </summary>
    public void act_Refreshing()
    {
        base.StopAllCoroutines();
        base.StartCoroutine(this.RefreshRooms());
    }

    /// <summary>
    /// Swaps the lobby screen for the create screen; act_ReturnLobby swaps them back.
    /// </summary>
    public void act_CreateRoom()
    {
        this.createRoom = true;
        menuLobbyScreen.SetActive(false);
        menuCreateScreen.SetActive(true);
    }

    /// <summary>
    /// The index is the room's position in the current list, as written into the row name by
    /// ShowRoomLists, which redraws the rows whenever that list is replaced.
    /// </summary>
    public void act_JoinRoom(int whichRoom)
    {
        print("buttonName: " + whichRoom);
        // RoundDuration is cast to float because JoinCreateRoom stores it as a float, and
        // KillLimit is only published when it was above zero, so a missing key is turned into -1,
        // which JoinCreateRoom treats as no kill limit.
        base.StartCoroutine(this.JoinCreateRoom(availableRooms[whichRoom].name, (string)availableRooms[whichRoom].customProperties["MapName"], availableRooms[whichRoom].maxPlayers, (string)availableRooms[whichRoom].customProperties["GameMode"], (float)availableRooms[whichRoom].customProperties["RoundDuration"], (availableRooms[whichRoom].customProperties["KillLimit"] != null) ? ((int)availableRooms[whichRoom].customProperties["KillLimit"]) : -1));
    }

    public void act_ReturnLobby()
    {
        menuLobbyScreen.SetActive(true);
        menuCreateScreen.SetActive(false);
    }

    /// <summary>
    /// Any name other than Desert or Forest is stored and highlights the Combat button.
    /// </summary>
    public void act_CreateSelectMap(string i)
    {
        this.createMapName = i;
        print(createMapName);
        if (i == "Desert")
        {
            btn_Combat.defaultColor = Color.white;
            btn_Forest.defaultColor = Color.white;
            btn_Desert.defaultColor = Color.green;
        }
        else if (i == "Forest")
        {
            btn_Combat.defaultColor = Color.white;
            btn_Forest.defaultColor = Color.green;
            btn_Desert.defaultColor = Color.white;
        }
        else
        {
            btn_Combat.defaultColor = Color.green;
            btn_Forest.defaultColor = Color.white;
            btn_Desert.defaultColor = Color.white;
        }
    }

    /// <summary>
    /// Any count is stored, but only 4, 8, 12 and 16 change the highlight; another value leaves the
    /// earlier button green.
    /// </summary>
    public void act_CreateMaxPlayer(int i)
    {
        this.createMaxPlayer = i;
        print(createMaxPlayer);
        if (i == 4)
        {
            btn_4Player.defaultColor = Color.green;
            btn_8Player.defaultColor = Color.white;
            btn_12Player.defaultColor = Color.white;
            btn_16Player.defaultColor = Color.white;
        }
        else if (i == 8)
        {
            btn_4Player.defaultColor = Color.white;
            btn_8Player.defaultColor = Color.green;
            btn_12Player.defaultColor = Color.white;
            btn_16Player.defaultColor = Color.white;
        }
        else if (i == 12)
        {
            btn_4Player.defaultColor = Color.white;
            btn_8Player.defaultColor = Color.white;
            btn_12Player.defaultColor = Color.green;
            btn_16Player.defaultColor = Color.white;
        }
        else if (i == 16)
        {
            btn_4Player.defaultColor = Color.white;
            btn_8Player.defaultColor = Color.white;
            btn_12Player.defaultColor = Color.white;
            btn_16Player.defaultColor = Color.green;
        }
    }

    /// <summary>
    /// Only TDM and FFA change the highlight; another string is stored with the colors left as they
    /// were.
    /// </summary>
    public void act_CreateGameMode(string i)
    {
        this.createGameMode = i;
        print(createGameMode);
        if (i == "TDM")
        {
            btn_TDM.defaultColor = Color.green;
            btn_DM.defaultColor = Color.white;
        }
        else if (i == "FFA")
        {
            btn_TDM.defaultColor = Color.white;
            btn_DM.defaultColor = Color.green;
        }
    }

    //create room button
    public void act_CreateBattle()
    {
        // An emptied name field gets a fresh random name, as in Start.
        if (lbl_RoomName.text == string.Empty)
        {
            lbl_RoomName.text = "Gaming Room " + UnityEngine.Random.Range(11111, 99999).ToString();
        }
        // Round length 600 and kill limit 50 are passed for every mode; since 50 is above zero,
        // the room always publishes a KillLimit.
        base.StartCoroutine(this.JoinCreateRoom(this.lbl_RoomName.text, createMapName, createMaxPlayer, createGameMode,600, 50));
    }

    private void ShowRoomLists()
    {
        // The grid is cleared and rebuilt from availableRooms on every call, so rows never outlive
        // the list their index refers to.
        positiony = 0;
        sira = 0;
        NGUITools.DestroyChildren(roomItemGrid.transform);
        
        if (availableRooms.Length == 0)
        {
            print("no available");
        }
        else
        {
            print("Enter");
            for (int i = 0; i < availableRooms.Length; i++)
            {
                GameObject go = NGUITools.AddChild(roomItemGrid, roomItemPrefab);

                // Both side anchors follow the scroll view with zero offset, so each row stretches
                // to the scroll view's width.
                go.GetComponent<UIRect>().leftAnchor.target = roomItemScroll.transform;
                go.GetComponent<UIRect>().rightAnchor.target = roomItemScroll.transform;

                go.GetComponent<UIRect>().leftAnchor.absolute = 0;
                go.GetComponent<UIRect>().rightAnchor.absolute = 0;

                go.name = "_ValueJoinroomPrefab" + sira;
                // The label order comes from the prefab's hierarchy: name, map, mode, player
                // count, then the join label, whose parent is renamed with the row's index.
                UILabel lblName = go.GetComponentsInChildren<UILabel>()[0];
                lblName.text = availableRooms[i].name;
                UILabel lblMap = go.GetComponentsInChildren<UILabel>()[1];
                // These casts need the MapName and GameMode properties that JoinCreateRoom lists
                // as lobby-visible.
                lblMap.text = (string)availableRooms[i].customProperties["MapName"];
                UILabel lblMode = go.GetComponentsInChildren<UILabel>()[2];
                lblMode.text = (string)availableRooms[i].customProperties["GameMode"];
                UILabel lblPlayers = go.GetComponentsInChildren<UILabel>()[3];
                lblPlayers.text = availableRooms[i].playerCount + " / " + availableRooms[i].maxPlayers;
                UILabel lblJoin = go.GetComponentsInChildren<UILabel>()[4];
                lblJoin.transform.parent.name = sira.ToString();

                go.transform.localScale = new Vector3(1, 1, 1);
                // Rows step down 80 units, so the first three sit at y 0, -80 and -160.
                go.transform.localPosition = new Vector3(0, positiony, 0);
                sira++;
                positiony += -80;
            }
        }
    }

    private void OnGUI()
    {
        GUI.skin = GameSettings.guiSkin;
    }

    private void ProfileWindow(int windowID)
    {
        GUI.Label(new Rect(15f, 0f, 300f, 35f), "User Profile");
        GUI.Label(new Rect(15f, 40f, 300f, 30f), "Player Name");
        this.tmpPlayerName = GUI.TextField(new Rect(15f, 70f, 270f, 25f), this.tmpPlayerName, 19);
        string text = this.tmpPlayerName.ToLower().Replace(" ", string.Empty);
        GUI.enabled = (text.Length > 0);
        if (GUI.Button(new Rect(160f, 160f, 125f, 25f), "Save"))
        {
            this.playerName = this.tmpPlayerName;
            PlayerPrefs.SetString(this.playerNamePrefsName, this.playerName);
            this.currentWindow = ConnectMenu.CurrentWindow.Main;
        }
        GUI.enabled = true;
    }

    private void BrowseRoomsWindow(int windowID)
    {
        if (!this.createRoom)
        {
            if (this.refreshingRooms)
            {
                GUI.enabled = false;
            }
            else
            {
                GUI.enabled = true;
            }
            if (GUI.Button(new Rect(this.browseWindowSize.x - 360f, this.browseWindowSize.y - 40f, 165f, 25f), "Create New Room"))
            {
                this.createRoom = true;
            }
            if (GUI.Button(new Rect(this.browseWindowSize.x - 180f, this.browseWindowSize.y - 40f, 75f, 25f), "Refresh"))
            {
                base.StopAllCoroutines();
                base.StartCoroutine(this.RefreshRooms());
            }
            if (this.refreshingRooms || this.selectedRoom == -1)
            {
                GUI.enabled = false;
            }
            else
            {
                GUI.enabled = true;
            }
            if (GUI.Button(new Rect(this.browseWindowSize.x - 90f, this.browseWindowSize.y - 40f, 75f, 25f), "Connect"))
            {
                base.StartCoroutine(this.JoinCreateRoom(this.availableRooms[this.selectedRoom].name, (string)this.availableRooms[this.selectedRoom].customProperties["MapName"], this.availableRooms[this.selectedRoom].maxPlayers, (string)this.availableRooms[this.selectedRoom].customProperties["GameMode"], (float)this.availableRooms[this.selectedRoom].customProperties["RoundDuration"], (this.availableRooms[this.selectedRoom].customProperties["KillLimit"] != null) ? ((int)this.availableRooms[this.selectedRoom].customProperties["KillLimit"]) : -1));
            }
            GUI.enabled = true;
            GUILayout.Space(50f);
            this.roomBrowserScroll = GUILayout.BeginScrollView(this.roomBrowserScroll, true, true, GUILayout.Height(this.browseWindowSize.y - 115f));
            if (!this.refreshingRooms)
            {
                if (this.availableRooms.Length == 0)
                {
                    GUILayout.Space(15f);
                    GUILayout.BeginHorizontal();
                    {
                        GUILayout.Space(15f);
                        GUILayout.Label("No rooms created at the moment, be first one to create", GUILayout.Width(this.browseWindowSize.x - 50f));
                    }
                    GUILayout.EndHorizontal();
                }
                else
                {
                    for (int i = 0; i < this.availableRooms.Length; i++)
                    {
                        if (this.roomFieldCurrentlyHovering != i)
                        {
                            GUI.color = new Color(1f, 1f, 1f, 0.35f);
                        }
                        else
                        {
                            GUI.color = Color.white;
                        }
                        GUILayout.BeginHorizontal("box");
                        {
                            GUI.color = ((this.selectedRoom == i) ? Color.yellow : Color.white);
                            GUILayout.Label(this.availableRooms[i].name, GUILayout.Width(260f), GUILayout.Height(20f));
                            GUILayout.Space(18f);
                            GUILayout.Label((string)this.availableRooms[i].customProperties["GameMode"], GUILayout.Width(90f), GUILayout.Height(20f));
                            GUILayout.Space(18f);
                            GUILayout.Label(this.availableRooms[i].playerCount.ToString() + " / " + this.availableRooms[i].maxPlayers.ToString(), GUILayout.Width(90f), GUILayout.Height(20f));
                            GUILayout.Space(18f);
                            GUILayout.Label((string)this.availableRooms[i].customProperties["MapName"], GUILayout.Width(90f), GUILayout.Height(20f));
                            GUILayout.Space(18f);
                            GUILayout.Label(this.currentPing.ToString(), GUILayout.Width(90f), GUILayout.Height(20f));
                        }
                        GUILayout.EndHorizontal();
                        if (GUILayoutUtility.GetLastRect().Contains(Event.current.mousePosition))
                        {
                            this.roomFieldCurrentlyHovering = i;
                            if (Input.GetMouseButtonDown(0))
                            {
                                this.selectedRoom = i;
                            }
                        }
                    }
                    GUILayout.BeginVertical();
                    {
                        GUILayout.FlexibleSpace();
                    }
                    GUILayout.EndVertical();
                    if (GUILayoutUtility.GetLastRect().Contains(Event.current.mousePosition))
                    {
                        this.roomFieldCurrentlyHovering = -1;
                    }
                }
            }
            GUILayout.EndScrollView();
            if (Event.current.mousePosition.y < 60f || Event.current.mousePosition.y > 60f + this.browseWindowSize.y - 115f)
            {
                this.roomFieldCurrentlyHovering = -1;
            }
        }
        else //create room
        {
            GUI.Label(new Rect(15f, 40f, 300f, 30f), "Room Name");
            this.roomName = GUI.TextField(new Rect(15f, 70f, (int)(this.browseWindowSize.x * 0.75f), 25f), this.roomName, 55);
            GUI.Label(new Rect(15f, 100f, 300f, 30f), "Player Limit");
            GUI.enabled = (this.selectedPlayerLimit > 0);
            if (GUI.Button(new Rect(15f, 130f, 25f, 25f), "<"))
            {
                this.selectedPlayerLimit--;
            }
            GUI.enabled = true;
            GUI.Label(new Rect(45f, 130f, 75f, 25f), this.playerLimits[this.selectedPlayerLimit].ToString(), GameSettings.createRoomOptionsStyle);
            GUI.enabled = (this.selectedPlayerLimit < this.playerLimits.Length - 1);
            if (GUI.Button(new Rect(125f, 130f, 25f, 25f), ">"))
            {
                this.selectedPlayerLimit++;
            }
            GUI.enabled = true;
            GUI.Label(new Rect(15f, 160f, 300f, 30f), "Game Mode");
            GUI.enabled = (this.selectedGameMode > 0);
            if (GUI.Button(new Rect(15f, 190f, 25f, 25f), "<"))
            {
                this.selectedGameMode--;
            }
            GUI.enabled = true;
            GUI.Label(new Rect(45f, 190f, 75f, 25f), this.gameModes[this.selectedGameMode], GameSettings.createRoomOptionsStyle);
            GUI.enabled = (this.selectedGameMode < this.gameModes.Length - 1);
            if (GUI.Button(new Rect(125f, 190f, 25f, 25f), ">"))
            {
                this.selectedGameMode++;
            }
            if (this.gameModes[this.selectedGameMode] == "FFA")
            {
                GUI.enabled = true;
                GUI.Label(new Rect(185f, 160f, 300f, 30f), "Kill Limit");
                GUI.enabled = (this.selectedKillLimit > 0);
                if (GUI.Button(new Rect(185f, 190f, 25f, 25f), "<"))
                {
                    this.selectedKillLimit--;
                }
                GUI.enabled = true;
                GUI.Label(new Rect(210f, 190f, 75f, 25f), this.killLimits[this.selectedKillLimit].ToString(), GameSettings.createRoomOptionsStyle);
                GUI.enabled = (this.selectedKillLimit < this.killLimits.Length - 1);
                if (GUI.Button(new Rect(290f, 190f, 25f, 25f), ">"))
                {
                    this.selectedKillLimit++;
                }
            }
            GUI.enabled = true;
            GUI.Label(new Rect(15f, 220f, 300f, 30f), "Game Map");
            GUI.enabled = (this.selectedMap > 0);
            if (GUI.Button(new Rect(15f, 250f, 25f, 25f), "<"))
            {
                this.selectedMap--;
            }
            GUI.enabled = true;
            GUI.Label(new Rect(45f, 250f, 240f, 30f), this.availableMaps[this.selectedMap].mapName, GameSettings.createRoomOptionsStyle);
            GUI.enabled = (this.selectedMap < this.availableMaps.Length - 1);
            if (GUI.Button(new Rect(290f, 250f, 25f, 25f), ">"))
            {
                this.selectedMap++;
            }
            GUI.enabled = true;
            GUI.DrawTexture(new Rect(15f, 285f, 300f, 150f), (this.availableMaps[this.selectedMap].mapPreview == null) ? this.defaultMapPreview : this.availableMaps[this.selectedMap].mapPreview);
            if (GUI.Button(new Rect(this.browseWindowSize.x - 90f, this.browseWindowSize.y - 40f, 75f, 25f), "Create"))
            {
                base.StartCoroutine(this.JoinCreateRoom(this.roomName, this.availableMaps[this.selectedMap].mapName, this.playerLimits[this.selectedPlayerLimit], this.gameModes[this.selectedGameMode], this.roundDurations[this.selectedGameMode], (this.gameModes[this.selectedGameMode] != "FFA") ? -1 : this.killLimits[this.selectedKillLimit]));
                PlayerPrefs.SetInt(this.playerLimitPrefsName, this.selectedPlayerLimit);
                PlayerPrefs.SetInt(this.gameModePrefsName, this.selectedGameMode);
                PlayerPrefs.SetInt(this.selectedMapPrefsName, this.selectedMap);
            }
            if (GUI.Button(new Rect(15f, this.browseWindowSize.y - 40f, 75f, 25f), "Back"))
            {
                this.createRoom = false;
            }
        }
        if (this.refreshingRooms)
        {
            GUI.Box(new Rect(this.browseWindowSize.x / 2f - 75f, this.browseWindowSize.y / 2f - 30f, 150f, 30f), "Refreshing...");
        }
    }

    /// <summary>
    /// Drops any current connection, reconnects, and replaces the shown room list once the
    /// connection is back.
    /// </summary>
    private IEnumerator RefreshRooms()
    {
        this.refreshingRooms = true;
        this.selectedRoom = -1;
        // Disconnect is repeated each frame until Photon reports no connection.
        while (PhotonNetwork.connected)
        {
            PhotonNetwork.Disconnect();
            yield return null;
        }
        while (!PhotonNetwork.connected)
        {
            // Connecting is only requested while Photon is in none of the in-progress or connected
            // states, so one connect is not requested again on every frame while it is under way.
            if (PhotonNetwork.connectionState != ConnectionState.InitializingApplication && PhotonNetwork.connectionState != ConnectionState.Connecting && PhotonNetwork.connectionState != ConnectionState.Disconnecting && PhotonNetwork.connectionState != ConnectionState.Connected)
            {
                PhotonNetwork.ConnectUsingSettings(this.networkVersion);
            }
            yield return null;
        }
        // The pause gives the lobby's room list time to arrive before it is read.
        yield return new WaitForSeconds(0.75f);
        this.currentPing = PhotonNetwork.GetPing();
        // The list replaces availableRooms only when its rows are drawn, so a row pressed in
        // between still indexes the list it was drawn from.
        RoomInfo[] roomList = PhotonNetwork.GetRoomList();
        yield return new WaitForSeconds(1f);
        this.availableRooms = roomList;
        ShowRoomLists();
        this.refreshingRooms = false;
    }

    /// <summary>
    /// Puts the given settings into room options and calls JoinOrCreateRoom, which joins the named
    /// room if it exists or creates it with these settings.
    /// </summary>
    private IEnumerator JoinCreateRoom(string newRoomName, string newMapName, int newMaxPlayers, string newGameMode, float roundDuration, int newKillLimit)
    {
        // An error text from an earlier attempt is cleared, so Update shows the connecting screen
        // for this one.
        GameSettings.errorText = string.Empty;
        loadingMap = true;

        print("Begin joining/creating new room");

        // The same connect loop as RefreshRooms, in case the connection dropped since the last
        // refresh.
        while (!PhotonNetwork.connected)
        {
            if (PhotonNetwork.connectionState != ConnectionState.InitializingApplication && PhotonNetwork.connectionState != ConnectionState.Connecting && PhotonNetwork.connectionState != ConnectionState.Disconnecting && PhotonNetwork.connectionState != ConnectionState.Connected)
            {
                PhotonNetwork.ConnectUsingSettings(networkVersion);
            }
            yield return null;
        }
        yield return new WaitForSeconds(0.5f);

        PhotonNetwork.playerName = playerName;
        // The loop above ends only when connected, but the half-second wait can see the connection
        // drop, which ends in the error branch.
        if (PhotonNetwork.connected)
        {
            ExitGames.Client.Photon.Hashtable roomProperties = new ExitGames.Client.Photon.Hashtable();
            roomProperties["MapName"] = newMapName;
            roomProperties["GameMode"] = newGameMode;
            roomProperties["RoundDuration"] = roundDuration;
            // A kill limit of zero or below, such as the -1 used for TDM, leaves KillLimit out of
            // both the properties and the lobby list, so the lobby array has 3 entries instead of
            // 4.
            if (newKillLimit > 0)
            {
                roomProperties["KillLimit"] = newKillLimit;
            }
            string[] exposedProps = new string[newKillLimit > 0 ? 4 : 3];
            exposedProps[0] = "MapName";
            exposedProps[1] = "GameMode";
            exposedProps[2] = "RoundDuration";
            if (newKillLimit > 0)
            {
                exposedProps[3] = "KillLimit";
            }
            RoomOptions roomOptions = new RoomOptions();
            roomOptions.cleanupCacheOnLeave = true;
            roomOptions.isOpen = true;
            roomOptions.isVisible = true;
            // The byte cast keeps only the low 8 bits, so limits above 255 would wrap.
            roomOptions.maxPlayers = (byte)newMaxPlayers;
            roomOptions.customRoomProperties = roomProperties;
            // Only the properties named here reach RoomInfo in the lobby room list, which is where
            // ShowRoomLists and act_JoinRoom read them.
            roomOptions.customRoomPropertiesForLobby = exposedProps;


            PhotonNetwork.JoinOrCreateRoom(newRoomName, roomOptions, null);
            // Started only after the join request; a failure callback or the map load stops it
            // before it fires.
            base.StartCoroutine(this.resetAppTimer());
        }
        else
        {
            GameSettings.errorText = "Unable to connect to Photon Server, please try again";
            yield return null;
        }
    }

    private void OnJoinedRoom()
    {
        print("Done joining/creating new room");
        // Pausing the message queue holds incoming network messages while the map scene named by
        // the room's MapName property loads.
        PhotonNetwork.isMessageQueueRunning = false;
        Application.LoadLevel((string)PhotonNetwork.room.customProperties["MapName"]);
    }

    private void OnPhotonCreateGameFailed()
    {
        // Setting errorText makes Update bring the menu back, and stopping coroutines cancels the
        // pending restart timer; the next two handlers do the same.
        GameSettings.errorText = "Unable to create / join new room, please try again";
        base.StopAllCoroutines();
    }

    private void OnPhotonJoinRoomFailed()
    {
        GameSettings.errorText = "Unable to create / join new room, please try again";
        base.StopAllCoroutines();
    }

    private void OnFailedToConnectToPhoton()
    {
        print("failed connect photon");
        GameSettings.errorText = "Connection problem, pelase try again";
        base.StopAllCoroutines();
    }

    private void OnLevelWasLoaded(int index)
    {
        // Runs only for map scenes: scene index 0 and the two named menu scenes are skipped.
        if (index > 0 && Application.loadedLevelName != "_MaintMenu" && Application.loadedLevelName != "JoystickSettings")
        {
            // The map must hold a _ReferencePoints object with WelcomeCamera, BuySpots, Ladders
            // and SpawnPoints children, or the lookups below fail.
            Transform referencePoints = GameObject.Find("_ReferencePoints").transform;
            Transform welcomeCamera = referencePoints.Find("WelcomeCamera");
            // The room controller starts at the welcome camera's position and rotation, and every
            // buy spot created below is given this controller.
            GameObject roomControllerObject = UnityEngine.Object.Instantiate(this.roomControllerPrefab, welcomeCamera.position, welcomeCamera.rotation) as GameObject;
            RoomController roomController = roomControllerObject.GetComponent<RoomController>();
            Transform buySpots = referencePoints.Find("BuySpots");
            foreach (Transform buySpotPoint in buySpots)
            {
                GameObject buySpot = UnityEngine.Object.Instantiate(this.buySpotPrefab, buySpotPoint.position, buySpotPoint.rotation) as GameObject;
                AmmoSpot ammoSpot = buySpot.GetComponent<AmmoSpot>();
                ammoSpot.rc = roomController;
                ammoSpot.thisT = buySpot.transform;
            }
            Transform ladders = referencePoints.Find("Ladders");
            foreach (Transform ladder in ladders)
            {
                ladder.gameObject.AddComponent<LadderScript>();
            }
            Transform spawnPoints = referencePoints.Find("SpawnPoints");
            foreach (Transform spawnPoint in spawnPoints)
            {
                // Team membership comes from the name prefix; a spawn point matching neither
                // prefix is ignored.
                if (spawnPoint.name.StartsWith("TeamASpawn"))
                {
                    roomController.teamASpawnPoints.Add(spawnPoint);
                }
                if (spawnPoint.name.StartsWith("TeamBSpawn"))
                {
                    roomController.teamBSpawnPoints.Add(spawnPoint);
                }
            }
            // Destroying the menu object also ends its coroutines, so once a map is loaded no join
            // or refresh can restart from here.
            UnityEngine.Object.Destroy(base.gameObject);
        }
    }

    //joinLobby
    private void OnJoinedLobby()
    {
        print("joined lobby");
        // Shows Photon's player and room counts, then replaces the no-internet button with the
        // join button that Update hid while disconnected.
        lbl_OnlinePlayers.text = PhotonNetwork.countOfPlayers.ToString();
        lbl_TotalRooms.text = PhotonNetwork.countOfRooms.ToString();
        lbl_TotalPlayersRoom.text = PhotonNetwork.countOfPlayersInRooms.ToString();
        btn_JoinServer.SetActive(true);
        btn_NoInternet.SetActive(false);
    }
}
