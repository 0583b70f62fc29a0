/*
 * Holds one fragment of a cluster bomb that neither moves nor shoots by itself. On hitting a ship
 * or asteroid, it deals damage, asks its parent bomb to play the hit on all clients, and removes
 * itself.
 */
using UnityEngine;

public class ProjectileClusterSingle : Projectile {

    public ProjectileClusterBomb parentProjectile;

    public override void FixedUpdate () {}

    public override void Shoot(GameShipController owner) {}

    protected override void ProjectileHit(GameObject hitGO) {	
        if (photonView && !photonView.isMine)
            return;

        if(!_owner) return;

        if(PhotonNetwork.offlineMode && hitGO.tag == "Enemy") {
        }

        if (hitGO.layer != LayerMask.NameToLayer("Ships")
         && hitGO.layer != LayerMask.NameToLayer("Asteroids"))
            return;
        
        hitGO.SendMessage("GetHit", projectileData.damage, SendMessageOptions.DontRequireReceiver);

        Collider2D hitCo = GetComponent<Collider2D>();
        Vector3 closestPointToHit = hitCo.bounds.ClosestPoint(hitGO.transform.position);

        // The object name is parsed as this fragment's index in the parent's clusters array, and
        // the hit is always reported as not a shield.
        PhotonView.Get(parentProjectile).RPC("ProjectileClusterHitRPC", PhotonTargets.All, false, closestPointToHit.x, closestPointToHit.y, int.Parse(gameObject.name));
        DestroyMe();
    }

    public override void DestroyMe() {
        Destroy(gameObject);
    }

    public override void Show(bool show) {
        GetComponent<Renderer>().enabled = show;
        GetComponent<Collider2D>().enabled = show;
    }
}
