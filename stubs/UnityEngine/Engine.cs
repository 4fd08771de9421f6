// Stand-in for the engine's player loop (a plain replacement, not the engine), with the small
// surface a host uses: the build list of scenes, prefabs, input, frame steps and gizmos.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FrameTime = 1f / 60;

		/// <summary>
		/// The build list: each scene's name and the code that lays it out when it loads.
		/// </summary>
		public static readonly List<(string name, Action layout)> levels = new List<(string, Action)>();
		/// <summary>
		/// Live objects of the loaded scenes, in the order they were made.
		/// </summary>
		public static readonly List<GameObject> objects = new List<GameObject>();
		public static bool gizmos;
		public static bool quit;
		/// <summary>
		/// Gizmos, Debug.Draw and GUI.Label calls counted since the host last cleared them.
		/// </summary>
		public static int shapes, labels;

		static readonly List<Object> destroying = new List<Object>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
		static List<GameObject> loading;
		internal static string pendingLevel;

		/// <summary>
		/// Drops every object and the build list, and sets the clocks and input back to the start.
		/// </summary>
		public static void Reset()
		{
			foreach (var g in objects) {
				g.destroyed = true;
				g.components.ForEach(c => c.destroyed = true);
			}
			objects.Clear();
			levels.Clear();
			destroying.Clear();
			coroutines.Clear();
			touching.Clear();
			pendingLevel = null;
			quit = false;
			shapes = labels = 0;
			Time.Reset();
			Input.Reset();
		}

		/// <summary>
		/// An asset object: never awake, updated, found or unloaded; Instantiate makes live copies.
		/// </summary>
		public static GameObject Prefab(string name)
		{
			var g = new GameObject(name);
			objects.Remove(g);
			g.asset = true;
			return g;
		}

		/// <summary>
		/// Presses a key for the next frame.
		/// </summary>
		public static void Press(KeyCode key) { Input.pressed.Add(key); }
		public static void Hold(KeyCode key, bool down)
		{
			if (down) { Input.held.Add(key); } else { Input.held.Remove(key); }
		}

		/// <summary>
		/// One frame: input, triggers, Start, Update, coroutines, animators, LateUpdate, OnGUI,
		/// gizmos, then destroys and a pending scene load.
		/// </summary>
		public static void Step()
		{
			Time.Advance();
			Input.NextFrame();
			Physics();
			foreach (var b in Live<MonoBehaviour>().Where(b => !b.started)) {
				b.started = true;
				Send(b, "Start");
			}
			Run("Update");
			foreach (var c in coroutines.ToArray()) {
				if (!c.owner) {
					coroutines.Remove(c);
				} else if (!c.done && c.waitingOn == null && c.lastFrame < Time.frameCount && Time.time >= c.wakeTime) {
					Resume(c);
				}
			}
			foreach (var a in Live<Animator>()) { a.Tick(Time.deltaTime); }
			Run("LateUpdate");
			Run("OnGUI");
			if (gizmos) { Run("OnDrawGizmos"); }
			while (destroying.Count > 0) {
				var list = destroying.ToArray();
				destroying.Clear();
				foreach (var o in list) { DestroyNow(o); }
			}
			if (pendingLevel != null) {
				string name = pendingLevel;
				pendingLevel = null;
				LoadLevel(levels.FindIndex(l => l.name == name));
			}
		}

		/// <summary>
		/// Unloads all but the kept objects, lays out the scene, awakes it, then calls
		/// OnLevelWasLoaded on every behaviour.
		/// </summary>
		public static void LoadLevel(int index)
		{
			foreach (var g in objects.Where(g => !g.kept && g.transform.parent == null).ToArray()) { DestroyNow(g); }
			Application.loadedLevel = index;
			Application.loadedLevelName = levels[index].name;
			loading = new List<GameObject>();
			levels[index].layout();
			var laid = loading;
			loading = null;
			foreach (var c in laid.SelectMany(g => g.components).ToArray()) { Awake(c); }
			foreach (var b in objects.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray()) {
				Send(b, "OnLevelWasLoaded", index);
			}
		}

		static List<T> Live<T>() where T : Behaviour
		{
			return objects.Where(g => g.active).SelectMany(g => g.components.OfType<T>())
				.Where(b => b.enabled && b.createdFrame < Time.frameCount).ToList();
		}

		static void Run(string message)
		{
			foreach (var b in Live<MonoBehaviour>().Where(b => b.started && b)) { Send(b, message); }
		}

		internal static void Register(GameObject g)
		{
			objects.Add(g);
			loading?.Add(g);
		}

		internal static void Awake(Component c)
		{
			if (loading == null && !c.gameObject.asset) { Send(c, "Awake"); }
		}

		internal static T Instantiate<T>(T original) where T : Object
		{
			var source = original as GameObject ?? ((Component)(Object)original).gameObject;
			var made = new List<Component>();
			var copy = Copy(source, null, made);
			made.ForEach(Awake);
			if (original is GameObject) { return (T)(Object)copy; }
			return (T)(Object)copy.components[source.components.IndexOf((Component)(Object)original)];
		}

		static GameObject Copy(GameObject source, Transform parent, List<Component> made)
		{
			var g = new GameObject(parent == null ? source.name + "(Clone)" : source.name);
			g.tag = source.tag;
			g.active = source.active;
			Transform t = g.transform, s = source.transform;
			t.localPosition = s.localPosition;
			t.localRotation = s.localRotation;
			t.localScale = s.localScale;
			t.SetParent(parent, false);
			foreach (var c in source.components.Skip(1)) {
				var k = c.Clone();
				g.Attach(k);
				made.Add(k);
			}
			foreach (var child in s.children) { Copy(child.gameObject, t, made); }
			return g;
		}

		internal static void Destroy(Object o)
		{
			if (o) { destroying.Add(o); }
		}

		static void DestroyNow(Object o)
		{
			if (!o) { return; }
			if (o is GameObject g) {
				foreach (var child in g.transform.children.ToArray()) { DestroyNow(child.gameObject); }
				foreach (var b in g.components.OfType<MonoBehaviour>()) { Send(b, "OnDestroy"); }
				g.transform.SetParent(null, false);
				g.components.ForEach(c => c.destroyed = true);
				g.destroyed = true;
				objects.Remove(g);
			} else {
				var c = (Component)o;
				Send(c, "OnDestroy");
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { routine = routine, owner = owner };
			coroutines.Add(c);
			Resume(c);
			return c;
		}

		internal static void StopCoroutine(Coroutine c)
		{
			c.done = true;
			coroutines.Remove(c);
		}

		static void Resume(Coroutine c)
		{
			c.lastFrame = Time.frameCount;
			bool more;
			try {
				more = c.routine.MoveNext();
			} catch (Exception e) {
				Report(e);
				more = false;
			}
			if (!more) {
				StopCoroutine(c);
				// Whoever waits on this one goes on in the same frame.
				foreach (var w in coroutines.Where(w => w.waitingOn == c).ToArray()) {
					w.waitingOn = null;
					Resume(w);
				}
				return;
			}
			object current = c.routine.Current;
			c.waitingOn = current as Coroutine;
			c.wakeTime = current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
			if (c.waitingOn != null && c.waitingOn.done) {
				c.waitingOn = null;
				Resume(c);
			}
		}

		/// <summary>
		/// Calls OnTriggerEnter on both objects when two enabled colliders start to overlap, one a
		/// trigger and one of the two objects with a Rigidbody.
		/// </summary>
		static void Physics()
		{
			var colliders = Live<Collider>();
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < colliders.Count; i++) {
				for (int j = i + 1; j < colliders.Count; j++) {
					Collider a = colliders[i], b = colliders[j];
					if (!(a.isTrigger || b.isTrigger) || !(a.GetComponent<Rigidbody>() || b.GetComponent<Rigidbody>())
						|| Vector3.Distance(a.transform.position, b.transform.position) >= a.worldRadius + b.worldRadius) {
						continue;
					}
					now.Add((a, b));
					if (!touching.Contains((a, b))) {
						Broadcast(a.gameObject, "OnTriggerEnter", b);
						Broadcast(b.gameObject, "OnTriggerEnter", a);
					}
				}
			}
			touching = now;
		}

		internal static void Broadcast(GameObject g, string message, params object[] args)
		{
			foreach (var b in g.components.OfType<MonoBehaviour>().ToArray()) { Send(b, message, args); }
		}

		internal static bool Has(object target, string message) { return Find(target.GetType(), message) != null; }

		/// <summary>
		/// Calls a message method found by name on the class or a base, public or private.
		/// </summary>
		internal static void Send(object target, string message, params object[] args)
		{
			var m = Find(target.GetType(), message);
			try {
				m?.Invoke(target, m.GetParameters().Length == 0 ? null : args);
			} catch (TargetInvocationException e) {
				Report(e.InnerException);
			}
		}

		static MethodInfo Find(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out var m)) { return m; }
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (var t = type; t != null && m == null; t = t.BaseType) { m = t.GetMethod(name, flags); }
			return methods[(type, name)] = m;
		}

		/// <summary>
		/// As in the engine, an exception in a script is logged and the frame goes on.
		/// </summary>
		static void Report(Exception e) { Console.Error.WriteLine(e); }
	}
}
