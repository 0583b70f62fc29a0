/*
 * Moves the owner's ship to a random spot in the arena with a shrink-and-grow effect. Shoot runs
 * the Teleport coroutine on the owning client. The coroutine charges energy, turns off the ship's
 * collider and shrinks the ship. It then sends TeleportRPC so every client sets the new position,
 * grows the ship back, and destroys this networked object.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;
using Pathfinding;

public class ProjectileTeleport : Projectile 
{
	public override void Awake()
	{
		base.Awake();
	}
	
	public override void FixedUpdate()
	{
		base.FixedUpdate();
	}
	
	protected override void ProjectileHit(GameObject hitGO)
	{
	
	}
	
	public override void Shoot (GameShipController owner = null)
	{
		if (photonView && !photonView.isMine)
			return;
			
		if (owner)
			_owner = owner;

		StartCoroutine(Teleport());
	}
	
	IEnumerator Teleport()
	{
		// The data is reloaded from the local database by id before the energy check.
		projectileData = LocalShipDataBase.instance.availableProjectiles[projectileData.id];
		
		float energyCost = projectileData.energy_cost;
		if (_owner.shipData.energy < energyCost) {
			PhotonNetwork.Destroy(gameObject);
			yield break;
		}
		_owner.AdjustEnergy(-energyCost);
		
		_owner.polyCollider.enabled = false;
		
		MasterAudio.PlaySound3DFollowTransformAndForget(projectileData.launchSound, transform);
		
		iTween.Stop(_owner.ship.gameObject);
		
		BorderController border = BorderController.instance;
		int range = 12;
		// Unity's integer Random.Range excludes the upper bound, so each axis is an integer from
		// -12 to 11 before it is scaled by the border's scale.
		int x = Random.Range(-range, range);
		int y = Random.Range(-range, range);
		
		Vector2 randPos = new Vector2(x, y);
		
		Vector3 borderScale = BorderController.instance.transform.localScale;
		randPos = new Vector2(x * borderScale.x, y * borderScale.y);
		
		// Draws new spots until one is at least 3.5 units from the ship's current position.
		while (Vector3.Distance(_owner.transform.position, randPos) < 3.5f) {
			x = Random.Range(-range, range);
			y = Random.Range(-range, range);
			
			borderScale = BorderController.instance.transform.localScale;
			randPos = new Vector2(x * borderScale.x, y * borderScale.y);
		}
		
		float startTime = Time.time;
		float journeyLength = 0.25f;
		// Scale falls linearly from one to zero over 0.25 seconds: after 0.1 s it is 0.6, and the
		// loop exits once it reaches 0.1, at about 0.225 s.
		while (_owner.ship.localScale.x > 0.1f) {

  			yield return new WaitForEndOfFrame();
		       // Distance moved = time * speed.
		       float distCovered = (Time.time - startTime);
		 
		       // Fraction of journey completed = current distance divided by total distance.
		       float fracJourney = distCovered / journeyLength;
		 
		       // Set our position as a fraction of the distance between the markers.
		       _owner.ship.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, fracJourney);
		}
		
		_owner.polyCollider.enabled = true;
		
		// PhotonTargets.All includes this client, so the owner is also moved through the RPC;
		// SendOutgoingCommands sends it at once instead of waiting for the next send cycle.
		photonView.RPC("TeleportRPC", PhotonTargets.All, randPos.x, randPos.y, projectileData.launchSound);
		
		PhotonNetwork.SendOutgoingCommands();
		
		startTime = Time.time;
		
		while (_owner.ship.localScale.x < 0.99f) {
			yield return new WaitForEndOfFrame();
		       // Distance moved = time * speed.
		       float distCovered = (Time.time - startTime);
		 
		       // Fraction of journey completed = current distance divided by total distance.
		       float fracJourney = distCovered / journeyLength;
		       if (!_owner.ship) {
		       	PhotonNetwork.Destroy(gameObject);
		       	yield break;
		       }
		       // Lerps from the current scale, so growth eases toward one; the loop stops at 0.99,
		       // and the line after it snaps the scale to exactly one.
		       _owner.ship.localScale = Vector3.Lerp(_owner.ship.localScale, Vector3.one, fracJourney);
		}
		
		_owner.ship.localScale = Vector3.one;
		
		PhotonNetwork.Destroy(gameObject);
	}
	
	[PunRPC]
	private void TeleportRPC(float posX, float poxY, string soundName)
	{
		// A remote client has no owner set and uses the enemy ship controller.
		if (!_owner)
				_owner = GamePlayerController.instance.enemyShipController;
				
		Vector2 randPos = new Vector2(posX, poxY);
		_owner.transform.position = randPos;
		
		MasterAudio.PlaySound3DFollowTransformAndForget(soundName, transform);
	}
	
}
