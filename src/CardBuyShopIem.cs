/*
 * Displays one shop entry that is bought with another currency and drives its purchase. The Init
 * methods set the entry's type, labels and sprite. FixedUpdate re-checks affordability by type on
 * each physics step: credits cost crystals, crystals are always buyable, and crates cost credits.
 * OnClickBuy locks the button and sends credit purchases to the server and crystal purchases to
 * the billing controller. The matching OnBuy callback plays feedback, spawns a resource effect and
 * re-runs the Init method, which clears the pending flag.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class CardBuyShopIem : MonoBehaviour
{
    public enum ShopItemType
    {
        Credits,
        Crystals,
        Crate
    }

    /// <summary>
    /// These arrays are indexed by the shop item's id. For example, shop_credits_id 2 picks the
    /// third sprite, so each array needs an entry for every id used.
    /// </summary>
    public Sprite[] creditsAmountSprites;
    public Sprite[] crystalsAmountSprites;
    public Sprite[] crateTypeSprites;

    public UILabel nameLabel;
    public UILabel costLabel;
    public UI2DSprite currencyTypeImage;

    public UI2DSprite shopItemImage;

    public UI2DSprite buttonImage;

    public ShopItemType type;

    public GameShopItem shopItem;

    bool waitingForResponse;

    public virtual void OnEnable()
    {
        Animation anim = GetComponentInChildren<Animation>();
        if (anim)
        {
            anim.Play();
            MasterAudio.PlaySoundAndForget("UI_Animate_Hi-Tech_Appear_stereo", 1, 0.7f, 0.1f);
        }
    }

    public void InitAsCredits(GameShopItemCredits shopItem)
    {
        this.shopItem = shopItem;
        type = ShopItemType.Credits;
        // The currency icon shows for credits, which are priced in crystals, and is hidden for
        // crystals, which go through billing.
        currencyTypeImage.enabled = true;

        costLabel.text = shopItem.priceLabel.text;
        nameLabel.text = shopItem.nameLabel.text;
        shopItemImage.sprite2D = creditsAmountSprites[shopItem.shop_credits_id];
        shopItemImage.MakePixelPerfect();

        bool canBuy = shopItem.price <= MonoSingleton<GamePlayerController>.instance.playerData.crystals;
        EnableBuyButton(canBuy);
        waitingForResponse = false;
    }

    public virtual void FixedUpdate()
    {
        // Skipping while a request is pending keeps the button locked instead of re-enabling it
        // here.
        if (shopItem == null || waitingForResponse) return;

        bool canBuy = false;
        switch (type)
        {
            case ShopItemType.Credits:
                canBuy = shopItem.price <= MonoSingleton<GamePlayerController>.instance.playerData.crystals;
                break;
            case ShopItemType.Crystals:
                canBuy = true;
                break;
            case ShopItemType.Crate:
                canBuy = shopItem.price <= MonoSingleton<GamePlayerController>.instance.playerData.credits;
                break;
        }
        EnableBuyButton(canBuy);

    }

    public void InitAsCrystals(GameShopItemCrystals shopItem)
    {
        this.shopItem = shopItem;
        type = ShopItemType.Crystals;
        currencyTypeImage.enabled = false;

        costLabel.text = shopItem.priceLabel.text;
        nameLabel.text = shopItem.nameLabel.text;
        shopItemImage.sprite2D = crystalsAmountSprites[shopItem.shop_crystals_id];
        shopItemImage.MakePixelPerfect();

        waitingForResponse = false;
        EnableBuyButton(true);
    }

    public void OnClickBuy()
    {
        if (waitingForResponse) return;

        waitingForResponse = true;

        EnableBuyButton(false);

        switch (type)
        {
            case ShopItemType.Credits:
                MonoSingleton<ServerController>.instance.BuyCredits(gameObject, (shopItem as GameShopItemCredits).amount);
                break;
            case ShopItemType.Crystals:
                MonoSingleton<GameShopController>.instance.billingController.BuyItem((shopItem as GameShopItemCrystals).product);
                break;
            case ShopItemType.Crate:
                break;
        }
    }

    public void OnBuyCredits()
    {
        MasterAudio.PlaySound("Glitched Coin to Bank 1");
        iTween.PunchScale(shopItemImage.gameObject, Vector3.one, 0.66f);
        // Effect kind 0 is used for credits and 1 for crystals; the crystals label is refreshed
        // because the credits were priced in crystals.
        MonoSingleton<MainMenuController>.instance.SpawnResourceEffect(0, costLabel.transform.position, (shopItem as GameShopItemCredits).amount);
        MonoSingleton<MainMenuController>.instance.crystalsAmountLabel.text = MonoSingleton<GamePlayerController>.instance.playerData.crystals.ToString();
        InitAsCredits(shopItem as GameShopItemCredits);
    }

    public void OnBuyCrystals()
    {
        MasterAudio.PlaySound("Glitched Coin to Bank 1");
        iTween.PunchScale(shopItemImage.gameObject, Vector3.one, 0.66f);
        string productName = (shopItem as GameShopItemCrystals).product.Name;
        // Takes the text before the first space as the amount; for example, a product named "500
        // Gems" yields 500. The name must start with a number followed by a space.
        string gemAmountString = productName.Substring(0, productName.IndexOf(" "));
        int gemAmount = int.Parse(gemAmountString);
        MonoSingleton<MainMenuController>.instance.SpawnResourceEffect(1, costLabel.transform.position, gemAmount);
        InitAsCrystals(shopItem as GameShopItemCrystals);
    }

    /// <summary>
    /// Colour and collider change together, so a greyed button also ignores clicks; the child
    /// sprites and the cost label follow the same state.
    /// </summary>
    void EnableBuyButton(bool enable)
    {
        buttonImage.color = enable ? Color.white : Color.grey;
        buttonImage.GetComponent<BoxCollider>().enabled = enable;
        costLabel.color = enable ? Color.white : Color.grey;
        foreach (UI2DSprite image in buttonImage.GetComponentsInChildren<UI2DSprite>()) image.color = enable ? Color.white : Color.grey;
    }
}
