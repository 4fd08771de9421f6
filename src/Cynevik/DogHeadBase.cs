/*
 * Drives the dog head each frame from the items held by GameManager. It finds the nearest item not
 * being eaten, slides a look-at target towards it, and turns distance into a weight that is
 * smoothed and written to the Duck animator parameter. StartEating and FinishEating maintain the
 * list of food in the mouth. FinishEating leads to the tube extension and the ItemCollected event.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using RootMotion.FinalIK;

namespace Cynevik {
	[RequireComponent(typeof(Animator))]
	[RequireComponent(typeof(LookAtIK))]
	public class DogHeadBase : MonoBehaviour
	{
		public delegate void CollectedEvent(string itemTag);
		/// <summary>
		/// Raised from StartDogExtension with the food object's tag; it is skipped when there are
		/// no subscribers.
		/// </summary>
		public event CollectedEvent ItemCollected;

		public Transform head;
		public Transform jawBone2;
		public float lookAtDisabledDistance;
		public AnimationCurve lookAtWeight;
		public Transform lookAtTarget;
		public Transform neckBone;

		public float tubeDeltaPosY { get { return animator.GetFloat(Animations.Dog.Param_TubeDeltaPosY); } }
		
		/// <summary>
		/// Food is added by StartEating and removed by FinishEating. These items are left out of
		/// the closest-item search, and the last one sets the head-duck blend.
		/// </summary>
		List<Transform> eatingFood = new List<Transform>();

		GameManager gameManager;
		Animator animator;
		LookAtIK lookAt;
		DogTube dogTube;

		float smoothedLookAtWeight;
		float lookAtWeightVel;
		
		void Start()
		{
			lookAt = GetComponent<LookAtIK>();
			animator = GetComponent<Animator>();
			gameManager = GameManager.instance;
			dogTube = GameObject.FindWithTag("DogTube").GetComponent<DogTube>();
		}

		void Update()
		{
			TurnHeadTowardsClosestItem();
		}

		void TurnHeadTowardsClosestItem()
		{
			Transform closestItem = GetClosestItem();

			AnimatorStateInfo upperBodyState = animator.GetCurrentAnimatorStateInfo(Animations.Dog.Layer_Head);
			bool isEating = IsEating();

			float lookAtDistance;
			Vector3 localTarget = head.InverseTransformPoint(lookAtTarget.position);
			if (closestItem != null) {
				Vector3 targetOffset = head.InverseTransformPoint(closestItem.position);
				// Moves the target a 10·deltaTime fraction of the way towards the item each frame,
				// in head-local space, so the gaze trails rather than snaps.
				Vector3 lookAtDest = Vector3.Slerp(localTarget, targetOffset, Time.deltaTime * 10f);

				Vector3 globalDest = head.TransformPoint(lookAtDest);
				lookAtTarget.position = globalDest;
				lookAtDistance = (head.position - globalDest).magnitude;
			} else
			{
				lookAtDistance = lookAtDisabledDistance;
			}

			// Near items give larger values, and anything at or beyond lookAtDisabledDistance
			// gives 0. Example: a limit of 4 and a distance of 1 give (4 − 1) / 4 = 0.75, which
			// then feeds the curve.
			float distance01 = Mathf.Max(lookAtDisabledDistance - lookAtDistance, 0) / lookAtDisabledDistance;
			float w = lookAtWeight.Evaluate(distance01);

			smoothedLookAtWeight = Mathf.SmoothDamp(smoothedLookAtWeight, w, ref lookAtWeightVel, 0.5f);

			float endWeight;
			if (isEating) { 
				// The Lerp gives 1 at headDuck 0 and the smoothed weight at headDuck 1. Example:
				// headDuck 0.3 and smoothed 0.5 give 0.85.
				endWeight = Mathf.Lerp(1, smoothedLookAtWeight, GetItemHeadDuckWeight(eatingFood.Last()));
			} else {
				endWeight = smoothedLookAtWeight;
			}
			// The IK position weight is forced to zero every frame, so LookAtIK does not pose the
			// head; the computed weight goes to the Duck parameter instead.
			lookAt.solver.IKPositionWeight = 0;
			lookAt.solver.target = lookAtTarget;
			animator.SetFloat(Animations.Dog.Param_Duck, endWeight);
		}

		float GetItemHeadDuckWeight(Transform item)
		{
			// A null or destroyed item, or any tag other than Donut or IceCream, gives full weight
			// 1.
			if (item == null) return 1;
				
			if (item.CompareTag("Donut")) { 
				var donut = item.GetComponent<EatDonut>();
				return donut.headDuck;
			}
			else if (item.CompareTag("IceCream")) {
				var iceCream = item.GetComponent<EatIceCream>();
				return iceCream.headDuck;
			}
			return 1;
		}
		
		Transform GetClosestItem()
		{
			Vector3 p = head.position;
			
			float min = float.MaxValue;
			Transform closestItem = null;
			
			foreach (var items in gameManager.items) {
				foreach (var item in items) {
					if (eatingFood.Contains(item)) { continue; }
					else
					{
						// Squared distances keep the same order as real distances without a square
						// root.
						float d = (p - item.position).sqrMagnitude;
						if (d < min) { min = d; closestItem = item; }
					}
				}
			}
			return closestItem;
		}
		
		public void StartEating(Transform food)
		{
			// Food is listed even when its tag matches neither branch; IsEating then becomes true
			// without any trigger or sound.
			eatingFood.Add(food);

			if (food.CompareTag("Donut")) {
				animator.SetTrigger(Animations.Dog.Trigger_EatDonut);
				gameManager.audioPlayer.ChewDonut();
			}
			else if (food.CompareTag("IceCream")) {
				animator.SetTrigger(Animations.Dog.Trigger_EatIceCream);
				gameManager.audioPlayer.LickIceCream();
			}
		}

		public bool IsEating()
		{
			return eatingFood.Count > 0;
		}
		
		public bool IsEatingFood(Transform food) { return eatingFood.Contains(food); }

		public void FinishEating(Transform food)
		{
			// Remove takes out only the first matching entry.
			eatingFood.Remove(food);
			StartDogExtension(food.GetComponent<FoodBase>());
		}
		
		public void StartDogExtension(FoodBase food) {
			// The flag is read here but not set, so repeated calls extend again until something
			// else sets it.
			if(!food.startedDogExtension) {
				dogTube.StartExtendAnimation(50);
				if(ItemCollected != null) {
					ItemCollected(food.tag);
				}
			}
		}

		public void StartCollision()
		{
			// The Collide state this triggers is watched by DogHeadBehaviour, which runs the
			// post-collision step when the state exits.
			animator.SetTrigger(Animations.Dog.Trigger_Collide);
			gameManager.audioPlayer.DogCollision();
		}
	}
}
