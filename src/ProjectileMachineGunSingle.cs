/*
 * One machine-gun bullet, spawned and indexed by ProjectileMachineGun and sharing its photonView.
 * It flies in a straight line by SingleMoveOverSecondsCR and destroys itself when the flight ends.
 * On the owning client, a hit on a ship or asteroid deals damage and reports the hit, with the
 * bullet's id, through the launcher's RPC.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class ProjectileMachineGunSingle : Projectile
{
	public Transform effect;
    public int id;
    public ProjectileMachineGun ownerProjectile;

    public override void Awake()
    {
        // The effect is detached so it stays where the bullet spawned and is removed on its own
        // after 1 s.
        effect.parent = null;
        Destroy(effect.gameObject, 1f);
        base.Awake();
    }

    protected override void ProjectileHit(GameObject hitGO)
    {
        // Only the firing client applies damage and reports hits; the other clients' copies wait
        // for the RPC.
        if (photonView && !photonView.isMine)
        {
            return;
        }

        if (hitGO.layer != LayerMask.NameToLayer("Ships") && hitGO.layer != LayerMask.NameToLayer("Asteroids"))
        {
            return;
        }

        hitGO.SendMessage("GetHit", projectileData.damage, SendMessageOptions.DontRequireReceiver);

        Collider2D col = GetComponent<Collider2D>();
        // The reported hit point is the point of this bullet's bounds closest to the target's
        // centre.
        Vector3 pos = col.bounds.ClosestPoint(hitGO.transform.position);

        bool isShield = hitGO.CompareTag("Shield");

		photonView.RPC("MachineGunSingleHitRPC", PhotonTargets.All, isShield, pos.x, pos.y, this.id);

        Destroy(gameObject);
    }

    public void SingleMoveOverSeconds(Vector3 from, Vector3 to, float duration, double timeStamp)
    {
        StartCoroutine(SingleMoveOverSecondsCR(from, to, duration, timeStamp));
    }

    /// <summary>
    /// Moves the bullet from 'from' to 'to' by frame time, lengthening the flight by the network
    /// delay since timeStamp: a 0.5 s flight sent 0.1 s ago takes 0.6 s. If the rigidbody is gone
    /// it stops; otherwise the bullet lands on 'to' and is destroyed.
    /// </summary>
    IEnumerator SingleMoveOverSecondsCR(Vector3 from, Vector3 to, float duration, double timeStamp)
    {
        if (!_rigidbody)
        {
            _rigidbody = GetComponent<Rigidbody2D>();
        }

        float timeDif = Mathf.Abs((float)(PhotonNetwork.time - timeStamp));
        duration += timeDif;
        float elapsedTime = 0f;

        this.startingPos = from;

        while (elapsedTime < duration)
        {
            if (!_rigidbody)
            {
                yield break;
            }

            Vector3 pos = Vector3.Lerp(from, to, elapsedTime / duration);

            _rigidbody.MovePosition(pos);
            elapsedTime += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        if (!_rigidbody)
        {
            yield break;
        }

        _rigidbody.MovePosition(to);
        Destroy(gameObject);
    }

    /// <summary>
    /// Casts up to 5 units forward from one unit behind the bullet, against asteroids only. On a
    /// hit it broadcasts the surface normal so that every client bounces this bullet.
    /// </summary>
    public override bool Deflect()
    {
        LayerMask mask = LayerMask.GetMask("Asteroids");

        RaycastHit2D hit = Physics2D.Raycast(transform.position - transform.up, transform.up, 5f, mask);
		if (hit)
        {
            photonView.RPC("DeflectionMoveSingleRPC", PhotonTargets.All, hit.normal.x, hit.normal.y, PhotonNetwork.time, id);
            return true;
        }

        return false;
    }

    public override void DestroyMe()
    {
        Destroy(gameObject);
    }
}
