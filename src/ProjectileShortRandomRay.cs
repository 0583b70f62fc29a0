/*
 * Drives a held beam weapon that locks onto one nearby asteroid or ship and damages it in
 * quarter-second ticks. Shoot runs only on the owning client and starts ShootCR, which picks the
 * target and the GUI button. ShootCR then loops, charging energy and calling ProjectileHit, until
 * the button is released, energy runs out, the AI time expires or the target leaves range. Update
 * keeps the from and to transforms on the ship and target and ends the shot under the same release
 * and range rules. OnPhotonSerializeView streams the beam end so remote clients can draw it.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;


public class ProjectileShortRandomRay : Projectile 
{
	public Transform from;
	public Transform to;

	/// <summary>
	/// Set once in ShootCR; Update destroys the shot while it is unset, so the beam only lives on
	/// after a target is found.
	/// </summary>
	private Transform target;

	private ShootButton button;

	private Transform enemyShip;
	
	public override void Awake()
	{
		base.Awake();
	}
	
	void Start () 
	{
		Show (true);
	}

	public override void Shoot(GameShipController owner = null)
	{
		if (!photonView.isMine)
			return;
			
		if (owner)
			_owner = owner;

		// Too little energy for a single tick means no shot at all; the hold loop checks energy
		// again before each frame.
		if (_owner.shipData.energy < projectileData.energy_cost)
			return;

		StartCoroutine(ShootCR());
	}
	
	IEnumerator ShootCR()
	{
		transform.position = _owner.ship.position;
		transform.parent = _owner.transform;
		enemyShip = GamePlayerController.instance.enemyShipController.ship;
		Collider2D closestOverlap = null;
		
		int mask = LayerMask.GetMask("Asteroids", "Ships");
		
		//Try to find targets
		Collider2D[] overlaps = Physics2D.OverlapCircleAll(_owner.ship.position, projectileData.max_distance, mask);

		if (overlaps != null && overlaps.Length > 0) {
				closestOverlap = GetClosestOverlap(overlaps);
		}
		
		//no targets found, play the fail sound and destroy the shot.
		if (closestOverlap == null) {
			MasterAudio.PlaySound3DAtTransformAndForget("ROBOTIC_Servo_Medium_Malfunction_08_Failed_Cycle_Metallic_mono", _owner.ship);
			DestroyMe();
			yield break;
		}

		target = closestOverlap.transform;

		MasterAudio.PlaySound3DFollowTransformAndForget(projectileData.launchSound, transform);
		
		GUIController gui = GUIController.instance;
		
		// The button is chosen by comparing the ship's small-weapon slot with this projectile's
		// id; any other id reads the big button.
		if (_owner.shipData.projectile_small_index == projectileData.id) {
			button = gui.shootButtonSmall;
		} else {
			button = gui.shootButtonBig;
		}
		
		float timer = 0.0f;
		// Each tick deducts energy_cost once and applies one hit, so holding for one second gives
		// four ticks; with energy_cost 2 that costs 8 energy. Resetting timer to zero drops any
		// time past 0.25.
		float tick = 0.25f;
		//Keep damaging the target until you let go of the button or energy depletion.
		if (_owner.isAI) {
			while (aiTimer < aiWaitTime) {
				aiTimer += Time.deltaTime;
				if (target == null)
					 break;
				
				float dist = Vector3.Distance(transform.position, target.position);
				if (dist > projectileData.max_distance)
					 break;
				
				timer += Time.deltaTime;
				if (timer >= tick) {
					timer = 0.0f;
					_owner.AdjustEnergy(-projectileData.energy_cost);
					ProjectileHit(target.gameObject);
				}
				yield return new WaitForEndOfFrame();
			}
		} else 
		{
			while (button.IsPressed() && _owner.shipData.energy >= projectileData.energy_cost)
			{
				if (target == null)
					 break;
				
				float dist = Vector3.Distance(transform.position, target.position);
				if (dist > projectileData.max_distance)
					 break;
				
				timer += Time.deltaTime;
				if (timer >= tick) {
					timer = 0.0f;
					_owner.AdjustEnergy(-projectileData.energy_cost);
					ProjectileHit(target.gameObject);
				}
				yield return new WaitForEndOfFrame();
			}
		}
		
		DestroyMe();
	}
	
	/// <summary>
	/// Skips the owner's own object and returns the first collider on the Ships layer at once;
	/// otherwise it returns the collider nearest the owner's ship, or null if only the owner was
	/// found.
	/// </summary>
	Collider2D GetClosestOverlap(Collider2D[] overlaps) {
		Collider2D closestOverlap = null;
		float closestDist = Mathf.Infinity;
		
		int enemyShipLayer = LayerMask.NameToLayer("Ships");
		
		for (int i = 0; i < overlaps.Length; i++)
		{	
			if (overlaps[i].gameObject == _owner.gameObject) { //ignore self
				continue;
			}

				
			if (overlaps[i].gameObject.layer == enemyShipLayer) //always prioritize units (safe since we don't have multiple ones)
			{
				return overlaps[i];
			}
			
			float dist = Vector3.Distance(_owner.ship.position, overlaps[i].transform.position);
			if (dist < closestDist) {
				closestOverlap = overlaps[i];
				closestDist = dist;
			}
		}
		
		return closestOverlap;
	}
	
	public override void Update()
	{
		base.Update();
		// Unity's overloaded null check is also true for destroyed objects, so the shot ends when
		// the target, the own ship or the enemy ship is gone.
		if (!target || !_owner.ship || !enemyShip) {
			DestroyMe();
			return;
		}

		from.position = _owner.ship.position;
		to.position = target.position;
		
		float dist = Vector3.Distance(transform.position, target.position);

		if (_owner.isAI) {
			aiTimer += Time.deltaTime;
			if (aiTimer > aiWaitTime)
				DestroyMe();
		}
		
		if ((!button.IsPressed() && !_owner.isAI) || dist > projectileData.max_distance) {
			DestroyMe();
		}
	}
	
	protected override void ProjectileHit(GameObject hitGO)
	{
		// A shield between the ship and the target absorbs the hit. The beam end moves to the
		// shield and no damage is sent. Only ships and shields (the Ships layer) are looked at.
		RaycastHit2D hit = Physics2D.Linecast(from.position, to.position, LayerMask.GetMask("Ships"));
		
		// A RaycastHit2D converts to true only when the line actually hit a collider.
		bool isShield = hit && hit.collider.CompareTag("Shield");
		if(isShield)
			to.position = hit.point;
		else
			hitGO.SendMessage("GetHit", projectileData.damage, SendMessageOptions.DontRequireReceiver);

		// Sent to all clients including this one, so every client plays the hit sound and
		// explosion at the final beam end, which may have moved to a shield.
		photonView.RPC("ProjectileHitRPC", PhotonTargets.All, isShield, to.position.x, to.position.y);
	}
	
	[PunRPC]
	protected override void ProjectileHitRPC(bool isShield, float hitPosX, float hitPosY)
	{
		MasterAudio.PlaySound3DAtTransformAndForget(projectileData.hitSound, null);
		// The effect prefab is loaded from Resources by explosionName, and each spawned copy is
		// removed after five seconds.
		GameObject exp = Instantiate(Resources.Load(projectileData.explosionName), new Vector2(hitPosX, hitPosY), transform.rotation) as GameObject;
		Destroy(exp, 5f);
	}
	
	void OnDestroy() {
		MasterAudio.StopAllSoundsOfTransform(transform);
	}
	
	public void OnPhotonSerializeView (PhotonStream stream, PhotonMessageInfo info)
	{
		// The owning client writes the beam end. Receivers have no owner set locally, so they fall
		// back to the enemy ship controller and pin the beam start to that ship.
		if (stream.isWriting) {
			stream.SendNext(to.position);
		} else {
			if (!_owner)
				_owner = GamePlayerController.instance.enemyShipController;
			to.position = (Vector3) stream.ReceiveNext();
			from.position = _owner.ship.position;
		}
	}
}
