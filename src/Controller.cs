/*
 * Runs the first-person player: it moves the body relative to the camera's facing, turns the
 * camera with the mouse, handles jumping and slow life regeneration, and lets the player grab,
 * carry and launch rigidbodies on the Props layer. Enemy writes life and hitstun when it touches
 * the player, and Wavespawn sets pause while its pause menu or shop is open. Once life reaches
 * zero, Update runs only the death branch: it fades out the hurt effect and fades in the vignette,
 * then loads scene index 2.
 */
using UnityEngine;

public class Controller : MonoBehaviour {

    Rigidbody _rigidbody;
    Camera _camera;
    GameObject _currentUsed;
    /// <summary>
    /// While above zero, movement input is ignored and regeneration stops; it counts down by frame
    /// time.
    /// </summary>
    public float hitstun;
    /// <summary>
    /// Full life is 20; regeneration stops at 20, and 0 or below starts the death branch.
    /// </summary>
    public float life = 20;
    public float speed = 10;
    float jump = 10;
    HeroFeedbackOnScreen _feedback;
    public bool pause;
    GameObject _sel;
    /// <summary>
    /// Holds the transparent instance made at the start of the current grab; comparing it with
    /// sharedMaterial keeps the switch to one per grab.
    /// </summary>
    Material _seeThrough;
    public UnityEngine.UI.Image cursor;
    public Material trans;
    public Material solid;

    void Start () {
        // Resets the values that Skill purchases write ("permanent", which Enemy reads, and
        // "SizeScale"), so they apply only to the current run.
        PlayerPrefs.SetInt("permanent",0);
        PlayerPrefs.SetFloat("SizeScale", 1);
        _rigidbody = GetComponent<Rigidbody>();
        _camera = GetComponentInChildren<Camera>();
        _feedback = GetComponentInChildren<HeroFeedbackOnScreen>();
	}

    /// <summary>
    /// Assigning .material gives the renderer its own copy of trans or solid.
    /// </summary>
    void MaterialSwitch(GameObject obj, bool transparent)
    {
        if (transparent)
            obj.GetComponent<MeshRenderer>().material = trans;
        else
            obj.GetComponent<MeshRenderer>().material = solid;
    }

