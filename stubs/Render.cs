// Plain stand-in for the Unity engine's rendering and audio parts (cameras, sounds, materials, meshes,
// animations, particles, 3D text, terrain). Nothing is drawn or played: each keeps what a player would see
// or hear so the host can show it. Not Unity's code: written here from what the game's scripts call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>The first active, enabled camera tagged "MainCamera" on the current device, or null.</summary>
        public static Camera main => Device.Current?.Objects
            .Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
        /// <summary>Screen pixels to 0..1 across the screen (z kept).</summary>
        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
    }

    public class AudioListener : Behaviour { }

    public class AudioClip : Object
    {
        public AudioClip(string name = "clip") { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1, pitch = 1;
        public void PlayOneShot(AudioClip clip) { }
    }

    public class Material : Object
    {
        public Material(string name) { this.name = name; }
    }

    public class MeshRenderer : Component
    {
        public Material material;
    }

    public class Mesh : Object
    {
        Vector3[] verts = Array.Empty<Vector3>();
        public Mesh() { name = ""; }
        /// <summary>Copies in and out, as the engine's mesh does.</summary>
        public Vector3[] vertices { get => (Vector3[])verts.Clone(); set => verts = (Vector3[])(value ?? Array.Empty<Vector3>()).Clone(); }
        /// <summary>Replaces this mesh with all the instances' vertices (moved by each instance's matrix).</summary>
        public void CombineMeshes(CombineInstance[] combine)
        {
            var v = new List<Vector3>();
            foreach (var c in combine)
            {
                if (c.mesh == null) continue;
                v.AddRange(c.mesh.verts.Select(p => c.transform.MultiplyPoint3x4(p)));
            }
            verts = v.ToArray();
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
    }

    /// <summary>mesh and sharedMesh are the same mesh here.</summary>
    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public class AnimationState
    {
        public float speed = 1;
    }

    /// <summary>Keeps a state (with its speed) per name and which one is playing.</summary>
    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> states = new();
        string playing;
        public AnimationState this[string name] => states.TryGetValue(name, out var s) ? s : states[name] = new AnimationState();
        public bool Play(string name) { _ = this[name]; playing = name; return true; }
        public bool IsPlaying(string name) => playing == name;
    }

    public enum ParticleSystemSimulationSpace { Local, World }

    /// <summary>Emits nothing; keeps the settings the scripts change, through module structs that write back to it.</summary>
    public class ParticleSystem : Component
    {
        float shapeAngle = 25;
        ParticleSystemSimulationSpace space = ParticleSystemSimulationSpace.Local;
        public ShapeModule shape => new ShapeModule(this);
        public MainModule main => new MainModule(this);

        public struct ShapeModule
        {
            readonly ParticleSystem ps;
            internal ShapeModule(ParticleSystem ps) { this.ps = ps; }
            public float angle { set => ps.shapeAngle = value; }
        }
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public ParticleSystemSimulationSpace simulationSpace { set => ps.space = value; }
        }
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Terrain : Behaviour
    {
        public float detailObjectDistance = 80, detailObjectDensity = 1;
    }
}
