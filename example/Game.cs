// The host's input side: starts devices and turns typed lines into the taps, drags, touches and OS events
// a player's phone would deliver (see the table of typed lines in README.md). Tests drive the game through it too.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Holds the device that typed lines act on and, for each UI control, where a dragged finger last
/// was. Run is the entry point for one typed line. Every line except device and wait runs inside
/// Current.Run.
/// </summary>
public class Game
{
    /// <summary>
    /// Null until the first device line. Until then Run refuses every line other than device and
    /// wait.
    /// </summary>
    public Device Current;                       // the device typed lines go to
    /// <summary>
    /// Keys compare by reference. Drag adds an entry and Release removes it, so an entry means the
    /// finger is already down and OnPointerDown is not sent again.
    /// </summary>
    readonly Dictionary<GameObject, Vector2> fingers = new(ReferenceEqualityComparer.Instance); // where a finger is down, per control

    /// <summary>
    /// Device.Reset runs first. Then the static save folder, output writer and scene and prefab
    /// tables are set, all before Use can boot a device.
    /// </summary>
    public Game(string prefsFolder, TextWriter output)
    {
        Device.Reset();
        Device.PrefsFolder = prefsFolder;
        Device.Out = output;
        Scenes.Register();
    }

    // switches to the device NAME, booting it first if new: the dataNode object, then the scene "Menu"
    public Device Use(string name)
    {
        // Looks the device up by exact name. A device that already exists is only made current; it
        // is not booted again.
        Current = Device.All.FirstOrDefault(d => d.Name == name);
        if (Current != null) return Current;
        // The new device becomes Current before it boots, so later lines reach it even if the boot
        // throws.
        var dev = Current = new Device(name);
        dev.Run(() =>
        {
            // The data node is built before the Menu scene loads, so the menu's scripts can find
            // it by its dataNode tag.
            dev.Build(() =>
            {
                var node = new GameObject("DataNode", typeof(DataNode)) { tag = "dataNode" }.GetComponent<DataNode>();
                node.leaderboardId = "hovertanks_leaderboard";
                node.achievementId = "hovertanks_first_battle";
            });
            dev.LoadScene("Menu");
        });
        return dev;
    }

    /// <summary>
    /// Steps every device at 30 frames per game second, rounded: 0.5 s gives 15 frames, 2 s gives
    /// 60, and 0.01 s gives 0.
    /// </summary>
    public void Wait(float seconds)
    {
        for (int i = 0, n = (int)Math.Round(seconds * 30); i < n; i++) Device.FrameAll();
    }

    /// <summary>
    /// Runs inside Current's context, so it sees only that device's objects.
    /// </summary>
    public GameObject Find(string path) => Current.Run(() => GameObject.Find(path));

    /// <summary>
    /// Strips a # comment, splits the rest on whitespace and dispatches the words. Any exception,
    /// unwrapped from reflection's TargetInvocationException, becomes one error line tagged with
    /// the device name, so reading input goes on.
    /// </summary>
    public void Run(string line)
    {
        int hash = line.IndexOf('#');
        // A null separator array splits on any whitespace and drops empty words, so "device  A b
        // # x" gives ["device", "A", "b"].
        var w = (hash >= 0 ? line[..hash] : line).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return;
        try
        {
            // The device name is every word after device, joined back with single spaces.
            if (w[0] == "device" && w.Length > 1) { Use(string.Join(" ", w[1..])); return; }
            if (w[0] == "wait" && w.Length == 2) { Wait(Num(w[1])); return; }
            if (Current == null) throw new Exception("no device yet: type device NAME");
            // Do runs inside the current device, so GameObject.Find and broadcasts reach only that
            // device's objects.
            Current.Run(() => Do(w));
        }
        catch (Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Device.Out.WriteLine("[" + (Current?.Name ?? "-") + "] error: " + e.Message);
        }
    }

