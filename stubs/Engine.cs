// Plain stand-in for the Unity engine's core (UnityEngine, UnityEngine.SceneManagement); not Unity's code.
// A Device is one phone: its own objects, scene, prefs and input. Frame() runs the scripts' messages
// (Awake, Start, FixedUpdate, Update, coroutines) by name through reflection, as the engine would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine {
	public class Device {
		public static Device Current;
		public static readonly List<Device> All = new List<Device>();
		public static string PrefsFolder = ".";
		public static TextWriter Out = Console.Out;
		public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		public static readonly Dictionary<string, Func<GameObject>> Prefabs = new Dictionary<string, Func<GameObject>>();
		public static event Action Resetting;
		public static event Action FrameEnded; // end of each device's frame: after coroutines, before destroys and scene loads

		public readonly string Name;
		public string SceneName;
		public int SceneLoads;
		public float Time;
		public readonly List<Action> Inbox = new List<Action>();
		public List<Touch> Touches = new List<Touch>();
		public Dictionary<string, float> Axes = new Dictionary<string, float>();
		public HashSet<string> ButtonsDown = new HashSet<string>();

		internal readonly Dictionary<string, string> prefs = new Dictionary<string, string>();
		internal int quality, antiAliasing, frameRate = -1, sleepTimeout;
		internal float fogStart, fogEnd;
		internal string pendingScene;
		readonly List<GameObject> objects = new List<GameObject>();
		GameObject[] snapshot;
		readonly List<Object> doomed = new List<Object>();
		readonly List<Coroutine> routines = new List<Coroutine>();
		int building, frames;

		public Device(string name) {
			Name = name;
			All.Add(this);
			if (File.Exists(PrefsFile))
				foreach (var line in File.ReadAllLines(PrefsFile)) {
					int i = line.IndexOf('=');
					if (i > 0) prefs[line.Substring(0, i)] = line.Substring(i + 1);
				}
		}

		internal string PrefsFile => Path.Combine(PrefsFolder, Name + ".prefs");
		internal static Device Now => Current ?? throw new InvalidOperationException("no current device");
		public IEnumerable<GameObject> Objects => Snap;
		GameObject[] Snap => snapshot ??= objects.ToArray();

		public static void Reset() {
			All.Clear(); Scenes.Clear(); Prefabs.Clear(); Current = null;
			Resetting?.Invoke();
		}

		public static void Log(string text) => Out.WriteLine((Current == null ? "" : "[" + Current.Name + "] ") + text);

		public T Run<T>(Func<T> f) {
			var was = Current;
			Current = this;
			try { return f(); } finally { Current = was; }
		}

		public void Run(Action a) => Run(() => { a(); return 0; });

		public void Build(Action build) => Run(() => {
			building++;
			try { build(); } finally { building--; }
			if (building == 0) foreach (var g in Snap) Wake(g, false);
		});

		public void LoadScene(string name) => Run(() => {
			if (!Scenes.TryGetValue(name, out var build)) throw new ArgumentException("no scene named " + name);
			foreach (var g in objects) if (g.transform.parent is null && !g.keep) Kill(g);
			Purge();
			SceneName = name;
			SceneLoads++;
			Build(() => { build(); Log("scene " + name + " loaded"); });
		});

		public GameObject Instantiate(string prefab, Vector3 pos, Quaternion rot, Action<GameObject> beforeAwake = null) {
			if (!Prefabs.TryGetValue(prefab, out var make)) throw new ArgumentException("no prefab named " + prefab);
			GameObject root = null;
			Build(() => {
				root = make();
				root.transform.position = pos;
				root.transform.rotation = rot;
				beforeAwake?.Invoke(root);
			});
			return root;
		}

		public static void FrameAll() { foreach (var d in All.ToArray()) d.Frame(); }

		public void Frame() => Run(() => {
			var inbox = Inbox.ToArray();
			Inbox.Clear();
			foreach (var a in inbox) Guard(a, "Inbox");
			var all = new List<MonoBehaviour>();
			foreach (var g in Snap) foreach (var c in g.comps) if (c is MonoBehaviour m) all.Add(m);
			foreach (var m in all) if (!m.started && m.awoken && On(m)) { m.started = true; Call(m, Life(m)[1], null); }
			// FixedUpdate runs exactly once per frame here, just before Physics.Step, with the
			// fixed 1/30 s step. Unity instead runs it zero or more times per frame on its own
			// fixed timestep.
			foreach (var m in all) if (Life(m)[2] != null && m.started && On(m)) Call(m, m.life[2], null);
			Physics.Step(UnityEngine.Time.deltaTime);
			foreach (var m in all) if (Life(m)[3] != null && m.started && On(m)) Call(m, m.life[3], null);
			foreach (var c in routines.ToArray()) {
				if (c.done || c.frame == frames) continue;
				if (!c.owner || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
				var y = c.e.Current;
				if (!(y is WWW w && !w.isDone || y is Coroutine k && !k.done)) Step(c);
			}
			routines.RemoveAll(c => c.done);
			Time += UnityEngine.Time.deltaTime;
			if (FrameEnded != null) Guard(FrameEnded, "FrameEnded");
			var dead = doomed.ToArray();
			doomed.Clear();
			foreach (var o in dead)
				if (o is GameObject g) Kill(g);
				else if (o is Component c && !(o is Transform) && !c.destroyed) { c.destroyed = true; c.gameObject.comps.Remove(c); }
			Purge();
			if (pendingScene != null) { var s = pendingScene; pendingScene = null; LoadScene(s); }
			Touches.Clear(); Axes.Clear(); ButtonsDown.Clear();
			frames++;
		});

		public void Broadcast(string method, params object[] args) => Run(() => {
			foreach (var g in Snap)
				if (!g.destroyed && g.activeInHierarchy)
					foreach (var c in g.comps.ToArray()) if (c is MonoBehaviour m) Send(m, method, args);
		});

		static bool On(MonoBehaviour m) => m.enabled && !m.destroyed && m.gameObject.activeInHierarchy;

		internal void Add(GameObject g) { objects.Add(g); snapshot = null; }
		internal void Doom(Object o) => doomed.Add(o);

		void Kill(GameObject g) {
			if (g.destroyed) return;
			g.transform.parent?.children.Remove(g.transform);
			Mark(g);
		}

		static void Mark(GameObject g) {
			g.destroyed = true;
			foreach (var c in g.comps) c.destroyed = true;
			foreach (var t in g.transform.children) Mark(t.gameObject);
		}

		void Purge() { if (objects.RemoveAll(g => g.destroyed) > 0) snapshot = null; }

		// Awake for the behaviours of g (and, deep, of its children) that are active in the hierarchy and not yet awake,
		// then OnApplicationPause(false): the app is running.
		internal void Wake(GameObject g, bool deep) {
			if (building > 0 || g.destroyed) return;
			for (int i = 0; i < g.comps.Count; i++)
				if (g.comps[i] is MonoBehaviour m && !m.awoken && g.activeInHierarchy) { m.awoken = true; Call(m, Life(m)[0], null); Send(m, "OnApplicationPause", new object[] { false }); }
			if (deep) foreach (var t in g.transform.children.ToArray()) Wake(t.gameObject, true);
		}

		internal Coroutine Start(Coroutine c) {
			Step(c);
			if (!c.done) routines.Add(c);
			return c;
		}

		void Step(Coroutine c) {
			c.frame = frames;
			try { c.done = !c.e.MoveNext(); } catch (Exception e) { c.done = true; Report(e, c.owner.GetType().Name + " coroutine"); }
		}

		void Guard(Action a, string where) {
			try { a(); } catch (Exception e) { Report(e is TargetInvocationException t ? t.InnerException : e, where); }
		}

		internal static void Report(Exception e, string where) {
			Log(e.GetType().Name + " in " + where + ": " + e.Message + " " + e.StackTrace?.Split('\n')[0].Trim());
		}

		// Messages: found by name on the behaviour's class and its bases (any visibility), cached per type, name and arg count.
		internal sealed class Msg { public MethodInfo M; public Type[] P; }
		static readonly Dictionary<(Type, string, int), Msg> msgs = new Dictionary<(Type, string, int), Msg>();

		static Msg Find(Type type, string name, int argc) {
			var all = new List<MethodInfo>();
			for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				all.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && !m.IsGenericMethodDefinition));
			var best = all.FirstOrDefault(m => m.GetParameters().Length == argc) ?? all.FirstOrDefault(m => m.GetParameters().Length == 0) ?? all.FirstOrDefault();
			return best == null ? null : new Msg { M = best, P = best.GetParameters().Select(p => p.ParameterType).ToArray() };
		}

		/// <summary>
		/// Frame calls only these four messages on its own. Unity's player loop also calls
		/// OnEnable, LateUpdate and others, which this stub's frame never sends.
		/// </summary>
		static readonly string[] lifeNames = { "Awake", "Start", "FixedUpdate", "Update" };
		static readonly Dictionary<Type, Msg[]> lives = new Dictionary<Type, Msg[]>();
		static Msg[] Life(MonoBehaviour m) {
			if (m.life == null && !lives.TryGetValue(m.GetType(), out m.life))
				lives[m.GetType()] = m.life = lifeNames.Select(n => Lookup(m.GetType(), n, 0)).ToArray();
			return m.life;
		}

		static Msg Lookup(Type type, string name, int argc) {
			var key = (type, name, argc);
			if (!msgs.TryGetValue(key, out var msg)) msgs[key] = msg = Find(type, name, argc);
			return msg;
		}

		internal static bool Send(MonoBehaviour target, string name, object[] args) => Send(target, name, args, out _);

		internal static bool Send(MonoBehaviour target, string name, object[] args, out object result) {
			var msg = Lookup(target.GetType(), name, args?.Length ?? 0);
			result = msg == null ? null : Call(target, msg, args);
			return msg != null;
		}

		static object Call(MonoBehaviour target, Msg msg, object[] args) {
			if (msg == null) return null;
			try {
				object[] a = null;
				if (msg.P.Length > 0) {
					a = new object[msg.P.Length];
					for (int i = 0; i < a.Length; i++) a[i] = Conv(args != null && i < args.Length ? args[i] : null, msg.P[i]);
				}
				return msg.M.Invoke(target, a);
			} catch (Exception e) {
				Report(e is TargetInvocationException t ? t.InnerException : e, msg.M.DeclaringType.Name + "." + msg.M.Name);
				return null;
			}
		}

		static object Conv(object a, Type p) {
			if (a == null) return p.IsValueType ? Activator.CreateInstance(p) : null;
			if (p.IsInstanceOfType(a)) return a;
			if (a is GameObject g && typeof(Component).IsAssignableFrom(p)) return g.GetComponent(p);
			if (a is Component c && p == typeof(GameObject)) return c.gameObject;
			if (p.IsEnum) return a is string s ? Enum.Parse(p, s, true) : Enum.ToObject(p, a);
			return Convert.ChangeType(a, p, CultureInfo.InvariantCulture);
		}
	}

	public class Object {
		string objectName;
		internal bool destroyed;
		public virtual string name { get => objectName; set => objectName = value; }

		public static void Destroy(Object o) { if (o) ((o as GameObject) ?? (o as Component)?.gameObject)?.device.Doom(o); }

		public static void DontDestroyOnLoad(Object o) {
			var t = (o as GameObject)?.transform ?? (o as Component)?.transform;
			if (t is null) return;
			while (!(t.parent is null)) t = t.parent;
			t.gameObject.keep = true;
		}

		public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
		public override bool Equals(object o) => o is Object x ? this == x : o == null && destroyed;
		public override int GetHashCode() => base.GetHashCode();
	}

	public class GameObject : Object {
		internal readonly List<Component> comps = new List<Component>();
		internal readonly Device device;
		internal bool keep;
		bool on = true;
		public string tag = "Untagged";
		public Transform transform { get; }
		public GameObject gameObject => this;
		static readonly Dictionary<Type, Type[]> required = new Dictionary<Type, Type[]>();

		public GameObject(string name, params Type[] components) {
			this.name = name;
			device = Device.Now;
			transform = components.Any(typeof(RectTransform).IsAssignableFrom) ? new RectTransform() : new Transform();
			transform.gameObject = this;
			comps.Add(transform);
			device.Add(this);
			foreach (var t in components) AddComponent(t);
		}

		public IEnumerable<Component> Components => comps;

		public bool activeInHierarchy => on && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
		public bool active { set => SetActive(value); }
		public bool GetActive() => on;

		public void SetActive(bool value) {
			if (on == value) return;
			on = value;
			if (value) device.Wake(this, true);
		}

		public T GetComponent<T>() {
			foreach (var c in comps) if (c is T t) return t;
			return default;
		}

		public Component GetComponent(Type type) => comps.Find(type.IsInstanceOfType);

		// This object and its children, on active objects only.
		public T[] GetComponentsInChildren<T>() {
			var found = new List<T>();
			Collect(found);
			return found.ToArray();
		}

		void Collect<T>(List<T> found) {
			if (!on) return;
			foreach (var c in comps) if (c is T t) found.Add(t);
			foreach (var ch in transform.children) ch.gameObject.Collect(found);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type) {
			if (typeof(Transform).IsAssignableFrom(type)) return transform;
			if (!required.TryGetValue(type, out var needs))
				required[type] = needs = type.GetCustomAttributes<RequireComponent>(true).Select(r => r.type).ToArray();
			foreach (var n in needs) if (GetComponent(n) is null) AddComponent(n);
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			comps.Add(c);
			if (c is MonoBehaviour) device.Wake(this, false);
			return c;
		}

		public void SendMessage(string method, object arg = null) {
			bool heard = false;
			foreach (var c in comps.ToArray())
				if (c is MonoBehaviour m) heard |= Device.Send(m, method, arg == null ? null : new[] { arg });
			if (!heard) Device.Log("SendMessage " + method + " has no receiver!");
		}

		// A name, or a path "a/b/c" from a root object a; active objects only.
		public static GameObject Find(string path) {
			path = path.TrimStart('/');
			int slash = path.IndexOf('/');
			string head = slash < 0 ? path : path.Substring(0, slash);
			foreach (var g in Device.Now.Objects) {
				if (g.destroyed || g.name != head) continue;
				if (slash < 0) { if (g.activeInHierarchy) return g; continue; }
				if (!(g.transform.parent is null)) continue;
				var t = g.transform.Find(path.Substring(slash + 1));
				if (!(t is null) && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag) => Tagged(tag).FirstOrDefault();
		public static GameObject FindGameObjectWithTag(string tag) => Tagged(tag).FirstOrDefault();
		public static GameObject[] FindGameObjectsWithTag(string tag) => Tagged(tag).ToArray();
		static IEnumerable<GameObject> Tagged(string tag) => Device.Now.Objects.Where(g => !g.destroyed && g.tag == tag && g.activeInHierarchy);
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		/// <summary>
		/// In this stub the tag can only be read from a component. Unity also lets Component.tag be
		/// set.
		/// </summary>
		public string tag { get => gameObject.tag; }
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;
		internal Device.Msg[] life; // its class's Awake, Start, FixedUpdate, Update

		public Coroutine StartCoroutine(string methodName) {
			if (Device.Send(this, methodName, null, out var r) && r is IEnumerator e) return StartCoroutine(e);
			Device.Log("Coroutine '" + methodName + "' couldn't be started!");
			return null;
		}

		// Runs to its first yield now, then one step a frame; a yielded WWW (or Coroutine) is waited for.
		public Coroutine StartCoroutine(IEnumerator routine) => gameObject.device.Start(new Coroutine(this, routine));
	}

	public sealed class Coroutine {
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator e;
		internal bool done;
		internal int frame;
		internal Coroutine(MonoBehaviour owner, IEnumerator e) { this.owner = owner; this.e = e; }
	}

	public class Transform : Component {
		Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 lp;
		Quaternion lr = Quaternion.identity;
		Vector3 ls = Vector3.one;

		// What the world pose is relative to: the parent, but a UI root (a canvas) lies in screen pixels.
		Transform Space => this is RectTransform && !(parentT is RectTransform) ? null : parentT;

		/// <summary>
		/// In this stub localPosition can only be set. Unity's property can also be read.
		/// </summary>
		public Vector3 localPosition { set => lp = value; }
		public Vector3 localScale { get => ls; set => ls = value; }
		public Vector3 position {
			get => Space is null ? lp : Space.TransformPoint(lp);
			set => lp = Space is null ? value : Space.InverseTransformPoint(value);
		}
		public Quaternion rotation {
			get => Space is null ? lr : Space.rotation * lr;
			set => lr = Space is null ? value : Quaternion.Inverse(Space.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 up => rotation * Vector3.up;
		Vector3 lossyScale => Space is null ? ls : Mul(Space.lossyScale, ls);
		public Matrix4x4 localToWorldMatrix => Space is null ? Matrix4x4.TRS(lp, lr, ls) : Space.localToWorldMatrix * Matrix4x4.TRS(lp, lr, ls);

		public Transform parent { get => parentT; set => SetParent(value); }

		public void SetParent(Transform p, bool worldPositionStays = true) {
			if (ReferenceEquals(p, parentT)) return;
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			parentT?.children.Remove(this);
			parentT = p;
			p?.children.Add(this);
			if (worldPositionStays) {
				position = wp;
				rotation = wr;
				ls = p is null ? ws : Div(ws, p.lossyScale);
			}
			gameObject.device.Wake(gameObject, true);
		}

		// A child path "a/b"; inactive children are found too.
		public Transform Find(string path) {
			var t = this;
			foreach (var part in path.Split('/')) {
				t = t.children.Find(c => c.gameObject.name == part);
				if (t is null) return null;
			}
			return t;
		}

		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];

		public void Rotate(Vector3 eulers) => lr = Quaternion.Normalize(lr * Quaternion.Euler(eulers));
		public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
		public void LookAt(Vector3 worldPosition, Vector3 worldUp) {
			var d = worldPosition - position;
			if (d.sqrMagnitude > 0) rotation = Quaternion.LookRotation(d, worldUp);
		}

		public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
		public Vector3 TransformPoint(Vector3 p) {
			p = lr * Mul(ls, p) + lp;
			return Space is null ? p : Space.TransformPoint(p);
		}

		Vector3 InverseTransformPoint(Vector3 p) {
			if (!(Space is null)) p = Space.InverseTransformPoint(p);
			return Div(Quaternion.Inverse(lr) * (p - lp), ls);
		}

		static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
	}

	public class RectTransform : Transform {
		public Vector2 sizeDelta;
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		public readonly Type type;
		public RequireComponent(Type type) { this.type = type; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class Header : Attribute {
		/// <summary>
		/// The header text is ignored in this stub. Unity shows it as a heading above the field in
		/// the Inspector.
		/// </summary>
		public Header(string header) { }
	}

	public static class Debug {
		public static void Log(object message) => Device.Log(message?.ToString() ?? "Null");
		public static void LogError(object message) => Device.Log("error: " + message);
		/// <summary>
		/// These draw nothing in this stub. Unity draws the ray or line in the editor's Scene view.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 dir, Color color = default) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default) { }
	}

	public static class Time {
		/// <summary>
		/// This stub gives a fixed 1/30 s on every frame. Unity measures the real duration of the
		/// last frame, so per-frame movement here is the same every frame: speed × 1/30.
		/// </summary>
		public static float deltaTime => 1 / 30f;
		public static float time => Device.Now.Time;
	}

	public static class Application {
		/// <summary>
		/// This stub only stores the value, and frames still run only when the host calls Frame.
		/// Unity uses the value to pace its frames and lets it be read back.
		/// </summary>
		public static int targetFrameRate { set => Device.Now.frameRate = value; }
	}

	public static class Screen {
		public static int sleepTimeout { set => Device.Now.sleepTimeout = value; }
		/// <summary>
		/// The size is fixed at 1280 by 720 in this stub. Unity reports the real screen or window
		/// size in pixels.
		/// </summary>
		public static int width => 1280;
		public static int height => 720;
	}

	public static class QualitySettings {
		public static int antiAliasing { get => Device.Now.antiAliasing; set => Device.Now.antiAliasing = value; }
		public static void SetQualityLevel(int level) => Device.Now.quality = Math.Clamp(level, 0, 5); // six levels, as a new project has
		public static int GetQualityLevel() => Device.Now.quality;
	}

	public static class RenderSettings {
		public static float fogStartDistance { get => Device.Now.fogStart; set => Device.Now.fogStart = value; }
		public static float fogEndDistance { get => Device.Now.fogEnd; set => Device.Now.fogEnd = value; }
	}

	// The current device's saved values, kept as text; Save writes its file "<PrefsFolder>/<Name>.prefs", one key=value a line.
	public static class PlayerPrefs {
		static string Get(string key) => Device.Now.prefs.TryGetValue(key, out var v) ? v : null;
		static void Set(string key, string value) => Device.Now.prefs[key] = value;
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

		public static int GetInt(string key, int defaultValue = 0) => int.TryParse(Get(key), NumberStyles.Integer, Inv, out var v) ? v : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0) => float.TryParse(Get(key), NumberStyles.Float, Inv, out var v) ? v : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Get(key) ?? defaultValue;
		public static void SetInt(string key, int value) => Set(key, value.ToString(Inv));
		public static void SetFloat(string key, float value) => Set(key, value.ToString(Inv));
		public static void SetString(string key, string value) => Set(key, value ?? "");

		public static void Save() {
			var d = Device.Now;
			Directory.CreateDirectory(Device.PrefsFolder);
			File.WriteAllLines(d.PrefsFile, d.prefs.Select(p => p.Key + "=" + p.Value));
		}
	}

	public struct Touch {
		public Vector2 position, deltaPosition;
	}

	// What the host set on the current device for this frame.
	public static class Input {
		public static int touchCount => Device.Now.Touches.Count;
		public static Touch GetTouch(int index) => Device.Now.Touches[index];
		public static bool GetButtonDown(string button) => Device.Now.ButtonsDown.Contains(button);
		public static float GetAxis(string axis) => Device.Now.Axes.TryGetValue(axis, out var v) ? v : 0;
	}

	public struct LayerMask {
		/// <summary>
		/// Only these six names resolve in this stub. Unity looks names up in the project's layer
		/// settings, so a layer the project defines but this table lacks gives -1 here.
		/// </summary>
		static readonly Dictionary<string, int> layers = new Dictionary<string, int> {
			["Default"] = 0, ["TransparentFX"] = 1, ["Ignore Raycast"] = 2, ["Water"] = 4, ["UI"] = 5, ["Player"] = 8 };
		public static int NameToLayer(string layerName) => layers.TryGetValue(layerName, out var l) ? l : -1;
	}

	public class WWWForm {
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
	}

	// A real HTTP POST of the form (url-encoded) on a background task.
	public class WWW {
		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task<(string text, string error)> job;

		public WWW(string url, WWWForm form) {
			job = Task.Run(async () => {
				try {
					using var r = await http.PostAsync(url, new FormUrlEncodedContent(form?.fields ?? new List<KeyValuePair<string, string>>()));
					string body = await r.Content.ReadAsStringAsync();
					return (body, r.IsSuccessStatusCode ? null : (int)r.StatusCode + " " + r.ReasonPhrase);
				} catch (Exception e) {
					return ("", e.Message);
				}
			});
		}

		public bool isDone => job.IsCompleted;
		public string text => isDone ? job.Result.text : "";
		public string error => isDone ? job.Result.error : null;
	}
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		// Loads at the end of the current device's frame.
		public static void LoadScene(string sceneName) => Device.Now.pendingScene = sceneName;
	}
}
