/*
 * Runs a match on one client. Start reads the room's mode and round length, sets our starting cash
 * and our player properties, and links the HUD; Update then rebuilds the team lists and scores
 * from every player's Team and Kills properties, sends our ping every five seconds, and advances
 * the respawn countdown and buy window. PrepareRespawn and SpawnPlayer replace our player, and
 * PlayerKilled, called from PlayerManager.DamageRemote, keeps the last five kill reports and
 * updates deaths, kills and cash. Cash is held in totalCash as cnst minus the amount, so spending
 * adds to it and earning subtracts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One line of the kill reports: "killer killed victim".
/// </summary>
public class ActionReport
{
    public string leftText;

    public string middleText;

    public string rightText;
}

/// <summary>
/// Runs the match on this client: the round clock, the teams and their points, our cash, our
/// player's spawning and respawning, and the kill reports. Placed by ConnectMenu when a map loads;
/// it hands itself to the scene's RoomNGUI_Controller on Start.
/// </summary>
public class RoomController : Photon.MonoBehaviour
{
    /// <summary>
    /// SpawnPlayer passes this object's name to PhotonNetwork.Instantiate, so it must name a prefab
    /// that can be loaded by that name.
    /// </summary>
    public GameObject playerPrefab;

    public int startCash = 800;

    /// <summary>
    /// Subtracted from totalCash, which raises our cash by this amount.
    /// </summary>
    public int killReward = 300;

    /// <summary>
    /// Seconds, measured against Time.time.
    /// </summary>
    public int respawnTime = 5;

    public int buyTime = 20;

    /// <summary>
    /// Team 2 spawns from teamBSpawnPoints; every other team value, 0 included, uses team A's.
    /// </summary>
    public List<Transform> teamASpawnPoints = new List<Transform>();

    public List<Transform> teamBSpawnPoints = new List<Transform>();

    [HideInInspector]
    public bool leavingRoom;

    [HideInInspector]
    public string currentGameMode;

    [HideInInspector]
    public List<PhotonPlayer> teamAPlayers = new List<PhotonPlayer>();

    [HideInInspector]
    public List<PhotonPlayer> teamBPlayers = new List<PhotonPlayer>();

    [HideInInspector]
    public MultiplayerChat mc;

    [HideInInspector]
    public BuyMenu bm;

    [HideInInspector]
    public string roundTimeString;

    [HideInInspector]
    public int totalCash;

    [HideInInspector]
    public int currentHP;

    [HideInInspector]
    public int teamAScore;

    [HideInInspector]
    public int teamBScore;

    [HideInInspector]
    public PlayerManager ourPlayer;

    [HideInInspector]
    public int timeToPurchase;

    /// <summary>
    /// -1 means no countdown, a positive value is seconds left, and 0 makes the next Update spawn
    /// us.
    /// </summary>
    [HideInInspector]
    public int currentRespawnTime = -1;

    /// <summary>
    /// At most five entries, oldest first.
    /// </summary>
    [HideInInspector]
    public List<ActionReport> actionReports = new List<ActionReport>();

    private RoomNGUI_Controller hud;

    /// <summary>
    /// Stays 0 until PrepareRespawn gives a team.
    /// </summary>
    private int ourTeam;

    private float roundDuration;

    private float roundStart;

    private float respawnAt;

    private float purchaseEnd;

    /// <summary>
    /// Starts at 0, so the first Update already sends a ping.
    /// </summary>
    private float nextPing;

    private void Start()
    {
        // ConnectMenu paused the queue while the map loaded.
        PhotonNetwork.isMessageQueueRunning = true;
        // The casts require GameMode to be stored as a string and RoundDuration as a float, as
        // Host.Room does.
        currentGameMode = (string)PhotonNetwork.room.customProperties["GameMode"];
        roundDuration = (float)PhotonNetwork.room.customProperties["RoundDuration"];
        roundStart = Time.time;
        bm = GetComponent<BuyMenu>();
        // 800 cash is stored as cnst - 800.
        totalCash = GameSettings.cnst - startCash;

        ExitGames.Client.Photon.Hashtable properties = new ExitGames.Client.Photon.Hashtable();
        // Team 0 is in neither team; Update counts only 1 and 2.
        properties["Team"] = 0;
        properties["Kills"] = 0;
        properties["Deaths"] = 0;
        properties["Ping"] = PhotonNetwork.GetPing();
        PhotonNetwork.player.SetCustomProperties(properties);

        // Needs a RoomNGUI_Controller in the scene; Scenes.Map adds one.
        hud = FindObjectOfType<RoomNGUI_Controller>();
        hud.rc = this;
    }

    private void Update()
    {
        // With roundDuration 600 and 75.3 seconds gone, 524.7 rounds up to 525 and prints "08:45";
        // after the round it stays "00:00".
        int secondsLeft = (int)Math.Ceiling(Math.Max(0f, roundDuration - (Time.time - roundStart)));
        roundTimeString = (secondsLeft / 60).ToString("00") + ":" + (secondsLeft % 60).ToString("00");

        // Rebuilt from scratch every frame, so players who leave or switch team drop out at once.
        teamAPlayers.Clear();
        teamBPlayers.Clear();
        teamAScore = 0;
        teamBScore = 0;
        foreach (PhotonPlayer player in PhotonNetwork.playerList)
        {
            object team = player.customProperties["Team"];
            // A player without Kills counts 0.
            int kills = player.customProperties["Kills"] != null ? (int)player.customProperties["Kills"] : 0;
            if (team is int && (int)team == 1)
            {
                teamAPlayers.Add(player);
                teamAScore += kills;
            }
            if (team is int && (int)team == 2)
            {
                teamBPlayers.Add(player);
                teamBScore += kills;
            }
        }

        if (Time.time >= nextPing)
        {
            nextPing = Time.time + 5f;
            SetProperty("Ping", PhotonNetwork.GetPing());
        }

        currentHP = ourPlayer ? ourPlayer.health : 0;

        // The countdown shows 0 for one frame before the player spawns.
        if (currentRespawnTime == 0)
        {
            SpawnPlayer();
        }
        else if (currentRespawnTime > 0)
        {
            // With respawnAt 12.0 and Time.time 7.4, 4.6 rounds up to 5; it reaches 0 once
            // Time.time passes respawnAt.
            currentRespawnTime = (int)Math.Ceiling(Math.Max(0f, respawnAt - Time.time));
        }
        // Stays 0 until a first spawn sets purchaseEnd.
        timeToPurchase = (int)Math.Ceiling(Math.Max(0f, purchaseEnd - Time.time));
    }

    /// <summary>
    /// Puts us in the team and removes our current player; joinedTeam spawns at once, otherwise
    /// after the respawn countdown.
    /// </summary>
    public void PrepareRespawn(int team, bool joinedTeam)
    {
        ourTeam = team;
        SetProperty("Team", team);

        if (ourPlayer)
        {
            // Removes our player over the network, on every client.
            PhotonNetwork.Destroy(ourPlayer.gameObject);
        }
        ourPlayer = null;

        if (joinedTeam)
        {
            SpawnPlayer();
        }
        else
        {
            currentRespawnTime = respawnTime;
            respawnAt = Time.time + respawnTime;
        }
    }

    private void SpawnPlayer()
    {
        List<Transform> spawnPoints = (ourTeam == 2) ? teamBSpawnPoints : teamASpawnPoints;
        // Random.Range with ints excludes the upper bound, so any index of the list can come out.
        Transform spawnPoint = spawnPoints[UnityEngine.Random.Range(0, spawnPoints.Count)];
        GameObject player = PhotonNetwork.Instantiate(playerPrefab.name, spawnPoint.position, spawnPoint.rotation, 0);
        ourPlayer = player.GetComponent<PlayerManager>();
        // Ends any countdown and opens the buy window from this moment.
        currentRespawnTime = -1;
        timeToPurchase = buyTime;
        purchaseEnd = Time.time + buyTime;
    }

    public int GetCash()
    {
        // Turns the stored value back into the amount: with cnst - 800 stored, this returns 800.
        return GameSettings.cnst - totalCash;
    }

    /// <summary>
    /// Takes the price of the weapon selected in the given slot.
    /// </summary>
    public void SubstractCash(int weaponType)
    {
        totalCash += GameSettings.cnst - bm.SelectedSet(weaponType).obfuscatedPrice;
    }

    /// <summary>
    /// Reports a kill; our death counts and respawns us, our kill of another player counts and pays.
    /// </summary>
    public void PlayerKilled(PhotonPlayer victim, int killerID)
    {
        // Null when no player in the room has that ID, which leaves the killer's name empty.
        PhotonPlayer killer = Array.Find(PhotonNetwork.playerList, p => p.ID == killerID);
        ActionReport report = new ActionReport();
        report.leftText = (killer != null) ? killer.name : string.Empty;
        report.middleText = "killed";
        report.rightText = victim.name;
        actionReports.Add(report);
        if (actionReports.Count > 5)
        {
            actionReports.RemoveAt(0);
        }

        // Checked first, so killing ourselves counts only as a death.
        if (victim.isLocal)
        {
            AddToProperty("Deaths", 1);
            // Lifetime totals persist across matches in EncryptedPlayerPrefs.
            EncryptedPlayerPrefs.SetInt("deaths", EncryptedPlayerPrefs.GetInt("deaths") + 1);
            // Same team, after the respawn countdown.
            PrepareRespawn(ourTeam, false);
            hud.reklamBas();
        }
        else if (killerID == PhotonNetwork.player.ID)
        {
            AddToProperty("Kills", 1);
            EncryptedPlayerPrefs.SetInt("kills", EncryptedPlayerPrefs.GetInt("kills") + 1);
            totalCash -= killReward;
        }
    }

    private void AddToProperty(string key, int amount)
    {
        // The property must already hold an int, which Start sets to 0 for Kills and Deaths.
        SetProperty(key, (int)PhotonNetwork.player.customProperties[key] + amount);
    }

    private void SetProperty(string key, int value)
    {
        // Sends a one-key table, so only this property is written.
        ExitGames.Client.Photon.Hashtable properties = new ExitGames.Client.Photon.Hashtable();
        properties[key] = value;
        PhotonNetwork.player.SetCustomProperties(properties);
    }

    private void OnLeftRoom()
    {
        // Only a leave that set leavingRoom returns to the menu scene.
        if (leavingRoom)
        {
            Application.LoadLevel("_MaintMenu");
        }
    }
}
