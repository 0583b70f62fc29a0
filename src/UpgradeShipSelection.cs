/*
 * Fades a ship entry to half alpha while the player owns no card for its shipId, and back to full
 * alpha once one appears, polling the player's card list every physics step. A click hands this
 * entry to GameUpgradesController.
 */
using UnityEngine;

public class UpgradeShipSelection : MonoBehaviour {

    public int shipId;
    public UI2DSprite shipImage;

    public GameObject shipUpgradesParent;

    public Upgrade[] upgrades;
    UIWidget[] allWidgets;

    /// <summary>
    /// Starting as true means the first check fades the entry when no card matches.
    /// </summary>
    bool isShowing = true; 

	void Awake () 
    {
        // Collects the ship's Upgrade tiles once, from shipUpgradesParent.
        upgrades = shipUpgradesParent.GetComponentsInChildren<Upgrade>();
        allWidgets = GetComponentsInChildren<UIWidget>();
	}
	
    void OnEnable()
    {
    }

    void FixedUpdate()
    {
        bool hasCard = PlayerHasCard();
        if (hasCard && !isShowing)
        {
            Show(true);
        }
        if (!hasCard && isShowing)
        {
            Show(false);
        }
    }

    bool PlayerHasCard()
    {
        CardData[] cards = MonoSingleton<GamePlayerController>.instance.playerData.cards;


        foreach (CardData card in cards)
        {
            if (card.spaceship_id == shipId)
                return true;
        }
        return false;
    }

    void OnClick()
    {
        MonoSingleton<GameUpgradesController>.instance.OnSelectShip(this);
    }

    void Show(bool show)
    {
        if (allWidgets != null && allWidgets.Length > 0)
        {
            foreach (UIWidget widget in allWidgets)
            {
                widget.alpha = show ? 1 : 0.5f;
            }
        }
        isShowing = show;
    }
}
