using System;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class PerkTests : Play
{
    readonly ITestOutputHelper o;
    public PerkTests(ITestOutputHelper o) { this.o = o; }
    float Hp(string dev, string tank) => On(dev, () => GameObject.Find(tank).GetComponent<Tank>().health);
    void P(string s) => o.WriteLine(s + " a@a " + Hp("alice","alice") + " a@b " + Hp("bob","alice") + " b@b " + Hp("bob","bob") + " b@a " + Hp("alice","bob")
       + " a " + On("alice", () => GameObject.Find("alice").transform.position) + " b " + On("bob", () => GameObject.Find("bob").transform.position));
    [Fact]
    public void Explore()
    {
        string now = "=" + DateTime.Now.ToBinary();
        Saves("alice", "Perk1" + now, "Current Perk=1");
        Saves("bob", "Perk3" + now, "Current Perk=3");
        Run("device alice", "Menu Battle", "device bob", "Menu Battle", "wait 2");
        Run("device alice", "drag Camera/Canvas/bottomJoystick 150 250", "device bob", "drag Camera/Canvas/bottomJoystick 150 250", "wait 4",
            "release Camera/Canvas/bottomJoystick", "device alice", "release Camera/Canvas/bottomJoystick", "wait 1");
        P("start");
        Run("device bob", "bob PerkButton", "wait 1");
        P("missile");
        Run("device alice", "alice PerkButton", "wait 0.2");
        P("ff " + On("alice", () => GameObject.Find("alice/forceField") != null) + On("bob", () => GameObject.Find("alice/forceField") != null));
        Run("device bob", "bob FireButton", "wait 4");
        P("fired");
        Run("wait 12");
        P("later");
        Saves("alice", "Perk2" + now, "Current Perk=2");
        Saves("bob", "Perk4" + now, "Current Perk=4");
        Restart();
        Run("device alice", "Menu Battle", "device bob", "Menu Battle", "wait 2");
        Run("device alice", "drag Camera/Canvas/bottomJoystick 150 250", "device bob", "drag Camera/Canvas/bottomJoystick 150 250", "wait 4",
            "release Camera/Canvas/bottomJoystick", "device alice", "release Camera/Canvas/bottomJoystick", "wait 1");
        P("start2");
        Run("device alice", "alice PerkButton", "device bob", "bob PerkButton", "wait 0.5");
        P("placed " + On("alice", () => GameObject.Find("Tripmine").transform.position) + On("bob", () => GameObject.Find("Turrent").transform.position));
        Run("device bob", "drag Camera/Canvas/bottomJoystick 150 250");
        for (int i = 0; i < 16; i++) { Run("wait 0.5"); P("t" + i + " " + On("bob", () => GameObject.Find("Tripmine") != null)+ On("bob", () => GameObject.Find("Turrent") != null)); }
        o.WriteLine(Output.ToString());
    }
}
