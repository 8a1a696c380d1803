/*
 * Menu tests start the game at its menu, often writing prefs between two starts to check what the
 * menu reads at startup, then drive the lobby, create and settings screens through host commands
 * and read labels, button colours, the log and Photon's room state. Commands starting with room
 * add listed rooms given name, map, mode, player limit and player count, and wait lets coroutines
 * and connections run. Two private members of ConnectMenu, the JoinCreateRoom coroutine and the
 * selectedPlayerLimit field, are reached by reflection.
 */
using System.Collections;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    ConnectMenu Menu { get { return Find<ConnectMenu>(); } }

    [Fact]
    public void ProfileAtStartShowsTheStoredCountersAndCreateDefaults()
    {
        Start();
        // With no stored counters the menu shows rating 1500, 0 kills, 0 deaths and the lowest
        // rank.
        Assert.Equal(new[] { "1500", "0", "0", "Private" }, new[] { Menu.lbl_Rating.text, Menu.lbl_Kills.text, Menu.lbl_Deaths.text, Menu.lbl_Ranking.text });
        Assert.Matches(@"^Player \d{5}$", Menu.lbl_PlayerName.text);
        Assert.Matches(@"^Gaming Room \d{5}$", Menu.lbl_RoomName.text);
        // Green marks the selected create option, so DM, 8 players and Desert are the defaults.
        Assert.Equal(Color.green, Menu.btn_DM.defaultColor);
        Assert.Equal(Color.green, Menu.btn_8Player.defaultColor);
        Assert.Equal(Color.green, Menu.btn_Desert.defaultColor);
    }

    [Theory]
    [InlineData(49, "Private")]
    [InlineData(50, "Specialist")]
    [InlineData(100, "Corporal")]
    [InlineData(200, "Sergeant")]
    [InlineData(300, "Captain")]
    [InlineData(400, "Lieutenant General")]
    [InlineData(700, "General")]
    [InlineData(1000, "MVP")]
    public void RankFollowsTheRatingThresholds(int kills, string rank)
    {
        // Each case stores only kills and restarts so the menu derives the rank at start; 49 and
        // 50 pin the first boundary.
        Start();
        EncryptedPlayerPrefs.SetInt("kills", kills);
        Start();
        Assert.Equal(rank, Menu.lbl_Ranking.text);
    }

    [Fact]
    public void StoredRatingIsRebuiltFromKillsAndDeaths()
    {
        Start();
        EncryptedPlayerPrefs.SetInt("rating", 9999);
        EncryptedPlayerPrefs.SetInt("kills", 30);
        EncryptedPlayerPrefs.SetInt("deaths", 10);
        Start();
        // The stored 9999 is ignored: the rating is rebuilt as 1500 + 30 kills - 10 deaths = 1520,
        // shown and kept in the rating field.
        Assert.Equal("1520", Menu.lbl_Rating.text);
        Assert.Equal(1520, Menu.rating);
    }

    [Theory]
    [InlineData(8, 4)]
    [InlineData(2, 2)]
    public void StoredPlayerLimitIndexOutOfRangeFallsBackToTheMiddle(int stored, int expected)
    {
        Start();
        PlayerPrefs.SetInt("SelectedPlayerLimit", stored);
        Start();
        // A stored index of 8 is out of range and becomes 4, while 2 is kept as it is.
        Assert.Equal(expected, typeof(ConnectMenu).GetField("selectedPlayerLimit", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Menu));
    }

    [Fact]
    public void ChangedNameIsKeptOnTheNextStart()
    {
        Start();
        // ChangeName stores the typed name, which the next start reads back.
        Do("type lbl_PlayerName Ann", "click ChangeName");
        Start();
        Assert.Equal("Ann", Menu.lbl_PlayerName.text);
    }

    [Fact]
    public void CreateScreenColoursTheChosenButtons()
    {
        Start();
        Do("click act_JoinServer 0", "click act_CreateRoom", "click act_CreateMaxPlayer 12", "click act_CreateGameMode TDM", "click act_CreateSelectMap Forest");
        Assert.True(Menu.menuCreateScreen.activeSelf);
        Assert.False(Menu.menuLobbyScreen.activeSelf);
        // Each choice turns its button green and the previous default white.
        Assert.Equal(new[] { Color.green, Color.green, Color.green }, new[] { Menu.btn_12Player.defaultColor, Menu.btn_TDM.defaultColor, Menu.btn_Forest.defaultColor });
        Assert.Equal(new[] { Color.white, Color.white, Color.white }, new[] { Menu.btn_8Player.defaultColor, Menu.btn_DM.defaultColor, Menu.btn_Desert.defaultColor });
        Do("click act_CreateMaxPlayer 10", "click act_ReturnLobby");
        // A limit of 10 leaves the 12 button's colour as it was, and returning swaps the create
        // screen for the lobby.
        Assert.Equal(Color.green, Menu.btn_12Player.defaultColor);
        Assert.True(Menu.menuLobbyScreen.activeSelf);
        Assert.False(Menu.menuCreateScreen.activeSelf);
    }

    [Fact]
    public void SettingsScreenMutesTheMenuMusicUntilReturn()
    {
        Start();
        Do("click act_Settings");
        Assert.False(Menu.menuScreen.activeSelf);
        Assert.True(Menu.joystickScreen.activeSelf && Menu.joystick.activeSelf && Menu.joystickManager.activeSelf);
        // The menu music plays through the main camera's AudioSource: 0 on the settings screen, 1
        // again after returning.
        Assert.Equal(0f, Camera.main.GetComponent<AudioSource>().volume);
        Do("click act_MenuReturn");
        Assert.True(Menu.menuScreen.activeSelf);
        Assert.False(Menu.joystickScreen.activeSelf || Menu.joystick.activeSelf || Menu.joystickManager.activeSelf);
        Assert.Equal(1f, Camera.main.GetComponent<AudioSource>().volume);
    }

    [Fact]
    public void LinksOpenTheirAddresses()
    {
        Start();
        Do("click act_BugReport", "click act_Community");
        // Each opened link is logged on its own line, the bug report address coming from the
        // menu's field.
        Assert.Contains("open URL: " + Menu.bugReportLing + "\n", log.ToString());
        Assert.Contains("open URL: https://community.example/\n", log.ToString());
    }

    [Fact]
    public void GameServicesConnectAndSubmitTheRating()
    {
        Start();
        // A short wait lets game services connect, which submits the current rating of 1500.
        Do("wait 0.1");
        Assert.Equal("Connected", Find<GameServices_Manager>().lbl_GameCenterInfo.text);
        Assert.Contains("Score submitted, new player high score: 1500", log.ToString());
        Do("click act_ShowLeaderBoards");
        Assert.Contains("Top Soldiers: 1500", log.ToString());
        // Showing the leaderboards submits the score again, so two submissions are logged by now.
        Assert.Equal(2, Regex.Matches(log.ToString(), "score 1500 submitted to Top Soldiers").Count);
        // After a battle the menu's new manager alone submits on connect; the destroyed one is gone.
        Do("click act_CreateBattle", "wait 2", "click act_LeaveRoom", "wait 3");
        Assert.Equal(3, Regex.Matches(log.ToString(), "score 1500 submitted to Top Soldiers").Count);
    }

    [Fact]
    public void TouchLayoutIsWrittenOnceThenAppliedFromTheStore()
    {
        Start();
        Do("click act_Settings", "wait 0.1");
        TouchZone throwZone = CFInput.ctrl.GetZone("Throw");
        // The first settings visit writes the default touch layout and the firstTime key; these
        // are the written positions and sizes.
        Assert.Equal(new Vector2(0.9f, -3.92f), throwZone.posCm);
        Assert.Equal(0.9f, throwZone.sizeCm.x);
        Assert.Equal(1.3f, CFInput.ctrl.GetZone("Fire").sizeCm.y);
        Assert.Equal(new Vector2(-11.5f, 0), CFInput.ctrl.GetZone("FireLeft").posCm);
        Assert.Equal(new Vector2(0.5f, 0.5f), CFInput.ctrl.layoutBoxes[5].normalizedPos);
        Assert.True(PlayerPrefs.HasKey("firstTime"));

        // With firstTime present, later starts apply the stored values instead: a bombScale of 1.5
        // sizes the Throw zone 1.5 by 1.5, and FireLeft stays hidden until leftFireButton is 1.
        PlayerPrefs.SetFloat("bombScale", 1.5f);
        Start();
        Do("click act_Settings", "wait 0.1");
        Assert.Equal(new Vector2(1.5f, 1.5f), CFInput.ctrl.GetZone("Throw").sizeCm);
        Assert.False(CFInput.ctrl.GetZone("FireLeft").shown);

        PlayerPrefs.SetInt("leftFireButton", 1);
        Start();
        Do("click act_Settings", "wait 0.1");
        Assert.True(CFInput.ctrl.GetZone("FireLeft").shown);
    }

    [Fact]
    public void LobbyCountsAndJoinButtonFollowTheConnection()
    {
        Start();
        Do("room Alpha Desert FFA 8 3", "room Bravo Forest TDM 4 4", "wait 3");
        // Online players, 8, counts the 3 and 4 in the two rooms plus us; the rooms hold 7
        // players.
        Assert.Equal(new[] { "8", "2", "7" }, new[] { Menu.lbl_OnlinePlayers.text, Menu.lbl_TotalRooms.text, Menu.lbl_TotalPlayersRoom.text });
        Assert.True(Menu.btn_JoinServer.activeSelf);
        Assert.False(Menu.btn_NoInternet.activeSelf);
        Do("click act_Refreshing");
        Assert.False(Menu.btn_JoinServer.activeSelf);
        Assert.True(Menu.btn_NoInternet.activeSelf);
    }

    [Fact]
    public void PlayOpensTheMenuWithAnInterstitialUnlessTurnedOff()
    {
        Start();
        Do("click act_JoinServer 0");
        Assert.False(Menu.mainScreen.activeSelf);
        Assert.True(Menu.menuScreen.activeSelf);
        // Play shows an interstitial and three seconds later no available is logged; setting
        // menuReklam to the string 0 turns the interstitial off.
        Assert.Contains("ads: interstitial shown", log.ToString());
        Do("wait 3");
        Assert.Contains("no available", log.ToString());

        EncryptedPlayerPrefs.SetString("menuReklam", "0");
        log.GetStringBuilder().Clear();
        Do("click act_JoinServer 0");
        Assert.DoesNotContain("interstitial", log.ToString());
    }

    [Fact]
    public void RoomListDrawsOneRowPerRoom()
    {
        Start();
        Do("wait 3");
        Assert.Empty(Menu.roomItemGrid.transform.children);
        Do("room Alpha Desert FFA 8 3", "room Bravo Forest TDM 4 2", "click act_Refreshing", "wait 3");
        Transform[] rows = Menu.roomItemGrid.transform.children.ToArray();
        Assert.Equal(2, rows.Length);
        // Each row shows name, map, mode, players over limit and an empty label whose parent is
        // named after the row's index; rows step down by 80 from 0.
        Assert.Equal(new[] { "Alpha", "Desert", "FFA", "3 / 8", "" }, Texts(rows[0].gameObject));
        Assert.Equal(new[] { "Bravo", "Forest", "TDM", "2 / 4", "" }, Texts(rows[1].gameObject));
        Assert.Equal("1", rows[1].gameObject.GetComponentsInChildren<UILabel>()[4].transform.parent.name);
        Assert.Equal(new[] { 0f, -80f }, new[] { rows[0].localPosition.y, rows[1].localPosition.y });
    }

    [Fact]
    public void CreateBattleMakesTheRoomAndSetsTheMapUp()
    {
        Start();
        Do("type lbl_RoomName Mine", "click act_CreateMaxPlayer 4", "click act_CreateGameMode TDM", "click act_CreateSelectMap Combat", "click act_CreateBattle", "wait 2");
        Room room = PhotonNetwork.room;
        Assert.Equal("Mine", room.name);
        // The chosen map and mode go into the room properties with a 600 second round and a kill
        // limit of 50, and all four are listed in the lobby in this order.
        Assert.Equal(new object[] { "Combat", "TDM", 600f, 50 }, new[] { room.customProperties["MapName"], room.customProperties["GameMode"], room.customProperties["RoundDuration"], room.customProperties["KillLimit"] });
        Assert.Equal(new[] { "MapName", "GameMode", "RoundDuration", "KillLimit" }, room.propertiesListedInLobby);
        Assert.True(room.maxPlayers == 4 && room.open && room.visible);
        Assert.Equal("Combat", Application.loadedLevelName);
        RoomController rc = Find<RoomController>();
        // Loading Combat sets up the room controller at (0, 10, -10), two spawn points per team,
        // both ammo spots linked to it and the ladder script, and removes the menu.
        Assert.Equal(new Vector3(0, 10, -10), rc.transform.position);
        Assert.Equal(new[] { "TeamASpawn1", "TeamASpawn2" }, rc.teamASpawnPoints.ConvertAll(t => t.name));
        Assert.Equal(new[] { "TeamBSpawn1", "TeamBSpawn2" }, rc.teamBSpawnPoints.ConvertAll(t => t.name));
        Assert.Equal(2, All<AmmoSpot>().FindAll(s => s.rc == rc && s.thisT == s.transform).Count);
        Assert.NotNull(GameObject.Find("Ladder1").GetComponent<LadderScript>());
        Assert.Null(Find<ConnectMenu>());
    }

    [Fact]
    public void CreateBattleWithAnEmptyNameGetsARandomOne()
    {
        Start();
        Do("type lbl_RoomName", "click act_CreateBattle", "wait 2");
        Assert.Matches(@"^Gaming Room \d{5}$", PhotonNetwork.room.name);
    }

    [Fact]
    public void KillLimitIsSetOnlyWhenPositive()
    {
        Start();
        // With a kill limit of -1 the KillLimit property is left out and only three properties are
        // listed in the lobby.
        IEnumerator join = (IEnumerator)typeof(ConnectMenu).GetMethod("JoinCreateRoom", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Menu, new object[] { "Solo", "Forest", 4, "TDM", 600f, -1 });
        Menu.StartCoroutine(join);
        Do("wait 2");
        Assert.Equal("Solo", PhotonNetwork.room.name);
        Assert.Null(PhotonNetwork.room.customProperties["KillLimit"]);
        Assert.Equal(3, PhotonNetwork.room.propertiesListedInLobby.Length);
    }

    [Fact]
    public void JoiningAListedRoomLoadsItsMap()
    {
        Start();
        Do("room Alpha Desert FFA 8 3", "click act_Refreshing", "wait 3", "click act_JoinRoom 0", "wait 2");
        Assert.Equal("Alpha", PhotonNetwork.room.name);
        // Alpha had 3 players, so joining makes 4 and loads its Desert map.
        Assert.Equal(4, PhotonNetwork.room.playerCount);
        Assert.Equal("Desert", Application.loadedLevelName);
    }

    [Fact]
    public void JoiningAFullRoomFailsBackToTheMenu()
    {
        Start();
        Do("room Full Forest TDM 4 4", "click act_JoinServer 0", "wait 3", "click act_JoinRoom 0", "wait 2");
        // Full, at 4 of 4, cannot be joined: we end up back in the menu scene with no room, and
        // neither an error screen nor error text is shown.
        Assert.Equal("_MaintMenu", Application.loadedLevelName);
        Assert.Null(PhotonNetwork.room);
        Assert.True(Menu.menuScreen.activeSelf);
        Assert.False(Menu.menuErrorTextScreen.activeSelf);
        Assert.Equal(string.Empty, Menu.lbl_Error.text);
    }
}
