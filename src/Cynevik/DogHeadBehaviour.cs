/*
 * Animator state-machine callback that tells the GameManager singleton to run its post-collision
 * step when the dog leaves the Base Layer Collide state.
 */
using UnityEngine;

namespace Cynevik {
	[SharedBetweenAnimators]
	public class DogHeadBehaviour : StateMachineBehaviour {
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}
		
		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (stateInfo.fullPathHash == Animations.Dog.State_Collide) {
				GameManager.instance.DoPostCollision();
			}
		}
	}
}
