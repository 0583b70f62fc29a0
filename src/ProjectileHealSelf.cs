/*
 * Heals the ship that fired it for as long as its button is held, or for an AI until its hp is
 * near full, and follows that ship every frame. On the owning client, Shoot starts a coroutine
 * that adds hp and spends energy every 0.25 seconds and stops when energy runs short. DestroyMe
 * stops this object's sounds and frees the ship's active shot slot.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class ProjectileHealSelf : Projectile {

    ShootButton button;

    public override void Awake() {
        projectileData.id = 10;
        base.Awake();
    }

    void Start() {
        MasterAudio.PlaySound3DFollowTransformAndForget(projectileData.launchSound, transform);
    }

	public override void Update () {
        base.Update();

        if(!_owner) {
            // Copies without an owner fall back to the enemy ship controller.
            _owner = MonoSingleton<GamePlayerController>.instance.enemyShipController;
        }

        Transform ownerTransform = _owner.transform;

        transform.position = ownerTransform.position;
        transform.rotation = ownerTransform.rotation;

        if(photonView && !photonView.isMine)
            return;

        if(_owner.isAI) {
            // The AI stops once its missing hp is less than 1.8 ticks of healing. For example,
            // with damage 10 it stops within 18 hp of max.
            if(Mathf.Abs(_owner.shipData.hp - _owner.shipData.max_hp) < projectileData.damage * 1.8f)
                DestroyMe();
        } else {
            if(!button.IsPressed()) {
                DestroyMe();
            }
        }    
	}

    public override void Shoot(GameShipController owner) {
        _owner = owner;

        if (photonView.isMine) {
            StartCoroutine(HealCR());

            GUIController guiContoller = MonoSingleton<GUIController>.instance;
            if (_owner.shipData.projectile_small_index == projectileData.id) {
                button = guiContoller.shootButtonSmall;
            } else {
                button = guiContoller.shootButtonBig;
            }
        }
    }

    IEnumerator HealCR() {
        // The first tick applies at once, before any wait, and needs a full tick of energy.
        if(_owner.shipData.energy < projectileData.energy_cost) {
            DestroyMe();
            yield break;
        }

        _owner.AdjustHP(projectileData.damage, true);
        _owner.AdjustEnergy(-projectileData.energy_cost);

        while(true) {
            yield return new WaitForSeconds(0.25f);

            if(_owner.shipData.energy < projectileData.energy_cost) {
                DestroyMe();
                yield break;
            }

            _owner.AdjustHP(projectileData.damage, true);
            _owner.AdjustEnergy(-projectileData.energy_cost);
        }
    }

	public override void ShootRPC(Vector3 from, Vector3 to, float duration, double timeStamp) {		

	}

	public override void Show(bool show) {
	}

    public override void DestroyMe() {
        MasterAudio.StopAllSoundsOfTransform(transform);
        _owner.activeShot = null;
        base.DestroyMe();
    }

}
