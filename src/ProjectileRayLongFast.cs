/*
 * A charged beam that fires once. Awake starts DoStuff, which shows the thin ray after delay1 and
 * replaces it with the fat ray after delay2. At that point the owning client casts once for a hit,
 * and one second later the object destroys itself. Shoot parents the beam to the owner's ship on
 * all clients through ParentMeRPC, so the beam turns and moves with the ship.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class ProjectileRayLongFast : Projectile
{
	public float delay1 = 1f;
	public float delay2 = 1f;

	public GameObject thinRay;
	public GameObject fatRay;
	
	public override void Awake()
    {
        projectileData.id = 18;
        base.Awake ();

		MasterAudio.PlaySound3DFollowTransformAndForget ("CHARGE_Sci-Fi_High_Pass_Sweep_12_Semi_Up_1000ms_stereo", transform);
        StartCoroutine(DoStuff());
	}

	IEnumerator DoStuff()
	{
		yield return new WaitForSeconds(delay1);
		thinRay.SetActive(true);
		yield return new WaitForSeconds(delay2);
		thinRay.SetActive(false);
		fatRay.SetActive(true);
		
		MasterAudio.PlaySound3DFollowTransformAndForget ("BLASTER_Complex_Wave_Distortion_stereo", transform);

        // Only the owner checks for a hit, so damage and the hit RPC are sent once.
        if (photonView.isMine)
        {
            DoBoxCast();
        }

	    yield return new WaitForSeconds(1f);
	    DestroyMe();
	}

    public override void Shoot(GameShipController owner)
    {
        _owner = owner;
        photonView.RPC("ParentMeRPC", PhotonTargets.All);
    }

    [PunRPC]
    void ParentMeRPC()
    {
        // On other clients _owner is unset, so the opponent's ship is taken as the owner.
        if (!_owner)
        {
            _owner = GamePlayerController.instance.enemyShipController;
        }

        transform.parent = _owner.transform;
    }

    /// <summary>
    /// The same three-ray check as in ProjectileRay, but the rays start one unit ahead of the
    /// beam's origin and no visual is resized.
    /// </summary>
    protected virtual void DoBoxCast()
    {
        LayerMask mask = LayerMask.GetMask("Ships", "Asteroids");
        RaycastHit2D hit = Physics2D.Raycast(transform.position + transform.up, transform.up, projectileData.max_distance + 1, mask);

        if (!hit)
        {
            hit = Physics2D.Raycast(transform.position + transform.up + transform.right, transform.up, projectileData.max_distance + 1, mask);
        }

        if (!hit)
        {
            hit = Physics2D.Raycast(transform.position + transform.up + transform.right * -1f, transform.up, projectileData.max_distance + 1, mask);
        }
        
        if (hit)
        {
            OnBoxCastHit(hit);
        }
    }
    
    /// <summary>
    /// Applies damage on the owner only and skips the firing ship. There is no throttle here, since
    /// DoBoxCast runs once per shot.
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

        string hitSound = projectileData.hitSound;
        if (hitGO.CompareTag("Shield"))
        {
            hitSound = "Lasers_29";
        }

        MasterAudio.PlaySound3DFollowTransformAndForget(hitSound, null);
        hitGO.SendMessage("GetHit", projectileData.damage, SendMessageOptions.DontRequireReceiver);

        photonView.RPC("ProjectileHitRPC", PhotonTargets.All, hitGO.CompareTag("Shield"), hit.point.x, hit.point.y);
    }

	public override void ShootRPC(Vector3 from, Vector3 to, float duration, double timeStamp)
	{
	}

    protected override void ProjectileHit(GameObject hitGO)
	{
	}

	/// <summary>
	/// Runs on every client to show the explosion at the hit point.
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
	
	/// <summary>
	/// Left empty; DoStuff shows the rays by toggling thinRay and fatRay.
	/// </summary>
	public override void Show(bool show)
	{
	}
}
