/*
 * Base for shop entries, holding the shared labels, price and buy flag. Subclasses fill these in
 * OnEnable and refresh them in LateUpdate.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameShopItem : MonoBehaviour {
    public UILabel nameLabel;
    public UILabel priceLabel;
    public int price;

    public UI2DSprite buyButtonImage;

    public BoxCollider[] buyColliders;

    public bool canBuy;
    public virtual void OnEnable()
    {
        buyColliders = GetComponentsInChildren<BoxCollider>();
        List<BoxCollider> colliders = new List<BoxCollider>(buyColliders);
        // Colliders whose name contains "disabled sound" are dropped. i steps back after each
        // removal, so the element that shifts into slot i is still checked.
        for (int i = 0; i < colliders.Count; i++) {
            if (colliders[i].name.Contains("disabled sound")) {
                colliders.RemoveAt(i);
                i--;
            }
        }
        buyColliders = colliders.ToArray();
    }

    public virtual void OnClickBuy() {
    }

    public virtual void LateUpdate() {
    }

    public void EnableBuying(bool enable) {
        canBuy = enable;
    }
}
