// Stand-in for the Standard Assets blur image effect (UnityStandardAssets.ImageEffects.BlurOptimized): state only.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : MonoBehaviour
    {
    }
}
