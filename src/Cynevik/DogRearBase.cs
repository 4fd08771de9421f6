/*
 * Animates the dog's rear from the MoveHead run value and pins it to the end of the dog tube. It
 * also fires collision and extension triggers and plays the extension sound.
 */
using UnityEngine;

namespace Cynevik {
	[RequireComponent(typeof(Animator))]
	public class DogRearBase : MonoBehaviour {
		DogTube dogTube;
		MoveHead moveHead;
		Animator animator;
		Transform tf;
		GameManager gameManager;

		void Start()
		{
			tf = transform;
			animator = GetComponent<Animator>();
			dogTube = GameObject.FindWithTag("DogTube").GetComponent<DogTube>();
			moveHead = GameObject.FindWithTag("Player").GetComponent<MoveHead>();
			gameManager = GameManager.instance;
		}

		void Update()
		{
			animator.SetFloat(Animations.Dog.Param_Run, moveHead.run);
		}
		
		/// <summary>
		/// Defining OnAnimatorMove stops the animator from moving this transform itself; each
		/// animation step puts it at the tube end pose instead.
		/// </summary>
		void OnAnimatorMove()
		{
			tf.position = dogTube.tubeEndPosition;
			tf.rotation = dogTube.tubeEndRotation;
		}
		
		public void StartCollision()
		{
			animator.SetTrigger(Animations.Dog.Trigger_Collide);
		}

		public void StartRearKick()
		{
			animator.SetTrigger(Animations.Dog.Trigger_Extend);
		}

		public void PlayExtensionSound()
		{
			gameManager.audioPlayer.DogExtend(0f);
		}
	}
}
