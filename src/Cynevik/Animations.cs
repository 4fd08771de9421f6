/*
 * Precomputes Animator hash IDs for layers, states, parameters, triggers and tags, grouped by the
 * object they drive. Callers then pass plain ints to SetTrigger, SetFloat and state checks instead
 * of hashing strings on every call.
 */
using UnityEngine;

namespace Cynevik {
	[RequireComponent(typeof(Animator))]
	[RequireComponent(typeof(DogTube))]
	public class Animations
	{
		public static readonly int TriggerItemCollected = Animator.StringToHash("Item Collected");

		/// <summary>
		/// Hashes the full path "Base Layer.&lt;name&gt;", so the result matches
		/// AnimatorStateInfo.fullPathHash and not shortNameHash.
		/// </summary>
		static int BaseLayer(string name) { return Animator.StringToHash("Base Layer."+name); }
		
		public class Dog { 
			/// <summary>
			/// Layer indexes are plain ints rather than hashes; DogHeadBase passes Layer_Head to
			/// GetCurrentAnimatorStateInfo.
			/// </summary>
			public static readonly int Layer_Base = 0;
			public static readonly int Layer_Head = 1;
			
			/// <summary>
			/// DogHeadBehaviour compares this value with the exiting state's fullPathHash.
			/// </summary>
			public static readonly int State_Collide = BaseLayer("Collide");

			public static readonly int Param_Direction = Animator.StringToHash("Direction");
			public static readonly int Param_Run = Animator.StringToHash("Run");
			public static readonly int Param_Duck = Animator.StringToHash("Duck");
			public static readonly int Param_TubeDeltaPosY = Animator.StringToHash("Tube Delta PosY");

			public static readonly int Trigger_EatDonut = Animator.StringToHash("Eat Donut");
			public static readonly int Trigger_EatIceCream = Animator.StringToHash("Eat Ice Cream");
			public static readonly int Trigger_Collide = Animator.StringToHash("Collide");
			public static readonly int Trigger_Extend = Animator.StringToHash("Extend");

			/// <summary>
			/// Tag hashes are meant for comparison with a state's tagHash.
			/// </summary>
			public static readonly int Tag_Eating = Animator.StringToHash("Eating");
		}
		
		public class Food {
			public static readonly int Tag_FoodBeingEaten = Animator.StringToHash("FoodBeingEaten");
			public static readonly int Tag_FoodEaten = Animator.StringToHash("FoodEaten");
		}
		public class Donut {
			public static readonly int State_Eaten = BaseLayer("Donut Eaten");

			public static readonly int Param_InMouth = Animator.StringToHash("InMouth");
			public static readonly int Param_InMouthOffset = Animator.StringToHash("InMouthOffset");
			/// <summary>
			/// This hashes the same string as IceCream.Param_HeadDuck, so both fields hold the same
			/// value.
			/// </summary>
			public static readonly int Param_HeadDuck = Animator.StringToHash("HeadDuck");
		}
		public class IceCream {
			public static readonly int Param_HeadDuck = Animator.StringToHash("HeadDuck");
		}
		public class Announcer {
			public static readonly int Param_AnimationIndex = Animator.StringToHash("AnimationIndex");
			public static readonly int Trigger_Animate = Animator.StringToHash("Animate");
		}
	}
}
