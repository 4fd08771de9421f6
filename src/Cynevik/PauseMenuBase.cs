/*
 * Pause menu that resumes on Escape or Continue, reloads gameplay, or exits to the main menu.
 */
using UnityEngine;
namespace Cynevik {
    public class PauseMenuBase : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
	    if (Input.GetKeyDown(KeyCode.Escape)) {
		Continue();
	    }
	}

	public void Continue() {
	    Destroy();
	    GameManager.instance.Resume();
	}

	public void Restart() {
	    Services.scenes.LoadGameplay();
	}

	public void Exit() {
	    GameManager.instance.BackToMainMenu();
	}
	
	public void Destroy() { 
	    Destroy(gameObject);
	}

	/// <summary>
	/// Restores normal time scale whatever destroys the menu.
	/// </summary>
	public void OnDestroy() {
	    Time.timeScale = 1;
	}
    }
}
