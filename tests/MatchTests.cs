// A match (scene "Main") between phones, and the map's MeshCombine.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Several devices share one room. Each helper reads its value on the named device's own game
/// through On.
/// </summary>
public class MatchTests : Play
{
    /// <summary>
    /// Both devices press Battle, and two seconds later the view is back on alice.
    /// </summary>
    void StartMatch() => Run("device alice", "Menu Battle", "device bob", "Menu Battle", "wait 2", "device alice");
    PUNManager Manager(string device) => On(device, () => GameObject.Find("Network Manager").GetComponent<PUNManager>());
    /// <summary>
    /// Returns null once the named player's object is gone on that device. The kill and leave
    /// checks rely on this.
    /// </summary>
    Tank TankOf(string device, string player) => On(device, () => GameObject.Find(player)?.GetComponent<Tank>());
    Vector3 Where(string device, string player) => On(device, () => GameObject.Find(player).transform.position);
    const string Stick = "Camera/Canvas/bottomJoystick";

    // alice (red, facing bob) shoots until bob's tank is destroyed
    void AliceKillsBob() => Run("device alice", "alice FireButton", "wait 7", "alice FireButton");

    [Fact]
    public void PlayersJoinOnOppositeTeamsAtFreeSpawnPoints()
    {
        StartMatch();
        // The first player to join is on the red team and the second on the blue team.
        Assert.Equal(PunTeams.Team.red, On("alice", () => PhotonNetwork.player.GetTeam()));
        Assert.Equal(PunTeams.Team.blue, On("bob", () => PhotonNetwork.player.GetTeam()));
        foreach (var device in new[] { "alice", "bob" })
        {
            Assert.Equal(2, On(device, () => GameObject.FindGameObjectsWithTag("Player").Length));
            // While a device's own tank is alive, its aerial camera stays off.
            Assert.False(Get<Camera>("Aerial Camera").enabled);
        }
        // Alice spawns at z = -40 and bob at z = +40, checked to whole units.
        Assert.Equal(0, Where("alice", "alice").z + 40, 0);
        Assert.Equal(0, Where("bob", "bob").z - 40, 0);
    }

    [Fact]
    public void ClockStartsWithTheSecondPlayerAndTakesFuelOnce()
    {
        // Alone in the room, alice sees the clock held at 180 and her fuel unused at 5.
        Run("device alice", "Menu Battle", "wait 3");
        Assert.Equal(180, Manager("alice").currentTime, 0);
        Assert.Equal(5, Data.GetFuel());
        // Once bob joins, the clock runs, and each device spends exactly one fuel, from 5 to 4.
        // After 5 seconds the clock lies between 170 and 177, and both devices agree to the
        // second.
        Run("device bob", "Menu Battle", "wait 5");
        Assert.Equal(4, On("alice", () => Data.GetFuel()));
        Assert.Equal(4, On("bob", () => Data.GetFuel()));
        Assert.InRange(Manager("alice").currentTime, 170, 177);
        Assert.Equal(Manager("alice").currentTime, Manager("bob").currentTime, 0);
        Assert.Equal(("alice", "bob", "Alpha: 0"), (Text("Network Manager/Canvas/ScorePanel/AlphaPanel/Slot0/playerText"),
            Text("Network Manager/Canvas/ScorePanel/OmegaPanel/Slot0/playerText"), Text("Network Manager/Canvas/ScorePanel/AlphaPanel/Title")));
    }

    [Fact]
    public void JoystickDrivesAndTurnsTheTankWithTheSavedSensitivity()
    {
        StartMatch();
        // Pushing the stick up drives forward from z = -40 past -36, while hovering between 0.5
        // and 3.
        Run("device alice", "drag " + Stick + " 150 250", "wait 2");
        var p = Where("alice", "alice");
        Assert.True(p.z > -36, "drove forward to " + p);
        Assert.InRange(p.y, 0.5f, 3);
        // Pushing the stick right turns the tank to a heading between 20 and 180 degrees.
        Run("drag " + Stick + " 250 150", "wait 1", "release " + Stick);
        Assert.InRange(Find("alice").transform.eulerAngles.y, 20, 180);
        // Dragging the slider to x=550 sets the tank's sensitivity to 1.5. The saved Sensitivity
        // value still reads 1.
        Run("alice PauseButton", "alice SettingsButton", "drag Camera/Canvas/SettingsPanel/GraphicsPanel1/Viewport/Content/sensitivityText/Slider 550 240", "alice ChangeSensitivity");
        Assert.Equal(1.5f, TankOf("alice", "alice").sensitivity, 3);
        Assert.Equal(1f, On(() => PlayerPrefs.GetFloat("Sensitivity")));
        // a full turn at top sensitivity lowers the hover force below the tank's weight: it rests on the ground
        Run("alice SettingsButton", "alice PauseButton", "drag " + Stick + " 250 150", "wait 2");
        var turning = Where("alice", "alice");
        Assert.True(turning.y >= 0.7f, "sank to " + turning);
        // Once the stick is released, the tank rises back to a height between 1.5 and 3 within
        // four seconds.
        Run("release " + Stick, "wait 4");
        Assert.InRange(Where("alice", "alice").y, 1.5f, 3);
    }

