/*
 * A field that appears around its spawn point: it is detached from any parent, scaled to
 * max_distance on both axes and removed after life_time. Shoot, ShootRPC, ProjectileHit and Show
 * are overridden as empty, so the base projectile behaviour for them does not run.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class ProjectilePrison : Projectile 
{
	public override void Awake()
	{
        projectileData.id = 13;
        base.Awake ();
        Show(true);

        Invoke("DestroyMe", projectileData.life_time);

        transform.parent = null;
        transform.localScale = new Vector3(projectileData.max_distance, projectileData.max_distance, 1f);
        _collider = GetComponentInChildren<Collider2D>();

        MasterAudio.PlaySound3DFollowTransformAndForget(projectileData.launchSound, transform);
    }

    public override void Shoot(GameShipController owner)
    {
    }

    public override void ShootRPC(Vector3 from, Vector3 to, float duration, double timeStamp)
    {
    }

    protected override void ProjectileHit(GameObject hitGO)
    {
	}

	public override void Show(bool show)
	{
	}
}
