/*
 * Shows a crate offer taken from a shop item and handles buying it with crystals. Init copies the
 * item's price, name, card range and image. FixedUpdate then greys out and disables the buy button
 * whenever the player's crystals fall below the price. A click sends one request to the server and
 * blocks further clicks until OnBuyCrate reports the new crate id, which is looked up among the
 * player's crates, spawned in the menu, and the panel closed.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class CardBuyCrate : MonoBehaviour
{
    public UILabel crate_type_label;
    public UILabel credits_amount_label;
    public UILabel cards_amount_label;
    public UILabel cost_label;

    public Sprite[] cargoSprites;
    public UI2DSprite cargoImage;

    public UI2DSprite buyButtonImage;
    public BoxCollider buyButtonCollider;

    GameShopItemCrate shopItem;
    bool waitingForResponse;

    public void OnEnable()
    {
        Animation anim = GetComponentInChildren<Animation>();
        if (anim)
        {
            anim.Play();
            MasterAudio.PlaySoundAndForget("UI_Animate_Hi-Tech_Appear_stereo", 1, 0.7f, 0.1f);
        }
    }

    public void Init(GameShopItemCrate shopItem)
    {
        this.shopItem = shopItem;

        cost_label.text = shopItem.priceLabel.text;

        crate_type_label.text = shopItem.shopCrateData.name;
        // Shows the card range as "min-max"; for example, 2 and 5 give "2-5".
        cards_amount_label.text = shopItem.shopCrateData.cards_given_min + "-" + shopItem.shopCrateData.cards_given_max;

        cargoImage.sprite2D = shopItem.crateImage.sprite2D;
        cargoImage.MakePixelPerfect();

        waitingForResponse = false;
    }

    public virtual void FixedUpdate()
    {
        if (shopItem == null) return;

        bool canBuy = shopItem.price <= MonoSingleton<GamePlayerController>.instance.playerData.crystals;
        buyButtonCollider.enabled = canBuy;
        foreach (UI2DSprite image in buyButtonImage.GetComponentsInChildren<UI2DSprite>()) image.color = canBuy ? Color.white : Color.grey;
        buyButtonImage.color = canBuy ? Color.white : Color.grey;
        cost_label.color = canBuy ? Color.white : Color.grey;
    }

    public void OnClickBuy()
    {
        // Stops repeat requests while one is pending; only Init or OnBuyCrate clear the flag.
        if (waitingForResponse) return;

        waitingForResponse = true;

        MonoSingleton<ServerController>.instance.BuyCrate(this, shopItem.shopCrateData.type);
    }

    public void OnBuyCrate(int crate_id)
    {
        CrateData[] crates = MonoSingleton<GamePlayerController>.instance.playerData.crates;
        CrateData playerCrate = null;
        foreach (CrateData crate in crates)
        {
            if (crate.id == crate_id)
            {
                playerCrate = crate;
                break;
            }
        }
        // If the id isn't found, no crate spawns, but the panel still closes and the flag is
        // cleared.
        if (playerCrate != null) MonoSingleton<MainMenuController>.instance.SpawnCrate(playerCrate);

        waitingForResponse = false;
        gameObject.SetActive(false);

        print("bought crate");
    }
}
