using UnityEngine;
using UnityEngine.SceneManagement;

public class HomeController : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void PlayButton() {
        // Loads by name, so the scene must be called "Game" and be in the build.
        SceneManager.LoadScene("Game");
    }
}
