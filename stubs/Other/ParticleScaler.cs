// Stand-in for the ParticleScaler component (ParticleScaler): keeps the scale set for its particles, which are state only.
using UnityEngine;

public class ParticleScaler : MonoBehaviour
{
    public float particleScale = 1f;
}
