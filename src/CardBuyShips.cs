/*
 * Offers a card in two quantities for credits and sends the purchase to the server. OnEnable
 * caches the two button colliders, and Init fills the card and both prices. LateUpdate keeps each
 * button active only while the player's credits exceed its price. A click disables both buttons
 * until OnBuyCards, which refreshes the shop item, plays feedback and re-runs Init so the prices
 * are recomputed.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class CardBuyShips : MonoBehaviour {

    public Card sellingCard;

    public UILabel cost_for_1_label;
    public UILabel cost_for_100_label;

    /// <summary>
    /// Set by Init; LateUpdate compares the player's credits against these values.
    /// </summary>
    public int cost1;
    public int cost100;

    bool waitingForResponse;

    public GameShopItemCard gameShopItemCard;

    public UI2DSprite[] buttons;
    BoxCollider collider1;
    BoxCollider collider100;

    public GameObject buyTweenParent;

    void OnEnable() {
        waitingForResponse = false;

        // The colliders are cached here, so OnEnable must run before Init or EnableButtons use
        // them.
        collider1 = buttons[0].GetComponent<BoxCollider>();
        collider100 = buttons[1].GetComponent<BoxCollider>();

        Animation anim = GetComponentInChildren<Animation>();
        if (anim) {
            anim.Play();
            MasterAudio.PlaySoundAndForget("UI_Animate_Hi-Tech_Appear_stereo", 1, 0.7f, 0.1f);
        }
    }

    internal void Init(GameShopItemCard gameShopItemCard) {
        this.gameShopItemCard = gameShopItemCard;
        sellingCard.InitAsShopCard(gameShopItemCard);

        // The price depends on the base cost, on how many of the card the player owns (zero when
        // there is no player record) and on the quantity; the second button asks for 10 cards.
        cost1 = gameShopItemCard.CalcCardCost(gameShopItemCard.gameCardData.base_credits_cost, (gameShopItemCard.playerCardData == null) ? 0 : gameShopItemCard.playerCardData.amount, 1);
        cost100 = gameShopItemCard.CalcCardCost(gameShopItemCard.gameCardData.base_credits_cost, (gameShopItemCard.playerCardData == null) ? 0 : gameShopItemCard.playerCardData.amount, 10);
        cost_for_1_label.text = cost1.ToString();
        cost_for_100_label.text = cost100.ToString();

        EnableButtons(true);
    }

	public virtual void LateUpdate () {
        // While a request is pending this returns early, so the greyed state set by
        // EnableButtons(false) isn't overwritten.
        if (gameShopItemCard == null || waitingForResponse) return;

        PlayerData playerData = MonoSingleton<GamePlayerController>.instance.playerData;

        // The comparison is strict: with 100 credits and a cost of 100, the button stays disabled.
        var canBuy = playerData.credits > cost1;
        collider1.enabled = canBuy;
        buttons[0].color = canBuy ? Color.white : Color.grey;
        foreach (UI2DSprite image in buttons[0].GetComponentsInChildren<UI2DSprite>()) image.color = canBuy ? Color.white : Color.grey;
        cost_for_1_label.color = canBuy ? Color.white : Color.grey;

        canBuy = playerData.credits > cost100;
        collider100.enabled = canBuy;
        buttons[1].color = canBuy ? Color.white : Color.grey;
        cost_for_100_label.color = canBuy ? Color.white : Color.grey;
        foreach (UI2DSprite image in buttons[1].GetComponentsInChildren<UI2DSprite>()) image.color = canBuy ? Color.white : Color.grey;
    }

    public void OnClickBuy1() {
        if (waitingForResponse) return;
        waitingForResponse = true;

        MonoSingleton<ServerController>.instance.BuyCards(gameObject, gameShopItemCard.gameCardData.id, 1);

        EnableButtons(false);
    }

    public void OnClickBuy100() {
        if (waitingForResponse) return;

        waitingForResponse = true;

        MonoSingleton<ServerController>.instance.BuyCards(gameObject, gameShopItemCard.gameCardData.id, 10);

        EnableButtons(false);
    }

    public void OnBuyCards() {
        waitingForResponse = false;

        gameShopItemCard.OnEnable();

        EnableButtons(true);

        MasterAudio.PlaySoundAndForget("confirm_beepy_02");
        iTween.PunchScale(buyTweenParent.gameObject, Vector3.one * 0.77f, 0.66f);

        // Re-running Init recomputes both prices from the card's current owned amount and
        // re-enables the buttons.
        Init(gameShopItemCard);
	}

    private void EnableButtons(bool enable) {
        collider1.enabled = enable;
        buttons[0].color = enable ? Color.white : Color.grey;

        collider100.enabled = enable;
        buttons[1].color = enable ? Color.white : Color.grey;
    }
}
