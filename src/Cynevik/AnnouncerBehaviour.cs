/*
 * Hides the Announcer image, found by tag, while this animator state runs. On leaving the state it
 * shows the image again and sets a random animation index.
 */
using UnityEngine;

namespace Cynevik {
    public class AnnouncerBehaviour : StateMachineBehaviour {

        public const int ANIMATION_COUNT = 1;
        
        private Announcer announcer;

        void OnEnable()
        {
            // Needs a tagged object with an Announcer component, or the lookup fails.
            announcer = GameObject.FindWithTag("Announcer").GetComponent<Announcer>();
        }

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            announcer.SetVisible(false);
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            animator.SetInteger(Animations.Announcer.Param_AnimationIndex, GetRandomAnimationIndex());
            announcer.SetVisible(true);
        }

        private int GetRandomAnimationIndex()
        {
            // The int overload of Range excludes the upper bound, so a count of 1 yields 0.
            return UnityEngine.Random.Range(0, ANIMATION_COUNT);
        }
    }
}
