using UnityEngine;

namespace Cynevik { 
    public class MainMenuBase : MonoBehaviour {
	
	public GameObject comingSoonPrefab;

	// Use this for initialization
	public void Start() {
	    Services.EnsureServicesExist(); // Make sure singletons are available for use
	}

	// Update is called once per frame
	public void Update() {
	    // Unity also reports the Android back button as Escape, so back quits from the menu.
	    if (Input.GetKeyDown(KeyCode.Escape)) {
		Quit();
	    }
	}

	public void StartGame() {
	   Application.LoadLevel("Gameplay");
	}

	public void ShowCredits() {
	    Application.LoadLevel("Credits");
	}

	public void ComingSoon() {
	    Instantiate(comingSoonPrefab);
	}

	public void Quit() {
	    Application.Quit();
	}
    }
}
