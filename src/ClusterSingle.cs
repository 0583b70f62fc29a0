/*
 * A Projectile whose Shoot override only calls the base version.
 */
using UnityEngine;

public class ClusterSingle : Projectile
{
    public override void Shoot(GameShipController owner) {
        base.Shoot(owner);
    }
}
