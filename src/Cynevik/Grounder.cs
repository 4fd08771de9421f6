using UnityEngine;

namespace Cynevik {
    [RequireComponent(typeof(Animator))]
    public class Grounder : MonoBehaviour {
        public Transform feet;
        private Animator animator;
        private TerrainBase terrain;
        private Transform tf;

        // Use this for initialization
        void Start () {
            tf = transform;
            animator = GetComponent<Animator>();
            terrain = GameObject.FindWithTag("Terrain").GetComponent<TerrainBase>();
        }
        
        /// <summary>
        /// Defining OnAnimatorMove stops Unity applying root motion itself, so the animator's
        /// deltas must be added here by hand.
        /// </summary>
        void OnAnimatorMove () {
            Vector3 newRootPosition = tf.localPosition;
            Quaternion newRootRotation = tf.localRotation;
            
            // use root motion as is
            newRootPosition += animator.deltaPosition;
            newRootRotation *= animator.deltaRotation;

            // Set the new position and rotation to the root object.
            tf.localPosition = newRootPosition;
            tf.localRotation = newRootRotation;

            // Get the new foot position
            Vector3 newFootPosition = tf.position;
            // Height is sampled under the feet rather than the root; only y changes, so x and z
            // from root motion are kept.
            newFootPosition.y = terrain.GetHeight(feet.position);
            tf.position = newFootPosition;
        }
    }
}
