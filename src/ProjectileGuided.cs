/*
 * Fires a missile that flies straight for a delay and then steers toward a target every physics
 * step. Shoot runs only on the owning client: it picks the target, copies the ship's velocity,
 * spends energy and starts the guiding coroutine. That coroutine tells all clients when guiding
 * starts so they can show the trail. It destroys the missile across the network once the timer
 * kept by Update reaches the life time.
 */
using System.Collections;
using UnityEngine;

public class ProjectileGuided : Projectile {

    public Transform target;

    public float delay = 1f;

    float timer;
    PhotonTransformView _photonTransformView;

    public Renderer trail;

    public override void Awake() {
        base.Awake();
        Show(true);
    }

    void Start() {
        DarkTonic.MasterAudio.MasterAudio.PlaySound3DFollowTransformAndForget(projectileData.launchSound);
    }

    public override void Shoot(GameShipController owner) {
	    if(!photonView.isMine) return;

        _photonTransformView = GetComponent<PhotonTransformView>();
        
        if(owner)
            _owner = owner;

        startingPos = new Vector3(transform.position.x, transform.position.y, transform.position.z);

        if(PhotonNetwork.offlineMode) {
            // Offline, an AI shot aims at the player and a player shot aims at the owner's offline
            // AI. Online, the target is the enemy ship, and it stays unset if there is none.
            target = _owner.isAI ? MonoSingleton<GamePlayerController>.instance.playerShipController.transform : _owner.offlineAI;
        } else {
            if(MonoSingleton<GamePlayerController>.instance.enemyShipController != null)
                target = MonoSingleton<GamePlayerController>.instance.enemyShipController.transform;
        }

        // initial force with owner velocity
        if(_owner) {
            // Starting from the ship's velocity means a missile fired on the move begins at the
            // ship's speed.
            _rigidbody.velocity = _owner.GetComponent<Rigidbody2D>().velocity;
            _owner.AdjustEnergy(-projectileData.energy_cost);
        }

        // The launch impulse is speed divided by 2.5. For example, speed 10 gives an impulse of 4.
        _rigidbody.AddForce(transform.up * projectileData.speed / 2.5f, ForceMode2D.Impulse);
        StartCoroutine(ShootGuidedCR());
    }

    IEnumerator ShootGuidedCR() {
        timer = 0f;

        yield return new WaitForSeconds(delay);

        photonView.RPC("GuidingStartedRPC", PhotonTargets.All);

        while(true) {
            if(target) {
                Vector2 direction = (target.position - transform.position).normalized;

                Vector2 desiredVelocity = direction * projectileData.speed;
                // The force is the gap between the desired and the current velocity, so a missile
                // already at the desired velocity gets no force. For example, speed 10 toward +x
                // while moving at (0,5) gives a force of (10,-5).
                Vector2 steeringForce = desiredVelocity - _rigidbody.velocity;

                _rigidbody.AddForce(steeringForce);

                // Turns the missile to face its actual motion.
                transform.up = _rigidbody.velocity;

                if(_photonTransformView)
                    _photonTransformView.SetSynchronizedValues(_rigidbody.velocity, _rigidbody.angularVelocity);
            }

            // timer is reset when this coroutine starts and advanced in Update, so the initial
            // delay counts toward the life time.
            if(timer >= projectileData.life_time) {
                PhotonNetwork.Destroy(gameObject);
            }

            yield return new WaitForFixedUpdate();
        }
    }

    [PunRPC]
    void GuidingStartedRPC() {
        DarkTonic.MasterAudio.MasterAudio.PlaySound3DFollowTransformAndForget("FLYBY_Missile_02_Slow_mono");
        trail.enabled = true;
        
        GameObject trailParticle = Resources.Load("Engine Trail Particle System") as GameObject;

        GameObject particle = Instantiate(trailParticle);
        particle.transform.parent = trail.transform;
        particle.transform.localPosition = Vector2.zero;
        particle.transform.localEulerAngles = new Vector3(90.0f, 0.0f, 0.0f);
        ParticleSystem system = particle.GetComponent<ParticleSystem>();
        system.emissionRate = 10.0f;
        system.Play();

        Show(true);
    }


    public override void Update () {
        base.Update();

        if(!photonView.isMine) return;

        if(_photonTransformView)
            _photonTransformView.SetSynchronizedValues(_rigidbody.velocity, _rigidbody.angularVelocity);

        timer += Time.deltaTime;
    }

    public override bool Deflect () {
        // A deflect is reported as a non-shield hit at the missile's own position and always
        // returns true.
        photonView.RPC("ProjectileHitRPC", PhotonTargets.All, false, transform.position.x, transform.position.y);
        return true;
    }
}
