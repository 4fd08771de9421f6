// Stand-in for the engine's Animator (a plain replacement, not the engine): parameters, states
// per layer entered by triggers, state machine behaviours, animation events, parameter curves and
// root motion. The host gives an animator its states with AddLayer.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Host surface: one state of a layer, as a controller asset holds it.
	/// </summary>
	public class AnimatorState
	{
		public string name;
		public string tag = "";
		/// <summary>
		/// Seconds; a state other than the layer's default returns to it when its length has run.
		/// </summary>
		public float length = 1;
		/// <summary>
		/// The trigger parameter that enters this state from any other.
		/// </summary>
		public string trigger;
		public Type[] behaviours = new Type[0];
		/// <summary>
		/// Float parameters driven over the normalized time.
		/// </summary>
		public Dictionary<string, AnimationCurve> curves = new Dictionary<string, AnimationCurve>();
		/// <summary>
		/// Methods sent to the object when the normalized time passes their time.
		/// </summary>
		public List<(float time, string method)> events = new List<(float, string)>();
		/// <summary>
		/// The root motion for a frame of the given length: world movement and turn.
		/// </summary>
		public Func<Animator, float, (Vector3, Quaternion)> motion;
	}

	public struct AnimatorStateInfo
	{
		public int fullPathHash { get; internal set; }
		public int tagHash { get; internal set; }
		public float normalizedTime { get; internal set; }
	}

	public class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class SharedBetweenAnimators : Attribute { }

	public class Animator : Behaviour
	{
		static readonly Dictionary<Type, StateMachineBehaviour> shared = new Dictionary<Type, StateMachineBehaviour>();

		readonly List<(string name, AnimatorState[] states)> layers = new List<(string, AnimatorState[])>();
		Dictionary<int, float> floats = new Dictionary<int, float>();
		Dictionary<int, float> velocities = new Dictionary<int, float>();
		Dictionary<int, int> ints = new Dictionary<int, int>();
		HashSet<int> triggers = new HashSet<int>();
		Dictionary<AnimatorState, StateMachineBehaviour[]> behaviours;
		AnimatorState[] current;
		float[] times;

		public Vector3 deltaPosition { get; private set; }
		public Quaternion deltaRotation { get; private set; } = Quaternion.identity;

		/// <summary>
		/// A stable 32-bit FNV-1a hash of the name.
		/// </summary>
		public static int StringToHash(string name)
		{
			uint h = 2166136261;
			foreach (char c in name) { h = (h ^ c) * 16777619; }
			return (int)h;
		}

		/// <summary>
		/// Host surface: adds a layer; its first state is the default.
		/// </summary>
		public void AddLayer(string name, params AnimatorState[] states) { layers.Add((name, states)); }

		public float GetFloat(int id) { return floats.TryGetValue(id, out float v) ? v : 0; }
		public void SetFloat(int id, float value) { floats[id] = value; }
		public void SetFloat(int id, float value, float dampTime, float deltaTime)
		{
			velocities.TryGetValue(id, out float velocity);
			floats[id] = Mathf.SmoothDamp(GetFloat(id), value, ref velocity, dampTime, Mathf.Infinity, deltaTime);
			velocities[id] = velocity;
		}
		public void SetInteger(int id, int value) { ints[id] = value; }
		public void SetTrigger(int id) { triggers.Add(id); }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			if (current == null) { return new AnimatorStateInfo(); }
			var state = current[layerIndex];
			return new AnimatorStateInfo {
				fullPathHash = StringToHash(layers[layerIndex].name + "." + state.name),
				tagHash = StringToHash(state.tag),
				normalizedTime = times[layerIndex] / state.length,
			};
		}

		internal override Component Clone()
		{
			var a = (Animator)base.Clone();
			a.floats = new Dictionary<int, float>(floats);
			a.velocities = new Dictionary<int, float>();
			a.ints = new Dictionary<int, int>(ints);
			a.triggers = new HashSet<int>();
			a.current = null;
			return a;
		}

		/// <summary>
		/// One animation update, after the frame's coroutines.
		/// </summary>
		internal void Tick(float deltaTime)
		{
			if (current == null) {
				behaviours = layers.SelectMany(l => l.states).ToDictionary(s => s, s => s.behaviours.Select(Make).ToArray());
				current = new AnimatorState[layers.Count];
				times = new float[layers.Count];
				for (int i = 0; i < layers.Count; i++) { Enter(i, layers[i].states[0]); }
			}
			var motion = (Vector3.zero, Quaternion.identity);
			for (int i = 0; i < layers.Count; i++) {
				var next = layers[i].states.FirstOrDefault(s => s.trigger != null && triggers.Remove(StringToHash(s.trigger)));
				if (next != null) {
					Exit(i);
					Enter(i, next);
				}
				var state = current[i];
				float before = times[i] / state.length;
				times[i] += deltaTime;
				float now = times[i] / state.length;
				foreach (var e in state.events.Where(e => e.time > before && e.time <= now)) { gameObject.SendMessage(e.method); }
				// The default state loops; the others run once.
				float at = state == layers[i].states[0] ? now % 1 : now;
				foreach (var curve in state.curves) { floats[StringToHash(curve.Key)] = curve.Value.Evaluate(at); }
				if (i == 0 && state.motion != null) { motion = state.motion(this, deltaTime); }
				foreach (var b in behaviours[state]) { b.OnStateUpdate(this, GetCurrentAnimatorStateInfo(i), i); }
				if (now >= 1 && state != layers[i].states[0]) {
					Exit(i);
					Enter(i, layers[i].states[0]);
				}
			}
			(deltaPosition, deltaRotation) = motion;
			// A behaviour with OnAnimatorMove takes over the root motion.
			if (gameObject.components.OfType<MonoBehaviour>().Any(b => Engine.Has(b, "OnAnimatorMove"))) {
				gameObject.SendMessage("OnAnimatorMove");
			} else {
				transform.position += deltaPosition;
				transform.rotation = transform.rotation * deltaRotation;
			}
		}

		StateMachineBehaviour Make(Type type)
		{
			bool isShared = type.IsDefined(typeof(SharedBetweenAnimators), false);
			if (isShared && shared.TryGetValue(type, out var b)) { return b; }
			b = (StateMachineBehaviour)Activator.CreateInstance(type);
			Engine.Send(b, "OnEnable");
			if (isShared) { shared[type] = b; }
			return b;
		}

		void Enter(int layer, AnimatorState state)
		{
			current[layer] = state;
			times[layer] = 0;
			foreach (var b in behaviours[state]) { b.OnStateEnter(this, GetCurrentAnimatorStateInfo(layer), layer); }
		}

		void Exit(int layer)
		{
			foreach (var b in behaviours[current[layer]]) { b.OnStateExit(this, GetCurrentAnimatorStateInfo(layer), layer); }
		}
	}
}
