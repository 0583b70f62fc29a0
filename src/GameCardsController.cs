/*
 * Holds the card catalogue and the card sprites, and looks them up by linear search. Each lookup
 * returns the first match, or null when none matches. GameCardData describes one card: its id,
 * owning ship, kind, display text and base credit cost.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameCardsController : MonoSingleton<GameCardsController> {

    public GameCardData[] serverCards;

    public List<UpgradeShipSelection> allShipSelections;
    public List<Upgrade> allUpgrades;
    public Sprite[] cardSprites;

    public override void Init() {
        base.Init();
    }

    public GameCardData GetServerCardData(int id) {
        foreach (var serverCard in serverCards) {
            if (serverCard.id == id) {
                return serverCard;
            }
        }
        return null;
    }

    public Sprite GetCardSprite(int id) {
        // Sprites are matched by a name equal to the id in decimal, e.g. id 12 finds a sprite
        // named "12". Empty slots are skipped.
        foreach (var card in cardSprites) {
            if (card != null)
                if (card.name == id.ToString()) {
                    return card;
                }
        }
        return null;
    }
    public GameCardData GetServerCardDataByShipId(int shipId) {
        foreach (var serverCard in serverCards) {
            // Only spaceship cards are matched, so ability cards with the same spaceship_id are
            // ignored.
            if (serverCard.type == GameCardData.Type.Spaceship) {
                if (serverCard.spaceship_id == shipId) {
                    return serverCard;
                }
            }
        }
        return null;
    }
}

[System.Serializable]
public class GameCardData
{
    public int id;
    public int spaceship_id;
    public Type type;
    public string name;
    public string description;
    public int base_credits_cost;
    public enum Type
    {
        Spaceship,
        Ability,
        Passive,
        Currency
    }
}
