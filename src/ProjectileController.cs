/*
 * Keeps a list of live projectiles; Remove prints a message instead of throwing when the
 * projectile is not listed, for example when it is removed twice.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProjectileController : MonoSingleton<ProjectileController> {

    public List<Projectile> activeProjectiles;

    public override void Init()
    {
        base.Init();
    }

    public void Add(Projectile projectile)
    {
        activeProjectiles.Add(projectile);
    }

    public void Remove(Projectile projectile)
    {
        if (activeProjectiles.Contains(projectile))
            activeProjectiles.Remove(projectile);
        else
            print("activeProjectiles.Contains(projectile) doesnt contain projecile when trying to remove");
    }
}