    [Fact]
    public void FiringAtAnEnemyInTheConeDamagesItOnEveryDevice()
    {
        StartMatch();
        Assert.True(Shown("alice/crossHair"));
        // One shot spawns two objects named Laser. It also takes 25.5 health from bob on both
        // devices.
        Run("alice FireButton", "wait 0.5");
        Assert.Equal(2, Game.Current.Objects.Count(g => g.name == "Laser"));
        Assert.True(Shown("MissleSound"));
        foreach (var bob in new[] { TankOf("alice", "bob"), TankOf("bob", "bob") })
            Assert.Equal(bob.maxHealth - 25.5f, bob.health);
    }

    [Fact]
    public void KillScoresAnnouncesWatchesTheKillerAndRespawnsByAd()
    {
        StartMatch();
        AliceKillsBob();
        // The kill gives alice 50 points. Her copy of bob's tank is then gone.
        Assert.Equal(50, On("alice", () => PhotonNetwork.player.GetScore()));
        Assert.Equal("alice killed bob", Text("Camera/Canvas/infoText"));
        Assert.Null(TankOf("alice", "bob"));
        Assert.Contains("Explosion", Output.ToString() + string.Join(" ", On("bob", () => Game.Current.Objects.Select(g => g.name))));
        // Bob's camera aims within 5 degrees of alice, and his aerial camera turns on.
        Assert.False(Shown("Camera/Canvas"));           // bob's death camera: no HUD, looking at alice
        var cam = Find("Camera").transform;
        Assert.True(Vector3.Angle(cam.forward, Where("bob", "alice") - cam.position) < 5);
        Assert.True(Get<Camera>("Aerial Camera").enabled);
        Assert.StartsWith("Spawning in ", Text("Network Manager/Canvas/TopPanel/respawnText"));
        // Bob has no Osleurium, so only the ad respawn is offered.
        Assert.False(Shown("Network Manager/Canvas/respawnOsleriumButton"));
        // Respawning by ad brings bob's tank back on both devices and hides the ad button.
        Run("Network Manager RespawnAd", "wait 0.5");
        Assert.NotNull(TankOf("bob", "bob"));
        Assert.NotNull(TankOf("alice", "bob"));
        Assert.False(Shown("Network Manager/Canvas/respawnAdButton"));
    }

    [Fact]
    public void PickupDroppedByTheVictimIsCollectedByTheKiller()
    {
        StartMatch();
        UnityEngine.Random.InitState(6);   // bob's tank, when it dies, draws an osleurium pickup
        AliceKillsBob();
        Assert.True(Shown("Osleurium Pickup"));
        // Alice drives forward for 18 seconds and collects the pickup, so currentOsleurium becomes
        // 1. The pickup is then removed on both devices.
        Run("drag " + Stick + " 150 250", "wait 18");   // alice drives to where bob died
        Assert.Equal(1, Manager("alice").currentOsleurium);
        foreach (var device in new[] { "alice", "bob" })
            Assert.DoesNotContain(On(device, () => Game.Current.Objects.Select(g => g.name).ToList()), n => n.EndsWith("Pickup"));
    }

    [Fact]
    public void EachTanksSkinAndEmblemShowOnEveryDevice()
    {
        // A skin bought just now is within its six-hour window. Alice's look appears on both
        // devices, and bob keeps the default Skin0 and Emblem0.
        Saves("alice", "Skin2=" + DateTime.Now.ToBinary(), "Current Skin=2", "Emblem3=1", "Current Emblem=3");
        StartMatch();
        foreach (var device in new[] { "alice", "bob" })
        {
            Run("device " + device);
            Assert.Equal(("Skin2", "Emblem3"), (Material("alice/Mesh/Body"), Material("alice/Emblem")));
            Assert.Equal(("Skin0", "Emblem0"), (Material("bob/Mesh/Body"), Material("bob/Emblem")));
        }
    }

