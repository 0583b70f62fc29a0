/*
 * Runs the dock screen. On enable it fills the available-ship items from the local database's
 * server ships, matching item i to ship i. When any menu item reports a click, it shows that
 * item's ship texture, name and description.
 */
using UnityEngine;

public class DockMenuController : MonoSingleton<DockMenuController>
{
    public AvailableShipsMenuItem[] availableShipsMenuItems;
    public FleetMenuItem[] myFleetMenuItems;
    public GameMenuItem selectedMenuItem;
    public ShipData selectedShipData;
    public UITexture shipSprite;
    public UILabel shipName;
    public UILabel shipDescription;

    private void OnEnable()
    {
        ShipData[] serverShips = MonoSingleton<LocalShipDataBase>.instance.serverShips.ToArray();
        for (int i = 0; i < serverShips.Length; i++)
        {
            availableShipsMenuItems[i].Init(serverShips[i]);
        }
    }

    public void SelectShip(GameMenuItem menuItem)
    {
        selectedMenuItem = menuItem;
        selectedShipData = selectedMenuItem.shipData;
        // The selection is stored even when the item has no ship, but the displayed texture and
        // labels stay as they were.
        if(selectedShipData == null)
        {
            return;
        }
        shipSprite.mainTexture = Resources.Load(selectedShipData.prefabName) as Texture;
        shipName.text = selectedShipData.name;
        shipDescription.text = selectedShipData.description;
    }
}
