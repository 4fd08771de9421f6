// Stand-in for the engine's object model (a plain replacement, not the engine): objects,
// game objects, components, behaviours, transforms and coroutines, with only the members the
// game and its host use. Engine.cs runs them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;

		public string name { get; set; }

		// A destroyed object equals null and tests false, as in the engine.
		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = !a, bNull = !b;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		/// <summary>
		/// Reference equality only, so a destroyed object does not Equals null here, unlike Unity,
		/// where Equals treats it as null just as == does.
		/// </summary>
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { Engine.Destroy(obj); }
		public static T Instantiate<T>(T original) where T : Object { return Engine.Instantiate(original); }
		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? ((Component)target).gameObject;
			// Marks the root even when given a child, whereas Unity warns and keeps nothing for an
			// object that is not a root.
			go.transform.root.gameObject.kept = true;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool asset, kept, active = true;

		public string tag = "Untagged";
		public Transform transform { get; }
		public GameObject gameObject => this;

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			transform = new Transform();
			Attach(transform);
			Engine.Register(this);
			foreach (var type in components) { AddComponent(type); }
		}

		internal void Attach(Component c)
		{
			c.gameObject = this;
			c.createdFrame = Time.frameCount;
			components.Add(c);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type);
			Attach(c);
			Engine.Awake(c);
			return c;
		}

		public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
		public Component[] GetComponents(Type type) { return components.Where(type.IsInstanceOfType).ToArray(); }
		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
		public bool CompareTag(string tag) { return this.tag == tag; }
		/// <summary>
		/// Only sets the flag: no OnEnable or OnDisable is sent, and the children of an inactive
		/// object still run, unlike Unity.
		/// </summary>
		public void SetActive(bool value) { active = value; }

		/// <summary>
		/// Calls the named method on every behaviour of this object that has it.
		/// </summary>
		public void SendMessage(string methodName) { Engine.Broadcast(this, methodName); }

		public static GameObject FindWithTag(string tag)
		{
			// An undefined tag gives null here, unlike Unity, which throws.
			return Engine.objects.FirstOrDefault(g => g.active && !g.destroyed && g.tag == tag);
		}
	}

	public class Component : Object
	{
		internal bool started;
		internal int createdFrame;

		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public Component[] GetComponents(Type type) { return gameObject.GetComponents(type); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
		public bool CompareTag(string tag) { return gameObject.CompareTag(tag); }

		/// <summary>
		/// The copy that Instantiate gives its new object; fields are copied as they are.
		/// </summary>
		internal virtual Component Clone()
		{
			// References to objects inside the copied hierarchy still point at the originals,
			// unlike Unity, which remaps them to the copies.
			var c = (Component)MemberwiseClone();
			c.started = false;
			return c;
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public void StopCoroutine(Coroutine routine) { Engine.StopCoroutine(routine); }
	}

	public class ScriptableObject : Object { }

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal Coroutine waitingOn;
		internal float wakeTime;
		internal int lastFrame;
		internal bool done;
	}

	public class Transform : Component
	{
		Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent => _parent;
		public Transform root => _parent == null ? this : _parent.root;

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			Vector3 p = position;
			Quaternion r = rotation;
			_parent?.children.Remove(this);
			_parent = parent;
			parent?.children.Add(this);
			if (worldPositionStays) {
				position = p;
				rotation = r;
			}
		}

		public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

		public Vector3 position {
			get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}

		public Vector3 forward => rotation * Vector3.forward;

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 TransformDirection(float x, float y, float z) { return TransformDirection(new Vector3(x, y, z)); }

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale;
			Vector3 local = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(local.x / s.x, local.y / s.y, local.z / s.z);
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		/// <summary>
		/// The type is ignored, so AddComponent adds no required component, unlike Unity.
		/// </summary>
		public RequireComponent(Type type) { }
	}
}