    /// <summary>
    /// Fixed commands match on their first word and word count. Anything else falls through and is
    /// read as a tap on an object path.
    /// </summary>
    void Do(string[] w)
    {
        int n = w.Length;
        string Path(int from, int end) => string.Join(" ", w[from..end]);
        switch (w[0])
        {
            // touch X Y DX DY: adds one touch, then advances every device one frame so scripts can
            // read it.
            case "touch" when n == 5:
                Current.Touches.Add(new Touch { position = new Vector2(Num(w[1]), Num(w[2])), deltaPosition = new Vector2(Num(w[3]), Num(w[4])) });
                Device.FrameAll();
                return;
            // Sends OnApplicationPause with true only.
            case "pause" when n == 1:
                Current.Broadcast("OnApplicationPause", true);
                return;
            case "show":
                // Lists every root object, from a snapshot taken so the list can't change while it
                // is shown.
                if (n == 1) foreach (var g in Current.Objects.Where(o => o.transform.parent == null).ToList()) Show(g, g.name);
                else Show(Need(Path(1, n)), Path(1, n));
                return;
            case "drag" when n >= 4:
                // The last two words are the screen coordinates and the words before them are the
                // path, e.g. "drag Canvas/Slider 475 240".
                Drag(Path(1, n - 2), new Vector2(Num(w[n - 2]), Num(w[n - 1])));
                return;
            case "release" when n >= 2:
                Release(Path(1, n));
                return;
        }
        // a tap on a button wired to METHOD: PATH METHOD [ARG], the path may hold spaces ("Network Manager Exit")
        if (n >= 2 && Has(GameObject.Find(Path(0, n - 1)), w[n - 1])) { GameObject.Find(Path(0, n - 1)).SendMessage(w[n - 1]); return; }
        // With an argument, the method name is the second-to-last word and the last word goes
        // through Arg. The no-argument form is tried first.
        if (n >= 3 && Has(GameObject.Find(Path(0, n - 2)), w[n - 2])) { GameObject.Find(Path(0, n - 2)).SendMessage(w[n - 2], Arg(w[n - 1])); return; }
        // When no method matches, the longest path that names an object picks the error, so the
        // message says which method is missing.
        if (GameObject.Find(Path(0, n - 1)) is GameObject a) throw new Exception(a.name + " has no " + w[n - 1]);
        if (n >= 3 && GameObject.Find(Path(0, n - 2)) is GameObject b) throw new Exception(b.name + " has no " + w[n - 2]);
        throw new Exception("nothing named " + Path(0, n - 1) + " here");
    }

    /// <summary>
    /// Uses the invariant culture, so "0.5" parses on any locale. Bad text throws, and Run reports
    /// it.
    /// </summary>
    static float Num(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>
    /// An int is tried before a float, so "3" passes int 3 and "2.5" passes float 2.5. Any other
    /// word passes an active object with that path, then an inactive one through FindAny, else the
    /// word itself.
    /// </summary>
    static object Arg(string s)
    {
        if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) return i;
        if (float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) return f;
        return (object)GameObject.Find(s) ?? (object)FindAny(s) ?? s;   // a word naming an object passes that object
    }

    // a path from a root, inactive objects too (as a button's inspector reference to a hidden panel)
    static GameObject FindAny(string path)
    {
        // Splits at the first slash only. "Canvas/mainPanel/x" gives root "Canvas" and child path
        // "mainPanel/x" for Transform.Find. The first matching root wins.
        var parts = path.Split('/', 2);
        foreach (var g in Device.Current.Objects)
            if (g.name == parts[0] && g.transform.parent == null)
                if (parts.Length == 1) return g;
                else if (g.transform.Find(parts[1]) is Transform t) return t.gameObject;
        return null;
    }

    static GameObject Need(string path) => GameObject.Find(path) ?? throw new Exception("nothing named " + path + " here");

    /// <summary>
    /// Walks each component's type chain one level at a time with DeclaredOnly, so private and
    /// inherited methods are found. It matches on name only, not on parameters. A null object has
    /// none.
    /// </summary>
    static bool Has(GameObject g, string method)
    {
        if (g == null) return false;
        foreach (var c in g.Components)
            for (var t = c.GetType(); t != null; t = t.BaseType)
                if (t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Any(m => m.Name == method)) return true;
        return false;
    }

