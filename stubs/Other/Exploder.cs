// Stand-in for the Exploder mesh fracture library (Exploder.ExploderObject): the object breaks apart and is gone.
using UnityEngine;

namespace Exploder
{
    public class ExploderObject : MonoBehaviour
    {
        public void Explode()
        {
            Debug.Log("Exploder: " + name + " exploded");
            gameObject.SetActive(false);
        }
    }
}