    [Fact]
    public void RemoteTanksFollowTheirOwner()
    {
        StartMatch();
        // Alice moves more than 5 units from her spawn point, and bob's copy of her tank stays
        // within 1.5 units.
        Run("device alice", "drag " + Stick + " 180 240", "wait 2");
        var mine = Where("alice", "alice");
        Assert.True(Vector3.Distance(mine, new Vector3(0, 1.5f, -40)) > 5);
        Assert.True(Vector3.Distance(mine, Where("bob", "alice")) < 1.5f);
    }

    [Fact]
    public void PauseMenuSettingsAndExitSavingWhatWasWon()
    {
        StartMatch();
        AliceKillsBob();
        Run("alice PauseButton");
        // Pausing hides the joystick and the fire button.
        Assert.True(Shown("Camera/Canvas/PausePanel") && !Shown(Stick) && !Shown("Camera/Canvas/fireButton"));
        Run("alice SettingsButton");
        Assert.True(Shown("Camera/Canvas/SettingsPanel"));
        Run("alice ExitButton", "wait 0.2");
        Assert.Equal("Menu", Game.Current.SceneName);
        Assert.Equal(100, Data.GetMoney());   // the kill's 50 points, as money and as score
        // Exiting writes the won money to alice.prefs. Back in the lobby, her match score reads 0.
        Assert.Contains("Money=100", System.IO.File.ReadAllLines(System.IO.Path.Combine(Dir, "alice.prefs")));
        Assert.Equal(0, On(() => PhotonNetwork.player.GetScore()));
    }

    [Fact]
    public void GameOverSavesRewardsSendsTheScoreAndShowsTheOwedAd()
    {
        StartMatch();
        // With 20 seconds left, the 7-second kill leaves about 13. Waiting 14 seconds runs the
        // clock to 0:00 and removes every Player object.
        Manager("alice").currentTime = 20;
        AliceKillsBob();
        Run("device bob", "Network Manager RespawnAd", "wait 14");
        Assert.Equal("0:00", Text("Network Manager/Canvas/TopPanel/timeText"));
        Assert.Empty(On(() => GameObject.FindGameObjectsWithTag("Player")));
        Run("wait 10");
        var shown = Output.ToString();
        // When the match ends, only alice's 50 points reach the leaderboard. Only bob, who
        // respawned by ad, is shown a video ad.
        Assert.Contains("[alice] score 50 sent to leaderboard hovertanks_leaderboard", shown);
        Assert.Contains("[bob] video ad shown", shown);
        Assert.DoesNotContain("[alice] video ad shown", shown);
        Assert.Equal(("Menu", "Menu"), (On("alice", () => Game.Current.SceneName), On("bob", () => Game.Current.SceneName)));
        Assert.Equal(100, On("alice", () => Data.GetMoney()));
        Assert.Contains("Money=100", System.IO.File.ReadAllLines(System.IO.Path.Combine(Dir, "alice.prefs")));
    }

    [Fact]
    public void GoingToTheBackgroundForfeitsTheMatch()
    {
        StartMatch();
        Run("wait 1", "device bob");
        Assert.Equal("Main", Game.Current.SceneName);
        // Pausing the app sends bob back to Menu within 0.5 seconds. The fuel spent on the match
        // stays spent, saved as Fuel=4, and alice's copy of his tank is removed.
        Run("pause", "wait 0.5");
        Assert.Equal("Menu", Game.Current.SceneName);
        Assert.Contains("Fuel=4", System.IO.File.ReadAllLines(System.IO.Path.Combine(Dir, "bob.prefs")));
        Assert.True(On(() => PhotonNetwork.connected));   // the lobby connects again
        Assert.Null(TankOf("alice", "bob"));
    }

