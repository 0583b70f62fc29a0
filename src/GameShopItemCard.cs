/*
 * Shows one rotating shop card. OnEnable looks up which card sits in this slot in
 * GameShopController.rotatingCards, then fills name, level, progress and price from the catalogue
 * and the player's own copy. Each frame, LateUpdate compares the price with the player's credits,
 * greys the button and sets canBuy. OnClickBuy checks canBuy before opening the buy window.
 */
using UnityEngine;

public class GameShopItemCard : GameShopItem {

    public int rotating_card_id;
    public UI2DSprite mainImage;
    public UI2DSprite level_bar_fill;
    public UILabel labelLevel;
    public UILabel labelPoints;
    public GameCardData gameCardData;
    public CardData playerCardData;

    public int card_id;

    public override void OnEnable()
    {
        base.OnEnable();
        card_id = MonoSingleton<GameShopController>.instance.rotatingCards[rotating_card_id];
        Init(
            MonoSingleton<GameCardsController>.instance.GetServerCardData(card_id), 
            MonoSingleton<GamePlayerController>.instance.GetPlayerCard(card_id)
            );
        mainImage.sprite2D = MonoSingleton<GameUpgradesController>.instance.GetCardImageSprite(card_id);
        mainImage.MakePixelPerfect();
    }

    public void Init(GameCardData gameCardData, CardData playerCardData) {
        if (gameCardData == null) {
            print(gameObject.name + " gameCardData == null ");
            return;
        }
        mainImage.color = Color.white;
        // A card the player does not own is greyed, shown as level 1 with 0/1 progress, and priced
        // as if none are held.
        if (playerCardData == null) {
            mainImage.color = Color.grey;
        }
        
        this.gameCardData = gameCardData;
        this.playerCardData = playerCardData;

        labelLevel.text = playerCardData == null ? "LEVEL 1" : "LEVEL " + playerCardData.level.ToString();
        labelPoints.text = playerCardData == null ? "0/1" : playerCardData.amount.ToString() + "/" + playerCardData.cards_to_level_up;
        level_bar_fill.fillAmount = playerCardData == null ? 0 : playerCardData.amount / playerCardData.cards_to_level_up;

        nameLabel.text = gameCardData.name;
        price = CalcCardCost(gameCardData.base_credits_cost, playerCardData == null ? 0 : playerCardData.amount, 1);
        priceLabel.text = price.ToString();
    }

    public override void LateUpdate() {
        base.LateUpdate();
        // Recomputed every frame with float division, so the bar follows changes to the player's
        // card amount.
        level_bar_fill.fillAmount = playerCardData == null ? 0 : playerCardData.amount / (float)playerCardData.cards_to_level_up;
        bool enable = price <= MonoSingleton<GamePlayerController>.instance.playerData.credits;

        EnableBuying(enable);

        foreach (var img in buyButtonImage.GetComponentsInChildren<UI2DSprite>()) {
            img.color = enable ? Color.white : Color.grey;
        }
        buyButtonImage.color = enable ? Color.white : Color.grey;
        priceLabel.color = enable ? Color.white : Color.grey;
    }

    /// <summary>
    /// The k-th card held costs base_cost × k, and this sums those costs over the cards bought.
    /// Example: base 10, holding 2, buying 1 gives summands 3 and 0.5×10×(4×3 − 3×2) = 30. The
    /// result is truncated toward zero.
    /// </summary>
    public int CalcCardCost( float base_cost, int current_amount, int amount_to_buy) {
        int summands = current_amount + amount_to_buy;
        float costIter = 0.5f * base_cost * ((1 + summands) * summands - (1 + current_amount) * current_amount);
        return (int)costIter;
    }

    public override void OnClickBuy() {
        base.OnClickBuy();
        if (!canBuy) {
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("UI_Error_Double_Note_Down_Muffled_Short_stereo");
            MonoSingleton<MainMenuController>.instance.hudTextMainMenu.Add("Not enough credits.", Color.white, 1f);
        } else {
            MonoSingleton<GameShopController>.instance.OnClickBuy(this);
        }
    }
}
