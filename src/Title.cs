using UnityEngine;

public class Title : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}

    public void Quit()
    {
        Application.Quit();
    }
    public void Go()
    {
        // Build index 1 is the game scene; the game-over screen returns to index 0.
        UnityEngine.SceneManagement.SceneManager.LoadScene(1);
    }
}
