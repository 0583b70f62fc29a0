/*
 * The random-ship entry; its click also goes to InGameFleetMenuController.Select.
 */
using UnityEngine;

public class AvailableShipsMenuItemRandom : AvailableShipsMenuItem {
    #region Transitions
    private void OnClick() {
        MonoSingleton<InGameFleetMenuController>.instance.Select(this);
    }
    #endregion
}
