/*
 * Fires a stream of bullets from a ship while its shoot button is held or, for an AI ship, until
 * its wait runs out. Shoot records the owner and broadcasts InitMGRPC, which picks the button to
 * watch. The Shooting coroutine runs on every client, so each client spawns its own copies of the
 * bullets, and a shared id ties the copies together. Each bullet gets this object's photonView and
 * an id that indexes singleShots, so the hit and deflection RPCs, which run on this object, find
 * the same bullet on every client. Update on the owning client ends the burst through
 * StopShooting.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class ProjectileMachineGun : Projectile
{
    ShootButton button;
    bool isShooting;
    /// <summary>
    /// Holds each bullet at the index equal to its id; RPCs carry that id and look the bullet up
    /// here, so a missing or destroyed entry means the bullet is already gone on this client.
    /// </summary>
    ProjectileMachineGunSingle[] singleShots;
    /// <summary>
    /// Next id to hand out; it rises by one per bullet and is never reset.
    /// </summary>
    int shotIndex = 0;
    public float fireRate = 0.25f;
    /// <summary>
    /// Accumulates fixed-step time inside Shooting; a volley fires when it reaches fireRate.
    /// </summary>
    float timer;

    public bool usePivots; // left and right turrets, for heroic guardian

    public override void Awake()
    {
        base.Awake();
        singleShots = new ProjectileMachineGunSingle[400];
    }

	void Start()
	{
        // Started by name so that StopShootingRPC can stop it by the same name.
        StartCoroutine("Shooting");
    }

    /// <summary>
    /// Left empty so the base per-physics-step behaviour is skipped for the launcher; the bullets
    /// do their own moving.
    /// </summary>
    public override void FixedUpdate()
    {
	}

	/// <summary>
	/// The launcher itself never hits anything; each bullet detects its own hits and reports them
	/// through MachineGunSingleHitRPC.
	/// </summary>
	protected override void ProjectileHit(GameObject hitGO)
	{
	}

    /// <summary>
    /// Runs on every client when a bullet hits a ship or asteroid, and ignores ids outside the
    /// array. A normal hit spawns the explosion at the reported point and removes the local copy of
    /// the bullet. A shield hit tries a deflection instead and swaps in the shield sound.
    /// </summary>
    [PunRPC]
    public void MachineGunSingleHitRPC(bool isShield, float hitPosX, float hitPosY, int id)
    {
        if (id < 0 || id >= singleShots.Length)
            return;

        ProjectileMachineGunSingle shot = singleShots[id];
        string soundName = projectileData.hitSound;

        if (!isShield)
        {
            Vector2 pos;
            pos.x = hitPosX;
            pos.y = hitPosY;

            GameObject go = Instantiate(Resources.Load(projectileData.explosionName), pos, transform.rotation) as GameObject;
            Destroy(go, 5);

            // The bullet may already be gone here, for example on the client that reported the
            // hit, which destroys it right after sending.
            if (shot)
                Destroy(shot.gameObject);
        }
        else
        {
            // A shield hit first tries to bounce the bullet off an asteroid behind it; if none is
            // found it is removed at once, otherwise it lives 0.2 s while the deflection RPC moves
            // it. A bullet already destroyed locally is skipped, as above.
            if (shot)
            {
                if (!shot.Deflect())
                    shot.DestroyMe();

                shot.Invoke("DestroyMe", 0.2f);
            }

			soundName = "Lasers_29";
        }

        MasterAudio.PlaySound3DAtTransformAndForget(soundName, null);
    }

    /// <summary>
    /// Runs on every client after Deflect finds an asteroid. The bullet's forward direction is
    /// mirrored about the surface normal, and the bullet is sent 6 units that way over 0.5 s, with
    /// timeStamp passed on. Example: a bullet flying straight up that meets a normal of (0, -1)
    /// turns to fly straight down.
    /// </summary>
    [PunRPC]
    public void DeflectionMoveSingleRPC(float normalX, float normalY, double timeStamp, int id)
    {
        if (id < 0 || id >= singleShots.Length)
            return;

        ProjectileMachineGunSingle shot = singleShots[id];
        if (!shot)
            return;

        Vector2 normal = new Vector2(normalX, normalY);
        Vector2 reflected = Vector2.Reflect(shot.transform.up, normal);
        // Stops SingleMoveOverSecondsCR so it no longer drives the bullet's position against the
        // deflection movement.
        shot.StopAllCoroutines();
                
        float duration = 0.5f;

        Vector3 from = shot.transform.position;
        Vector3 to = shot.transform.position + new Vector3(reflected.x, reflected.y) * 6f;
        shot.StartCoroutine(MoveOverSeconds(from, to, duration, timeStamp));
    }

	/// <summary>
	/// Called on the firing client. The launcher is parented to the ship so it moves with it, and
	/// InitMGRPC lets every client set up the owner and the button.
	/// </summary>
	public override void Shoot(GameShipController owner)
	{
        this._owner = owner;

        transform.parent = _owner.transform;
        photonView.RPC("InitMGRPC", PhotonTargets.All);
	}

    [PunRPC]
    void InitMGRPC()
    {
        // On other clients the only ship that can own this launcher is the opponent's.
        if (!photonView.isMine)
        {
            _owner = GamePlayerController.instance.enemyShipController;
        }

        GUIController guiController = GUIController.instance;
        // The small or big shoot button is chosen by whether this projectile sits in the ship's
        // small slot; Update polls that button.
        if (_owner.shipData.projectile_small_index == projectileData.id)
        {
            button = guiController.shootButtonSmall;
        }
        else
        {
            button = guiController.shootButtonBig;
        }
    }

    public override void ShootRPC(Vector3 from, Vector3 to, float duration, double timeStamp)
	{
		base.ShootRPC (from, to, duration, timeStamp);
	}

	/// <summary>
	/// Because timer starts at fireRate, the first volley fires on the first pass. Example: with
	/// fireRate 0.25 and a 0.02 s fixed step, the gap between volleys is 13 steps, since 12 × 0.02
	/// = 0.24 falls short of 0.25.
	/// </summary>
	IEnumerator Shooting()
	{
		isShooting = true;
        timer = fireRate;

        while (true)
        {
            timer += Time.fixedDeltaTime;
            if (timer >= fireRate)
            {
                timer = 0f;

                if (!_owner)
                {
                    _owner = GamePlayerController.instance.enemyShipController;
                }

                // Once the owner's ship is gone, the launcher removes itself and the loop ends.
                if (!_owner.ship)
                {
                    DestroyMe();
                    yield break;
                }
                else
                {
                    if (usePivots)
                    {
                        // In two-turret mode both muzzles sit 0.35 ahead of the ship's centre and
                        // 0.6 to either side.
                        Vector3 shootPos = _owner.ship.position + _owner.ship.up * 0.35f;

                        ShootSingle(shootPos + _owner.ship.right * 0.6f);
                        ShootSingle(shootPos + _owner.ship.right * -0.6f);
                    }
                    else
                    {
                        Vector3 shootPos = _owner.ship.position + _owner.ship.up * 1f;
                        ShootSingle(shootPos);
                    }
                }
            }

            yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// Spawns one bullet at startingPos. Nothing is fired when the owner has no ship or has less
    /// energy than energy_cost. The energy check runs on every client, but only the owning client
    /// deducts the energy.
    /// </summary>
    private void ShootSingle(Vector3 startingPos)
    {
        if (!_owner)
        {
            _owner = GamePlayerController.instance.enemyShipController;
        }

        if (!_owner.ship)
        {
            return;
        }

        float energyCost = projectileData.energy_cost;
        if (_owner.shipData.energy < energyCost)
        {
            return;
        }

        Quaternion rot = _owner.ship.rotation;

        GameObject go = Instantiate(Resources.Load("machine gun bullet") as GameObject, startingPos, rot) as GameObject;
        ProjectileMachineGunSingle shot = go.GetComponent<ProjectileMachineGunSingle>();
        shot.projectileData = this.projectileData;
        shot.photonView = this.photonView;
        shot._owner = this._owner;

        shot.ownerProjectile = this;
        // The bullet's id is its slot in singleShots, the key that every bullet RPC carries.
        shot.id = shotIndex;
        singleShots[shotIndex] = shot;
        shotIndex++;

        // Keeps the bullet from colliding with the ship that fired it.
        Physics2D.IgnoreCollision(_owner.polyCollider, shot.GetComponentInChildren<Collider2D>());

		Vector3 frontPos = startingPos;
        Vector3 to = frontPos + _owner.transform.up * this.projectileData.max_distance;

        // Flight time is the travel distance divided by the bullet speed plus the ship's current
        // speed. Example: max_distance 10, speed 15 and a ship moving at 5 give 10 / 20 = 0.5 s.
        float duration = Vector3.Distance(frontPos, to) / (this.projectileData.speed + _owner.GetComponent<Rigidbody2D>().velocity.magnitude);
        
        if (_owner.shipData.energy < energyCost)
        {
            return;
        }

        if (!this.photonView)
        {
            print("no photon view here");
            return;
        }
        
        if (photonView.isMine)
        {
            _owner.AdjustEnergy(-energyCost);
        }

        // The launcher is moved to the muzzle, so the launch sound that follows this transform
        // plays from there.
        transform.position = frontPos;

        shot.Show(true);
        Rigidbody2D shotRigidbody = go.GetComponent<Rigidbody2D>();

        // The timestamp is this client's own network time, so the lag term in the bullet's
        // movement is near zero here.
        shot.SingleMoveOverSeconds(frontPos, to, duration, PhotonNetwork.time);
        MasterAudio.PlaySound3DFollowTransformAndForget(projectileData.launchSound, transform);
    }

    /// <summary>
    /// Runs only on the owning client, from Update. It halts spawning on all clients and frees the
    /// owner's activeShot slot. It also keeps this object alive for 6 s more, because the bullets
    /// send their RPCs through its photonView.
    /// </summary>
    void StopShooting()
    {
        isShooting = false;
        photonView.RPC("StopShootingRPC", PhotonTargets.All);
        Invoke("DestroyMe", 6f);
        _owner.activeShot = null;
    }

    [PunRPC]
    public void StopShootingRPC()
    {
        StopCoroutine("Shooting");
    }
	
	public override void Update()
	{
		base.Update ();

        // A pending DestroyMe means StopShooting has already run; returning here avoids calling it
        // again every frame.
        if (IsInvoking("DestroyMe"))
        {
            return;
        }

        // Only the owning client decides when the burst ends.
        if ((photonView && !photonView.isMine) || !isShooting)
        {
            return;
        }

		// An AI ship stops after aiWaitTime seconds, or once its current target angle exceeds the
		// target angle from its movement script.
		if(_owner.isAI)
		{
			aiTimer += Time.deltaTime;
			if(aiTimer > aiWaitTime || _owner.aiMovementScript.currentTargetAngle > _owner.aiMovementScript.targetTargetAngle)
			{
				StopShooting ();
			}
			
			return;
		}

		// A human player stops on releasing the button, or when energy can no longer pay for a
		// bullet.
		if(button.IsPressed() == false || _owner.shipData.energy < projectileData.energy_cost)
		{
			StopShooting();
		}
	}
}
