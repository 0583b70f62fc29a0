// Stand-in for NGUI's UIFollowTarget (keeps a UI object over a world target).
using UnityEngine;

public class UIFollowTarget : MonoBehaviour
{
    public Transform target;
    public Camera gameCamera;
    public Camera uiCamera;

    void Update()
    {
        if (!target) return;
        Vector3 p = target.position;
        p.z = transform.position.z;
        transform.position = p;
    }
}
