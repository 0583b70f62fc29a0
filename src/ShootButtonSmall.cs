/*
 * Fires the ship's small weapon either on click or on press, depending on that weapon's use_press
 * flag.
 */
using UnityEngine;

public class ShootButtonSmall : ShootButton {
    /// <summary>
    /// A click fires only when use_press is false, so a weapon set to fire on press is not fired
    /// again when the click arrives.
    /// </summary>
    public void OnClick() {
        if (shipController.shipData == null)
            return;
        ProjectileData projectileData = MonoSingleton<LocalShipDataBase>.instance.availableProjectiles[shipController.shipData.projectile_small_index]; 
        if (projectileData.use_press)
            return;

        shipController.ShootSmall();
    }

    public override void OnPress(bool isPressed)
    {
        base.OnPress(isPressed);
        if (shipController.shipData == null)
            return;
        ProjectileData projectileData = MonoSingleton<LocalShipDataBase>.instance.availableProjectiles[shipController.shipData.projectile_small_index];
        if (projectileData == null)
            return;
        // A release (isPressed false) still updates the stored state in the base class but never
        // fires.
        if (isPressed && projectileData.use_press)
        {
            shipController.ShootSmall();
        }
    }
}
