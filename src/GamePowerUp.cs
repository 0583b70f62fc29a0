/*
 * A pickup: when a ship this client owns enters its trigger, it passes itself and the ship to
 * GamePowerUpController, and while moveToTarget is set it eases toward that target each frame.
 */
using UnityEngine;

public class GamePowerUp : MonoBehaviour
{
    public enum Type { HealPlayer, DamagePlayer, EnergyPlayer, BonusPlayer }

    public Type type;
    public double spawnTimeStamp;
    public Collider2D triggerCollider;
    public Transform moveToTarget;

    const float moveSpeed = 10f;

    void OnTriggerEnter2D(Collider2D other)
    {
        // Only a ship this client owns picks up; the controller tells every client by RPC.
        GameShipController ship = other.GetComponentInParent<GameShipController>();
        if (ship && ship.photonView.isMine)
        {
            GamePowerUpController.instance.OnPickUp(this, ship.transform);
        }
    }

    void Update()
    {
        if (moveToTarget)
        {
            // Covers moveSpeed times deltaTime of the remaining gap per frame, about a sixth at 60
            // fps, so it slows on approach.
            transform.position = Vector3.Lerp(transform.position, moveToTarget.position, moveSpeed * Time.deltaTime);
        }
    }

    public void DestroyMe()
    {
        Destroy(gameObject);
    }
}
