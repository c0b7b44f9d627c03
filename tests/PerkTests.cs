// Perks in the match: force field (1), trip mine (2), heat missile (3), turret (4).
using System;
using UnityEngine;
using Xunit;

public class PerkTests : Play
{
    const string Stick = "Camera/Canvas/bottomJoystick";
    float Health(string device, string tank) => On(device, () => GameObject.Find(tank).GetComponent<Tank>().health);
    bool Seen(string device, string path) => On(device, () => GameObject.Find(path) != null);

    // a match where alice (red, z -40) and bob (blue, z 40) hold these perks; both drive 4 s toward the middle
    // and stop about 14 units from it, facing each other, more than 20 units from every spawn point
    void Match(int alicePerk, int bobPerk)
    {
        string now = "=" + DateTime.Now.ToBinary();
        Saves("alice", "Perk" + alicePerk + now, "Current Perk=" + alicePerk);
        Saves("bob", "Perk" + bobPerk + now, "Current Perk=" + bobPerk);
        Restart();
        Run("device alice", "Menu Battle", "device bob", "Menu Battle", "wait 2", "drag " + Stick + " 150 250",
            "device alice", "drag " + Stick + " 150 250", "wait 4", "release " + Stick, "device bob", "release " + Stick, "wait 1");
    }

    [Fact]
    public void EachPerkDoesItsWorkInTheMatch()
    {
        Match(1, 3);
        Run("device bob", "bob PerkButton", "wait 1");   // heat missile (damage 50) at alice, in bob's aim cone
        Assert.False(Seen("bob", "Heat Missle"));
        Assert.Equal((52f, 50f), (Health("alice", "alice"), Health("bob", "alice")));   // her 102 (armor 51), bob's copy 100

        Run("device alice", "alice PerkButton", "wait 0.2");
        Assert.True(Seen("alice", "alice/forceField") && Seen("bob", "alice/forceField"));
        Run("device bob", "bob FireButton", "wait 4");   // bob's auto-fire hits nothing through the field
        Assert.Equal((52f, 50f), (Health("alice", "alice"), Health("bob", "alice")));
        Run("wait 12");   // the field is up 15 s, then a laser hit (damage 51 / 2) lands
        Assert.False(Seen("alice", "alice/forceField") || Seen("bob", "alice/forceField"));
        Assert.Equal((26.5f, 24.5f), (Health("alice", "alice"), Health("bob", "alice")));

        Match(2, 4);
        Run("device alice", "alice PerkButton", "device bob", "bob PerkButton", "wait 0.5");
        Assert.Equal(-24.4f, On("bob", () => GameObject.Find("Tripmine").transform.position.z), 0.5f);   // 10 behind alice
        Assert.Equal(24.4f, On("alice", () => GameObject.Find("Turrent").transform.position.z), 0.5f);   // 10 behind bob
        Run("device bob", "drag " + Stick + " 150 250", "wait 3");   // bob drives on toward alice, between her and his turret
        Assert.Equal(102f, Health("alice", "alice"));   // the turret's line is blocked by bob
        Assert.True(Seen("alice", "Tripmine"));
        Run("device bob", "wait 2.5", "release " + Stick);   // bob passes alice and comes within 10 of the mine
        Assert.False(Seen("alice", "Tripmine") || Seen("bob", "Tripmine"));
        Assert.Equal((2f, 0f), (Health("bob", "bob"), Health("alice", "bob")));
        float hit = Health("alice", "alice");
        Assert.True(hit < 102);
        Run("wait 4");   // the turret shoots her 10 a second
        Assert.InRange(hit - Health("alice", "alice"), 30, 40);
        Assert.InRange(hit - 2 - Health("bob", "alice"), 30, 40);   // and on bob's copy of her
    }
}
