// Stand-in for Unity's Standard Assets, written to run the game's scripts here: the vignette
// effect keeps its intensity and draws nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class VignetteAndChromaticAberration : MonoBehaviour
    {
        public float intensity;
    }
}
