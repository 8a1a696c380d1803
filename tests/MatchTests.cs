/*
 * Match tests run inside a freshly created room and drive it as players and the network would:
 * host commands click HUD buttons, add remote players with a team and position, drop bombs and
 * advance time, while PhotonCloud calls inject another client's objects and messages. Results are
 * read back from HUD labels, the RoomController, our Photon custom properties and
 * EncryptedPlayerPrefs. Hud, Rc and PlayerOf search the live scene on every access, so they see
 * objects created or destroyed by the commands in between.
 */
using System;
using UnityEngine;
using Xunit;

public class MatchTests : GameTest
{
    RoomNGUI_Controller Hud { get { return Find<RoomNGUI_Controller>(); } }

    RoomController Rc { get { return Find<RoomController>(); } }

    /// <summary>
    /// Matches by the owner of the player's PhotonView, among active objects only, and gives null
    /// when no such player is live.
    /// </summary>
    PlayerManager PlayerOf(string name)
    {
        return All<PlayerManager>().Find(p => p.GetComponent<PhotonView>().owner.name == name);
    }

    [Theory]
    [InlineData("TDM")]
    [InlineData("FFA")]
    public void HudIsSetUpForTheRoomsMode(string mode)
    {
        EnterRoom(mode);
        bool tdm = mode == "TDM";
        // For TDM the expected flags are true, true, true, false, false, false: the three team
        // widgets on and the three free-for-all ones off; FFA expects the reverse.
        Assert.Equal(new[] { tdm, tdm, tdm, !tdm, !tdm, !tdm }, new[] { Hud.menu_tdm.activeSelf, Hud.scroll_tdm.activeSelf, Hud.board_TDM.activeSelf, Hud.menu_ffa.activeSelf, Hud.scroll_ffa.activeSelf, Hud.board_DM.activeSelf });
        Assert.Equal("Room Name: Mine       Total Players: 1", Hud.lbl_RoomDetails.text);
        MultiplayerChat chat = Hud.GetComponent<MultiplayerChat>();
        Assert.True(chat.rc == Rc && Rc.mc == chat && chat.enabled);
        Assert.True(Hud.pauseScreen.activeSelf);
        Assert.Equal("800", Hud.lbl_Money.text);
    }

    [Fact]
    public void JoiningATeamSpawnsOurPlayerAtItsPoints()
    {
        EnterRoom("TDM");
        Do("click act_DeltaJoin");
        PlayerManager first = Rc.ourPlayer;
        // Team Delta spawns at x 0 or 2 and Bravo at x 40 or 42, whichever spawn point is picked.
        Assert.Contains(first.transform.position.x, new[] { 0f, 2f });
        Assert.False(Hud.pauseScreen.activeSelf);
        Assert.True(Hud.btnArmory.activeSelf && Hud.joystick.activeSelf);
        Assert.Equal(1, Property("Team"));
        Do("click act_BravoJoin");
        Assert.False(first);
        Assert.Contains(Rc.ourPlayer.transform.position.x, new[] { 40f, 42f });
        Assert.Equal(2, Property("Team"));
    }

    [Fact]
    public void ScoreboardListsEachTeamsPlayers()
    {
        EnterRoom("TDM");
        Do("click act_DeltaJoin", "player Bea 2", "player Cid 1", "key Tab", "wait 0.1");
        Assert.True(Hud.pauseScreen.activeSelf);
        Transform[] delta = Hud.delta_grid.transform.children.ToArray();
        Assert.Equal(new[] { PhotonNetwork.playerName, "0", "0", "0" }, Texts(delta[0].gameObject));
        Assert.Equal("Cid", Texts(delta[1].gameObject)[0]);
        Assert.Equal(new[] { -40f, -90f }, new[] { delta[0].localPosition.y, delta[1].localPosition.y });
        Assert.Equal("Bea", Texts(Hud.bravo_grid.transform.children[0].gameObject)[0]);
        Do("click act_CloseBoard");
        Assert.False(Hud.pauseScreen.activeSelf);
        Assert.True(Hud.gamePlayScreen.activeSelf);
    }

    [Fact]
    public void ArmoryBuysOnlyWithEnoughCashAndArmsOurPlayer()
    {
        EnterRoom("TDM");
        Do("click act_DeltaJoin", "click act_GamePlay_Armory", "click act_Armory_Secondary", "click act_Secondary_USP");
        // The starting 800 minus the USP leaves 300, so the USP costs 500; buying also closes the
        // armory.
        Assert.Equal("300", Hud.lbl_Money.text);
        Assert.Equal("12 / 36", Hud.lbl_Ammo.text);
        Assert.False(Hud.armoryScreen.activeSelf);
        // With 300 left the AK47 is refused: cash is unchanged, the armory stays open and the
        // primary selection stays 0.
        Do("click act_GamePlay_Armory", "click act_Primary_AK47");
        Assert.Equal("300", Hud.lbl_Money.text);
        Assert.True(Hud.armoryScreen.activeSelf);
        Assert.Equal(0, Rc.bm.selectedPrimary);
    }

