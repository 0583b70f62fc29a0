/*
 * Shows one upgrade-card tile. OnEnable reads the card id from the object's name, looks up the
 * server card and the player's copy, and Init fades and labels the tile from them. An unowned card
 * gets half alpha, "LEVEL 1", "0/1", an empty bar and the normal back. An owned card gets its
 * level, its progress and an UPGRADE or INFO caption on the upgrade back. Clicks reach
 * GameUpgradesController only for owned cards.
 */
using UnityEngine;

public class Upgrade : MonoBehaviour 
{
    public UI2DSprite normalBack;
    public UI2DSprite upgradeBack;

    public UI2DSprite mainImage;
    public UI2DSprite level_bar_fill;

    public UILabel labelLevel;
    public UILabel labelPoints;
    public UILabel labelUpgradeOrInfo;

    public GameCardData gameCardData;
    public CardData playerCardData;

    UIWidget[] allWidgets;

    void Awake() 
    {
        // Collected once in Awake, which runs before OnEnable, so Init's fading covers every child
        // widget.
        allWidgets = GetComponentsInChildren<UIWidget>();
    }

    // Use this for initialization
    public void OnEnable () 
    {
        if (!labelUpgradeOrInfo)
        {
            labelUpgradeOrInfo = upgradeBack.GetComponentInChildren<UILabel>();
        }
        // The object's name must be an integer such as "12"; int.Parse throws on anything else.
        var upid = int.Parse(gameObject.name);
        Init(MonoSingleton<GameCardsController>.instance.GetServerCardData(upid),
             MonoSingleton<GamePlayerController>.instance.GetPlayerCard(upid));
        mainImage.sprite2D = MonoSingleton<GameUpgradesController>.instance.GetCardImageSprite(upid);
        // Setting the image one depth below the upgrade back draws it beneath that back.
        mainImage.depth = upgradeBack.depth - 1;
	}

    public void Init(GameCardData gameCardData, CardData playerCardData)
    {
        this.gameCardData = gameCardData;
        this.playerCardData = playerCardData;
        // Without server data the tile keeps its previous labels and back.
        if (gameCardData == null)
        {
            print(this.gameObject.name + " gameCardData == null ");
            return;
        }
        bool hasCard = playerCardData == null ? false : true;

        if (allWidgets != null && allWidgets.Length > 0)
        {
            foreach (UIWidget widget in allWidgets)
            {
                widget.alpha = hasCard ? 1 : 0.5f;
            }
        }


        labelLevel.text = hasCard ? "LEVEL " + playerCardData.level : "LEVEL 1";
        labelPoints.text = hasCard ? playerCardData.amount + "/" + playerCardData.cards_to_level_up :
                                      "0" + "/" + "1";
        level_bar_fill.fillAmount = hasCard ? playerCardData.amount / playerCardData.cards_to_level_up : 0;
        if (hasCard)
        {
            labelUpgradeOrInfo.text = playerCardData.can_level_up ? "UPGRADE" : "INFO";
        }
        ShowUpgradeBack(hasCard);
        
    }

    void FixedUpdate()
    {
        if (mainImage)
        {
            // Re-tints the image every physics step: grey without a player card, white with one.
            mainImage.color = playerCardData == null ? Color.grey : Color.white;
        }
    }

    public void ShowUpgradeBack(bool show)
    {
        normalBack.gameObject.SetActive(!show);
        upgradeBack.gameObject.SetActive(show);
    }

    void OnClick()
    {
        if (playerCardData == null)
        {
            return;
        }

        MonoSingleton<GameUpgradesController>.instance.OnClickUpgrade(this);
    }
}
