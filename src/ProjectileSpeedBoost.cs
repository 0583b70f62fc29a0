/*
 * Turns a held button into a speed boost that rides along with the owner's ship. Shoot starts
 * SpeedBoostCR on the owning client, which raises the ship's acceleration and top speed by
 * projectileData.damage and charges energy every quarter second. FixedUpdate pushes the ship
 * forward on each physics step. Update follows the ship on every client and, on the owner, ends
 * the boost on button release or AI timeout. DestroyMe restores the speed values from the server
 * ship data.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class ProjectileSpeedBoost : Projectile 
{
	private ShootButton button;
	
	public override void Awake()
	{
		// Set before base.Awake runs, so the base sees this id.
		projectileData.id = 11;
		base.Awake();
	}
	
	// Use this for initialization
	void Start () 
	{
		MasterAudio.PlaySound3DFollowTransformAndForget(projectileData.launchSound, transform);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (!_owner)
			_owner = GamePlayerController.instance.enemyShipController;
		
		if (!_owner.ship) {
			DestroyMe();
			return;
		}
			
		Transform shipTransform = _owner.transform;
		transform.position = shipTransform.position;
		transform.rotation = shipTransform.rotation;

		// Remote copies only follow the ship; the rest runs on the owning client.
		if(photonView && !photonView.isMine)
			return;

		if (_owner.isAI) {
			aiTimer += Time.deltaTime;
			if (aiTimer > aiWaitTime)
				DestroyMe();
			return;
		}
		
		if (!button) {
			DestroyMe();
			return;
		}
			
		if (!button.IsPressed())
			DestroyMe();
	}
	
	/// <summary>
	/// We want speed boost to go along with the ship.. 
	/// </summary>
	public override void Shoot (GameShipController owner = null)
	{
		_owner = owner;
		
		if (photonView.isMine) {
			// The coroutine's energy check runs before its first yield, so a boost with too little
			// energy is destroyed before the button is picked.
			StartCoroutine(SpeedBoostCR());
			GUIController gui = GUIController.instance;

			if (_owner.shipData.projectile_small_index == projectileData.id) {
				button = gui.shootButtonSmall;
			} else {
				button = gui.shootButtonBig;
			}
		}
	}

	public override void FixedUpdate()
	{
		if (photonView.isMine) {
			_owner.Accelerate(1f);
		}
		base.FixedUpdate();
	}

	IEnumerator SpeedBoostCR()
	{
		if (_owner.shipData.energy < projectileData.energy_cost)
		{
			DestroyMe();
			yield break;
		}
		
		// damage is used as the speed bonus: with damage 3, a max_speed of 10 becomes 13 until
		// DestroyMe.
		_owner.shipData.acceleration_speed += projectileData.damage;
		_owner.shipData.max_speed += projectileData.damage;
		_owner.AdjustEnergy(-projectileData.energy_cost);
		while(true)
		{			
			yield return new WaitForSeconds(0.25f);

			if (_owner.shipData.energy < projectileData.energy_cost)
			{
				DestroyMe();
				yield break;
			}
			
			_owner.AdjustEnergy(-projectileData.energy_cost);
		}
	}
	
	public override void ShootRPC(Vector3 from, Vector3 to, float duration, double timeStamp)
	{

	}
	
	public override void Show(bool show)
	{
	}
	
	public override void DestroyMe()
	{
		MasterAudio.StopAllSoundsOfTransform(transform);
		
		// Speeds are restored from the server copy of this ship's data, looked up by id, rather
		// than by subtracting the bonus.
		ShipData data = LocalShipDataBase.instance.GetServerShip(_owner.shipData.id);
		_owner.shipData.acceleration_speed = data.acceleration_speed;
		_owner.shipData.max_speed = data.max_speed;
		_owner.activeShot = null;
		base.DestroyMe();
	}
}
