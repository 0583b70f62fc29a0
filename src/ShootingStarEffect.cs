/*
 * Init places the star, tweens it radius units left and down over one second, and destroys it
 * after five seconds.
 */
using UnityEngine;

public class ShootingStarEffect : MonoBehaviour 
{ 
    public float radius = 20f;

	// Use this for initialization
    internal void Init(Vector3 randPos)
    {
        transform.position = randPos;

        iTween.MoveTo(gameObject, transform.position + new Vector3(-radius, -radius, 0), 1f);
        Destroy(gameObject, 5);
    }
}
