// Stand-in for the Standard Assets FollowTarget script (UnityStandardAssets.Utility.FollowTarget).
using UnityEngine;

namespace UnityStandardAssets.Utility
{
    public class FollowTarget : MonoBehaviour
    {
        public Transform target;
        public Vector3 offset = new Vector3(0f, 7.5f, 0f);

        void LateUpdate()
        {
            if (target) transform.position = target.position + offset;
        }
    }
}
