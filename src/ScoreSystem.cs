using UnityEngine;

/// <summary>
/// Tracks score, money and the current combo; a combo lasts while hits keep arriving within 2
/// seconds of its start.
/// </summary>
public class ScoreSystem : MonoBehaviour {
    public int score;
    public float money;
    int _currentChain;
    int _counterChain;
    float _comboTime;
    UnityEngine.UI.Text _text;
    UnityEngine.UI.Text _cText;
    bool end;
    public int bestChain;
    public int bestCombo;
    public UnityEngine.UI.Text _mText;
    // Use this for initialization
    void Start () {
        _text = GetComponent<UnityEngine.UI.Text>();
        _cText = transform.GetChild(0).GetComponent<UnityEngine.UI.Text>();
    }
    public void HighScoreThis()
    {
        // Runs only once, so later calls cannot overwrite the saved results.
        if (end)
            return;
        //Sets values saved for the game over screen
        PlayerPrefs.SetInt("LastScore", score);
        PlayerPrefs.SetInt("LastChain", bestChain);
        PlayerPrefs.SetInt("LastCombo", bestCombo);
        _text.enabled = false;
        _cText.enabled = false;
        _mText.enabled = false;
        end = true;
    }
    //Adds to the score
    public void Score(int s)
    {
        //If the time is less than 0 we start a new combo
        score += s;
        // Money is a tenth of the score, e.g. 60 points give 6.
        money += (s/10f);
        // The 2-second window starts with the first hit and is not extended by later hits.
        if (_comboTime <= 0)
            _comboTime = 2;
        _counterChain++;
        _currentChain += s;
        // The bests follow the open combo, so a wave that ends inside its window counts it.
        if (_counterChain > bestChain)
            bestChain = _counterChain;
        if (_currentChain > bestCombo)
            bestCombo = _currentChain;
    }
    //At the end of the wave the combo for the wave attack is added for some money
    public void waveEnd()
    {
        // Best chain (hit count) of the wave is paid out as money, then both bests reset for the
        // next wave, and the open combo closes so that it is not counted again.
        money += bestChain;
        bestCombo = 0;
        bestChain = 0;
        _comboTime = 0;
        _counterChain = 0;
        _currentChain = 0;
    }
	void Update () {
        _mText.text = "Money : " + (int)money;
        _text.text = "SCORE : " + score;
        if (_comboTime > 0)
        {
            _comboTime -= Time.deltaTime;
            _cText.text = _counterChain + " HIT COMBO : " + _currentChain;
            _cText.color = Color.white;
            
        }
        else
        {
            // When the window closes, the counters reset; Score has already recorded the bests.
            _counterChain = 0;
            _currentChain = 0;
            if (_cText.color.a > 0)
            {
                var c = _cText.color;
                c.a -= Time.deltaTime;
                _cText.color = c;
            }
        }
	}
}
