/*
 * Scatters child cluster bodies: Init gives each one the parent body's velocity, if there is a
 * parent, and then a radial push. Setting test in the inspector runs Init once, using the parent's
 * Rigidbody2D.
 */
using UnityEngine;

public class ClusterExplosion : MonoBehaviour
{
    public ClusterSingle[] clusters;

    public bool test;

    public void Init(Rigidbody2D parentRigidbody) {
        foreach (ClusterSingle c in clusters) {
            Rigidbody2D rb = c.GetComponent<Rigidbody2D>();
            if(parentRigidbody != null) rb.velocity = parentRigidbody.velocity;

            // Without a parent body the push comes from this object's own position.
            rb.AddExplosionForce(20, parentRigidbody != null ? parentRigidbody.transform.position : transform.position, 2);
        }
    }

    void Update()
    {
        if (test) {
            // Cleared first so the burst fires only once per toggle.
            test = false;
            Init(transform.parent.GetComponent<Rigidbody2D>());
        }
    }
}
