/*
 * Shows one crate priced in crystals. OnEnable picks the crate data and the closed-crate sprite
 * for this slot. LateUpdate enables buying only while the player has enough crystals.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class GameShopItemCrate : GameShopItem {

    public UI2DSprite crateImage;

    public int shop_crate_id;
    public ShopCrateData shopCrateData;

    public override void OnEnable()
    {
        base.OnEnable();

        ShopCrateData[] crates = MonoSingleton<GameShopController>.instance.shopCrates;

        foreach(var crate in crates) {
            // Slot ids are offset by 20 from crate types, e.g. shop_crate_id 1 selects type 21.
            // The last match wins, and with no match shopCrateData keeps its previous value.
            if (crate.type == shop_crate_id + 20) {
                shopCrateData = crate;
            }
        }
        price = shopCrateData.crystal_cost;
        nameLabel.text = shopCrateData.name;
        priceLabel.text = shopCrateData.crystal_cost.ToString();

        Sprite[] closed_crates = MonoSingleton<GameShopController>.instance.crateSpritesClosed;
        foreach (var cc in closed_crates) {
            // Sprites are found by name, e.g. type 21 uses "closed21". With no match the image is
            // left unchanged.
            if (cc.name == "closed" + shopCrateData.type.ToString()) {
                crateImage.sprite2D = cc;
            }
        }
        crateImage.MakePixelPerfect();
    }

    public override void OnClickBuy() {
        base.OnClickBuy();
        if (!canBuy) {
            MasterAudio.PlaySoundAndForget("UI_Error_Double_Note_Down_Muffled_Short_stereo");
            MonoSingleton<MainMenuController>.instance.hudTextMainMenu.Add("Not enough crystals.", Color.white, 1f);
        } else {
            MonoSingleton<GameShopController>.instance.OnClickBuy(this);
        }
    }

    public override void LateUpdate() {
        base.LateUpdate();
        bool enable = price <= MonoSingleton<GamePlayerController>.instance.playerData.crystals;

        EnableBuying(enable);
        foreach (var img in buyButtonImage.GetComponentsInChildren<UI2DSprite>()) {
            img.color = enable ? Color.white : Color.grey;
        }
        buyButtonImage.color = enable ? Color.white : Color.grey;
        priceLabel.color = enable ? Color.white : Color.grey;
    }
}
