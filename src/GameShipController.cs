using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class GameShipController : Photon.MonoBehaviour {

	public	ShipData 	shipData; 			// Local reference to ship data.

	public 	Transform 	ship; 				// Local reference to current loaded ship model.
	private Rigidbody2D _rigidbody; 		// Local reference to the player ship rigidbody
	private Transform	_transform; 		// Local reference to the ship transform

	public float 		horizontal; 		// Horizontal input to apply force to the ship
	public float 		vertical;			// Vertical input to apply force to the ship

	Renderer[] 			engineTrails;		// Engine trails of the ship
	ParticleSystem[]	trailParticles;		// Engine particles of the ship

	public UISlider 	hpBar;
	public UISlider 	energyBar;

	public UILabel 		hpLabel;

	public Transform	offlineAI;			// AI in offline mode

	public bool 		isAI; 				// If the ship isn't an AI agent, then joystick controls

	public Projectile 	activeShot;			// Press and hold shot gets saved here.

	public PolygonCollider2D polyCollider;	

	public Vector3 		spawnPoint;			// Where does the ship spawn?

	public int 			numOfDeadShips = 0; //number of ships the player has killed
	public int 			killStreak  = 0;    // the number of ship kills without getting himself hit

	private PhotonTransformView _photonTransformView;

	public 	List<Transform> 	pivots1;	// Shot spawn points for main shot
	public 	List<Transform> 	pivots2;	// Shot spawn points for secondary shot

	public 		bool 	isShielded 		= false;

	private 	float 	bounceTimer = 0f;

	public AIMovement 	aiMovementScript;

	/// <summary>
	/// Particles that indicate that this is the player's ship.
	/// </summary>

	public ParticleSystem	isPlayerIndicatorParticles;

	/// <summary>
	/// The last border hit.
	/// </summary>

	private Vector3 	lastBorderHit;

	private Quaternion	desiredRot;

	private bool 		_isAccelerating;
	private int			lastPivot1IndexUsed = 0; //used to track which point we should use to shoot
	private	int			lastPivot2IndexUsed = 0; //used to track which point we should use to shoot
	
	[HideInInspector]
	public	float
		lastSmallShotTimestamp = 0f,
		lastBigShotTimestamp = 0f;  //used to track shot cooldown

    [HideInInspector]
    public HUDText hudText = null; // Reference for the text that will appear when this ship gets hit

    public int kills;

	void Awake() {

		_rigidbody = GetComponent<Rigidbody2D>();
		// Centers the mass on the origin so forces and torque act around the ship's pivot.
		_rigidbody.centerOfMass = Vector3.zero;	

		_transform = transform;

		polyCollider = GetComponent<PolygonCollider2D>();
		// Stays disabled until ChangeShip copies the model's shape into it.
		polyCollider.enabled = false;

		aiMovementScript = GetComponent<AIMovement>();
	}
	
	IEnumerator Start () {
	
		if (PhotonNetwork.player.isMasterClient) {
			spawnPoint = MonoSingleton<GameController>.instance.spawnPoint1.position;
		} else {
			spawnPoint = MonoSingleton<GameController>.instance.spawnPoint2.position;
		}

		// An AI ship always uses the second spawn point, whoever is master.
		if (isAI) {
			spawnPoint = MonoSingleton<GameController>.instance.spawnPoint2.position;
		}

		_rigidbody.MovePosition(spawnPoint);

		GameController gController = MonoSingleton<GameController>.instance;

		// Wait till the gamestate has changed

		while (gController.gameState != GameController.GameState.Practice && 
		       gController.gameState != GameController.GameState.InMatch) {
			yield return new WaitForEndOfFrame();
		}

		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		ResetPosition();

		// Only regenerate for our own ship

		if (photonView.isMine) {

			if (!isAI) {
				// Only the master's human ship reports ready, so OnReady fires once per match
				// start.
				if (PhotonNetwork.player.isMasterClient) {
					MonoSingleton<GameController>.instance.OnReady();
				}
			}

			StartCoroutine(Regenerate());
		}

		numOfDeadShips 		= 0;
		killStreak 			= 0;

		if (!PhotonNetwork.offlineMode && photonView.isMine) {
			_photonTransformView = GetComponent<PhotonTransformView>();
		}
	}
	
	// Ship's gamestate changed
	public void OnGameStart() {
	}

	IEnumerator Regenerate() {
		
		float timer = 0f;
		float tick	= 0.25f;

		while (true) {

			timer += Time.deltaTime;

			yield return new WaitForEndOfFrame();

			// Time still accumulates while there is no model, so the first step after a new model
			// comes at once.
			if (!ship) {
				continue;
			}
			
			if (timer > tick) {
				timer = 0f;
				// Regen values are per second, applied in 0.25 s steps. An hpRegen of 8 adds 2 per
				// step. Resetting timer to 0 drops any overshoot.
				AdjustEnergy(shipData.energyRegen * tick);
				AdjustHP(shipData.hpRegen * tick, false);
			}

		}
	}

	// Change the local reference to the ship data
	// Change the current loaded ship model

	public void ChangeShip(ShipData shipData) {

		// Only the owner, or any ship offline, picks the ship. AllBuffered replays the change to
		// clients that join later.
		if (!photonView.isMine && !PhotonNetwork.offlineMode){return;}

		// The owner takes server ship values. Remote copies load local ship values in
		// ChangeShipRPC.
		this.shipData = new ShipData(MonoSingleton<LocalShipDataBase>.instance.
		                             GetServerShip(shipData.id));

		photonView.RPC("ChangeShipRPC", PhotonTargets.AllBuffered,
		               							shipData.id, 
		               							spawnPoint.x, 
		            							spawnPoint.y, 
		            							shipData.max_hp, 
		            							shipData.max_energy);
	}

	[PunRPC] public void ChangeShipRPC(int shipId, float spawnPointX, float spawnPointY, int max_hp, int max_energy) {

		spawnPoint = new Vector2(spawnPointX, spawnPointY);

		if (!photonView.isMine) {
			shipData = new ShipData(MonoSingleton<LocalShipDataBase>.instance.
			                        GetLocalShip(shipId));
		}

		_rigidbody.velocity = Vector3.zero;
		shipData.max_hp 	= max_hp;
		shipData.hp 		= max_hp;
		shipData.max_energy = max_energy;
		shipData.energy 	= max_energy;

		if (isAI) {
			
			// AI strength scales with the fourth power of rank / 1200, so rank 1200 gives ×1. For
			// example, rank 900 gives 0.75^4 ≈ 0.316, so a max_hp of 400 becomes 127.
			float mult = Mathf.Pow(MonoSingleton<GamePlayerController>.instance.playerData.rank / 1200f, 4);

			print ("GamePlayerController.instance.playerData.rank=" + MonoSingleton<GamePlayerController>.instance.playerData.rank);

			shipData.hp = shipData.max_hp	= Mathf.RoundToInt(shipData.max_hp * mult);
		}

		if (photonView.isMine) {

			_rigidbody.drag = shipData.drag;

			// These amounts only serve to fill both bars, since the RPCs clamp at the maximum.
			// AdjustHP is skipped while shielded or after a game result.
			AdjustEnergy(1000);
			AdjustHP (1000, false);

			if (isAI) {
				MonoSingleton<GUIController>.instance.enemyShipTexture.mainTexture = Resources.Load(shipData.prefabName) as Texture;	
			} else {
				MonoSingleton<GUIController>.instance.playerShipTextue.mainTexture = Resources.Load(shipData.prefabName) as Texture;	
			}

		} else {
			MonoSingleton<GUIController>.instance.enemyShipTexture.mainTexture = Resources.Load(shipData.prefabName) as Texture;	
		}


		// The previous model must go before the new one is parented here, or both would render and
		// collide.
		if (ship) {
			Destroy(ship.gameObject);
		}

		desiredRot 	= _transform.rotation;
		
		ship 				= Instantiate(MonoSingleton<GamePlayerController>.instance.shipPrefabs[shipData.id]).transform;
		ship.parent 		= transform;
		ship.localPosition 	= Vector3.zero;
		ship.localRotation 	= Quaternion.identity;

		if (!polyCollider) {
			polyCollider = gameObject.AddComponent<PolygonCollider2D>();
		}

		PolygonCollider2D shipCollider = ship.GetComponent<PolygonCollider2D>();

		polyCollider.enabled 		= true;
		// The model's collider shape is copied to the root collider and the child one is disabled.
		// That leaves a single collider, the one own projectiles ignore.
		polyCollider.points 		= shipCollider.points;
		shipCollider.enabled 		= false;

		// Turn off all engine trails

		Animator[] engineTrailAnimators 	= ship.GetComponentsInChildren<Animator>();
		engineTrails 					= new Renderer[engineTrailAnimators.Length];
		trailParticles 					= new ParticleSystem[engineTrailAnimators.Length];

		for (int i = 0; i < engineTrailAnimators.Length; i++) {

			engineTrails[i] = engineTrailAnimators[i].GetComponent<Renderer>();
			engineTrails[i].enabled = false;
			
			GameObject trailParticlesPrefab = Resources.Load("Engine Trail Particle System") as GameObject;
			
			GameObject trailParticleObj = Instantiate(trailParticlesPrefab);
			
			trailParticleObj.transform.parent 				= engineTrails[i].transform;
			trailParticleObj.transform.localPosition 		= Vector2.zero;
			trailParticleObj.transform.localEulerAngles 	= new Vector3(90,0,0);
			
			trailParticles[i] 								= trailParticleObj.GetComponent<ParticleSystem>();
			
			trailParticles[i].emissionRate 					= 0f;
			trailParticles[i].Stop();
		}

		// Play the enter sound and animate ship with a scale tween

		MasterAudio.PlaySound3DAtTransformAndForget(shipData.enterSound, null, 1f);
		iTween.ScaleFrom(ship.gameObject, Vector3.one * 5, 4);

		// Save the shot pivots into a public list


		pivots1 = new List<Transform>();
		pivots2 = new List<Transform>();

		// Only direct children named exactly "pivot1" or "pivot2" count as pivots.
		foreach (Transform t in ship) {

			if (t.name.Equals("pivot1")) {

				pivots1.Add(t);

			} else if (t.name.Equals("pivot2")) {

				pivots2.Add(t);
			}
		}

		shipData.state 			= ShipData.State.Idle;

		GameObject blackHolePrefab = Resources.Load("blackHoleBase") as GameObject;

		Object blackHoleObject = Instantiate(blackHolePrefab, spawnPoint - transform.forward, Quaternion.identity);

		if (!isAI && photonView.isMine) {
			// The indicator shows only on the local human player's ship.
			isPlayerIndicatorParticles.Play();
		}
	}


	internal void PowerUpBonus()
	{
		StartCoroutine (PowerUpBonusCR ());
	}


	IEnumerator PowerUpBonusCR()
	{
		float duration = 5f;
		float timer = 0f;
		// The ship's own values, not the current ones: a bonus taken while another runs would keep its boost.
		ShipData serverShip = MonoSingleton<LocalShipDataBase>.instance.GetServerShip(shipData.id);
		float original_acc = serverShip.acceleration_speed;
		float original_maxSpeed = serverShip.max_speed;
		float original_energyRegen = serverShip.energyRegen;
		float original_hpRegen = serverShip.hpRegen;

		// Boosts by half. An acceleration of 10 becomes 15 for 5 seconds, then returns to the
		// server value.
		shipData.acceleration_speed*=1.5f;
		shipData.max_speed *= 1.5f;
		shipData.energyRegen *= 1.5f;
		shipData.hpRegen *= 1.5f;

		print ("got bonus power up, original acc was:" + original_acc + "  , bonus acc is:" + shipData.acceleration_speed);

		while (timer < duration)
		{
			timer+=Time.deltaTime;
			yield return null;

			if (ship == null)
				yield break;
		}

		shipData.acceleration_speed = original_acc;
		shipData.max_speed = original_maxSpeed;
		shipData.energyRegen = original_energyRegen;
		shipData.hpRegen = original_hpRegen;

		print ("power up bonus finished acc speed is now:" + shipData.acceleration_speed);
	}


	/// <summary>
	/// Changes the location of the ship back to the beginning of the round postion.
	/// </summary>
	public void ResetPosition() {

		transform.position 	= spawnPoint;
		_rigidbody.MovePosition(spawnPoint);
		
		Vector3 middleOfMatch = Vector3.zero;

		// Each ship ends up facing the opponent's spawn point.
		if (photonView.isMine && !isAI) {
			middleOfMatch = PhotonNetwork.player.isMasterClient ? 
			MonoSingleton<GameController>.instance.spawnPoint2.position :
				MonoSingleton<GameController>.instance.spawnPoint1.position;
		} else {
			middleOfMatch = PhotonNetwork.player.isMasterClient ? 
			MonoSingleton<GameController>.instance.spawnPoint1.position :
				MonoSingleton<GameController>.instance.spawnPoint2.position;
		}

		Vector3 relativePos = middleOfMatch - transform.position;
		relativePos.Normalize ();

		float angle = Mathf.Atan2(relativePos.y, relativePos.x) * Mathf.Rad2Deg;
		// Atan2 measures from +X, but the nose is local +Y, the axis thrust uses, hence -90°. A
		// target straight to the right gives 0 - 90 = -90°, pointing up along +X.
		transform.rotation = Quaternion.Euler (0, 0, angle - 90);

		horizontal = 0;
		vertical = 0;
	}

	public void ShowPlayerText(string text) {

		if (MonoSingleton<PlayerEmoteController>.instance.IsReady()) {
			photonView.RPC("ShowPlayerTextRPC", PhotonTargets.All, text);
		}
	}

	[PunRPC] void ShowPlayerTextRPC(string text) {
		MonoSingleton<PlayerEmoteController>.instance.ShowText(transform, text);
	}

	void Update() {

		bounceTimer += Time.deltaTime;

		if (Input.GetKeyUp(KeyCode.F12)){
			GetHit(10000);
		}

		// Don't control without a ship model

		if (!ship || !photonView.isMine) {
			return;
		}

		// Bounce off of the border

		RaycastHit2D hit = Physics2D.CircleCast(_transform.position, 1.5f, Vector2.zero, 
		                                        1, LayerMask.GetMask("Border"));

		if (hit) {
			
			Vector2 destinationDir 	= (hit.point - (Vector2) _transform.position);
			Vector2 reflectedVector = Vector2.Reflect(destinationDir, hit.normal);

			int mult = 1000;

			// The cast with a zero direction acts as an overlap test of a 1.5-unit circle. The
			// push grows with current speed so faster ships are still turned back.
			_rigidbody.AddForceAtPosition (reflectedVector * (mult + _rigidbody.velocity.magnitude), hit.point, ForceMode2D.Force);
		}

		// Don't rotate without joystick if we are an AI

		if (isAI || shipData.hp <= 0) {
			return;
		}

		// Get horizontal and vertical axis.

		Vector2 joystickCenter = UltimateJoystick.GetPosition("Movement");

		horizontal 	= joystickCenter.x;
		vertical 	= joystickCenter.y;

		// Rotate the ship accordingly

		if (horizontal == 0 && vertical == 0) {
			desiredRot 	= _transform.rotation;
		} else {
			// Joystick up (0,1) gives 0° and right (1,0) gives -90°, so the nose follows the stick
			// direction.
			float angle = Mathf.Atan2(-horizontal, vertical);
			desiredRot 	= Quaternion.Euler(0,0,angle * Mathf.Rad2Deg);
		}
		
		// Turns a fraction of the remaining angle each frame. At 60 fps with rotation_speed 5, t
		// is about 0.33.
		_transform.rotation = Quaternion.Slerp(_transform.rotation, desiredRot, Time.deltaTime * shipData.rotation_speed * 4 );

		if (!PhotonNetwork.offlineMode && _photonTransformView && _rigidbody)
		{
			// Hands the owner's velocities to the transform view. It is only fetched for owned
			// ships online.
			_photonTransformView.SetSynchronizedValues(_rigidbody.velocity, _rigidbody.angularVelocity);
		}
	}

	void FixedUpdate() {
		
		if (!ship) {
			_rigidbody.velocity = Vector3.zero;
			return;
		}
		
		// AI ships get no joystick thrust here.
		if (!photonView.isMine || isAI || (!PhotonNetwork.offlineMode && !photonView.isMine)){return;}
		
		MoveMentInput();
		
		// Caps speed after this step's thrust so the force cannot build past max_speed.
		if (_rigidbody.velocity.magnitude > shipData.max_speed) {
			_rigidbody.velocity = _rigidbody.velocity.normalized * shipData.max_speed;
		}
		
		if (ship.localRotation != Quaternion.identity) {			
			ship.localRotation = Quaternion.Slerp (ship.localRotation, Quaternion.identity, Time.fixedDeltaTime);	
		}
	}

	void MoveMentInput() {

		float hor = Mathf.Abs(horizontal);
		float ver = Mathf.Abs(vertical);
		
		float max = hor;
		
		if (ver > hor) {
			max = ver;
		}

		// The larger axis is the thrust strength, so a diagonal stick never exceeds full force.
		// For example, (0.6, 0.8) gives 0.8.
		if (max > 0) {
			Accelerate(Mathf.Abs(max));
		}
	}


	public void Accelerate(float joystickForce) {

		if (!_isAccelerating) {
			MasterAudio.PlaySound3DFollowTransform(shipData.engineSound, _transform, volumePercentage:1);
			ShowEngine(true);
		}
		
		_isAccelerating = true;

		_rigidbody.AddForce(_transform.up * 
		                    shipData.acceleration_speed * 
		                    joystickForce * 
		                    40);

		// Each thrust pushes StopMoving 0.2 s later, so the engine stops 0.2 s after the last
		// input. Sound and trails only start on the idle-to-moving change.
		if (IsInvoking("StopMoving")){CancelInvoke("StopMoving");}

		Invoke("StopMoving", 0.2f);
	}

	void StopMoving() {
		_isAccelerating 		= false;

		MasterAudio.FadeOutSoundGroupOfTransform(_transform, shipData.engineSound, 0.25f);
		ShowEngine(false);
	}

	/// <summary>
	/// Shows the engine trails and particles.
	/// 
	/// We send the RPC if we are the owner of the ship.
	/// The RPC runs on the owner and on the clients.
	/// 
	/// This way, the state of our ship looks normal for all of the players.
	/// </summary>
	/// <param name="show">If set to <c>true</c> show.</param>
	void ShowEngine(bool show) {
		if (photonView.isMine) {
			photonView.RPC("ShowEngineRPC", PhotonTargets.All, show);
		}
	}
	
	[PunRPC] public void ShowEngineRPC(bool show) {
		if (engineTrails.Length == 0) {
			return;
		}

		// We want to turn on our renderers in all clients

		foreach (Renderer r in engineTrails) {
			
			if (r == null) {
				continue;
			}
			
			r.enabled = show;
		}

		// We need to particles in all clients

		foreach (ParticleSystem p in trailParticles) {

			if (p == null) {
				continue;
			}
			
			p.emissionRate = show ? 10 : 0;
			
			if (show){
				p.Play();
			} else {
				p.Stop ();	
			}
		}	
	}

	public void Rotate(float direction) {

		_rigidbody.AddTorque(-40 * direction * shipData.rotation_speed , ForceMode2D.Force);
	}
	
	public void ShootSmall() {

		if (!photonView.isMine) {

			return;
		}

		// If gameplay is over/not in progress/never started yet
		// we won't be able to shoot (could be in shop etc)

		if (MonoSingleton<GUIController>.instance.shootButtonBig.IsPressed() || 
		    MonoSingleton<GameController>.instance.currentMatchState != MatchState.InProgress) {

			return;
		}

		int i 						= shipData.projectile_small_index;

		ProjectileData projectileData = MonoSingleton<LocalShipDataBase>
			.instance.availableProjectiles[i];

		// The cooldown counts from the last shot that got past these checks, even if Shoot then
		// returns for lack of energy.
		if (Time.time < (lastSmallShotTimestamp + projectileData.cooldown)) {
			return;
		}

		Transform pivot 			= null; // Pivot position of projectile

		if (pivots1.Count == 0) { //we have no shooting pivot, use the ship's center

			pivot = transform;

		} else if (pivots1.Count == 1) { //we have just one pivot for out main shots
			
			pivot = pivots1[0];
			
		} else if (pivots1.Count == 2) { //we have 2 pivots - choose between them

			// With two pivots, shots alternate between them, 0, 1, 0, ...
			pivot = pivots1[lastPivot1IndexUsed];

			if (lastPivot1IndexUsed == 0) {
				lastPivot1IndexUsed = 1;
			} else if (lastPivot1IndexUsed == 1) {
				lastPivot1IndexUsed = 0;
			}
		}

		lastSmallShotTimestamp = Time.time; //save timestamp
		Shoot(i, pivot);
	}
	
	public void ShootBig() {

		if (!photonView.isMine) {

			return;
		}


		// If gameplay is over/not in progress/never started yet
		// we won't be able to shoot (could be in shop etc)
		
		if (MonoSingleton<GUIController>.instance.shootButtonSmall.IsPressed() || 
		    MonoSingleton<GameController>.instance.currentMatchState != MatchState.InProgress) {

			return;
		}

	

		int i 						= shipData.projectile_big_index;

		ProjectileData projectileData = MonoSingleton<LocalShipDataBase>
			.instance.availableProjectiles[i];

		if (Time.time < (lastBigShotTimestamp + projectileData.cooldown)) {
			return;
		}

		Transform pivot 			= null;            // Pivot position of projectile

		if (pivots2.Count == 0)    //we have no shooting pivot, use the ship's center
		{	
			pivot = transform;
			
		}
		else if (pivots2.Count == 1)    //we have just one pivot for out main shots
		{
			pivot = pivots2[0];
			
		}
		else if (pivots2.Count == 2)    //we have 2 pivots - choose between them
		{	
			pivot = pivots2[lastPivot2IndexUsed];
			
			if (lastPivot2IndexUsed == 0) {
				lastPivot2IndexUsed = 1;
			}
			else if (lastPivot2IndexUsed == 1) {
				lastPivot2IndexUsed = 0;
			}
		}

		lastBigShotTimestamp = Time.time; //save timestamp
		Shoot(i, pivot);
	}
	
	public void Shoot(int projectileIndex, Transform pivot) {

		if (!ship || !photonView.isMine) {

			return;
		}

		ProjectileData projData = MonoSingleton<LocalShipDataBase>.
			instance.availableProjectiles[projectileIndex];

		// A press-and-hold shot blocks another of the same projectile id while it is still alive.
		if (activeShot && projData.use_press && 
		    activeShot.projectileData.id == projData.id) {
		
			return;
		}

		float energyCost 			= projData.energy_cost;

		if (shipData.energy < energyCost) {
			return;
		}

		GameObject projectilePrefab = Resources.Load("Projectile" + 
		                                             projectileIndex) as GameObject;

		GameObject projObj 			= PhotonNetwork.Instantiate(projectilePrefab.name, 
		                                                        pivot.position, 
		                                                        pivot.rotation, 
		                                                        0);
		// Index 13 projectiles keep collisions with the shooter's own collider. All others ignore
		// it.
		if (projectileIndex != 13) {
			
			Collider2D[] cols = projObj.GetComponentsInChildren<Collider2D>();
			
			foreach (Collider2D c in cols) {
				Physics2D.IgnoreCollision(polyCollider, c);
			}
		}

		Projectile 	proj 	= projObj.GetComponent<Projectile>();
		
		if (isAI) 
		{
			// Uses the same rank scaling as AI hit points. The scaled damage goes into a new
			// ProjectileData, so the entry read from availableProjectiles is not written.
			float mult = Mathf.Pow(MonoSingleton<GamePlayerController>.instance.playerData.rank / 1200f, 4);
			
			projData = new ProjectileData(projData);
			projData.damage = Mathf.RoundToInt (projData.damage * mult);
			
		}
		proj.projectileData = new ProjectileData(projData);

		MonoSingleton<ProjectileController>.instance.Add(proj);
		
		proj.Shoot(this);
		
		if (projData.use_press) {
			activeShot = proj;
		}
	}

	/// <summary>
	/// Gets hit by another ship (used locally)
	/// </summary>
	/// <param name="hitAmount">Adjusts the ship's HP</param>
	public void GetHit(float hitAmount) {


		// If gameplay is over/not in progress/never started yet
		// we won't get hit/destroyed

		if (shipData.hp <= 0 || 
		    MonoSingleton<GameController>.instance.currentMatchState != MatchState.InProgress) {

			return;
		}

		//	Get Hit!
		
		AdjustHP(-hitAmount, true);
		
		if (photonView.isMine && !isAI) {
			MonoSingleton<CameraController>.instance.ShakeMainCam(0.5f, 0.5f);
		}
	}

	/// <summary>
	/// Adjust the ship's HP.
	/// </summary>
	/// <param name="adj"> The value to adjust. </param>
	public void AdjustHP(float adj, bool showHud) {

		//dont take damage if our player is dead already

		if (MonoSingleton<GamePlayerController>.instance.playerData.lastGameResult != GameResult.None || 
		     isShielded == true) 

		{
			return;
		}

		photonView.RPC("AdjustHPRPC", PhotonTargets.All, adj, showHud);
	}
	
	[PunRPC] public void AdjustHPRPC(float adj, bool showHud) {

		// Runs on every client. Only the owner triggers death, in the check below.
		shipData.hp += adj;

		if (shipData.hp > shipData.max_hp){
			shipData.hp = shipData.max_hp;
		}

		if (shipData.hp < 0){
			shipData.hp = 0;
		}

		if (adj < 0) {
			PlayAudiance();
		}

		// Check if the ship died and blow it up!
		
		if (photonView.isMine && ship && shipData.hp <= 0) {
			OnShipDeath();
		}
		
		hpBar.value = shipData.hp / shipData.max_hp;

		UILabel hpLabel = photonView.isMine && !isAI ? 
			MonoSingleton<GUIController>.instance.playerHpLabel : 
				MonoSingleton<GUIController>.instance.enemyHpLabel;


		hpLabel.text = Mathf.RoundToInt(shipData.hp) + "/" + 
			Mathf.RoundToInt(shipData.max_hp);

		// Show the HUD to the appropriate player

		if (showHud) {

			GUIController guiController = MonoSingleton<GUIController>.instance;

            if (PhotonNetwork.offlineMode)
            {
                // Offline both ships belong to this client, so the AI flag picks the HUD.
                hudText = isAI ? guiController.enemyHudText : guiController.playerHudText;
            }

            else
            {
                hudText = photonView.isMine ? guiController.playerHudText : guiController.enemyHudText;
            }

			Color hudColor = adj > 0 ? Color.green : Color.red;
			MonoSingleton<ShipTextSpawner>.instance.SpawnText(hudText.transform, adj.ToString(), hudColor);

		}
	}

	void PlayAudiance() {

		// At most one audience sound is pending, played 3 s after the first damage in a burst.
		if (!IsInvoking("AudianceInvoke")) {
			Invoke("AudianceInvoke", 3);
		}
	}

	void AudianceInvoke() {

		string audioClip = string.Empty;

		if (photonView.isMine && !isAI) {
			audioClip = "AUDIENCE_Bhoos";
		}
		else if (!photonView.isMine || isAI) {
			audioClip = "AUDIENCE_Claps_and_Cheers";
		}

		MasterAudio.PlaySoundAndForget(audioClip);
	}

	public void AdjustEnergy(float adj) {
		photonView.RPC("AdjustEnergyRPC", PhotonTargets.All, adj);
	}
	
	[PunRPC] public void AdjustEnergyRPC(float adj) {

		shipData.energy += adj;

		if (shipData.energy > shipData.max_energy){

			shipData.energy = shipData.max_energy;

		}

		if (shipData.energy <= 0){
			shipData.energy = 0;
		}

		if (energyBar) {
			energyBar.value = shipData.energy / shipData.max_energy;
		}
	}

	void OnShipDeath() {

		// Several hits can arrive before the death RPC lands. This guard makes the death run once.
		if (shipData.state == ShipData.State.Dead) {
			print("trying to kill already dead ship");
			return;
		}

		shipData.state = ShipData.State.Dead;

		// Update the clients about this ship's death

		photonView.RPC("OnShipDeathRPC", PhotonTargets.All);
	}

	[PunRPC] void OnShipDeathRPC() {

		StartCoroutine(OnShipDeathCR());
	}

	IEnumerator OnShipDeathCR() {

		// Set on every client so GetHit and both shots stop for the whole death sequence.
		MonoSingleton<GameController>.instance.currentMatchState = MatchState.None;
        
		// If for some reason, I don't have the ship - return		

		if (!ship) {
			yield break;
		}
		
		shipData.state 			= ShipData.State.Dead;
		
		// Blast the ship model apart!
		
		SpriteRenderer spriteRenderer = ship.GetComponent<SpriteRenderer>();
		Thor.SpriteBlaster.instance.Blast(spriteRenderer.sprite, ship.localToWorldMatrix);
		MasterAudio.PlaySound3DAtVector3AndForget("rpgExplosion", _transform.position);
		polyCollider.enabled 	= false;


		// No more velocity

		_rigidbody.velocity = Vector2.zero;

		// Instantiate a nice explosion

		GameObject shipExploPrefab = Resources.Load("Big Bang") as GameObject;
		GameObject explo = Instantiate(shipExploPrefab, _transform.position, _transform.rotation) as GameObject;

		Destroy (explo, 5);
		
		if (ship) {
			Destroy(ship.gameObject);
		}

		numOfDeadShips ++;
		
		yield return new WaitForSeconds(0.4f);

		// One of the ships died, increase nr of wins for win panel:
		if (!photonView.isMine || isAI) { 
			// A remote or AI ship died, so the local player gets the kill. winning_ships is
			// indexed by the kill count before it is incremented.
			MonoSingleton<GamePlayerController>.instance.battleResult.winning_ships[MonoSingleton<GamePlayerController>.instance.playerShipController.kills] = MonoSingleton<GamePlayerController>.instance.playerShipController.shipData.id;
			MonoSingleton<GamePlayerController>.instance.playerShipController.killStreak++; //we killed a ship so we increase its killstreak
			MonoSingleton<GamePlayerController>.instance.playerShipController.kills++;
			if (MonoSingleton<GamePlayerController>.instance.playerShipController.killStreak == 2)
			{
				MasterAudio.PlaySoundAndForget("VOICE_ROBOTIC_MALE_Kill_Double_stereo");
			}
			if (MonoSingleton<GamePlayerController>.instance.playerShipController.killStreak > 2)
			{
				MasterAudio.PlaySoundAndForget("VOICE_ROBOTIC_MALE_Kill_Triple_stereo");
			}
		} else {
			killStreak = 0; //reset killstreak because we died
		}

		// Don't change gamestate if game over
		
		if (MonoSingleton<GamePlayerController>.instance.playerData.lastGameResult == GameResult.None) {

			// Check if the match is about to end (one cycle in the future)

			if (photonView.isMine && numOfDeadShips >= 3) {

				GameShipController otherShip = MonoSingleton<GamePlayerController>.instance.enemyShipController;

				if (otherShip.ship != null) {
					GameOver(GameResult.loss);
					yield break;
				} 
				else if (!PhotonNetwork.offlineMode && otherShip.numOfDeadShips >= 3 && numOfDeadShips >= 3) {

					GameOver(GameResult.draw);
					MonoSingleton<GUIController>.instance.commentText.text = "Draw";
					print("draw");
					
					yield break;
					
				} else {
					
					GameOver(GameResult.loss);
					yield break;
				}
			}
		} else {
			print("already had a battle result");
			yield break;
		}
		
		// Wait 1 battle cycle

		yield return new WaitForSeconds (0.8f);
		
		if (MonoSingleton<GamePlayerController>.instance.playerData.lastGameResult != GameResult.None) {
			yield break;
		}
		
		// Wait 1 battle cycle

		yield return new WaitForSeconds (0.8f);

		if (MonoSingleton<GamePlayerController>.instance.playerData.lastGameResult != GameResult.None) {
			yield break;
		}


		// Don't reset the position and gamestate if a ship is destroyed

		if (MonoSingleton<GamePlayerController>.instance.playerShipController.numOfDeadShips >= 3 ||
		    MonoSingleton<GamePlayerController>.instance.enemyShipController.numOfDeadShips >= 3) {
			yield break;
		}

		// reset positions

		// The ship that was destroyed should be reset for local position
		
		if (!photonView.isMine || isAI) {
			MonoSingleton<GamePlayerController>.instance.playerShipController.ResetPosition();
		} else {
			ResetPosition();
		}

		// Only change gamestate if ourselves is the destroyed ship

		if (!photonView.isMine) {
			yield break;
		}

		// Set gamestate to ready
		
		MonoSingleton<GameController>.instance.OnReady();

		if (!isAI) {
			MonoSingleton<GUIController>.instance.OnRoundEnded();
		}
	}

	public void GameOver(GameResult result) {

		// Send the RPC to all of the clients
		// The result is inverted because all of the players will get the RPC

		if (PhotonNetwork.connected && photonView.isMine) {
			// Only the owner broadcasts when connected. Otherwise, as in offline mode or on a
			// non-owner, the result is applied on this client alone.
			photonView.RPC("GameOverRPC", PhotonTargets.All, (int)result);
		}
		else {
			GameOverRPC((int)result);
		}
	}

	[PunRPC] void GameOverRPC(int result) {

		// AI always loses :)

		if (isAI) {
			// For an AI ship the sent result is ignored and the GameController always receives
			// win.
			MonoSingleton<GameController>.instance.GameOver(GameResult.win);
			return;
		}

		// Get the actual value from the RPC

		GameResult gameResult = (GameResult)result;

		// Invert results if we are not the owner of the ship
		// result will be win/loss for all of the players

		if (!photonView.isMine) {

			if (gameResult == GameResult.win) {
				gameResult = GameResult.loss;
			}
			else if (gameResult == GameResult.loss) {
				gameResult = GameResult.win;
			}
		}

		MonoSingleton<GameController>.instance.GameOver(gameResult);
	}

	public virtual bool Deflect(Vector2 normal){

		// Allows at most one deflection per 0.1 s. bounceTimer grows in Update.
		if (bounceTimer < 0.1f){
			return false;
		}

		else {
			bounceTimer = 0;
			return true;
		}
	}

	[PunRPC] public void PlayEffetRPC(int effectNum){

		// Values outside the three handled modes do nothing.
		BorderController.BorderMode borderMode = (BorderController.BorderMode)effectNum;

		switch (borderMode)
		{
		case BorderController.BorderMode.Bounce:
			StartCoroutine (BounceEffect());
			break;

		case BorderController.BorderMode.Freeze:
			StartCoroutine (FreezeEffect());
			break;

		case BorderController.BorderMode.Burn:
			StartCoroutine (BurnEffect());
			break;
		}
	}

	IEnumerator FreezeEffect()
	{
		GameObject effect = Instantiate (Resources.Load ("iceEffect"), _transform.position, 
		                                _transform.transform.rotation) as GameObject;

		effect.transform.parent = _transform;

		var sound = MasterAudio.PlaySound3DAtTransform ("ICE_Cracking_Deep_loop_mono", _transform, 0.75f);
		// The ice loop and effect last 3 s, after which the looped sound must be stopped
		// explicitly.
		yield return new WaitForSeconds (3);
		MasterAudio.StopSoundGroupOfTransform(_transform, "ICE_Cracking_Deep_loop_mono");
		Destroy (effect);
	}

	IEnumerator BounceEffect()
	{
		//shake the border a bit
		iTween.ShakeScale (MonoSingleton<BorderController>.instance.borderLine.gameObject, Vector3.one*0.02f, 0.33f);

		//explosion sounds
		MasterAudio.PlaySound3DAtVector3AndForget("8BIT_RETRO_Jump_Glide_Up_Dual_Tone_Bounce_Deep_Fast_mono",_transform.position);
		yield break;


	}

	IEnumerator BurnEffect()
	{
		MasterAudio.PlaySound3DAtTransform ("L_Rose_fire", _transform, 0.6f);
		// Three hits of 3, one second apart, for 9 in total. Each hit is still subject to GetHit's
		// checks.
		for (int i=0; i<3; i++)
		{
			GetHit(3);

			ProjectileData proj = new ProjectileData();
			proj.hitSound = "explosion_player";
			proj.explosionName = "fireExplosionBase";

			string explosionName = proj.explosionName;
			string hitSoundName = proj.hitSound;
			
			GameObject explo = Instantiate (Resources.Load (explosionName), _transform.position, 
			                                _transform.rotation) as GameObject;
			Destroy (explo, 5);
			
			MasterAudio.PlaySound3DAtTransformAndForget(hitSoundName, null);
			
			yield return new WaitForSeconds(1);
		}
		MasterAudio.StopSoundGroupOfTransform(_transform, "L_Rose_fire");

	}

}
