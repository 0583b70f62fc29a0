/*
 * A continuous beam held one unit ahead of its owner's ship. On every client, Update keeps the
 * beam in front of the ship and casts three parallel rays to size the visible beam. Only the
 * owning client charges energy each frame, applies damage at most every 0.25 s and broadcasts the
 * hit effect. It also ends the beam when energy runs out, the AI's wait ends or the button is
 * released.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class ProjectileRay : Projectile
{
    public Transform theRay;

    float timer;
    ShootButton button;

    public override void Awake()
    {
        base.Awake();
        // projectileData is replaced by the database entry with the same id.
        projectileData = LocalShipDataBase.instance.availableProjectiles[projectileData.id];
        theRay.localScale = new Vector3(1f, projectileData.max_distance, 1f);

        // On other clients the owner is the opponent's ship, and the beam is placed in front of it
        // at once.
        if (!photonView.isMine)
        {
            _owner = GamePlayerController.instance.enemyShipController;
            transform.position = _owner.transform.position + _owner.transform.up;
            transform.rotation = _owner.transform.rotation;
        }
    }

    public virtual void Start()
    {
        Show(true);
    }

    /// <summary>
    /// Only the owning client sets up the beam here; Update polls the button chosen below.
    /// </summary>
    public override void Shoot(GameShipController owner)
    {
        if (!photonView.isMine)
        {
            return;
        }

        if (owner)
        {
            _owner = owner;
        }

        MasterAudio.PlaySound3DFollowTransformAndForget(projectileData.launchSound, transform);
        transform.position = _owner.transform.position + _owner.transform.up;

        GUIController guiController = GUIController.instance;

        if (_owner.shipData.projectile_small_index == projectileData.id)
        {
            button = guiController.shootButtonSmall;
        }
        else
        {
            button = guiController.shootButtonBig;
        }
    }

    // Update is called once per frame
    public override void Update()
    {
        timer += Time.deltaTime;
        if (!_owner)
        {
            _owner = GamePlayerController.instance.enemyShipController;
        }

        if (!_owner.ship)
        {
            DestroyMe();
            return;
        }

        // Follows the ship every frame rather than being parented to it.
        transform.position = _owner.transform.position + _owner.transform.up;
        transform.rotation = _owner.transform.rotation;

        DoBoxCast();

        if (!photonView.isMine)
        {
            return;
        }

        if (!_owner.ship)
        {
            DestroyMe();
        }

        if (_owner.shipData.energy < projectileData.energy_cost)
        {
            DestroyMe();
            return;
        }

        // The cost is taken every frame, so the drain per second grows with the frame rate.
        _owner.AdjustEnergy(-projectileData.energy_cost);

        if (_owner.isAI)
        {
            // Counted in game time per frame, so the AI holds the beam aiWaitTime seconds.
            aiTimer += Time.deltaTime;
            if (aiTimer > aiWaitTime)
            {
                DestroyMe();
            }

            return;
        }

        // base.Update is reached only on the owning client of a human player, after all these
        // checks.
        if (!button || !button.IsPressed() || !_owner.ship)
        {
            MasterAudio.StopAllSoundsOfTransform(transform);
            DestroyMe();
        }

        base.Update();
    }

    /// <summary>
    /// Casts three rays along the beam, from the centre and from one unit to each side, each
    /// reaching one unit past max_distance; the first ray that hits decides. On a hit the visible
    /// ray is cut to the hit distance minus 1.2, so a hit 5 units away gives a length of 3.8. On a
    /// miss it is reset to max_distance.
    /// </summary>
    protected virtual void DoBoxCast()
    {
        int mask = LayerMask.GetMask("Ships", "Asteroids");
        RaycastHit2D hit = Physics2D.Raycast(theRay.position, transform.up, projectileData.max_distance + 1f, mask);

        if (!hit)
        {
            hit = Physics2D.Raycast(theRay.position + transform.right, transform.up, projectileData.max_distance + 1f, mask);
        }

        if (!hit)
        {
            hit = Physics2D.Raycast(theRay.position + transform.right * -1f, transform.up, projectileData.max_distance + 1f, mask);
        }

        if (hit)
        {
            float dist = Vector2.Distance(transform.position, hit.point);
            theRay.localScale = new Vector3(1f, dist - 1.2f, 1f);
            OnBoxCastHit(hit);
        }
        else
        {
            theRay.localScale = new Vector3(1f, projectileData.max_distance, 1f);
        }
    }

    /// <summary>
    /// Stops any beam sound still attached to this transform.
    /// </summary>
    public virtual void OnDestroy()
    {
        MasterAudio.StopAllSoundsOfTransform(transform);
    }

	protected override void ProjectileHit(GameObject hitGO)
	{}

    /// <summary>
    /// Damage is applied on the owning client only and ignores the owner's own ship. It is
    /// throttled to once per 0.25 s by timer, which Update advances. A shield hit plays the shield
    /// sound locally.
    /// </summary>
    protected virtual void OnBoxCastHit(RaycastHit2D hit)
    {
        if (!photonView.isMine)
        {
            return;
        }

        GameObject hitGO = hit.collider.gameObject;

        if (hitGO == _owner.gameObject)
        {
            return;
        }

        if (timer < 0.25f)
        {
            return;
        }

        timer = 0f;

        string hitSound = projectileData.hitSound;
        if (hitGO.CompareTag("Shield"))
        {
            hitSound = "Lasers_29";
        }

        MasterAudio.PlaySound3DFollowTransformAndForget(hitSound, null);
        hitGO.SendMessage("GetHit", projectileData.damage, SendMessageOptions.DontRequireReceiver);

        photonView.RPC("ProjectileHitRPC", PhotonTargets.All, hitGO.CompareTag("Shield"), hit.point.x, hit.point.y);
    }

    /// <summary>
    /// Every client spawns the explosion at the hit point and plays the hit sound.
    /// </summary>
    [PunRPC]
	protected override void ProjectileHitRPC(bool isShield, float hitPosX, float hitPosY)
	{
		string hitSound = projectileData.hitSound;

        Vector2 pos;
        pos.x = hitPosX;
        pos.y = hitPosY;

		GameObject go = Instantiate (Resources.Load (projectileData.explosionName), pos, transform.rotation) as GameObject;
		Destroy (go, 5);
        
        MasterAudio.PlaySound3DAtTransformAndForget(hitSound, null);
	}
}
