/*
 * Each enemy runs as a small state machine on life and hitstun. While active, it turns toward the
 * player and sets its velocity toward them; shooters back away within 8 units and fire on a timer.
 * Fast props or stunned enemies that hit it set hitstun from the impact speed and take that much
 * life. A stunned enemy recovers only while nearly still, and a dead one greys out and fades once
 * it settles. Touching the player while active knocks the player back and hurts them.
 */
using UnityEngine;

public class Enemy : MonoBehaviour {
    GameObject _player;
    public float speed = 1.2f;
    public GameObject projectile;
    public float shootRate = 2;
    /// <summary>
    /// Seconds since the last shot.
    /// </summary>
    float _shRate;
    Rigidbody _rigidbody;
    public float hitstun;
    public float life = 40;
    public bool flying;
    public bool shooter;
    /// <summary>
    /// The first renderer's starting colour, which a stunned enemy drifts back to.
    /// </summary>
    Color startC;
    public Material trans;
    public Material solid;

    // Use this for initialization
    void Start () {
        _player = GameObject.Find("Player");
        _rigidbody = GetComponent<Rigidbody>();
        startC = GetComponentInChildren<MeshRenderer>().material.color;
        // Replaces any inspector value with the renderer's own material instance, which
        // MaterialSwitch(false) would restore.
        solid = GetComponentInChildren<MeshRenderer>().material;
    }

    void MaterialSwitch(GameObject obj, bool transparent)
    {
        if (transparent)
            obj.GetComponent<MeshRenderer>().material = trans;
        else
            obj.GetComponent<MeshRenderer>().material = solid;
    }

