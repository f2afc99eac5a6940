// Stand-in for Unity's Standard Assets image effects (UnityStandardAssets.ImageEffects): the base behaviour of a
// camera post effect; it only has to be enabled and disabled, nothing is drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class PostEffectsBase : MonoBehaviour
    {
    }
}
