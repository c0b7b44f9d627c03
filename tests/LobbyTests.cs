// The lobby (scene "Menu"), its shop and the saved data.
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test seeds a device's saved key=value preferences with Saves, drives the game with text
/// commands through Run, and then checks what that device shows and stores. The lobby opens after a
/// 0.1 s wait.
/// </summary>
public class LobbyTests : Play
{
    /// <summary>
    /// Builds a purchase time from DateTime.Now minus the given hours, in DateTime.ToBinary's
    /// 64-bit form written as a decimal string. With 1 hour it stays inside the six-hour window,
    /// and with 6.5 it falls outside.
    /// </summary>
    static string HoursAgo(double hours) => DateTime.Now.AddHours(-hours).ToBinary().ToString();

    [Fact]
    public void LobbyOpensWithTheSavedSettingsAndLook()
    {
        // Tank2 is owned and equipped. Skin2 was bought an hour ago, which is still within six
        // hours, and Emblem1 is owned. The lobby should therefore show Tank2 wearing both.
        Saves("alice", "Fog Distance=400", "Anti Aliasing=4", "Graphics=2",
            "Tank2=1", "Current Tank=2", "Skin2=" + HoursAgo(1), "Current Skin=2", "Emblem1=1", "Current Emblem=1");
        Run("device alice", "wait 0.1");
        // A saved Fog Distance of 400 yields fog from 300 to 350. Below, with nothing saved, the
        // fog runs from 900 to 950, so the two ends stay 50 apart in both cases.
        Assert.Equal((300f, 350f), On(() => (RenderSettings.fogStartDistance, RenderSettings.fogEndDistance)));
        Assert.Equal((4, 2), On(() => (QualitySettings.antiAliasing, QualitySettings.GetQualityLevel())));
        // The terrain starts with a detail distance of 80, so the saved Graphics=2 setting must
        // have lowered it to 40.
        Assert.Equal(40, Get<Terrain>("Terrain").detailObjectDistance);
        Assert.True(On(() => PhotonNetwork.connected));
        Assert.True(Shown("Canvas/customizePanel"));
        // Only the current tank's model is visible. With Tank2 equipped, Tank0 stays hidden.
        Assert.False(Shown("Tank0"));
        Assert.Equal("Skin2", Material("Tank2/Mesh/Body"));
        Assert.Equal("Emblem1", Material("Tank2/Emblem"));
        // Only alice is connected, so the player count reads 1.
        Assert.Equal("1", Text("Canvas/playerCountText"));
        Assert.True(Shown("Canvas/titleScreen"));
        // The title screen covers the lobby at first and is gone after three more seconds.
        Run("wait 3");
        Assert.False(Shown("Canvas/titleScreen"));
        Run("device bob", "wait 0.1");   // nothing saved: the farthest fog
        Assert.Equal((900f, 950f), On(() => (RenderSettings.fogStartDistance, RenderSettings.fogEndDistance)));
    }

    [Fact]
    public void PanelsOpenAndGoBackDroppingAPreviewedLook()
    {
        // Nothing is saved for alice here, so Tank0 is on display. Choosing Skin2 without owning
        // it previews the skin and opens its buy panel.
        Run("device alice", "wait 0.1", "Canvas/customizePanel OnClickSkin", "Canvas/customizePanel SetSkin 2");
        Assert.True(Shown("Canvas/skinPanel") && Shown("Canvas/backButton") && Shown("Canvas/buySkinPanel"));
        Assert.Equal("Skin2", Material("Tank0/Mesh/Body"));
        // Going back closes the skin panels and drops the unbought preview, so the body material
        // returns to Skin0.
        Run("Menu GoBackButton");
        Assert.False(Shown("Canvas/skinPanel") || Shown("Canvas/backButton") || Shown("Canvas/buySkinPanel"));
        Assert.Equal("Skin0", Material("Tank0/Mesh/Body"));

        // Choosing an unowned Tank3 shows its model and buy panel. SimpleBack then restores the
        // equipped Tank0 and closes storage.
        Run("Canvas/customizePanel OnClickStorage", "Canvas/customizePanel SetTank 3");
        Assert.True(Shown("Tank3") && Shown("Canvas/buyStoragePanel"));
        Run("Menu SimpleBack");
        Assert.True(Shown("Tank0") && !Shown("Tank3") && !Shown("Canvas/storagePanel"));

        // The boost, emblem and perk panels each open from their button and close again with
        // GoBackButton.
        foreach (var (tap, panel) in new[] { ("OnClickBoost", "boostPanel"), ("OnClickEmblem", "emblemPanel"), ("OnClickPerk", "perkPanel") })
        {
            Run("Canvas/customizePanel " + tap);
            Assert.True(Shown("Canvas/" + panel));
            Run("Menu GoBackButton");
            Assert.False(Shown("Canvas/" + panel));
        }

        var platform = Find("CameraPlatform").transform;
        // While the settings panel is open, a 50-pixel sideways drag does not turn the camera
        // platform. After going back, the same drag turns it.
        Run("Menu ChangeTo Canvas/settingsPanel", "touch 640 360 50 0");
        Assert.True(Shown("Canvas/settingsPanel") && !Shown("Canvas/customizePanel"));
        Assert.Equal(0, platform.eulerAngles.y, 3);
        Run("Menu GoBackButton", "touch 640 360 50 0");
        Assert.NotEqual(0, platform.eulerAngles.y, 3);
    }

