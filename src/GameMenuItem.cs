/*
 * Base menu item that holds a ship and shows its texture, loaded from Resources by prefab name.
 */
using UnityEngine;

public class GameMenuItem : MonoBehaviour
{
    public UITexture shipSprite;
    public ShipData shipData;

    public virtual void Init(ShipData shipData)
    {
        this.shipData = shipData;
        // A null ship clears the texture; an empty prefab name leaves the current texture in
        // place.
        if(this.shipData == null)
        {
            shipSprite.mainTexture = null;
            return;
        }
        if (shipData.prefabName != string.Empty)
        {
            shipSprite.mainTexture = Resources.Load(shipData.prefabName) as Texture;
        }
    }
}
