/*
 * Drives a grappling hook through the Init, ShootingOut, Hooked and MovingBack states. Shoot
 * detaches the hook and its target marker, parents the chain base to the owner and destroys older
 * hooks from the same owner. On the owning client, it then places the target ahead of the ship and
 * launches. FixedUpdate steers toward the target, turns back at max_distance and destroys the hook
 * once it returns within 1.5 units. A ship hit pins the hooked body in Update and pulls the owner
 * toward it when too far away, while a shield or asteroid hit sends the hook back. The whole hook
 * also ends after life_time.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class ProjectileHook : Projectile {

    // projectile controls all (shoot / hook / move back)
    public HookState hookState = HookState.Init;
    public enum HookState { Init, ShootingOut, Hooked, MovingBack }

    public Transform chainBase;
	public Transform theHook;

    public Transform hookHit;
    Rigidbody2D hookHitRigidbody;

    Vector3 hitPoint;
    Vector3 hitDif;

    //moving target
	public Transform target;

    PhotonTransformView _photonTransformView;
    Vector3 initPos;

    public override void Awake() {
        _photonTransformView = GetComponent<PhotonTransformView>();
        projectileData.id = 13;
        base.Awake();

        // A hard time limit that applies in every state.
        Invoke("DestroyMe", projectileData.life_time);
    }

    public override void FixedUpdate() {
        base.FixedUpdate();

        if(!_owner) {
            _owner = MonoSingleton<GamePlayerController>.instance.enemyShipController;
        }

        if(photonView.isMine) {
            // must sync seperately
            _photonTransformView.SetSynchronizedValues(_rigidbody.velocity, _rigidbody.angularVelocity);
        }

        // Keeps the chain base on the owner's position every physics step.
        chainBase.position = _owner.transform.position;

        // If either ship is gone, the owner is cleared first and the hook is then destroyed.
        if(MonoSingleton<GamePlayerController>.instance.playerShipController.ship == null
            || MonoSingleton<GamePlayerController>.instance.enemyShipController.ship == null ) {
            _owner = null;
            DestroyMe();
            return;
        }


        //get direction to the target and shoot
        if(target) {
            Vector2 direction = (target.position - transform.position).normalized;

            Vector2 desiredVelocity = direction * projectileData.speed;
            Vector2 steeringForce = desiredVelocity - _rigidbody.velocity;

            _rigidbody.AddForce(steeringForce);

            // The hook faces its motion only while flying out, so it keeps its heading while
            // moving back.
            if(hookState == HookState.ShootingOut)
                transform.up = _rigidbody.velocity;
            
            // must sync seperately
            if(_photonTransformView)
                _photonTransformView.SetSynchronizedValues(_rigidbody.velocity, _rigidbody.angularVelocity);

        }

        // has left max distance (from ship)
        if(hookState == HookState.ShootingOut) {
            // initPos is the ship's position at launch, so this measures how far the hook has
            // flown from where it was fired.
            float dis = Vector2.Distance(initPos, theHook.position);

            if(dis >= projectileData.max_distance) {
                MoveBack();
            }
        }
       
        if(hookState == HookState.MovingBack) {
            // Moving the target onto the owner every step makes the returning hook follow the ship
            // as it moves.
            target.position = _owner.transform.position;

            float dist = Vector2.Distance(target.position, theHook.position);

            if(dist < 1.5f) {
                DestroyMe();
            }
        }

    }

    void Update() {
        // hooked? update hook and hookhit positions
        if(hookHit && hookState == HookState.Hooked) {
            // The hooked body is held still at the hit point each frame, and the hook is kept at
            // its original offset from it.
            hookHitRigidbody.velocity = Vector3.zero;

            hookHit.position = hitPoint;
            theHook.position = hookHit.position - hitDif;

            float dist = Vector2.Distance(_owner.transform.position, hookHit.position);

            //hooked is too far away? force move on ship
            if(dist >= projectileData.max_distance) {
                hookHit.position = theHook.position + hitDif;

                // Pulls the owner by zeroing its velocity and applying an impulse of 30 times its
                // offset to the hit point. For example, being 6 units away gives an impulse of
                // 180.
                Rigidbody2D rigidbodyShip = _owner.GetComponent<Rigidbody2D>();
                rigidbodyShip.velocity = Vector2.zero;

                Vector3 dif = hitPoint - _owner.ship.position;
                rigidbodyShip.AddForce(dif * 30, ForceMode2D.Impulse);
            }
        }
    }

    public override void Shoot(GameShipController owner) {
        _owner = owner;

        transform.parent = null;
        transform.rotation = _owner.transform.rotation;

        // Unparenting the target marker lets it stay where it is placed instead of moving with the
        // hook.
        target.parent = null;

        chainBase.parent = _owner.transform;

        Physics2D.IgnoreCollision(_collider, _owner.polyCollider);

        // destroy any other projectiles of this type by owner
        Projectile[] projectiles = MonoSingleton<ProjectileController>.instance.activeProjectiles.ToArray();

        // Allows one hook per owner: older hooks with the same id and owner are destroyed. This
        // runs on every client, before the ownership check.
        foreach (Projectile p in projectiles) {
            if (p.projectileData.id == projectileData.id
                && p._owner == owner
                && p != this) {
                p.DestroyMe();
            }
        }

        if(!photonView.isMine)
            return;

        // The target sits max_distance straight ahead of the ship.
        target.position = _owner.transform.position + (_owner.transform.up * projectileData.max_distance);

        photonView.RPC("ShootHookRPC", PhotonTargets.All);

        initPos = _owner.ship.position;

        _rigidbody.AddForce(transform.up * projectileData.speed, ForceMode2D.Impulse);
    }

    [PunRPC]
    public void ShootHookRPC() {
        MasterAudio.PlaySound3DFollowTransformAndForget(projectileData.launchSound, transform);
        hookState = HookState.ShootingOut;

        if(!_owner) {
            _owner = MonoSingleton<GamePlayerController>.instance.enemyShipController;
		}

        chainBase.position = _owner.transform.position;
        // Every client measures the flight out from here.
        initPos = _owner.ship.position;
    }

    protected override void ProjectileHit(GameObject hitGO) {
        if(hookState == HookState.Hooked)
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

        // The flag sent as isShield is true for asteroids and for objects tagged Shield, so both
        // of them send the hook back.
        bool isAsteroid = false;

        if(hitGO.layer == LayerMask.NameToLayer("Asteroids")) {
            isAsteroid = true;
        } else {
            isAsteroid = hitGO.CompareTag("Shield");

            if(!isAsteroid) {
                //hooking a ship
                hookHit = hitGO.transform;
                hookHitRigidbody = hookHit.GetComponent<Rigidbody2D>();

                // hitDif is the offset from hook to hooked body at impact, kept so Update can hold
                // them apart by the same amount.
                hitPoint = hitGO.transform.position;
                hitDif = hookHit.position - theHook.position;
                hookState = HookState.Hooked;
            }
        }

        photonView.RPC("ProjectileHitRPC", PhotonTargets.All, isAsteroid, closestPointToHit.x, closestPointToHit.y);

        StopAllCoroutines();
    }

    [PunRPC]
    protected override void ProjectileHitRPC(bool isShield, float hitPosX, float hitPosY) {
        // On clients that do not own the hook, a non-shield hit is taken to have caught the local
        // player ship. When the owner is an AI, this also happens on the owning client.
        if((!photonView.isMine && !isShield) || _owner.isAI) {
            hookState = HookState.Hooked;

            // !was not my projecitle --- OUR shot hit SOMETHING, get that transform
            hookHit = MonoSingleton<GamePlayerController>.instance.playerShipController.transform;
            hitPoint = hookHit.transform.position;
            hookHitRigidbody = hookHit.GetComponent<Rigidbody2D>();

            hitDif = hookHit.position - theHook.position;
        }

        string destroySound = projectileData.hitSound;

        if(!isShield) {
            
        } else {
            // The Deflect result is not used, so a shield or asteroid hit always sends the hook
            // back.
            if(!Deflect()) {
                //will not destroy, will move back
            }

            MoveBack();
        }

        GameObject explosion = Instantiate(Resources.Load(projectileData.explosionName), new Vector2(hitPosX, hitPosY), transform.rotation) as GameObject;
        Destroy(explosion, 5.0f);

        MasterAudio.PlaySound3DAtTransformAndForget(destroySound, theHook);
    }

    void MoveBack() {
        // Only the sound goes to all clients. The velocity reversal and state change apply on the
        // client that calls this.
        photonView.RPC("MoveBackRPC", PhotonTargets.All);
        
        _rigidbody.velocity = Vector2.zero;
        // The reversing impulse is as large as the launch impulse and points opposite the hook's
        // facing.
        _rigidbody.AddForce(transform.up * -projectileData.speed, ForceMode2D.Impulse);
        hookState = HookState.MovingBack;
        initPos = theHook.position;
    } 

    [PunRPC]
    void MoveBackRPC() {
        MasterAudio.PlaySound3DAtTransformAndForget("Shuttle_09", theHook);
    }

    void OnDestroy() {
        // The chain base and target were moved out from under the hook in Shoot, so they are not
        // removed with it and are destroyed here instead.
        if(chainBase)
            Destroy(chainBase.gameObject);

        if(target)
            Destroy(target.gameObject);
    }

}
