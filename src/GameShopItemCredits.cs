/*
 * Offers a fixed pack of credits bought with crystals. OnEnable reads the pack's amount and
 * crystal price from GameShopController.buy_credits_for_crystals at index shop_credits_id.
 * LateUpdate enables buying only while the player's crystals cover the price. CreditsForCrystals
 * holds one pack's credit amount and crystal price.
 */
using UnityEngine;

public class GameShopItemCredits : GameShopItem {

    public int shop_credits_id;
    public int amount;

    public override void OnEnable()
    {
        base.OnEnable();
        int credits_to_crystals_ratio = PlayerPrefs.GetInt("CreditsToCrystals");
        CreditsForCrystals[] creditsForCrystals = MonoSingleton<GameShopController>.instance.buy_credits_for_crystals;
        // shop_credits_id must be a valid index into that array, or this throws.
        amount = creditsForCrystals[shop_credits_id].amount;
        price = creditsForCrystals[shop_credits_id].price;
        priceLabel.text = price.ToString();
        nameLabel.text = amount + " CREDITS";
    }

    public override void LateUpdate() {
        base.LateUpdate();
        // The price is compared against crystals, not credits.
        bool enable = price <= MonoSingleton<GamePlayerController>.instance.playerData.crystals;

        EnableBuying(enable);
        foreach (var img in buyButtonImage.GetComponentsInChildren<UI2DSprite>()) {
            img.color = enable ? Color.white : Color.grey;
        }
        buyButtonImage.color = enable ? Color.white : Color.grey;
        priceLabel.color = enable ? Color.white : Color.grey;
    }

    public override void OnClickBuy()
    {
        base.OnClickBuy();
        if (!canBuy) {
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("UI_Error_Double_Note_Down_Muffled_Short_stereo");
            MonoSingleton<MainMenuController>.instance.hudTextMainMenu.Add("Not enough crystals.", Color.white, 1f);
        } else {
            MonoSingleton<GameShopController>.instance.OnClickBuy(this);
        }
    }
}

[System.Serializable]
public class CreditsForCrystals
{
    public int amount;
    public int price;
}
