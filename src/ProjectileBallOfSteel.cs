/*
 * Implements a charged shot that grows at the ship's nose while its fire button is held. Shoot, on
 * the owner, picks the small or big button and switches to Charging. Update keeps the ball at the
 * ship, grows its scale and drains energy until the scale reaches maxScale or energy runs low,
 * then switches to MaxCharge. Releasing the button, or the AI wait timing out, sends the base
 * ShootRPC; the override switches to Shot and turns the collider on. A ship hit scales damage by
 * the final size.
 */
using UnityEngine;

public class ProjectileBallOfSteel : Projectile 
{

    public enum State
    {
        None,
        Charging,
        MaxCharge,
        Shot
    }
    public State state;
    private ShootButton button;
    private ParticleScaler _scaler;
    private float _scale = 0.1f;
    public float scaleSpeedMod = 0.25f;
    public float maxScale = 2f;
    private float timer = 0f;

    public override void Awake()
    {
        // The id is set before base.Awake, so the database lookup always loads entry 9.
        projectileData.id = 9;

        _scaler = GetComponentInChildren<ParticleScaler>();
        _scaler.particleScale = _scale;
        base.Awake();
        // The collider is off while charging, so the ball at the nose cannot hit anything until it
        // is fired.
        _collider.enabled = false;
    }

	void Update ()
	{
        if (!_owner)
            _owner = MonoSingleton<GamePlayerController>.instance.enemyShipController;

        if (_owner.ship == null)
        {
            DestroyMe();
            return;
        }
        if (!_scaler)
            return;

        if (state == State.Shot)
        {
            _collider.enabled = true;
            return;
        }

        Transform ownerTransform = _owner.transform;
        transform.position = ownerTransform.position + ownerTransform.up;
        transform.rotation = ownerTransform.rotation;

        timer += Time.deltaTime;

        float energyCost = projectileData.energy_cost;

        // Scale grows by scaleSpeedMod each second, so going from 0.1 to 2 at 0.25 per second
        // takes 7.6 seconds. Meanwhile the owner pays ten times energy_cost each second.
        if (_scale < maxScale && _owner.shipData.energy > energyCost)
        {
            _scale += Time.deltaTime * scaleSpeedMod;
            if (_scale > maxScale)
                _scale = maxScale;

            _scaler.particleScale = _scale;

            if (photonView.isMine)
            {
                _owner.AdjustEnergy(-energyCost * Time.deltaTime * 10f);
            }
        }
        else if (photonView.isMine)
        {
            // This branch is also reached when energy runs out. ChangeState drops repeats, so the
            // MaxCharge RPC goes out once.
            ChangeState(State.MaxCharge);
        }

        if (!photonView.isMine)
            return;
        
        // The AI has no button: it fires once it has held the ball for aiWaitTime.
        if (_owner.isAI)
        {
            aiTimer += Time.deltaTime;
            if (aiTimer > aiWaitTime)
                ExecuteShoot();
            return;
        }

        // A human player fires by releasing the button picked in Shoot.
        if (!button.IsPressed())
        {
            ExecuteShoot();
        }
	}

    private void ExecuteShoot()
    {
        // Clearing the scaler makes later Update calls return early at the scaler check, so the
        // ball neither charges nor fires again while the state RPC is still on its way.
        _scaler = null;
        Vector3 from = transform.position;
        Vector3 to = from + transform.up * projectileData.max_distance;

        float duration = Vector3.Distance(from, to) / (projectileData.speed + _owner.GetComponent<Rigidbody2D>().velocity.magnitude);

        photonView.RPC("ShootRPC", PhotonTargets.All, from, to, duration, PhotonNetwork.time);
        PhotonNetwork.SendOutgoingCommands();
    }

    private void ChangeState(State newState)
    {
        // Repeat requests send no RPC, which keeps the charge sounds from restarting every frame.
        if (newState == state)
            return;

        photonView.RPC("ChangeStateRPC", PhotonTargets.All, (int)newState);
    }

    [PunRPC]
    public void ChangeStateRPC(int stateNum)
    {
        state = (State)stateNum;

        if (state == State.Charging)
        {
            DarkTonic.MasterAudio.MasterAudio.PlaySound3DFollowTransformAndForget("CHARGE_Complex_Wet_12_Semi_Up_2000ms_stereo", transform);
        }
        else if (state == State.MaxCharge)
        {
            DarkTonic.MasterAudio.MasterAudio.StopAllSoundsOfTransform(transform);
            DarkTonic.MasterAudio.MasterAudio.PlaySound3DFollowTransform("CHARGE_Complex_Wet_12_Semi_High_Loop_loop_stereo", transform);

        }
        else if (state == State.Shot)
        {
            DarkTonic.MasterAudio.MasterAudio.StopAllSoundsOfTransform(transform);
            DarkTonic.MasterAudio.MasterAudio.PlaySound3DFollowTransformAndForget("PLASMA_CANNON_Deep_Dropping_Tail_stereo", null);
            _collider.enabled = true;
        }
    }

    public override void Shoot(GameShipController owner)
    {
        if (photonView && !photonView.isMine)
            return;
        
        if (owner)
            _owner = owner;

        GUIController gui = MonoSingleton<GUIController>.instance;
        // The shot is tied to whichever fire button matches the ship's small-projectile slot; any
        // other id uses the big button.
        if(_owner.shipData.projectile_small_index == projectileData.id)
            button = gui.shootButtonSmall;
        else
            button = gui.shootButtonBig;


        ChangeState(State.Charging);
    }

    [PunRPC]
    public override void ShootRPC(Vector3 from, Vector3 to, float duration, double timeStamp)
    {
        _scaler = null;
        if (_owner)
            _owner.activeShot = null;


        DarkTonic.MasterAudio.MasterAudio.StopAllSoundsOfTransform(transform);

        _collider.enabled = true;
        // Only the owner sends the state change, as elsewhere, so it comes once to each client.
        if (photonView.isMine)
            ChangeState(State.Shot);
        base.ShootRPC(from, to, duration, timeStamp);
    }


    protected override void ProjectileHit(GameObject hitGO)
    {
        if (hitGO.layer == LayerMask.NameToLayer("Ships"))
        {
            // Damage scales with charge: base 10 becomes 20 at full size 2 but only 1 at the
            // starting 0.1. The collider is switched off so the ship takes the hit once.
            projectileData.damage *= _scale;
            _collider.enabled = false;
        }

        base.ProjectileHit(hitGO); 

    }
}
