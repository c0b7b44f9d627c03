// TankOld, which nothing spawns, built as a prefab holds it.
using System;
using System.Linq;
using System.Net;
using UnityEngine;
using Xunit;

/// <summary>
/// Builds a TankOld object tree by hand in the shape its code looks for and points its data URL at
/// a local HTTP listener. The test checks that the device's saved email is posted and that the
/// reply's upgrade numbers reach the tank. It then checks that holding forward input keeps the tank
/// near its hover height, moves it along z and plays both track animations.
/// </summary>
public class TankOldTests : Play
{
    TankOld t;

    /// <summary>
    /// Creates one child per space-separated name, each with the given components, then returns
    /// only the last, so nesting goes under that one. ToList makes every child before Last is
    /// taken.
    /// </summary>
    static GameObject Add(GameObject parent, string names, params Type[] c) =>
        names.Split(' ').Select(n => { var g = new GameObject(n, c); g.transform.SetParent(parent.transform, false); return g; }).ToList().Last();

    void Prefab(string url)
    {
        var root = new GameObject("TankOld", typeof(PhotonView), typeof(Rigidbody), typeof(BoxCollider), typeof(TankOld));
        root.transform.position = new Vector3(-60, 2, 0);
        var rb = root.GetComponent<Rigidbody>(); rb.mass = 100; rb.drag = 1.5f; rb.angularDrag = 4;
        Type ui = typeof(RectTransform), an = typeof(Animation);
        GameObject canvas = Add(root, "Canvas", ui), top = Add(canvas, "TopPanel", ui);
        Add(top, "alphaScore omegaScore timeText", ui, typeof(UnityEngine.UI.Text));
        Add(Add(top, "Health", ui), "healthBar", ui); Add(Add(top, "Missle", ui), "missleBar", ui);
        Add(canvas, "bottomJoystick fireButton PausePanel SettingsPanel", ui);
        Add(root, "healthBar bulletPoint Camera"); Add(root, "crossHair Body Top Emblem", typeof(MeshRenderer));
        Add(root, "userName", typeof(TextMesh)); Add(root, "hoverAudio", typeof(AudioSource));
        foreach (var track in new[] { Add(root, "leftTrack", an), Add(root, "rightTrack", an) }) Add(track, "Wheel0 Wheel1 Wheel2");
        t = root.GetComponent<TankOld>();
        t.hoverPoint = new GameObject[4];
        // Puts the four points at the body's corners: i = 0 gives (-1, -0.5, -1) and i = 3 gives
        // (1, -0.5, 1).
        for (int i = 0; i < 4; i++) (t.hoverPoint[i] = Add(root, "hoverPoint" + i)).transform.localPosition = new Vector3(i % 2 * 2 - 1, -0.5f, i / 2 * 2 - 1);
        t.Skins = new[] { new Material("Skin0") }; t.Emblems = new[] { new Material("Emblem0") };
        t.isMobileGame = false; t.checkDataURL = url; t.moveSpeed = 1000; t.hoverForce = 1000; t.hoverHeight = 2;
        t.maxHealth = 100; t.damage = 10; t.missleTime = 2;
    }

    [Fact]
    public void GetsUpgradesHoversAndDrives()
    {
        // Port 0 makes the system pick a free loopback port, which is released and then reused for
        // the listener's prefix.
        var free = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0); free.Start();
        string url = $"http://127.0.0.1:{((IPEndPoint)free.LocalEndpoint).Port}/", posted = null; free.Stop();
        var http = new HttpListener { Prefixes = { url } }; http.Start();
        http.BeginGetContext(r => {   // 37 numbers, [33..36] armor 20 speed 3 reload 1 damage 5
            var c = http.EndGetContext(r);
            posted = new System.IO.StreamReader(c.Request.InputStream).ReadToEnd();
            c.Response.Close(System.Text.Encoding.UTF8.GetBytes(string.Join(",", new int[33]) + ",20,3,1,5"), true);
        }, null);
        Saves("alice", "Email=alice.mail");
        Run("device alice", "Menu Battle", "wait 1");
        var d = Game.Current; d.Build(() => Prefab(url));
        // Frames step on every device until the log shows the reply was handled, for up to 5 s.
        Assert.True(System.Threading.SpinWait.SpinUntil(() => { Device.FrameAll(); return Output.ToString().Contains("Got Data."); }, 5000));
        http.Stop();
        // The expected values follow the reply: armor 20 lifts 100 to 120, damage 10 plus 5 gives
        // 15, and reload takes missile time from 2 to 1.
        Assert.Equal(("Email=alice.mail", 120f, 120f, 15, 1f), (posted, t.maxHealth, t.health, t.damage, t.missleTime));

        for (int i = 0; i < 30; i++) { d.Axes["Vertical"] = 1; Device.FrameAll(); }   // 1 s of the up key
        // The tank should sit near hoverHeight 2 and have moved a few units along z.
        Assert.InRange(t.transform.position.z, 2, 5);
        Assert.InRange(t.transform.position.y, 1.5f, 2.5f);
        Assert.Equal(2, t.GetComponentsInChildren<Animation>().Count(a => a.IsPlaying("Forward")));
    }
}
