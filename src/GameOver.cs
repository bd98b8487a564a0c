/*
 * Frees the cursor and shows the wave, score, best chain and best combo saved in PlayerPrefs. Jump
 * returns to scene index 0, but only after the first second.
 */
using UnityEngine;

public class GameOver : MonoBehaviour {

    // Use this for initialization
    void Start () {
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
        GetComponent<UnityEngine.UI.Text>().text = "Wave "+PlayerPrefs.GetInt("LastWave") + "\nScore " + PlayerPrefs.GetInt("LastScore") + "\nBest Chain " + PlayerPrefs.GetInt("LastChain") + "\nBest Combo " + PlayerPrefs.GetInt("LastCombo") + "\n";
    }
	
	// Update is called once per frame
	void Update () {
        if (Input.GetButton("Jump") && Time.timeSinceLevelLoad>1)
            UnityEngine.SceneManagement.SceneManager.LoadScene(0);
	}
}