    [Fact]
    public void OneFingerDragInTheMiddleBandTurnsTheLobby()
    {
        Run("device alice");
        var platform = Find("CameraPlatform").transform;
        // Only drags that start inside the band turn the lobby. A drag with x=640 and y=360 starts
        // inside it.
        Run("touch 640 700 50 0", "touch 100 360 50 0");   // above the band, left of it
        Assert.Equal(0, platform.eulerAngles.y, 3);
        Run("touch 640 360 50 0");
        // A 50-pixel drag turns the platform by 50 × 10 / 30 ≈ 16.67 degrees.
        Assert.Equal(50 * 10 / 30f, platform.eulerAngles.y, 2);
    }

    [Fact]
    public void TanksAreBoughtWithEnoughMoneyAndEquippedWhenOwned()
    {
        // Alice starts with 25000. Tank1 is priced at 10000, so buying it leaves 15000, marks
        // Tank1 as owned and equips it.
        Saves("alice", "Money=25000");
        Run("device alice", "wait 0.1", "Canvas/customizePanel SetTank 1");
        Assert.Equal("$ 10000", Text("Canvas/buyStoragePanel/amountText"));
        Run("Canvas/buyStoragePanel PurchaseTank");
        Assert.Equal((15000, 1, 1), On(() => (Data.GetMoney(), Data.GetTank(1), Data.GetCurrentTank())));
        Assert.False(Shown("Canvas/buyStoragePanel"));

        // Tank2 costs 20000, which is more than the 15000 left. Buying opens the store panel and
        // changes neither money nor ownership.
        Run("Canvas/customizePanel SetTank 2");
        Assert.Equal("$ 20000", Text("Canvas/buyStoragePanel/amountText"));
        Run("Canvas/buyStoragePanel PurchaseTank");
        Assert.True(Shown("Canvas/iapPanel"));
        Assert.Equal((15000, 0), On(() => (Data.GetMoney(), Data.GetTank(2))));

        // Selecting a tank that is already owned equips it without showing the buy panel.
        Run("Menu GoBackButton", "Canvas/customizePanel SetTank 0", "Canvas/customizePanel SetTank 1");
        Assert.True(Shown("Tank1") && !Shown("Tank0") && !Shown("Canvas/buyStoragePanel"));
        Assert.Equal(1, Data.GetCurrentTank());
    }

    [Fact]
    public void BoughtSkinIsWornForSixHours()
    {
        // Skin3 costs 3 Osleurium, so 5 becomes 2 and the skin is worn at once.
        Saves("alice", "Osleurium=5");
        Run("device alice", "wait 0.1", "Canvas/customizePanel SetSkin 3");
        Assert.Equal("3", Text("Canvas/buySkinPanel/amountText"));
        Run("Canvas/buySkinPanel PurchaseSkin");
        Assert.Equal((2, 3), (Data.GetOsleurium(), Data.GetCurrentSkin()));
        Assert.Equal("Skin3", Material("Tank0/Mesh/Body"));

        // A Skin3 purchase time 6.5 hours old is past the six-hour window. After a restart, the
        // current skin falls back to 0 and the body shows Skin0.
        Saves("alice", "Skin3=" + HoursAgo(6.5), "Current Skin=3");
        Restart();
        Run("device alice", "wait 0.1");
        Assert.Equal(0, Data.GetCurrentSkin());
        Assert.Equal("Skin0", Material("Tank0/Mesh/Body"));
    }

