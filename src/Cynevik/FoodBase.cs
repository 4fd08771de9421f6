/*
 * Runs one food item's life. Init places it beyond its goal, away from the level centre; Start
 * throws it in an arc to the goal and then starts the expiry timer. A trigger contact after
 * landing starts the dog eating it, fires collected and starts the pickup destroyer.
 * NotifyIsEaten, called from the animation, ends eating and removes it from GameManager's lists.
 * The expiry fade is aborted every frame while the food is being eaten.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cynevik
{
  [RequireComponent(typeof (Animator))]
	public class FoodBase : MonoBehaviour
	{
      /// <summary>
      /// Distance in units from the goal to the throw start.
      /// </summary>
      private const float throwDistance = 50;
			/// <summary>
			/// Gravity for the throw arc, in units/s².
			/// </summary>
			private const float g = 75;

      private GameManager gameManager;
      private DogHeadBase dogHeadBase;
      private Animator animator;
      private Destroyer pickupDestroyer;
      private Destroyer expireDestroyer;
			private Transform tf;
			private Vector3 levelCenter;
			private Vector3 startPosition;
			private Vector3 goalPosition;
			private Quaternion startRotation;
			private Quaternion goalRotation;
      private float lifetime;
      private bool landed;
      private bool _startedDogExtension;

      public bool startedDogExtension => _startedDogExtension;
      public event Action collected;

			void Awake ()
			{
        tf = transform;
				animator = GetComponent<Animator>();
        dogHeadBase = GameObject.FindWithTag("Player").GetComponent<DogHeadBase>();
        var destroyers = GetComponents(typeof (Destroyer));
        // Sorted by trigger; if two destroyers share a trigger, the last one found is kept.
        foreach (Destroyer d in destroyers) {
          if (d.trigger == Destroyer.Trigger.ItemExpired) {
            expireDestroyer = d;
          } else if (d.trigger == Destroyer.Trigger.ItemPickedUp) {
            pickupDestroyer = d;
          }
        }
				startRotation = tf.localRotation;
			}

    public void Init (GameManager gameManager, Vector3 goalPosition, Quaternion goalRotation, float lifetime)
    {
        this.gameManager = gameManager;
        this.goalPosition = goalPosition;
        this.goalRotation = goalRotation;
        this.lifetime = lifetime;

				Vector3 rawCenter = gameManager.levelBounds.center;
				// The level rect's x and y become world x and z.
				levelCenter = new Vector3(rawCenter.x, 0, rawCenter.y);

				ComputeStartPosition();
				tf.localPosition = startPosition;
    }

		void ComputeStartPosition ()
		{
			// Example: centre (0, 0, 0) and goal (10, 0, 0) give start (60, 0, 0). A goal at the
			// centre normalizes to zero, so the start equals the goal.
			var direction = (goalPosition - levelCenter).normalized * throwDistance;
			startPosition = goalPosition + direction;
		}

		// Use this for initialization
		void Start () {
			StartCoroutine(ThrowFood());
		}

		void Update ()
		{
			if (beingEaten) {
				expireDestroyer.AbortDestroying();
			}
		}

		IEnumerator ThrowFood ()
		{
			float endTime = 1.5f;
			// Launch speed g * T / 2 brings the height back to 0 at T = 1.5 s, with a peak of g *
			// T² / 8, about 21.1 units.
			float initialSpeedY = g * endTime * 0.5f;
			float time = 0;
			while (time < endTime) {
				float t = time / endTime;
				float deltaPosY = initialSpeedY * time - 0.5f * g * time * time;
				Vector3 pos = Vector3.Lerp(startPosition, goalPosition, t);
				pos.y += deltaPosY;
				var rot = Quaternion.Slerp(startRotation, goalRotation, t);
				Debug.DrawLine(startPosition, goalPosition);
				tf.localPosition = pos;
				tf.localRotation = rot;
				yield return null;
				time += Time.deltaTime;
			}
			// Snaps to the goal because the last frame usually stops short of endTime.
			tf.localPosition = goalPosition;
			tf.localRotation = goalRotation;
			landed = true;
			StartCoroutine(Expire());
		}

		public bool beingEaten {
			get { return dogHeadBase.IsEatingFood(tf); }
		}

		IEnumerator Expire ()
		{
			// Waits lifetime minus fade duration so the fade ends as the lifetime does; for
			// example, 20 s and 2 s give 18 s.
			yield return new WaitForSeconds(lifetime - expireDestroyer.duration);
			if (!beingEaten) {
				yield return expireDestroyer.StartDestroying();
				// An abort comes only while the food is being eaten, and it is untracked when eaten.
				if (!beingEaten) {
					gameManager.NotifyFoodDestroyed(tf);
				}
			}
		}

		void OnTriggerEnter (Collider other)
		{
			// Food still in flight is ignored; removing the collider keeps the trigger from firing
			// again.
			if (landed && !dogHeadBase.IsEatingFood(tf)) {
				Destroy(GetComponent<Collider>());
				animator.SetTrigger(Animations.TriggerItemCollected);
				dogHeadBase.StartEating(tf);
				if (pickupDestroyer != null) {
          pickupDestroyer.StartDestroying();
				}
				if (this.collected != null) {
					this.collected();
				}
				return;
			}
		}

		public void StartDogExtension ()
		{
			dogHeadBase.StartDogExtension(this);
			_startedDogExtension = true;
		}

		public void NotifyIsEaten ()
		{
			dogHeadBase.FinishEating(tf);
			this.gameManager.NotifyFoodDestroyed(tf);

			// Without a pickup destroyer, nothing else removes the object, so it is destroyed
			// here.
			if (pickupDestroyer == null) {
				Destroy(gameObject);
			}
		}
	}
}
