/*
 * While its food is being eaten, this moves the donut from where it was collected to a point on
 * the dog's jaw. It blends position and rotation by the animator's InMouth parameter, and the
 * collected event records the starting transform.
 */
using UnityEngine;

namespace Cynevik
{
	[RequireComponent(typeof (Animator))]
	[RequireComponent(typeof (FoodBase))]
	public class EatDonut : MonoBehaviour
	{
		Animator animator;
		DogHeadBase headBase;
		FoodBase foodBase;
		Transform tf;
		Transform jaw;
		Vector3 initialPos;
		Quaternion initialRot;
		Vector3 animPos;
		Quaternion animRot;

		/// <summary>
		/// Exposes the animator's HeadDuck value.
		/// </summary>
		public float headDuck => animator.GetFloat(Animations.Donut.Param_HeadDuck);

		void Awake ()
		{
			animator = GetComponent<Animator>();
			foodBase = GetComponent<FoodBase>();
			headBase = GameObject.FindWithTag("Player").GetComponent<DogHeadBase>();
			tf = transform;
		}

		// Use this for initialization
		void Start ()
		{
			// The starting pose is taken when the food is collected, not when it spawns.
			foodBase.collected += SetInitialTransform;
			jaw = headBase.jawBone2;
		}

		void SetInitialTransform ()
		{
			initialPos = tf.position;
			initialRot = tf.rotation;
		}

		void OnDestroy ()
		{
			foodBase.collected -= SetInitialTransform;
		}

		void LateUpdate ()
		{
			if (foodBase.beingEaten) {
				animPos += animator.deltaPosition;
				animRot *= animator.deltaRotation;

				float offset = animator.GetFloat(Animations.Donut.Param_InMouthOffset);
				// Offsets along the jaw's local X by the animated amount and rolls the donut -90°
				// about Z.
				Vector3 finalPos = jaw.position + jaw.TransformDirection(offset, 0, 0);
				Quaternion finalRot = jaw.rotation * Quaternion.AngleAxis(-90, Vector3.forward);

				float progress = animator.GetFloat(Animations.Donut.Param_InMouth);
				// Progress 0 keeps the collected pose, 1 puts it at the jaw, and 0.5 is halfway.
				Vector3 pos = Vector3.Lerp(initialPos, finalPos, progress);
				Quaternion rot = Quaternion.Slerp(initialRot, finalRot, progress);

				tf.position = pos;
				tf.rotation = rot;
			}
		}
	}
}