    [Fact]
    public void EmblemsAreBoughtOnceAndThenEquippedForFree()
    {
        // Emblem1 costs all 1000 of alice's money. Picking it again after switching away charges
        // nothing and skips the buy panel.
        Saves("alice", "Money=1000");
        Run("device alice", "wait 0.1", "Canvas/customizePanel SetEmblem 1");
        Assert.Equal("$ 1000", Text("Canvas/buyEmblemPanel/amountText"));
        Run("Canvas/buyEmblemPanel PurchaseEmblem");
        Assert.Equal((0, 1, 1), (Data.GetMoney(), Data.GetEmblem(1), Data.GetCurrentEmblem()));
        Run("Canvas/customizePanel SetEmblem 0", "Canvas/customizePanel SetEmblem 1");
        Assert.Equal("Emblem1", Material("Tank0/Emblem"));
        Assert.Equal(0, Data.GetMoney());
        Assert.False(Shown("Canvas/buyEmblemPanel"));
    }

    [Fact]
    public void PerksCostTwiceTheirNumberAndLastSixHours()
    {
        // Perk 3 costs 2 × 3 = 6 Osleurium, so 10 becomes 4.
        Saves("alice", "Osleurium=10");
        Run("device alice", "wait 0.1", "Canvas/customizePanel SetPerk 3");
        Assert.Equal("6", Text("Canvas/buyPerkPanel/amountText"));
        Run("Canvas/buyPerkPanel PurchasePerk");
        Assert.Equal((4, 3), (Data.GetOsleurium(), Data.GetCurrentPerk()));
        Run("Canvas/customizePanel SetPerk 3");   // bought now: equipped without the buy screen
        Assert.False(Shown("Canvas/buyPerkPanel"));

        // As with skins, a purchase 6.5 hours old has expired by the time the lobby loads, and the
        // perk resets to 0.
        Saves("alice", "Perk3=" + HoursAgo(6.5), "Current Perk=3");
        Restart();
        Run("device alice", "wait 0.1");
        Assert.Equal(0, Data.GetCurrentPerk());
    }

    [Fact]
    public void BoostsDrawTheTanksBarsAndRaiseAStatALevelAtATime()
    {
        Saves("alice", "Tank1=1", "Current Tank=1", "Money=3000");
        Run("device alice", "wait 0.1", "Canvas/customizePanel OnClickBoost");
        // Tank1's stats read armor 41, speed 66, reload 66 and damage 41. The armor bar's x scale
        // is 41 / 100 = 0.41.
        Assert.Equal(new[] { "41", "66", "66", "41" }, Array.ConvertAll(new[] { "armor", "speed", "reload", "damage" }, s => Text("Canvas/boostPanel/" + s + "PlusText")));
        Assert.Equal(0.41f, Find("Canvas/boostPanel/armorBar").transform.localScale.x, 3);
        Run("Canvas/customizePanel SetBoost 0");
        Assert.Equal("41", Text("Canvas/buyBoostPanel/armorPlusText"));
        Assert.Equal("$ 500", Text("Canvas/buyBoostPanel/amountText"));
        // One armor boost costs 500, so 3000 becomes 2500, armor goes from 41 to 42 and the
        // upgrade level reads 2. The next boost costs 2250, leaving 250.
        Run("Canvas/buyBoostPanel PurchaseBoost");
        Assert.Equal((2, 2500), (Data.GetUpgrade(1, 0), Data.GetMoney()));
        Assert.Equal("42", Text("Canvas/buyBoostPanel/armorPlusText"));
        Assert.Equal("$ 2250", Text("Canvas/buyBoostPanel/amountText"));
        Run("Canvas/buyBoostPanel PurchaseBoost");
        Assert.Equal(250, Data.GetMoney());

        // Tank3 with Speed at level 10 shows speed 60. It is at its top level, so the buy panel
        // says "Max Level." and hides the buy button.
        Saves("alice", "Tank3=1", "Current Tank=3", "Tank3 Speed=10", "Money=50000");
        Restart();
        Run("device alice", "wait 0.1", "Canvas/customizePanel OnClickBoost");
        Assert.Equal(new[] { "51", "60", "51", "51" }, Array.ConvertAll(new[] { "armor", "speed", "reload", "damage" }, s => Text("Canvas/boostPanel/" + s + "PlusText")));
        Run("Canvas/customizePanel SetBoost 1");
        Assert.Equal("60", Text("Canvas/buyBoostPanel/speedPlusText"));
        Assert.Equal("Max Level.", Text("Canvas/buyBoostPanel/amountText"));
        Assert.False(Shown("Canvas/buyBoostPanel/buyButton"));
    }

    [Fact]
    public void BattleOpensTheMatchWithFuelAndTheStoreWithout()
    {
        // With fuel left, Battle loads the Main scene through the LoadMain scene.
        Run("device alice", "wait 0.1", "Menu Battle", "wait 0.1");
        Assert.Equal("Main", Game.Current.SceneName);
        Assert.Contains("scene LoadMain loaded", Output.ToString());

        // With Fuel=0, bob stays in Menu, and Battle opens the store instead of the battle panel.
        Saves("bob", "Fuel=0");
        Run("device bob", "wait 0.1", "Menu Battle", "wait 0.1");
        Assert.Equal("Menu", Game.Current.SceneName);
        Assert.True(Shown("Canvas/iapPanel") && !Shown("Canvas/battlePanel"));
    }

