/*
 * Same menu item, but a click selects the ship in DockMenuController.
 */
using UnityEngine;

public class AvailableShipsMenuItemDock : AvailableShipsMenuItem {
    #region Transitions
    private void OnClick() {
        MonoSingleton<DockMenuController>.instance.SelectShip(this);
    }
    #endregion
}
