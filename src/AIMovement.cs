/*
 * Drives an enemy ship. FixedUpdate measures the angle to the player ship and passes an
 * acceleration modifier to the ship controller. Update, only while the match is in progress and
 * the ship exists, turns the ship toward the target transform plus an offset. Repeating Invoke
 * timers started in Start re-roll the preferred distance, the offsets and random pauses, and the
 * stop flag they toggle gates acceleration. A coroutine fires small or big shots at random
 * intervals, choosing by projectile indices and the current facing angle. It needs a
 * GameShipController and a Rigidbody2D on the same object, and a target assigned before Start
 * runs.
 */
using System;
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Rigidbody2D))]
public class AIMovement : MonoBehaviour {
    #region Fields
    /// <summary>
    /// Transform the ship steers toward in OldRules. Start reads its position straight away, so it
    /// must be set before Start runs.
    /// </summary>
    public Transform target;
    /// <summary>
    /// Snapshot of the target's position, refreshed only by SetNewTargetPos. Rule_1 pushes away
    /// from or toward this point, not the live target.
    /// </summary>
    private Vector3 targetPos;

    /// <summary>
    /// Sum of the three rule vectors. OldRules integrates it into velocty each frame and clamps the
    /// result to the ship's acceleration_speed.
    /// </summary>
    private Vector3 acceleration;
    private Vector3 velocty;

    /// <summary>
    /// Every object tagged Enemy when Start runs. Later spawns are not added, and destroyed ones
    /// are skipped by the null check in Rule_3.
    /// </summary>
    private GameObject[] boids;

    private Rigidbody2D _rigidbody;

    public GameObject projectilePrefab;
    private GameShipController _shipController;

    /// <summary>
    /// Added to the target position when choosing the facing direction. ChangeOffset re-rolls it
    /// every 3 s, but FixedUpdate overwrites it with three times the direction to the player
    /// whenever the player ship exists.
    /// </summary>
    public Vector3 targetOffset;
    public Vector3 followOffset;

    /// <summary>
    /// Overwritten in each OldRules call from shipData.acceleration_speed, so 5 only holds before
    /// the first call.
    /// </summary>
    private float speed = 5.0f;
    /// <summary>
    /// x and y bound the range ChangeMinDistance draws minDistance from every 7 s.
    /// </summary>
    public Vector2 minDistanceRange = new Vector2(2, 5);
    private float minDistance = 2;
    /// <summary>
    /// Multiplier passed to Accelerate. It is 1 by default, 0.33 when facing within 30 degrees of
    /// the player, and 0.025 when between 1 and minDistance units from the target.
    /// </summary>
    private float accelerationSpeedModifier = 1.0f;
    public float rotationAngle;

    /// <summary>
    /// Unsigned angle in degrees, 0 to 180, between the ship's up axis and the direction to the
    /// player. Shootings fires small shots while it is below targetTargetAngle.
    /// </summary>
    public float currentTargetAngle;
    /// <summary>
    /// Starts true so the ship holds still until StopStop clears it. MaybeStop can set it again
    /// later.
    /// </summary>
    private bool stop = true;

    public float targetTargetAngle = 5.0f;
    public Vector3 targetDir;
    #endregion

    #region Initialization
    private void Start() {
        this._shipController = this.GetComponent<GameShipController>();

        this.boids = GameObject.FindGameObjectsWithTag("Enemy");

        this._rigidbody = this.GetComponent<Rigidbody2D>();
        transform.rotation = Quaternion.identity;

        // Timers: minDistance every 7 s, offsets every 3 s, and a one-in-three pause roll every 4
        // s. Each first fires after its own period.
        this.InvokeRepeating("ChangeMinDistance", 7, 7);
        this.InvokeRepeating("ChangeOffset", 3, 3);
        this.InvokeRepeating("MaybeStop", 4, 4);

        this.StartCoroutine(this.Shootings());

        this.targetPos = this.target.position;

        stop = true;
        // Lifts the initial stop after a random whole number of seconds from
        // NGUITools.RandomRange(1, 2).
        this.Invoke("StopStop", NGUITools.RandomRange(1, 2));
    }

    /// <summary>
    /// Waits 3 s, then loops forever at 0.25–0.8 s intervals. It skips a tick while a shot is still
    /// active, and outside InProgress it idles an extra second.
    /// </summary>
    private IEnumerator Shootings() {
        yield return new WaitForSeconds(3f);
        while(true) {
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.25f, 0.8f));

            if(this._shipController.activeShot != null) { continue; }

            if(MonoSingleton<GameController>.instance.currentMatchState != MatchState.InProgress) {
                yield return new WaitForSeconds(1.0f);
                continue;
            }

            int projectileIndexBig = this._shipController.shipData.projectile_big_index;
            int projectileIndexSmall = this._shipController.shipData.projectile_small_index;