    // Update is called once per frame
    void Update () {
        if (hitstun <= 0 && life > 0)
        {
            hitstun = 0;
            // LookAt is only used to compute the new forward; the old rotation is restored and the
            // new one is passed to MoveRotation so the turn goes through the rigidbody.
            Vector3 oldrot = transform.rotation.eulerAngles;
            transform.LookAt(_player.transform);
            // A shooter within 8 units moves away on x and z, but a flying one still follows
            // forward.y toward the player's height.
            if (shooter && (_player.transform.position - transform.position).magnitude < 8)
            {
                _rigidbody.velocity = new Vector3(transform.forward.x * -speed, (flying ? (transform.forward.y * speed) : (_rigidbody.velocity.y)), transform.forward.z * -speed);
            }
            else
                _rigidbody.velocity = new Vector3(transform.forward.x * speed, (flying ? (transform.forward.y * speed) : (_rigidbody.velocity.y)), transform.forward.z * speed);
            Quaternion newrot = transform.rotation;
            transform.eulerAngles = oldrot;
            _rigidbody.MoveRotation(newrot);
            _rigidbody.freezeRotation = true;
            _rigidbody.useGravity = !flying;
            //Shooter stuff
            if (shooter)
            {
                _shRate += Time.deltaTime;
                // Each frame the first child moves a deltaTime fraction toward red, and its
                // emission copies that colour as the shot charges.
                transform.GetChild(0).GetComponent<MeshRenderer>().material.color = Color.Lerp(transform.GetChild(0).GetComponent<MeshRenderer>().material.color, Color.red, Time.deltaTime);
                transform.GetChild(0).GetComponent<MeshRenderer>().material.SetColor("_EmissionColor", transform.GetChild(0).GetComponent<MeshRenderer>().material.color);
                if (_shRate > shootRate)
                {
                    _shRate = 0;
                    // Fires when _shRate passes shootRate, which defaults to 2 seconds. The
                    // projectile prefab needs a ConstantForce component, and the child's colour
                    // resets to the root renderer's colour.
                    var g = Instantiate(projectile, transform.position + transform.forward * 1.5f, transform.rotation) as GameObject;
                    g.GetComponent<ConstantForce>().force = transform.forward * 20;
                    transform.GetChild(0).GetComponent<MeshRenderer>().material.color = GetComponent<MeshRenderer>().material.color;
                    transform.GetChild(0).GetComponent<MeshRenderer>().material.SetColor("_EmissionColor", transform.GetChild(0).GetComponent<MeshRenderer>().material.color);
                }
            }
        }
        else if(life <= 0)
        {
            foreach (MeshRenderer n in GetComponentsInChildren<MeshRenderer>())
            {
                // Repeated every frame while dead, keeping each renderer's alpha.
                n.material.color = new Color(0.2f, 0.2f, 0.2f, n.material.color.a);
            }
            if (flying)
            {
                _rigidbody.useGravity = true;
                _rigidbody.mass = Mathf.Infinity;
            }
            // Once slower than 0.5, every renderer loses 1 alpha per second; the object is
            // destroyed as soon as any renderer reaches 0.
            if (_rigidbody.velocity.magnitude < 0.5f)
            {
                foreach (MeshRenderer n in GetComponentsInChildren<MeshRenderer>())
                {
                    n.material.color -= new Color(0, 0, 0, Time.deltaTime);
                    if (n.material.color.a <= 0)
                        Destroy(this.gameObject);
                }
            }
        }
        else
        {
            // The stun timer runs only while the enemy is slower than 1, so a tumbling enemy stays
            // stunned.
            if (_rigidbody.velocity.magnitude < 1f)
            {
                foreach (MeshRenderer n in GetComponentsInChildren<MeshRenderer>())
                    n.material.color = Color.Lerp(n.material.color, startC, Time.deltaTime);
                hitstun -= Time.deltaTime;
            }
        }
    }
    void OnCollisionEnter(Collision c)
    {
        // Damage comes from Props, or from Bad-layer objects whose Enemy component is stunned; the
        // other object must have a rigidbody.
        if (c.gameObject.layer == LayerMask.NameToLayer("Props") || (c.gameObject.layer == LayerMask.NameToLayer("Bad") && c.gameObject.GetComponent<Enemy>().hitstun > 0))
        {
            if (c.rigidbody.velocity.magnitude > 0.4f)
            {
                _rigidbody.freezeRotation = false;
                //fait ses dégats
                hitstun = c.rigidbody.velocity.magnitude;
                if (life > 0)
                {
                    GameObject.Find("Score").GetComponent<ScoreSystem>().Score((int)(hitstun * 10));
                    life -= hitstun;
                    GetComponent<AudioSource>().Play();
                    foreach (MeshRenderer n in GetComponentsInChildren<MeshRenderer>())
                    {
                        n.material.color += new Color(0.2f*hitstun, -0.05f * hitstun, -0.05f * hitstun, 0);
                    }
                    hitstun /= 2;
                }
                if (life <= 0)
                {
                    foreach (MeshRenderer n in GetComponentsInChildren<MeshRenderer>())
                    {
                        // The switch to transparent materials lets the later alpha fade show.
                        MaterialSwitch(n.gameObject, true);
                    }
                }
                // With "permanent" set by CorpsePermanent, the corpse joins Props, so Controller
                // can grab it and it can damage other enemies.
                if (life <= 0 && PlayerPrefs.GetInt("permanent") == 1)
                {
                    gameObject.layer = LayerMask.NameToLayer("Props");
                }
                // Pushes outward from a point one unit below the centre, with radius 1 and force
                // 50 × impact speed.
                _rigidbody.AddExplosionForce(c.rigidbody.velocity.magnitude * 50, transform.position+Vector3.down, 1);
                _rigidbody.useGravity = true;
                if (hitstun < 2)
                    hitstun = 2;
            }
        }
        // Only an active enemy hurts the player. The 0.3 stun after a hit pauses its chase until
        // it is nearly still and the timer runs out.
        if (c.gameObject.layer == LayerMask.NameToLayer("Player") && hitstun <= 0)
        {
            c.rigidbody.AddForce(transform.forward * 5 + (Vector3.up * 5), ForceMode.VelocityChange);
            c.gameObject.GetComponent<Controller>().hitstun = 0.7f;
            c.gameObject.GetComponent<Controller>().life-=2;
            c.gameObject.GetComponent<AudioSource>().Play();
            hitstun = 0.3f;
        }
    }
}
