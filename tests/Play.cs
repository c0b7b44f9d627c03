// Drives the game as a player would, through the example's Game: typed lines on devices whose saves go to a temp folder.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Play : IDisposable
{
    protected readonly string Dir = Directory.CreateTempSubdirectory().FullName;
    protected readonly StringWriter Output = new StringWriter();
    protected Game Game;

    protected Play() { Game = new Game(Dir, Output); }

    // no script may have thrown along the way (the engine logs what a script throws and goes on, as Unity does)
    public void Dispose()
    {
        Directory.Delete(Dir, true);
        Assert.DoesNotContain("Exception", Output.ToString());
    }

    protected void Run(params string[] lines) { foreach (var line in lines) Game.Run(line); }

    // a new run of the game on the same saves: every device starts again
    protected void Restart() { Game = new Game(Dir, Output); }

    protected void Saves(string device, params string[] lines) => File.WriteAllLines(Path.Combine(Dir, device + ".prefs"), lines);

    protected T On<T>(Func<T> look) => Game.Current.Run(look);
    protected T On<T>(string device, Func<T> look) { Run("device " + device); return On(look); }

    protected GameObject Find(string path) => Game.Find(path);
    protected T Get<T>(string path) where T : Component => On(() => GameObject.Find(path).GetComponent<T>());
    protected string Text(string path) => Get<UnityEngine.UI.Text>(path).text;
    protected bool Shown(string path) => Find(path) != null;
    protected DataNode Data => On(() => GameObject.FindGameObjectWithTag("dataNode").GetComponent<DataNode>());
    protected string Material(string path) => Get<MeshRenderer>(path).material.name;
}