	void Update () {
        // Reset to translucent white each frame before the pause check; the grab and aim code
        // below may recolour it later in the same frame.
        cursor.color = new Color(1, 1, 1, 0.8f);
        if (pause)
            return;
        if (Input.GetButton("Fire2"))
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
        //All the gameover thing and feedback and so forth
        if (life <= 0)
        {
            // Called every frame while dead; ScoreSystem ignores repeat calls after the first
            // through its end flag.
            GameObject.Find("Score").GetComponent<ScoreSystem>().HighScoreThis();
            _rigidbody.freezeRotation = false;
            if (_feedback.intensity > 0)
            {
                _feedback.intensity -= Time.deltaTime / 1.5f;
            }
            else
            {
                _feedback.intensity = 0;
            }
            //Fadeout
            if (_camera.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>().intensity < 1)
                _camera.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>().intensity += Time.deltaTime / 3;
            // The vignette rises by 1/3 per second, so from 0 it passes 1 after about three
            // seconds; the return below skips all movement and grabbing while dead.
            if (_camera.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>().intensity > 1)
            {
                _camera.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>().intensity = 1;
                UnityEngine.SceneManagement.SceneManager.LoadScene(2);
            }
            return;
        }
        // Linear and unclamped: life 20 gives 0, life 5 gives 1, life 2 gives 1.2.
        _feedback.intensity = (20-life)/15;
        // Regains one point every 3.5 seconds once hitstun has run out; the last frame can carry
        // life slightly past 20.
        if (life < 20 && hitstun <= 0)
        {
            life += Time.deltaTime/3.5f;
        }
        //Moves
        if (Mathf.Abs(Input.GetAxis("Vertical")) > 0.1f || Mathf.Abs(Input.GetAxis("Horizontal")) > 0.1f)
        {
            // Only the x and z parts of the camera's forward and right vectors are used, and
            // current vertical velocity is kept. Pitching the camera shortens that forward part:
            // at 60° down, forward's horizontal length is 0.5, so speed 10 gives 5. With no input,
            // velocity is left to physics.
            if (hitstun <= 0)
            {
                //Movement via rigidbody, Y velocity is to prevent loss of gravity smoothing on slopes
                _rigidbody.velocity = 
                    new Vector3(_camera.transform.forward.x * speed * Input.GetAxis("Vertical"), _rigidbody.velocity.y, _camera.transform.forward.z * speed * Input.GetAxis("Vertical")) 
                    + new Vector3(_camera.transform.right.x * speed * Input.GetAxis("Horizontal"), 0, _camera.transform.right.z * speed * Input.GetAxis("Horizontal"));
            }
        }
        // Pitch and yaw go to the camera, not the body, and pitch is not clamped.
        _camera.transform.eulerAngles += new Vector3(-Input.GetAxis("Mouse Y"), Input.GetAxis("Mouse X"), 0);
        if (Input.GetButtonDown("Jump"))
        {
            // Adds to the current velocity rather than replacing it.
            _rigidbody.velocity += Vector3.up * jump;
        }
        if (hitstun > 0)
        {
            hitstun -= Time.deltaTime;
        }
        //End of Moves

        //Grabbing
        if (Input.GetButton("Fire1"))
        {
            if (_currentUsed != null)
            {
                // Velocity is twice the offset to a point 1.5 units ahead along the camera, so a
                // prop 3 units from that point moves at 6 units/s and slows as it nears.
                _currentUsed.GetComponent<Rigidbody>().velocity = (transform.position + _camera.transform.forward * 1.5f - _currentUsed.transform.position) * 2;
                // The colour is read before the first switch, so the transparent copy keeps the
                // prop's colour with a new alpha.
                Color color = _currentUsed.GetComponent<MeshRenderer>().material.color;
                // The see-through copy is made once a grab, not anew each frame.
                if (_currentUsed.GetComponent<MeshRenderer>().sharedMaterial != _seeThrough)
                {
                    MaterialSwitch(_currentUsed, true);
                    _seeThrough = _currentUsed.GetComponent<MeshRenderer>().material;
                }
                // Alpha is distance / 4: 0.5 at 2 units, 1 at 4 units.
                color.a = (transform.position - _currentUsed.transform.position).magnitude / 4;
                _currentUsed.GetComponent<MeshRenderer>().material.SetColor("_Color", color);
                // A red cursor means that releasing now will launch the prop.
                if ((transform.position - _currentUsed.transform.position).magnitude < 3.5f)
                {
                    cursor.color = new Color(1, 0, 0, 1);
                }
            }
            else if (Physics.BoxCast(transform.position - _camera.transform.forward / 2, new Vector3(1, 1, 1), _camera.transform.forward, out RaycastHit hit, Quaternion.identity, Mathf.Infinity, LayerMask.GetMask("Props")))
            {
                // The box cast starts half a unit behind the player, has half-extents of 1,
                // reaches any distance along the camera and only hits Props; a hit without a
                // rigidbody is not grabbed.
                if (hit.rigidbody != null)
                    _currentUsed = hit.rigidbody.gameObject;
            }
        }
        else
        {
            if (_currentUsed != null)
            {
                // Within 3.5 units, release launches the prop. AddForce is applied at the next
                // physics step, so the velocity set below does not cancel it.
                if ((transform.position - _currentUsed.transform.position).magnitude < 3.5f)
                {
                    _camera.GetComponent<AudioSource>().Play();
                    _currentUsed.GetComponent<Rigidbody>().AddForce(_camera.transform.forward * 2000, ForceMode.Acceleration);
                }
                _currentUsed.GetComponent<Rigidbody>().velocity = (transform.position + _camera.transform.forward - _currentUsed.transform.position);
                Color color = _currentUsed.GetComponent<MeshRenderer>().material.color;
                color.a = 1;
                _currentUsed.GetComponent<MeshRenderer>().material.SetColor("_Color", color);
                MaterialSwitch(_currentUsed, false);
                // Ends the grab; the next grab gets a fresh transparent copy because the restored
                // solid material differs from _seeThrough.
                _currentUsed = null;
            }
            else
            {
                if (Physics.BoxCast(transform.position - _camera.transform.forward / 2, new Vector3(1, 1, 1), _camera.transform.forward, out RaycastHit hit, Quaternion.identity, Mathf.Infinity, LayerMask.GetMask("Props")))
                {
                    if (hit.rigidbody != null)
                    {
                        // When the aim moves to another prop, the highlight leaves the one before.
                        if (_sel != null && _sel != hit.rigidbody.gameObject)
                            _sel.GetComponent<MeshRenderer>().material.SetColor("_EmissionColor", Color.black);
                        _sel = hit.rigidbody.gameObject;
                        Color color = _sel.GetComponent<MeshRenderer>().material.color;
                        // Highlights the aimed prop by setting its emission to its own colour.
                        _sel.GetComponent<MeshRenderer>().material.SetColor("_EmissionColor", color);
                        cursor.color = new Color(0, 1, 0, 0.8f);
                    }
                }
                else if (_sel != null)
                {
                    // With no prop in aim, the last highlight is cleared, but _sel stays set.
                    _sel.GetComponent<MeshRenderer>().material.SetColor("_EmissionColor", Color.black);
                }
            }
        }
    }
    void OnCollisionEnter(Collision c)
    {
        // Projo hits cost 1 life and push the player 2 along the projectile's forward and 2 up as
        // a velocity change, then destroy the projectile.
        if (c.gameObject.layer == LayerMask.NameToLayer("Projo"))
        {
            life--;
            GetComponent<AudioSource>().Play();
            _rigidbody.AddForce(c.transform.forward * 2 + (Vector3.up*2), ForceMode.VelocityChange);
            Destroy(c.gameObject);
        }
    }
}
