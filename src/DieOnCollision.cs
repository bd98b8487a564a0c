using UnityEngine;

/// <summary>
/// Destroys this object on its first collision with anything not on the "Player" layer.
/// </summary>
public class DieOnCollision : MonoBehaviour {

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}
    void OnCollisionEnter(Collision c)
    {
        if (c.gameObject.layer != LayerMask.NameToLayer("Player"))
            Destroy(this.gameObject);
    }
}
