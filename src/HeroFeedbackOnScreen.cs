using UnityEngine;

/// <summary>
/// Runs in the editor too so the hurt overlay can be previewed.
/// </summary>
[ExecuteInEditMode]
public class HeroFeedbackOnScreen : MonoBehaviour {
    public float intensity;
    public float rIntensity;
    private Material material;

    // Creates a private material used to the effect
    void Awake ()
    {
        material = new Material(Shader.Find("Hidden/HeroHurt"));
    }

    // Releases the private material with the component
    void OnDestroy ()
    {
        DestroyImmediate(material);
    }

    // Postprocess the image
    void OnRenderImage (RenderTexture source, RenderTexture destination)
    {
        // At zero intensity the image is copied through unchanged.
        if(intensity == 0)
        {
            Graphics.Blit(source, destination);
            return;
        }
        material.SetFloat("_hurtIntensity", intensity);
        material.SetFloat("_rIntensity", rIntensity);
        Graphics.Blit (source, destination, material);
    }
}
