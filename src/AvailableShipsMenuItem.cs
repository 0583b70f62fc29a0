/*
 * Selectable ship entry in the fleet menu. A click hands it to InGameFleetMenuController.Select,
 * and the controller can cover it or hide its child widgets.
 */
using UnityEngine;

public class AvailableShipsMenuItem : GameMenuItem {

    #region Fields
    private bool isDisabled;
    #endregion

    #region Transitions
    private void OnClick() {
        MonoSingleton<InGameFleetMenuController>.instance.Select(this);
    }
    #endregion

    #region Logic
    /// <summary>
    /// The flag prevents a second cover. The cover is drawn at depth 30, and the BoxCollider is
    /// disabled so clicks stop reaching OnClick.
    /// </summary>
    internal void DisableSelection() {
        if(this.isDisabled) { return; }
        this.isDisabled = true;

        GameObject prefab = Resources.Load("selection cover") as GameObject;
        GameObject cover = NGUITools.AddChild(this.gameObject, prefab);
        cover.GetComponent<UI2DSprite>().depth = 30;
        this.GetComponent<BoxCollider>().enabled = false;
    }

    internal void Show(bool show) {
        // GetComponentsInChildren also returns this object's own widget, so that one is filtered
        // out and stays enabled.
        UIWidget[] widgets = this.GetComponentsInChildren<UIWidget>();
        UIWidget myWidget = this.GetComponent<UIWidget>();

        foreach(UIWidget widget in widgets) {
            if(widget != myWidget) {
                widget.enabled = show;
            }
        }
    }
    #endregion
}
