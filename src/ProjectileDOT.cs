/*
 * Runs a shot that flies as a normal projectile and, after striking a ship, becomes a
 * damage-over-time effect attached to a ship. ChangeState switches which child object is active.
 * The owning client's hit check sends ProjectileHitRPC, and each client then picks the target,
 * parents the dot object to it and enters Dot state. Only the owner runs the tick coroutine, which
 * deals damage every 0.25 seconds until the target or the enemy ship is gone or the life time
 * ends.
 */
using System.Collections;
using UnityEngine;

public class ProjectileDOT : Projectile {

    public GameObject projectileParent;
    public GameObject dotParent;

    public State state = State.Init;
    public enum State { Init, Projectile, Dot }

    // parent projectile controls dot
    private Transform dotTarget;
    private Vector3 hitDif;

    public override void Awake() {
        projectileData.id = 15;
        // Entering Projectile state shows the projectile child and hides the dot child from the
        // start.
        ChangeState(State.Projectile);

        base.Awake();
    }

    public virtual void ChangeState(State newState) {
        state = newState;

        switch(state) {
            case State.Init:
                break;
            case State.Projectile:
                projectileParent.SetActive(true);
                dotParent.SetActive(false);
                break;
            case State.Dot:
                // Disabling the collider stops further hits while the effect is attached to its
                // target.
                _collider.enabled = false;
                projectileParent.SetActive(false);
                dotParent.SetActive(true);

                if(photonView.isMine)
                    StartCoroutine(DOT());

                break;
            
        }
    }

    IEnumerator DOT() {
        float startTime = Time.time;
        float tick = 0.25f;

        // Ends the whole effect after life_time, whatever the ticks are doing. For example, a
        // life_time of 3 allows about 12 ticks of 0.25 seconds.
        Invoke("DestroyMe", projectileData.life_time);
        
        while(true) {
            yield return new WaitForSeconds(tick);

            if(!dotTarget) {
                DestroyMe();
                yield break;
            }

            // The effect also stops once the enemy ship is cleared, even if dotTarget still
            // exists.
            if(MonoSingleton<GamePlayerController>.instance.enemyShipController.ship == null) {
                DestroyMe();
                yield break;
            }

            dotTarget.SendMessage("GetHit", projectileData.damage, SendMessageOptions.DontRequireReceiver);
            DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget(projectileData.hitSound);

        }
    }

    protected override void ProjectileHit(GameObject hitGO) {
        // Once the shot is in Dot state, it ignores further hits.
        if(state != State.Projectile) 
            return;

        if (photonView && !photonView.isMine)
            return;

        if(PhotonNetwork.offlineMode && hitGO.tag == "Enemy") {
        }

        if (hitGO.layer != LayerMask.NameToLayer("Ships")
         && hitGO.layer != LayerMask.NameToLayer("Asteroids"))
            return;

        hitGO.SendMessage("GetHit", projectileData.damage, SendMessageOptions.DontRequireReceiver);

        Collider2D hitCo = hitGO.GetComponent<Collider2D>();
        Vector3 closestPointToHit = hitCo.bounds.ClosestPoint(transform.position);
        bool isAsteroid = (hitGO.layer == LayerMask.NameToLayer("Asteroids"));

        photonView.RPC("ProjectileHitRPC", PhotonTargets.All, hitGO.CompareTag("Shield"), closestPointToHit.x, closestPointToHit.y, isAsteroid);
    }

    [PunRPC]
    public void ProjectileHitRPC(bool isShield, float hitPosX, float hitPosY, bool isAsteroid) {
        if(state != State.Projectile) 
            return;

        string destroySound = projectileData.hitSound;

        // Asteroid hits take neither branch. The shot stays in Projectile state, and only the
        // explosion and sound play.
        if(!isShield && !isAsteroid) {
            // On the owning client of a player's shot, the target is the enemy ship. On other
            // clients and for AI shots, the target is the local player ship.
            dotTarget = (photonView.isMine && !_owner.isAI) ? MonoSingleton<GamePlayerController>.instance.enemyShipController.transform : MonoSingleton<GamePlayerController>.instance.playerShipController.transform;

            dotParent.transform.parent = dotTarget;
            dotParent.transform.localPosition = Vector3.zero;
            // The dot object is destroyed after life_time even though it now sits under another
            // ship. OnDestroy also removes it if the shot is destroyed first.
            Destroy(dotParent, projectileData.life_time);

            ChangeState(State.Dot);

        } else if(isShield) {
            if(!Deflect())
                DestroyMe();

            Invoke("DestroyMe", 0.2f);
            destroySound = "Lasers_29";
        }

        GameObject explosion = Instantiate(Resources.Load(projectileData.explosionName), new Vector2(hitPosX, hitPosY), transform.rotation) as GameObject;
        Destroy(explosion, 5.0f);

        DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget(destroySound);
    }

    public override void OnMoveOverSecondsEnded () {
        // A shot that has already become a dot survives the end of its movement.
        if(state != State.Dot)
            DestroyMe();
    }

    void OnDestroy() {
        Destroy(dotParent);
    }
}