            // Small projectile index 8 takes its own branch. A roll of 0 from
            // NGUITools.RandomRange(0, 10) fires big regardless of range. Otherwise it fires small
            // only when the player is within that projectile's max_distance.
            if(projectileIndexSmall == 8) {
                int teleRand = NGUITools.RandomRange(0, 10);
                if(teleRand == 0) {
                    this._shipController.ShootBig();
                } else {
                    float dist = Vector3.Distance(this.transform.position, MonoSingleton<GamePlayerController>.instance.playerShipController.transform.position);

                    if(dist <= MonoSingleton<LocalShipDataBase>.instance.availableProjectiles[projectileIndexSmall].max_distance) {
                        this._shipController.ShootSmall();
                    }
                }

                continue;
            }

            // Facing the player within targetTargetAngle (5 degrees by default) fires small on
            // every tick. Otherwise a float draw in 0–10 below 9 skips, so a big shot is tried on
            // roughly one tick in ten.
            if(this.currentTargetAngle < this.targetTargetAngle) {
                this._shipController.ShootSmall();
            } else {
                float rand = UnityEngine.Random.Range(0f, 10f);
                if(rand < 9) { continue; }

                ProjectileData projectileData = MonoSingleton<LocalShipDataBase>.instance.availableProjectiles[projectileIndexBig];

                // Big indices 1 and 2 fire a burst of NGUITools.RandomRange(2, 5) shots spaced
                // 0.2–0.5 s apart. The yields inside the burst replace the outer interval between
                // those shots.
                if(projectileIndexBig == 1 || projectileIndexBig == 2) {
                    int randAmountToShoot = NGUITools.RandomRange(2, 5);
                    for(int i = 0; i < randAmountToShoot; i++) {
                        yield return new WaitForSeconds(UnityEngine.Random.Range(0.2f, 0.5f));
                        this._shipController.ShootBig();
                    }
                } else {
                    // Other big projectiles fire only after the ship has lost more than 30 hp,
                    // e.g. hp 69 of max_hp 100.
                    if(this._shipController.shipData.hp < this._shipController.shipData.max_hp - 30) {
                        this._shipController.ShootBig();
                    }
                }
            }
        }
    }

    private void ChangeMinDistance() {
        this.minDistance = UnityEngine.Random.Range(this.minDistanceRange.x, this.minDistanceRange.y);
    }

    private void MaybeStop() {
        int rand = NGUITools.RandomRange(0, 3);
        if(rand == 0) {
            stop = true;
            this.Invoke("StopStop", NGUITools.RandomRange(1, 3));
        }
    }

    private void StopStop() {
        this.stop = false;
    }

    private void ChangeOffset() {
        this.targetOffset = UnityEngine.Random.insideUnitCircle * 3.5f;
        this.followOffset = UnityEngine.Random.insideUnitCircle * 10f;
    }
    #endregion

    #region Logic
    /// <summary>
    /// First updates the angle and the speed modifier. Then it either parks the ship at its spawn
    /// point, when there is no ship or the match is not in progress, or accelerates unless stopped.
    /// </summary>
    private void FixedUpdate() {
        Transform playertarget = MonoSingleton<GamePlayerController>.instance.playerShipController.ship;
        if(playertarget) {
            targetDir = playertarget.position - this.transform.position;
            this.currentTargetAngle = Vector2.Angle((Vector2)this.transform.up, (Vector2)targetDir);

            this.accelerationSpeedModifier = currentTargetAngle < 30 ? 0.33f : 1;

            this.targetOffset = targetDir * 3f;

            float distToTarget = Vector2.Distance(
                (Vector2)this.transform.position,
                (Vector2)this.target.position
            );
            // The 1-unit floor keeps a ship almost on top of the target at the faster modifier
            // instead of crawling.
            if(distToTarget < this.minDistance && distToTarget > 1f) {
                this.accelerationSpeedModifier = 0.025f;
            }
        }

        if(this._shipController.ship == null || MonoSingleton<GameController>.instance.currentMatchState != MatchState.InProgress) {
            // Calling MovePosition on every physics step holds the body at spawnPoint until the
            // match resumes.
            this._rigidbody.MovePosition(this._shipController.spawnPoint);
            return;
        }

        if(!stop) {
            this._shipController.Accelerate(accelerationSpeedModifier);
        }
    }

    /// <summary>
    /// Refreshes targetPos and then reschedules itself 4–6 s later. Cancelling any pending call
    /// first stops outside calls from stacking a second timer. Start never schedules it, so the
    /// loop begins with the first outside call.
    /// </summary>
    public void SetNewTargetPos() {
        this.targetPos = this.target.position;
        if(this.IsInvoking("SetNewTargetPos")) {
            this.CancelInvoke("SetNewTargetPos");
        }
        this.Invoke("SetNewTargetPos", UnityEngine.Random.Range(4.0f, 6.0f));
    }

    private void Update() {
        if(this._shipController.ship != null && MonoSingleton<GameController>.instance.currentMatchState == MatchState.InProgress) {
            this.OldRules();
        }
    }
    #endregion

    #region Rules
    /// <summary>
    /// Integrates the rule vectors into velocty, capped at acceleration_speed, and then turns the
    /// ship toward the target plus targetOffset.
    /// </summary>
    private void OldRules() {
        Vector3 rule1 = this.Rule_1();
        Vector3 rule2 = this.Rule_2();
        Vector3 rule3 = this.Rule_3();

        this.acceleration = rule1 + rule2 + rule3;
        this.velocty += 2 * this.acceleration * Time.deltaTime;

        this.speed = this._shipController.shipData.acceleration_speed;
        if(this.velocty.magnitude > this.speed) {
            this.velocty = this.velocty.normalized * this.speed;
        }

        Vector3 distPos = this.target.transform.position + this.targetOffset - this.transform.position;
        distPos.Normalize();
        float angle = Mathf.Atan2(distPos.y, distPos.x) * Mathf.Rad2Deg;
        // Atan2 measures from +x, but the ship points along its up axis, so 90 degrees are
        // subtracted. For example, a target straight above gives angle 90 and rotation 0.
        Quaternion toRotation = Quaternion.Euler(0, 0, angle - 90.0f);
        float rotSpeed = this._shipController.shipData.rotation_speed * 4.0f;

        this.rotationAngle = angle;
        // Slerp by deltaTime times four times rotation_speed eases the turn instead of snapping.
        // rotationAngle keeps the raw Atan2 angle.
        this.transform.rotation = Quaternion.Slerp(this.transform.rotation, toRotation, Time.deltaTime * rotSpeed);
    }

    /// <summary>
    /// Within 6 units of targetPos it returns a push of length 12 away from that point; beyond
    /// that, a pull of length 2 toward it. At targetPos itself the normalized zero vector gives
    /// zero.
    /// </summary>
    private Vector3 Rule_1() {
        Vector3 dir = this.targetPos - this.transform.position;

        if(dir.magnitude < 6.0f) {
            return dir.normalized * -12.0f;
        } else {
            return dir.normalized * 2.0f;
        }
    }

    /// <summary>
    /// Returns a unit vector opposite the ship's up axis when the ray along transform.forward finds
    /// nothing within minDistance; otherwise it returns zero.
    /// </summary>
    private Vector3 Rule_2() {
        if(!Physics.Raycast(this.transform.position, this.transform.forward, this.minDistance)) {
            return -this.transform.up;
        }

        return Vector3.zero;
    }

    /// <summary>
    /// Separation: each other enemy closer than 1 unit adds the vector from it to this ship, and
    /// the sum is tripled. For example, one neighbour 0.5 units to the right gives (-1.5, 0, 0).
    /// </summary>
    private Vector3 Rule_3() {
        Vector3 multiplePercievedVelucity = Vector3.zero;

        foreach(GameObject go in boids) {
            if(go == null) { continue; }
            // Skipping an identical position also skips this ship itself if it is in the array.
            if(go.transform.position == this.transform.position) { continue; }

            if((go.transform.position - this.transform.position).magnitude < 1.0f) {
                multiplePercievedVelucity -= go.transform.position - this.transform.position;
            }
        }
        return multiplePercievedVelucity * 3f;
    }

    /// <summary>
    /// Spawns a networked projectile 2 units ahead along up and ignores its collision with this
    /// ship. If energy is below the spawned projectile's energy_cost, it destroys the projectile
    /// again. Otherwise it assigns new data built from availableProjectiles[0] and fires.
    /// </summary>
    private void Shoot(GameObject projectilePrefab) {
        if(this._shipController.ship == null) { return; }

        // The temporary object only carries the spawn pose, and both paths destroy it after 1 s.
        GameObject spawnMarker = new GameObject("tmp");
        spawnMarker.transform.position = this.transform.position;
        spawnMarker.transform.position += this.transform.up * 2;
        spawnMarker.transform.rotation = this.transform.rotation;
        GameObject shoot = PhotonNetwork.Instantiate(projectilePrefab.name, spawnMarker.transform.position, spawnMarker.transform.rotation, 0);
        Physics2D.IgnoreCollision(this.GetComponent<Collider2D>(), shoot.GetComponent<Collider2D>());
        Projectile projectile = shoot.GetComponent<Projectile>();

        if(this._shipController.shipData.energy < projectile.projectileData.energy_cost) {
            Destroy(spawnMarker, 1f);
            Destroy(shoot);
            return;
        }

        projectile.projectileData = new ProjectileData(MonoSingleton<LocalShipDataBase>.instance.availableProjectiles[0]);
        projectile.Shoot(this._shipController);
        Destroy(spawnMarker, 1f);
    }
    #endregion
}
