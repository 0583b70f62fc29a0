using UnityEngine;

/// <summary>
/// Gives every cluster the parent's velocity and then an explosion push out from the parent.
/// </summary>
public class ClusterExplosion : MonoBehaviour
{
    public ClusterSingle[] clusters;

    public bool test;

    public void Init(Rigidbody2D parentRigidbody) {
        foreach (ClusterSingle c in clusters) {
            Rigidbody2D rb = c.GetComponent<Rigidbody2D>();
            if(parentRigidbody != null) rb.velocity = parentRigidbody.velocity;

            // Runs even when parentRigidbody is null, where only the velocity copy is guarded.
            rb.AddExplosionForce(20, parentRigidbody.transform.position, 2);
        }
    }

    void Update()
    {
        // Inspector toggle that fires Init once using the parent's body and then resets itself.
        if (test) {
            test = false;
            Init(transform.parent.GetComponent<Rigidbody2D>());
        }
    }
}