    [Fact]
    public void WithoutAPlayerABuyKeepsTheSelectionAndTheCashCheckAllowsTheExactPrice()
    {
        EnterRoom("TDM");
        // Two M9 buys take 800 to 0, so each costs 400 and the second goes through with cash
        // exactly equal to the price.
        Do("click act_GamePlay_Armory", "click act_Secondary_M9", "click act_GamePlay_Armory", "click act_Secondary_M9");
        Assert.Equal("0", Hud.lbl_Money.text);
        Assert.Equal(1, Rc.bm.selectedSecondary);
        Assert.Null(Find<WeaponScript>());
    }

    [Fact]
    public void LiveHudFollowsTheMatch()
    {
        EnterRoom("TDM");
        string before = Hud.lbl_Time.text;
        Do("click act_DeltaJoin", "player Bea 2", "player Cid 1", "wait 0.1");
        Assert.Equal("100", Hud.lbl_Health.text);
        Assert.Equal("Tap ARMORY to open buy menu - 20 seconds left", Hud.lbl_hint_Armory.text);
        Array.Find(PhotonNetwork.playerList, p => p.name == "Bea").customProperties["Kills"] = 3;
        Array.Find(PhotonNetwork.playerList, p => p.name == "Cid").customProperties["Kills"] = 2;
        EncryptedPlayerPrefs.SetInt("kills", 5);
        Do("wait 1");
        // The clock counts down, and its fixed-width digits make the ordinal string order follow
        // the time, as 09:59 sorts before 10:00.
        Assert.True(string.CompareOrdinal(Hud.lbl_Time.text, before) < 0);
        Assert.Equal("Tap ARMORY to open buy menu - 19 seconds left", Hud.lbl_hint_Armory.text);
        // The team points show Cid's 2 and Bea's 3 kills, team 1 first; the rating 1505 is 1500
        // plus the 5 stored kills, the same kills-minus-deaths rule the menu test checks.
        Assert.Equal(new[] { "2", "3", "1505" }, new[] { Hud.lbl_SwatPoint.text, Hud.lbl_ChaosPoint.text, Hud.lbl_Rating.text });
        Do("wait 20");
        Assert.Equal(string.Empty, Hud.lbl_hint_Armory.text);
    }

