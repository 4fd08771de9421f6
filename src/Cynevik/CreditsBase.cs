/*
 * Offers one action, which loads the scene named MainMenu; Start and Update are empty.
 */
using UnityEngine;

namespace Cynevik {
    public class CreditsBase : MonoBehaviour {

        void Start()
        {

        }
		
        void Update()
        {
		
        }

        public void BackToMainMenu()
        {
            Application.LoadLevel("MainMenu");
        }
    }
}
