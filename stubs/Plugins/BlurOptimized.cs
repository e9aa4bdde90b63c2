// Stand-in for the standard assets' optimized blur image effect
// (UnityStandardAssets.ImageEffects.BlurOptimized): a camera effect component whose settings are
// kept, not drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : MonoBehaviour
    {
        public int downsample = 1;
        public float blurSize = 3.0f;
        public int blurIterations = 2;
    }
}
