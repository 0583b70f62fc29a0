/*
 * Each physics step, sends GetHit with 1000 to every collider on the mask layers within radius;
 * colliders without GetHit are skipped without error.
 */
using UnityEngine;

public class SpawnShield : MonoBehaviour {

    public float radius;
    public LayerMask mask;
	
	void FixedUpdate () {
        Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, radius, mask);
        foreach (Collider2D c in colliders)
        {
            c.SendMessage("GetHit", 1000, SendMessageOptions.DontRequireReceiver);
        }
	}
    void OnDrawGizmos()
    {
    }
}