    [Fact]
    public void LogoutSignsOutAndShowsTheSignInPanel()
    {
        // After logout, mainPanel is showing rather than loginPanel, and the username is the empty
        // string.
        Run("device alice", "wait 0.1", "Menu Logout");
        Assert.True(Shown("Canvas/mainPanel") && !Shown("Canvas/loginPanel"));
        Assert.Equal("", On(() => Data.GetUsername()));
        Assert.Contains("[alice] signed out", Output.ToString());
    }

    [Fact]
    public void BoardsOpenThroughTheDataNode()
    {
        // Each board writes a line prefixed with the device name, such as "[alice]", to the
        // output.
        Run("device alice", "Menu LeaderBoard", "Menu AchievementsBoard", "Menu QuestsBoard", "Menu Friends");
        var shown = Output.ToString();
        foreach (var board in new[] { "leaderboard hovertanks_leaderboard: no scores", "achievements: none", "quests: none", "friends: none" })
            Assert.Contains("[alice] " + board, shown);
    }

    [Fact]
    public void SavedDataSurvivesARestart()
    {
        // Money goes from 20000 to 8000. The tank's 10000 leaves 2000 for the emblem and the boost
        // together. Osleurium goes from 9 to 1, and perk 2 costs 2 × 2 = 4, so the skin took the
        // other 4.
        Saves("alice", "Money=20000", "Osleurium=9");
        Run("device alice", "wait 0.1", "Canvas/customizePanel SetTank 1", "Canvas/buyStoragePanel PurchaseTank",
            "Canvas/customizePanel SetEmblem 2", "Canvas/buyEmblemPanel PurchaseEmblem",
            "Canvas/customizePanel SetSkin 4", "Canvas/buySkinPanel PurchaseSkin",
            "Canvas/customizePanel SetPerk 2", "Canvas/buyPerkPanel PurchasePerk",
            "Canvas/customizePanel SetBoost 3", "Canvas/buyBoostPanel PurchaseBoost");
        // The purchases reach alice.prefs before the restart, since the file already holds
        // Money=8000.
        Assert.Contains("Money=8000", File.ReadAllLines(Path.Combine(Dir, "alice.prefs")));
        Restart();
        Run("device alice", "wait 0.1");
        Assert.Equal((8000, 1, 1, 1, 2), (Data.GetMoney(), Data.GetOsleurium(), Data.GetTank(1), Data.GetCurrentTank(), Data.GetCurrentEmblem()));
        // Fuel stays at 5 because lobby purchases do not use fuel. Boost 3 on Tank1 is at level 2.
        Assert.Equal((4, 2, 2, 5), (Data.GetCurrentSkin(), Data.GetCurrentPerk(), Data.GetUpgrade(1, 3), Data.GetFuel()));
        Assert.True(Shown("Tank1"));
        Assert.Equal("Skin4", Material("Tank1/Mesh/Body"));
    }

    [Fact]
    public void EveryBuyScreenOpensTheStoreWhenTheBalanceIsShort()
    {
        // With 400 money and 1 Osleurium, every pick in the loop is too expensive. Passing buy as
        // the assert message names the screen that did not open the store.
        Saves("alice", "Money=400", "Osleurium=1");
        Run("device alice", "wait 0.1");
        foreach (var (pick, buy) in new[] { ("SetSkin 2", "buySkinPanel PurchaseSkin"), ("SetEmblem 1", "buyEmblemPanel PurchaseEmblem"),
            ("SetPerk 1", "buyPerkPanel PurchasePerk"), ("SetBoost 2", "buyBoostPanel PurchaseBoost") })
        {
            Run("Canvas/customizePanel " + pick, "Canvas/" + buy);
            Assert.True(Shown("Canvas/iapPanel"), buy);
            Run("Menu GoBackButton");
        }
        // No failed attempt changes the balances or the equipped look. Emblem1 stays unowned, and
        // the reload level of Tank0 stays at 1.
        Assert.Equal((400, 1, 0, 0, 0), (Data.GetMoney(), Data.GetOsleurium(), Data.GetCurrentSkin(), Data.GetCurrentEmblem(), Data.GetCurrentPerk()));
        Assert.Equal((0, 1), (Data.GetEmblem(1), Data.GetUpgrade(0, 2)));
    }
}
