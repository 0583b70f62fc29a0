/*
 * Fleet slot that makes itself the dock's selection when clicked.
 */
using UnityEngine;

public class FleetMenuItem : GameMenuItem
{
    public int index;

    void OnClick()
    {
        DockMenuController.instance.SelectShip(this);
    }
}