    // a finger on a UI control: down on the first drag, then dragging; a slider takes the value under the finger
    void Drag(string path, Vector2 at)
    {
        var g = Need(path);
        var data = new PointerEventData { position = at };
        // A slider with no drag handler of its own gets its value set directly and receives no
        // pointer events.
        if (g.GetComponent<Slider>() is Slider s && !g.Components.OfType<IDragHandler>().Any())
        {
            var r = (RectTransform)g.transform;
            // Treats the rect position as the centre. For the settings slider at x 400 and width
            // 300, a finger at 475 gives (475 - 400) / 300 + 0.5 = 0.75. A finger at 250 gives 0,
            // and anything past 550 clamps to 1.
            s.value = Mathf.Clamp01((at.x - r.position.x) / r.sizeDelta.x + 0.5f);
            return;
        }
        // Sends pointer-down only on the first drag since the last release. The handler list is
        // snapshotted first.
        if (!fingers.ContainsKey(g)) foreach (var h in g.Components.OfType<IPointerDownHandler>().ToList()) h.OnPointerDown(data);
        fingers[g] = at;
        foreach (var h in g.Components.OfType<IDragHandler>().ToList()) h.OnDrag(data);
    }

    void Release(string path)
    {
        var g = Need(path);
        // Releases at the last dragged position, or at (0, 0) if the control was never dragged.
        // Removing the entry makes the next drag press down again.
        var data = new PointerEventData { position = fingers.TryGetValue(g, out var at) ? at : Vector2.zero };
        fingers.Remove(g);
        foreach (var h in g.Components.OfType<IPointerUpHandler>().ToList()) h.OnPointerUp(data);
    }

    // what a player would see of an object and its active children: texts, materials, meshes, where it is
    static void Show(GameObject g, string path)
    {
        // Inactive objects are skipped together with their whole subtree.
        if (!g.activeInHierarchy) return;
        var seen = new List<string>();
        // Because of the else-if chain, each component adds at most one item.
        foreach (var c in g.Components)
        {
            if (c is Text t) seen.Add("\"" + t.text + "\"");
            else if (c is TextMesh tm) seen.Add("\"" + tm.text + "\"");
            else if (c is MeshRenderer r && r.material != null) seen.Add("material " + r.material.name);
            else if (c is MeshFilter f && f.sharedMesh != null) seen.Add(f.sharedMesh.vertices.Length + " vertices");
            else if (c is AudioSource au && au.volume != 1) seen.Add("volume " + au.volume.ToString("0.##", CultureInfo.InvariantCulture));
            else if (c is Camera cam && !cam.enabled) seen.Add("camera off");
            else if (c is Terrain tr) seen.Add(string.Format(CultureInfo.InvariantCulture, "grass {0} m, density {1}", tr.detailObjectDistance, tr.detailObjectDensity));
            else if (c is Slider sl) seen.Add("slider " + sl.value.ToString("0.##", CultureInfo.InvariantCulture));
        }
        if (g.transform.localScale.x != 1) seen.Add("scale " + g.transform.localScale.x.ToString("0.##", CultureInfo.InvariantCulture));
        // Positions are shown for non-UI objects only: roots, cameras, and objects that already
        // showed something.
        if (!(g.transform is RectTransform) && (g.transform.parent == null || seen.Count > 0 || g.GetComponent<Camera>()))
        {
            var p = g.transform.position;
            float yaw = g.transform.eulerAngles.y;
            seen.Add(string.Format(CultureInfo.InvariantCulture, "at ({0:0.#}, {1:0.#}, {2:0.#})", p.x, p.y, p.z));
            if (Math.Abs(yaw) > 0.05f) seen.Add(string.Format(CultureInfo.InvariantCulture, "facing {0:0}°", yaw));
        }
        // Items are separated by two spaces. Children follow with "/"-joined paths, the same form
        // GameObject.Find takes.
        Device.Log(path + (seen.Count > 0 ? "  " + string.Join("  ", seen) : ""));
        for (int i = 0; i < g.transform.childCount; i++)
        {
            var child = g.transform.GetChild(i).gameObject;
            Show(child, path + "/" + child.name);
        }
    }
}
