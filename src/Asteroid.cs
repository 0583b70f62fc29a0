using UnityEngine;

public class Asteroid : MonoBehaviour
{
    public int crackLevel;
    public SpriteRenderer[] cracks;

    int id;

    public void InitAsteroid(int id)
    {
        this.id = id;
    }

    // Sent by projectiles; every client applies the hit through the controller's RPC.
    public void GetHit(float damage)
    {
        AsteroidController.instance.photonView.RPC("GetHitRPC", PhotonTargets.All, id, damage);
    }
}
