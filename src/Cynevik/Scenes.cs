/*
 * Scene switching: each load creates a persistent object carrying a SceneInitializer holding the
 * given arguments, then starts loading the named level; the three shortcuts pass SceneArgs.None.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Cynevik
{
	public class Scenes : MonoBehaviour
	{
		// Loads scene passing arguments to the initializer
		public void LoadScene(string name, SceneArgs args)
		{
			GameObject initiator = new GameObject("Scene Initializer", typeof(SceneInitializer));
			initiator.GetComponent<SceneInitializer>().args = args;
			// Kept across the level change so the initializer and its arguments reach the new
			// scene.
			GameObject.DontDestroyOnLoad(initiator);
			Application.LoadLevel(name);
		}

		public void LoadMainMenu() { LoadScene("MainMenu", SceneArgs.None); }
		public void LoadGameplay() { LoadScene("Gameplay", SceneArgs.None); }
		public void LoadCredits() { LoadScene("Credits", SceneArgs.None); }
	}
}
