/*
 * Runs the waves. Escape toggles a pause that stops time, Tab opens the shop only during a wave
 * pause, and F ends that pause. A loadTime countdown precedes each wave; afterwards, spawnCount
 * groups spawn every rate seconds. When no Bad-tagged objects remain, it records the results,
 * closes the wave in ScoreSystem, starts an 8-second countdown and picks the next wave's group
 * count. The music switches between the ambient and action clips.
 */
using UnityEngine;

public class Wavespawn : MonoBehaviour {
    public GameObject[] ennemies;
    public UnityEngine.UI.Text waveText;
    public UnityEngine.UI.Text counter;
    public ScoreSystem score;
    int spawnCount = 2;
    float spawnTime;
    public float loadTime = 4;
    public float rate = 4;
    int waveCount = 1;
    bool wavePause;
    bool paused;
    public GameObject shop;
    public GameObject pauseMenu;
    public AudioClip ambient;
    public AudioClip action;
	// Use this for initialization
	void Start () {
        spawnTime = rate;
	}
	
	// Update is called once per frame
	void Update () {
        // Escape is ignored while the shop is open; timeScale 0 freezes every deltaTime-driven
        // timer.
        if (Input.GetKeyDown(KeyCode.Escape) && !shop.activeInHierarchy)
        {
            paused = !paused;
            pauseMenu.SetActive(paused);
            Time.timeScale = paused ? 0 : 1;
            Cursor.lockState = paused ? CursorLockMode.None : CursorLockMode.Locked;
            Cursor.visible = paused;
            GameObject.Find("Player").GetComponent<Controller>().pause = paused;
        }
        if (Input.GetKeyDown(KeyCode.Tab) && wavePause && !paused)
        {
            shop.SetActive(!shop.activeInHierarchy);
            Cursor.lockState = shop.activeInHierarchy ? CursorLockMode.None : CursorLockMode.Locked;
            Cursor.visible = shop.activeInHierarchy;
            GameObject.Find("Player").GetComponent<Controller>().pause = shop.activeInHierarchy;
        }
        if (Input.GetKeyDown(KeyCode.F) && wavePause && !shop.activeInHierarchy && !paused)
            wavePause = !wavePause;
        // Relocks and hides the cursor every frame during play, undoing Controller's Fire2 unlock.
        if (!paused && !shop.activeInHierarchy)
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }
        waveText.text = "WAVE " + waveCount;
        //Updates the countdown and things bout it
        if (loadTime > 0)
        {
            counter.color = Color.white;
            if (loadTime < 3 && !wavePause)
                {
                    // Shows whole seconds rounded up (2.4 shows 3). A beep starts when the
                    // fraction is at least 0.8: at 2.85, 28.5 % 10 = 8.5. isPlaying stops it from
                    // restarting.
                    counter.text = string.Empty + (int)Mathf.Ceil(loadTime);
                    if (((loadTime*10) % 10 >= 8) && !counter.GetComponent<AudioSource>().isPlaying)
                        counter.GetComponent<AudioSource>().Play();
                }
            else if (loadTime < 4 && !wavePause)
                    counter.text = "PREPARE FOR WAVE " + waveCount;
            else if (wavePause)
            {
                if(GetComponent<AudioSource>().clip != ambient)
                {
                    GetComponent<AudioSource>().clip = ambient;
                    GetComponent<AudioSource>().Play();
                }
                counter.text = "Press TAB to open the shop or F to launch the next wave";
            }
            // During a wave pause the countdown only falls while above 4, so from 8 it holds near
            // 4 until F clears wavePause.
            if(loadTime> 4 || !wavePause)
                loadTime -= Time.deltaTime;
            // The first group comes 0.5 seconds after GO.
            if (loadTime <= 0)
                spawnTime = 0.5f;
        }
        else
        {
            if (GetComponent<AudioSource>().clip != action)
            {
                GetComponent<AudioSource>().clip = action;
                GetComponent<AudioSource>().Play();
            }
            counter.text = "GO";
            var color = counter.color;
            color.a -= Time.deltaTime;
            counter.color = color;
        }
        //Spawns mobs if there is some or wave over when dead
        if (spawnCount > 0 && loadTime <= 0)
        {
            spawnTime -= Time.deltaTime;
        }
        else if (loadTime <= 0)
        {
            // After the last group, the wave ends only when no Bad-tagged objects remain.
            if (GameObject.FindGameObjectsWithTag("Bad").Length == 0)
            {
                counter.text = "WAVE "+ waveCount + " RESULT\n" + "Best Chain : " + score.bestChain + "\n" + "Best Combo : " + score.bestCombo;
                score.waveEnd();
                PlayerPrefs.SetInt("LastWave", waveCount);
                loadTime = 8;
                waveCount++;
                // Pauses before waves 4, 9, 14 and so on.
                if ((waveCount + 1) % 5 == 0)
                {
                    wavePause = true;
                }
                // With waveCount 4, the range 1.33–2 rounds up to 2; with 6, the range 2–3 gives 2
                // or 3.
                spawnCount = (int)Mathf.Ceil(Random.Range(waveCount/3f, waveCount/2f));
            }
        }
        if (spawnTime <= 0 && loadTime <= 0)
        {
            // The integer upper bound is exclusive: wave 5 gives groups of 3 or 4.
            int count = Random.Range(1 + (waveCount/2), 3 + (waveCount / 2));
            for (int i = 0; i < count; i++)
            {
                int rand = Random.Range(0, ennemies.Length);
                // Indices at or above waveCount fold to 0, so wave 1 spawns only ennemies[0].
                if (rand >= waveCount)
                    rand = 0;
                var en = ennemies[rand];
                // Each prefab needs an Enemy component; flying ones spawn 1.5 to 3 units higher.
                Instantiate(en, transform.position + transform.forward * Random.Range(3, 5.5f) + (Vector3.left * Random.Range(-4f, 4f))
                    + ((en.GetComponent<Enemy>().flying) ? (Vector3.up * Random.Range(1.5f, 3)) : Vector3.zero), Quaternion.identity);
            }
                
            // Integer division adds one second to the interval every ten waves.
            spawnTime = rate + (waveCount/10);
            spawnCount--;
        }
	}
}