    [Fact]
    public void LeavingPlayersObjectsGoAndTheirTeamShrinks()
    {
        StartMatch();
        // Carol joins as a third player. Every 0.034-second step, for at most 90 steps (about 3.06
        // seconds), the loop checks whether Alpha counts two players. Carol then exits before
        // reaching her team.
        Run("device carol", "Menu Battle");
        for (int f = 0; f < 90 && Manager("alice").currentAlphaPlayers < 2; f++) Run("wait 0.034");
        Run("device carol", "Network Manager Exit", "wait 0.5");   // before her team reaches her
        Assert.Equal((1, 1), (Manager("alice").currentAlphaPlayers, Manager("alice").currentOmegaPlayers));
        // Bob fires and leaves 0.2 seconds later, so Omega drops to 0. His shot's objects are
        // cleared, and his score slot reads "-".
        Run("device bob", "bob FireButton", "wait 0.2", "Network Manager Exit", "wait 0.5");
        Assert.Equal((1, 0), (Manager("alice").currentAlphaPlayers, Manager("alice").currentOmegaPlayers));
        Assert.Null(TankOf("alice", "bob"));
        Assert.DoesNotContain(Game.Current.Objects, g => g.name == "MissleSound" || g.name == "Laser");
        Assert.Equal("-", Text("Network Manager/Canvas/ScorePanel/OmegaPanel/Slot0/playerText"));
        Assert.Single(On(() => PhotonNetwork.playerList));
    }

    [Fact]
    public void MissleSoundIsQuieterElsewhereAndRemovedByItsOwner()
    {
        StartMatch();
        // Two shots are fired 0.3 seconds apart. The shooter hears MissleSound at volume 1 and bob
        // hears it at 0.5. Two seconds later it is gone on both devices.
        Run("alice FireButton", "wait 0.3", "alice FireButton");
        Assert.Equal(1f, Get<AudioSource>("MissleSound").volume);
        Assert.Equal(0.5f, On("bob", () => GameObject.Find("MissleSound").GetComponent<AudioSource>().volume));
        Run("wait 2");
        Assert.False(Shown("MissleSound"));
        Assert.False(On("alice", () => GameObject.Find("MissleSound") != null));
    }

    [Fact]
    public void MeshCombineMergesItsChildrenIntoOneCollidableMesh()
    {
        Run("device alice", "Menu Battle", "wait 0.5");
        var props = Find("Props");
        // The rocks under Props are merged into one mesh of 24 vertices with a MeshCollider, and
        // the rocks themselves are hidden.
        Assert.Equal(24, props.GetComponent<MeshFilter>().mesh.vertices.Length);
        Assert.NotNull(props.GetComponent<MeshCollider>());
        Assert.False(Shown("Props/Rock0") || Shown("Props/Rock1"));
    }

    [Fact]
    public void ALateJoinerIsSentTheMastersClockAndScores()
    {
        StartMatch();
        // bob kills alice and leaves: his 50 stay in Omega's total, though no player in the room holds them;
        // carol joins 4 s later, between two of the master's 10-second clock resends to all
        Run("device bob", "bob FireButton", "wait 7", "bob FireButton", "Network Manager Exit", "wait 4");
        Run("device carol", "Menu Battle", "wait 2");
        const string omega = "Network Manager/Canvas/ScorePanel/OmegaPanel/Title";
        // Carol sees Omega's 50 and the master's clock, the same as alice.
        Assert.Equal(("Omega: 50", "Omega: 50"), (Text(omega), On("alice", () => Text(omega))));
        Assert.Equal(Manager("alice").currentTime, Manager("carol").currentTime, 0);
    }

    [Fact]
    public void RespawnTakesTheFirstFreeSpawnPointAndNoneInTheLastTenSeconds()
    {
        // Bob's single Osleurium offers the Osleurium respawn button. Alice has already moved off
        // spawn point 0.
        Saves("bob", "Osleurium=1");
        StartMatch();
        Run("drag " + Stick + " 150 250", "wait 2", "release " + Stick);   // alice leaves spawn point 0
        AliceKillsBob();
        Run("device bob");
        Assert.True(Shown("Network Manager/Canvas/respawnOsleriumButton"));
        // Bob respawns near (0, 1.5, -40), spawn point 0. His match Osleurium then reads -1.
        Run("Network Manager RespawnOslerium", "wait 0.5");
        Assert.False(Shown("Network Manager/Canvas/TopPanel/respawnText") || Shown("Network Manager/Canvas/respawnOsleriumButton"));
        Assert.True(Vector3.Distance(Where("bob", "bob"), new Vector3(0, 1.5f, -40)) < 3);
        Assert.Equal(-1, Manager("bob").currentOsleurium);

        Restart();
        StartMatch();
        // With 15 seconds left, the kill leaves about 8, which is under ten, so the ad respawn
        // brings no tank back.
        Manager("alice").currentTime = 15;
        AliceKillsBob();
        Run("device bob", "Network Manager RespawnAd", "wait 1");
        Assert.Null(TankOf("bob", "bob"));
    }
}
