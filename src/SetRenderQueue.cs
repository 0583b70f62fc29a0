/*
 * Gives this object's renderer its own copy of its shared material with renderQueue set. It falls
 * back to the renderer found through a ParticleSystem, and destroys that copy when the object is
 * destroyed.
 */
using UnityEngine;

public class SetRenderQueue : MonoBehaviour
{

    public int renderQueue = 3000;

    private Material mMat;

    // Use this for initialization
    void Start()
    {
        Renderer r = gameObject.GetComponent<Renderer>();
        if (r == null)
        {
            ParticleSystem ps = gameObject.GetComponent<ParticleSystem>();
            if (ps != null)
            {
                r = ps.GetComponent<Renderer>();
            }
        }

        if (r != null)
        {
            // Copying keeps the queue change off every other object that shares the original
            // material.
            mMat = new Material(r.sharedMaterial);
            mMat.renderQueue = renderQueue;
            r.material = mMat;
        }
    }

    void OnDestroy()
    {
        if (mMat != null)
        {
            Destroy(mMat);
        }
    }
}
