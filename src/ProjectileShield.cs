/*
 * A shield built on the beam: it follows the ship and drains energy like ProjectileRay, but casts
 * no rays and keeps its scale at one. It sets the owner's isShielded flag in Shoot and clears it
 * when destroyed.
 */
using UnityEngine;

public class ProjectileShield : ProjectileRay
{
    public override void Awake()
    {
        base.Awake();
        transform.localScale = Vector3.one;
        theRay.localScale = Vector3.one;
    }

    public override void Shoot(GameShipController owner)
    {
        owner.isShielded = true;
        base.Shoot(owner);
    }

    protected override void DoBoxCast()
    {
    }

    public override void OnDestroy()
    {
        _owner.isShielded = false;
        base.OnDestroy();
    }

    public override void Update()
    {
        base.Update();
        transform.localScale = Vector3.one;
        theRay.localScale = Vector3.one;
    }
}
