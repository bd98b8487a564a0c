/*
 * Drives a shop button that is interactable only when ScoreSystem money covers the price, or not
 * at all once bought. AddObject and AddSize can repeat at rising prices, while SanicSpeed and
 * CorpsePermanent set bought.
 */
using UnityEngine;

public class Skill : MonoBehaviour {
    public UnityEngine.UI.Button _button;
    public int price;
    public bool bought;
    public ScoreSystem score;
    void Start () {
    }
	void Update () {
        _button.interactable = score.money >= price;
        if(bought)
        {
            _button.interactable = false;
            var b = _button.colors;
            b.disabledColor = Color.green;
            _button.colors = b;
            _button.GetComponentInChildren<UnityEngine.UI.Text>().text = "Bought !";
        }
        else
            _button.GetComponentInChildren<UnityEngine.UI.Text>().text = "Buy : " + price + "G";
    }
    // In the case the Skill is a spawn skill
    public void AddObject(GameObject g)
    {
        // Handlers do not check money themselves; the button's interactable state is the only
        // guard.
        score.money -= price;
        var ob = Instantiate(g, Vector3.zero, Quaternion.identity) as GameObject;
        ob.transform.localScale = new Vector3(PlayerPrefs.GetFloat("SizeScale"), PlayerPrefs.GetFloat("SizeScale"), PlayerPrefs.GetFloat("SizeScale"));
        // The price doubles each time: 10, 20, 40.
        price *= 2;
    }
    // In the case the Skill  is a size increase skill
    public void AddSize()
    {
        score.money -= price;
        // Raises the scale for future spawns and for existing Prop-tagged objects alike; the price
        // truncates: 25, 37, 55.
        PlayerPrefs.SetFloat("SizeScale", PlayerPrefs.GetFloat("SizeScale") + 0.2f);
        foreach(var o in GameObject.FindGameObjectsWithTag("Prop"))
        {
            o.transform.localScale += new Vector3(0.2f, 0.2f, 0.2f);
        }
        price = (int)(price * 1.5f);
    }
    public void SanicSpeed()
    {
        score.money -= price;
        GameObject.Find("Player").GetComponent<Controller>().speed *= 1.5f;
        bought = true;
    }
    public void CorpsePermanent()
    {
        score.money -= price;
        PlayerPrefs.SetInt("permanent", 1);
        bought = true;
    }
}
