/*
 * Displays one player card in three contexts: the upgrade window, crate opening and the shop, each
 * filling labels and images from server and player card data into cardData. LateUpdate then
 * redraws the level bar, glow and upgrade button each frame from cardData and the player's
 * credits. OnClickUpgrade checks cards and credits, locks the card through waiting_for_response
 * and the button's collider, and asks ServerController to upgrade. OnCardUpgraded re-enables the
 * button and runs UpgradeCR, which reloads the upgrade data, replays effects and refreshes an open
 * shop before releasing the lock.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class Card : MonoBehaviour
{
    public CardData cardData;
    public UI2DSprite cardImage;
    public UI2DSprite level_fill_bar;
    public UILabel mainNameLabel;
    public UILabel featureLabel;
    public UILabel levelLabel;
    public UILabel levelPointsLabel;
    public UILabel costLabel;

    /// <summary>
    /// Set when an upgrade request starts and cleared when UpgradeCR ends or the card is
    /// re-enabled. While set, it blocks repeat requests and freezes the button colours.
    /// </summary>
    private bool waiting_for_response = false;

    /// <summary>
    /// Assigned only by InitAsUpgrade. UpgradeCR reads it, so the upgrade flow needs the card to
    /// have been set up as an upgrade.
    /// </summary>
    protected Upgrade selectedUpgrade;

    public UI2DSprite buttonUpgradeImage;
    public TweenAlpha lvlUpGlow;
    public GameObject lvlParent;

    //UI Show misc
    public UILabel labelCurrencyAmount;

    public ParticleSystem upgradeRing;
    public ParticleSystem[] stars;

    public virtual void OnEnable()
    {
        // Clearing the flag here lets a card that was hidden during a request accept clicks again.
        this.waiting_for_response = false;

        Animation anim = base.GetComponentInChildren <Animation> ();
        if (anim)
        {
            anim.Play();
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("UI_Animate_Hi-Tech_Appear_stereo", 1f, 0.7f, 0.1f, null);
        }
    }

    public virtual void InitAsUpgrade(Upgrade selectedUpgrade)
    {
        this.selectedUpgrade = selectedUpgrade;
        this.cardData = selectedUpgrade.playerCardData;
        this.cardImage.sprite2D = MonoSingleton<GameCardsController>.instance.GetCardSprite(this.cardData.card_id);
        // A missing player card is shown as level 1.
        this.levelLabel.text = (this.cardData == null)?"LEVEL 1":("LEVEL " + this.cardData.level);
        // The feature label is set only for Passive and Ability cards; other types keep whatever
        // text it had.
        if(selectedUpgrade.gameCardData.type == GameCardData.Type.Passive)
        {
            this.featureLabel.text = selectedUpgrade.gameCardData.type.ToString();
        }
        if (selectedUpgrade.gameCardData.type == GameCardData.Type.Ability)
        {
            this.featureLabel.text = MonoSingleton<GameCardsController>.instance.GetServerCardDataByShipId(selectedUpgrade.gameCardData.spaceship_id).name 
                + " " + selectedUpgrade.gameCardData.type;
        }
        // Only can_level_up decides the colour here; LateUpdate also takes credits into account
        // from the next frame on.
        this.buttonUpgradeImage.color = (this.cardData != null && this.cardData.can_level_up) ? Color.white : Color.grey;
        bool hasEnoughCredits = MonoSingleton<GamePlayerController>.instance.playerData.credits >= this.cardData.credits_to_upgrade;
        bool can_level_up = this.cardData != null && this.cardData.can_level_up && hasEnoughCredits;
        if (this.costLabel)
        {
            this.costLabel.text = this.cardData.credits_to_upgrade.ToString();
        }
        if (this.cardData != null && this.lvlUpGlow)
        {
            lvlUpGlow.gameObject.SetActive(cardData.can_level_up);
        }
    }

    public virtual void InitAsCrateCard(CardInCrate cardInCrate)
    {
        this.cardImage.sprite2D = MonoSingleton<GameCardsController>.instance.GetCardSprite(cardInCrate.card_id);
        // A missing sprite or player card is only logged, and setup carries on.
        if (this.cardImage.sprite2D == null)
        {
            print("couldnt find image for " + cardInCrate.card_id);
        }
        var pData = MonoSingleton<GamePlayerController>.instance.GetPlayerCard(cardInCrate.card_id);
        if(pData == null)
        {
            print("couldnt find player card!" + cardInCrate.card_id);
        }
        var sData = MonoSingleton<GameCardsController>.instance.GetServerCardData(cardInCrate.card_id);
        // cardData may become null here. The later null checks and LateUpdate's early return cover
        // that case.
        cardData = pData;
        if(sData.type == GameCardData.Type.Passive)
        {
            this.featureLabel.text = sData.type.ToString();
        }
        if(sData.type == GameCardData.Type.Ability)
        {
            var ship = MonoSingleton<GameCardsController>.instance.GetServerCardDataByShipId(sData.spaceship_id);
            if(ship == null)
            {
                print("user doesnt have ship");
                featureLabel.text = cardData.type;
            }
            else
            {
                this.featureLabel.text = ship.name + " " + cardData.type;
            }
        }
        if (sData.type == GameCardData.Type.Currency)
        {
            this.featureLabel.text = sData.type.ToString();
        }
        this.levelLabel.text = "LEVEL " + cardInCrate.level;
        this.mainNameLabel.text = sData.name;
        this.lvlParent.SetActive(true);
        // Cleared first so only Currency cards end up showing an amount.
        this.labelCurrencyAmount.text = string.Empty;

        if (pData != null)
        {
            this.levelPointsLabel.text = pData.amount + " / " + pData.cards_to_level_up;
            if (this.level_fill_bar)
            {
                // Owning 3 of 10 needed cards fills the bar to 0.3.
                this.level_fill_bar.fillAmount = ((float)pData.amount) / pData.cards_to_level_up;
            }
        }
        if (sData.type == GameCardData.Type.Currency)
        {
            lvlParent.SetActive(false);
            // The resource effect uses index 0 for server card id 10000 and 1 otherwise, placed at
            // the amount label's position.
            MonoSingleton<MainMenuController>.instance.SpawnResourceEffect(sData.id == 10000? 0 : 1,this.labelCurrencyAmount.transform.position, cardInCrate.amount);
            this.labelCurrencyAmount.text = cardInCrate.amount.ToString();
        }
        // An id of 0 is treated as no owned card, here and in OnClick.
        if (cardData != null && cardData.id != 0 && lvlUpGlow)
        {
            lvlUpGlow.gameObject.SetActive(cardData.can_level_up);
        }
    }

    public virtual void InitAsShopCard(GameShopItemCard gameShopItemCard)
    {
        this.cardData = gameShopItemCard.playerCardData;
        if (gameShopItemCard.gameCardData.type == GameCardData.Type.Passive)
        {
            this.featureLabel.text = gameShopItemCard.gameCardData.type.ToString();
        }
        if (gameShopItemCard.gameCardData.type == GameCardData.Type.Ability)
        {
            this.featureLabel.text = MonoSingleton<GameCardsController>.instance.GetServerCardDataByShipId(gameShopItemCard.gameCardData.spaceship_id).name 
                + " " + gameShopItemCard.gameCardData.type;
        }
        this.levelLabel.text = (this.cardData == null) ? "LEVEL 1" : ("LEVEL " + this.cardData.level);
        // Without a player card, the label shows 0/1.
        this.levelPointsLabel.text = (this.cardData == null) ? "0/1" : (this.cardData.amount + " / " + this.cardData.cards_to_level_up);
        this.mainNameLabel.text = gameShopItemCard.gameCardData.name;
        this.cardImage.sprite2D = MonoSingleton<GameCardsController>.instance.GetCardSprite(gameShopItemCard.card_id);
    }

    public virtual void LateUpdate()
    {
        if (this.level_fill_bar)
        {
            // Recomputed every frame, so the bar follows cardData after an upgrade without another
            // Init call.
            this.level_fill_bar.fillAmount = ((this.cardData == null) ? 0f : (((float)this.cardData.amount) / this.cardData.cards_to_level_up));
        }
        if (this.cardData == null)
        {
            return;
        }
        if (this.lvlUpGlow)
        {
            lvlUpGlow.gameObject.SetActive(cardData.can_level_up);
        }
        // While a request is pending, recolouring is skipped so the grey set by OnClickUpgrade
        // stays.
        if (!this.buttonUpgradeImage || this.waiting_for_response)
        {
            return;
        }
        // With 500 credits and credits_to_upgrade 800, the button greys even when can_level_up is
        // true.
        bool hasEnoughCredits = MonoSingleton<GamePlayerController>.instance.playerData.credits >= this.cardData.credits_to_upgrade;
        bool canUpgrade = this.cardData.can_level_up && hasEnoughCredits;
        this.buttonUpgradeImage.color = (canUpgrade ? Color.white : Color.grey);
        if (this.costLabel)
        {
            this.costLabel.color = ((canUpgrade) ? Color.white : Color.grey);
        }
        foreach (UI2DSprite sprite in this.buttonUpgradeImage.GetComponentsInChildren<UI2DSprite>())
        {
            sprite.color = (canUpgrade ? Color.white : Color.grey);
        }
        foreach (UILabel label in this.buttonUpgradeImage.GetComponentsInChildren<UILabel>())
        {
            label.color = (canUpgrade ? Color.white : Color.grey);
        }
    }

    public virtual void OnClickUpgrade()
    {
        bool hasEnoughCredits = MonoSingleton<GamePlayerController>.instance.playerData.credits >= this.cardData.credits_to_upgrade;
        if (!hasEnoughCredits || !this.cardData.can_level_up)
        {
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("UI_Error_Double_Note_Down_Muffled_Short_stereo", 1f, null, 0f, null);
            string msg = "Not enough cards to upgrade.";
            // Shortage of cards takes priority in the message; the credits message appears only
            // when the cards are enough.
            if (this.cardData.can_level_up && !hasEnoughCredits)
            {
                msg = "Not enough credits to upgrade.";
            }
            MonoSingleton<MainMenuController>.instance.hudTextMainMenu.Add(msg, Color.white, 1f);
            return;
        }
        // This check comes after validation, so a second click during a request still gets the
        // error sound if the checks fail.
        if (this.waiting_for_response)
        {
            return;
        }
        waiting_for_response = true;
        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("Cybernetic_Technology_Affirmation_11", 1f, null, 0f, null);
        // The collider stays disabled until OnCardUpgraded, so the button can't be clicked again
        // meanwhile.
        this.buttonUpgradeImage.GetComponent<BoxCollider>().enabled = false;
        this.buttonUpgradeImage.color = Color.grey;
        // Passes this card along with the player card's id.
        MonoSingleton<ServerController>.instance.UpgradeCard(this, this.cardData.id);
    }

    internal void OnCardUpgraded()
    {
        // Clicks are possible again, but waiting_for_response stays set until UpgradeCR finishes,
        // so a new request is ignored until then.
        this.buttonUpgradeImage.GetComponent<BoxCollider>().enabled = true;
        base.StartCoroutine(this.UpgradeCR());
    }

    protected virtual IEnumerator UpgradeCR()
    {
        // The upgrade object's name must parse as an integer card id, otherwise int.Parse throws a
        // FormatException.
        int id = int.Parse(this.selectedUpgrade.gameObject.name);
        // Reloads the upgrade entry with fresh server and player data before the card redraws from
        // it.
        this.selectedUpgrade.Init(MonoSingleton<GameCardsController>.instance.GetServerCardData(id), MonoSingleton<GamePlayerController>.instance.GetPlayerCard(id));
        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("calculations_n_text_spaced_02", 1f, null, 0f, null);
        this.InitAsUpgrade(this.selectedUpgrade);
        iTween.PunchScale(this.cardImage.gameObject, Vector3.one, 0.66f);

        if (this.upgradeRing)
        {
            this.upgradeRing.Play(true);
        }
        // With no star effects the coroutine ends here, clearing waiting_for_response but skipping
        // the shop refresh below.
        if (this.stars.Length == 0)
        {
            this.waiting_for_response = false;
            yield break;
        }
        int i = 0;
        while (i < this.stars.Length)
        {
            this.stars[i].Play();
            // Stars start 0.2 seconds apart, so three stars delay the shop refresh by about 0.6
            // seconds.
            yield return new WaitForSeconds(0.2f);
            i++;
        }
        // When the shop screen is open, its ship card is refreshed so it reflects the upgraded
        // card.
        if (MonoSingleton<MainMenuController>.instance.shopScreen.activeSelf)
        {
            CardBuyShips cardBuyShips = MonoSingleton<GameShopController>.instance.cardBuyShips;
            cardBuyShips.gameShopItemCard.OnEnable();
            if (cardBuyShips.gameObject.activeSelf)
            {
                cardBuyShips.Init(cardBuyShips.gameShopItemCard);
            }
        }
        this.waiting_for_response = false;
    }

    public virtual void OnClick()
    {
        // Opens the upgrade window only for an owned card; otherwise it plays the error sound.
        if (this.cardData != null && this.cardData.id != 0)
        {
            MonoSingleton<GameUpgradesController>.instance.OpenUpgradeWindw(this.cardData.card_id);
        }
        else
        {
                DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("UI_Error_Double_Note_Down_Muffled_Short_stereo", 1f, null, 0f, null);
        }
    }
}

/// <summary>
/// A serializable record of one player card's stats, with each next_ field paired with a current
/// one. Card reads id, card_id, type, level, amount, cards_to_level_up, can_level_up and
/// credits_to_upgrade.
/// </summary>
[System.Serializable]
public class CardData
{
    public int id;
    public int card_id;
    public int amount;
    public int amount_used;
    public int amount_total;
    public int level;
    public int spaceship_id;
    public int projectile_id;
    public string type;
    public string name;
    public float max_hp;
    public float next_max_hp;
    public float hp_regen;
    public float next_hp_regen;
    public float max_energy;
    public float next_max_energy;
    public float energy_regen;
    public float next_energy_regen;
    public float max_speed;
    public float next_max_speed;
    public float acceleration_speed;
    public float damage;
    public float next_damage;
    public float max_distance;
    public float next_max_distance;
    public float speed;
    public float next_speed;
    public int cards_to_level_up;
    public bool can_level_up;
    public int credits_to_upgrade;
}
