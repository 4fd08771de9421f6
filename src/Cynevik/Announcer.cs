using UnityEngine;
using UnityEngine.UI;

namespace Cynevik {
    /// <summary>
    /// Image is fetched with GetComponent in Awake, so this object also needs an Image;
    /// RequireComponent only guarantees the Animator.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class Announcer : MonoBehaviour {

        public Sprite sugarRush;
        public int animationCount;

        Animator animator;
        Image image;

        bool setTrigger;

        void Awake()
        {
            animator = GetComponent<Animator>();
            image = GetComponent<Image>();
            image.enabled = false;
        }
		
        void Update ()
        {
            // The trigger is deferred to Update, so Display can be called before Start or outside
            // the frame loop and still animate once.
            if(setTrigger) {
                animator.SetTrigger(Animations.Announcer.Trigger_Animate);
                setTrigger = false;
            }
        }
        
        public void Display(Sprite sprite)
        {
            image.sprite = sprite;
            setTrigger = true;
        }

        public void SetVisible(bool visible)
        {
            image.enabled = visible;
        }
    }
}
