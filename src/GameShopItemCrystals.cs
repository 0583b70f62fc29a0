/*
 * Shows a real-money crystals pack, using the store product named by productIdentifier.
 */
using UnityEngine;
using VoxelBusters.NativePlugins;

public class GameShopItemCrystals : GameShopItem {

    public int shop_crystals_id;
    public float productPrice;
    public VoxelBusters.NativePlugins.BillingProduct product;
    public string productIdentifier = "crystals1";

    /// <summary>
    /// Set false in OnEnable when the product or sign-in is missing. It only sets the button
    /// colour.
    /// </summary>
    private bool isSignedIn = true;

    public override void OnEnable() {
        base.OnEnable();
        GameBillingController billingController = MonoSingleton<GameShopController>.instance.billingController;
        isSignedIn = true;
        product = billingController.GetProduct(productIdentifier);
        // With no stored product or no signed-in user, the price is blank and the button grey.
        // Clicks still reach GameShopController, which shows the sign-in prompt.
        if (product == null || !NPBinding.GameServices.LocalUser.IsAuthenticated) { //player not logged in to google services
            priceLabel.text = string.Empty;
            isSignedIn = false;
        } else {
            productPrice = product.Price;
            priceLabel.text = product.LocalizedPrice;
        }
        nameLabel.text = product == null ? string.Empty : product.Description;
        buyButtonImage.color = isSignedIn ? Color.white : Color.grey;
    }

    public override void OnClickBuy() {
        base.OnClickBuy();
        MonoSingleton<GameShopController>.instance.OnClickBuy(this);
    }
}
