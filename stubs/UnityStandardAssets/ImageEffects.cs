// Stand-in for UnityStandardAssets.ImageEffects (camera image effects): plain components keeping the fields the game sets.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class MotionBlur : MonoBehaviour
    {
        public float blurAmount;
    }

    public class Grayscale : MonoBehaviour
    {
    }

    public class VignetteAndChromaticAberration : MonoBehaviour
    {
        public float intensity;
    }

    public class NoiseAndScratches : MonoBehaviour
    {
    }
}
