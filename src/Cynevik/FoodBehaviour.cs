/*
 * Once a state tagged as food-being-eaten reaches normalized time 1, this tells that animator's
 * FoodBase the food is eaten; the flag makes it fire only once for this behaviour instance.
 */
using UnityEngine;

namespace Cynevik
{
	public class FoodBehaviour : StateMachineBehaviour
	{
    bool foodEaten;

    override public void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
    }

    override public void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
      // normalizedTime reaches 1 at the end of the state's first play.
      if (!foodEaten && stateInfo.tagHash == Animations.Food.Tag_FoodBeingEaten
        && stateInfo.normalizedTime >= 1) {
          FoodBase foodBase = animator.GetComponent<FoodBase>();
          foodBase.NotifyIsEaten();
          foodEaten = true;
      }
    }

    override public void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
    }
	}
}
