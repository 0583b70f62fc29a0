/*
 * Sets a random world rotation on wake, each Euler angle drawn between min and max; defaults
 * randomize only yaw.
 */
using UnityEngine;

public class CFX_Demo_RandomDir : MonoBehaviour
{
    public Vector3 min = new Vector3(0, 0, 0);
    public Vector3 max = new Vector3(0, 360, 0);

    void Awake()
    {
        transform.eulerAngles = new Vector3(
            UnityEngine.Random.Range(min.x, max.x),
            UnityEngine.Random.Range(min.y, max.y),
            UnityEngine.Random.Range(min.z, max.z)
        );
    }
}
