using UnityEngine;

/// <summary>
/// Fleet menu slot; a null ShipData marks the slot empty and unclickable.
/// </summary>
public class InGameFleetMenuItem : GameMenuItem
{
    public UILabel shipNameLabel;
    public int index;

    public bool isEmpty;

    void OnClick() {
    }

    public override void Init(ShipData shipData) {
        Collider col = GetComponent<Collider>();

        // The collider is turned off so an empty slot takes no clicks; a later non-null Init
        // clears isEmpty again.
        if (shipData == null) {
            isEmpty = true;
            if (col)
                col.enabled = false;
            shipSprite.mainTexture = null;
        } else {
            isEmpty = false;
            if (col)
                col.enabled = true;
        }

        base.Init(shipData);

        // Falls back to the first child label when none is assigned.
        if (!shipNameLabel)
            shipNameLabel = GetComponentInChildren<UILabel>();

        if (shipData == null) {
            if (shipNameLabel)
                shipNameLabel.text = string.Empty;
            return;
        }

        if (shipNameLabel)
            shipNameLabel.text = shipData.name;
    }
}
