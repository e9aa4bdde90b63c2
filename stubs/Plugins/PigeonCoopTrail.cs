// Stand-in for the Pigeon Coop Toolkit trail renderer (PigeonCoopToolkit.Effects.Trails.Trail):
// a trail component whose settings (its size over life) are kept, not drawn.
using UnityEngine;

namespace PigeonCoopToolkit.Effects.Trails
{
    public class PCTrailRendererData
    {
        public AnimationCurve SizeOverLife = new AnimationCurve();
    }

    public class Trail : MonoBehaviour
    {
        public PCTrailRendererData TrailData = new PCTrailRendererData();
    }
}