    [Fact]
    public void RoundClockStopsAtZero()
    {
        Start();
        // The private coroutine is reached by reflection; the 2f argument gives this room a 2
        // second round and -1 leaves it without a kill limit.
        Find<ConnectMenu>().StartCoroutine((System.Collections.IEnumerator)typeof(ConnectMenu).GetMethod("JoinCreateRoom", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(Find<ConnectMenu>(), new object[] { "Short", "Desert", 8, "TDM", 2f, -1 }));
        Do("wait 2");
        Assert.NotEqual("00:00", Hud.lbl_Time.text);
        Do("wait 3");
        Assert.Equal("00:00", Hud.lbl_Time.text);
    }

    [Fact]
    public void LeavingReturnsToTheMenuAndTheLobby()
    {
        EnterRoom("TDM");
        Do("click act_LeaveRoom", "wait 3");
        Assert.Equal("_MaintMenu", Application.loadedLevelName);
        Assert.True(Find<ConnectMenu>().btn_JoinServer.activeSelf);
        Assert.Null(PhotonNetwork.room);
        Assert.Equal(0, PhotonNetwork.countOfRooms);
    }

    [Fact]
    public void BombDamagesPlayersWithinItsRadiusAndGoes()
    {
        EnterRoom("TDM");
        // Eve stands 1 unit from the bomb at x 41 and Fay 9 units away, so the blast radius lies
        // between those distances.
        Do("click act_DeltaJoin", "player Eve 2 40 0 0", "player Fay 2 50 0 0", "bomb 41 0 0", "wait 0.1");
        BombManager bomb = Find<BombManager>();
        object[] sent = PhotonCloud.Received(bomb.GetComponent<PhotonView>());
        Assert.Equal(new object[] { bomb.explodeTime, new Vector3(41, 0, 0), Quaternion.identity }, sent);
        // Four seconds set it off: the effect shows, the bomb model hides, Eve dies at 0 health
        // and Fay keeps 100; five more remove the bomb.
        Do("wait 4");
        Assert.True(bomb.bombFX.activeSelf);
        Assert.False(bomb.bombGrap.activeSelf);
        Assert.True(PlayerOf("Eve").playerKilled);
        Assert.Equal(0, PlayerOf("Eve").health);
        Assert.Equal(100, PlayerOf("Fay").health);
        Do("wait 5");
        Assert.False(bomb);
    }

    [Fact]
    public void AnotherClientsBombEasesTowardTheStateItSends()
    {
        EnterRoom("TDM");
        PhotonPlayer eve = PhotonCloud.AddPlayer("Eve", new ExitGames.Client.Photon.Hashtable());
        Do("player Fay 2 10 0 0");
        GameObject bomb = PhotonCloud.Spawn(eve, "Bomb", Vector3.zero);
        PhotonCloud.Send(bomb.GetComponent<PhotonView>(), 2.5f, new Vector3(10, 0, 0), Quaternion.identity);
        Do("wait 0.5");
        float x = bomb.transform.position.x;
        // Half a second in, the copy is partway to x 10 rather than snapped there, and its fuse
        // has run down locally from the received 2.5.
        Assert.True(x > 5 && x < 10);
        Assert.InRange(bomb.GetComponent<BombManager>().explodeTime, 2f, 2.49f);
        // Only the owner's client sends the damage, so our copy's explosion adds none.
        Do("wait 3");
        Assert.True(bomb.GetComponent<BombManager>().bombFX.activeSelf);
        Assert.Equal(100, PlayerOf("Fay").health);
    }

    [Fact]
    public void KillsPayAndDeathsRespawnUs()
    {
        EnterRoom("TDM");
        Do("click act_DeltaJoin", "player Eve 2 40 0 0", "bomb 41 0 0", "wait 4");
        Assert.Equal(1, Property("Kills"));
        Assert.Equal(1, EncryptedPlayerPrefs.GetInt("kills"));
        // A kill adds 300 to the starting 800 and puts our name killed Eve at the top of the
        // action report.
        Assert.Equal("1100", Hud.lbl_Money.text);
        Assert.Equal(PhotonNetwork.playerName + " killed Eve", Texts(Hud.report_grid.transform.children[0].gameObject)[0]);

        // A bomb at x 1 lies within reach of both Delta spawn points (x 0 and 2), so it kills us;
        // 3.1 seconds let it go off.
        Do("bomb 1 0 0", "wait 3.1");
        Assert.Equal(1, Property("Deaths"));
        Assert.Equal(1, Property("Kills"));
        Assert.Equal(1, EncryptedPlayerPrefs.GetInt("deaths"));
        Assert.False(Rc.ourPlayer);
        Assert.Equal("You will respawn in: 5 seconds", Hud.lbl_hint_Respawn.text);
        Assert.Contains("reklam sayac1 kacolum:0", log.ToString());
        Do("wait 2");
        Assert.Equal("You will respawn in: 3 seconds", Hud.lbl_hint_Respawn.text);
        Do("wait 3.1");
        Assert.Contains(Rc.ourPlayer.transform.position.x, new[] { 0f, 2f });
        // After respawning, health is back to 100 and the rating is 1500, that is 1500 plus 1 kill
        // minus 1 death.
        Assert.Equal(new[] { "100", "1500", "" }, new[] { Hud.lbl_Health.text, Hud.lbl_Rating.text, Hud.lbl_hint_Respawn.text });
    }

    [Fact]
    public void AKilledPlayerDiesOnlyOnce()
    {
        EnterRoom("TDM");
        Do("player Eve 2 40 0 0", "bomb 41 0 0", "bomb 39 0 0", "wait 4");
        Assert.Single(Rc.actionReports);
        Assert.Equal(1, Property("Kills"));
    }

    [Fact]
    public void InterstitialLoadsOnTheFirstDeathAndShowsOnTheKacOlumTh()
    {
        EnterRoom("TDM");
        EncryptedPlayerPrefs.SetInt("kacOlum", 2);
        log.GetStringBuilder().Clear();
        // reklamBas is called directly: with kacOlum at 2 the first call only loads the
        // interstitial, and the second shows it about 2 seconds later, between the 1.9 and 2.1
        // second checks.
        Hud.reklamBas();
        Assert.Contains("ads: interstitial loaded", log.ToString());
        Hud.reklamBas();
        Do("wait 1.9");
        Assert.DoesNotContain("interstitial shown", log.ToString());
        Do("wait 0.2");
        Assert.Contains("ads: interstitial shown", log.ToString());
        Assert.Contains("reklam sayac0 kacolum:2", log.ToString());
    }
}
