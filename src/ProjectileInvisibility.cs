/*
 * Cloaks the firing ship while the shot lives by changing its sprite alpha and hiding its flame
 * child, and restores both when the shot is destroyed. On the owning player's client the ship
 * shows at half alpha, and elsewhere it is fully transparent. Setup finds the renderer and flame
 * and is retried from Update until they exist.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class ProjectileInvisibility : ProjectileRay {

	SpriteRenderer _ownerShipRenderer;
	GameObject _ownerTrail;

	float targetAlpha;

	float yVelocity = 0.0F;
    public float smoothTime = 0.3F;

    public override void Awake() {
        projectileData.id = 16;
        base.Awake();
    }

	void Setup() {
        if(!_owner.ship) {
            DestroyMe();
            return;
        }

		_ownerShipRenderer = _owner.ship.GetComponentInChildren<SpriteRenderer>();
		_ownerTrail = _ownerShipRenderer.transform.Find("flame").gameObject;
        // On the owning player's client the alpha is 0.5, and for remote copies and AI owners it
        // is 0.
        targetAlpha = photonView.isMine && !_owner.isAI  ? 0.5f : 0.0f;

		_ownerTrail.SetActive(false);
	}

	public override void Shoot(GameShipController owner) {
		base.Shoot(owner);

		Setup();
	}

    public override void Update() {
        if(!_owner) {
            _owner = MonoSingleton<GamePlayerController>.instance.enemyShipController;
            Setup();
        }

		if(!_ownerShipRenderer) {
            Setup();
            // No ship to cloak: Setup has removed the cloak.
            if(!_ownerShipRenderer)
                return;
        }

		// This check runs every frame, so the flame stays off while the ship is cloaked.
		if(_ownerTrail && _ownerTrail.activeSelf)
			_ownerTrail.SetActive(false);

		_ownerShipRenderer.color = new Color(_ownerShipRenderer.color.r, _ownerShipRenderer.color.g, _ownerShipRenderer.color.b,
		targetAlpha);

        base.Update();
    }

	public override void OnDestroy() {
		if(_owner)
			_owner.activeShot = null;

		//make them visible again
		targetAlpha = 1f;
        if(_ownerShipRenderer) {
		    _ownerShipRenderer.color = new Color(_ownerShipRenderer.color.r, _ownerShipRenderer.color.g, _ownerShipRenderer.color.b,
		    targetAlpha);
        }

		MasterAudio.PlaySound3DAtVector3AndForget(projectileData.launchSound, transform.position);
		if(_ownerTrail)
			_ownerTrail.SetActive(true);

		base.OnDestroy();
	}

    protected override void DoBoxCast() {
	}

}
