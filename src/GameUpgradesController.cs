/*
 * Drives the upgrades screen: tracks the selected ship, shows only that ship's upgrade panel, and
 * opens the ship or ability info window for an upgrade. Upgrades arrive by click through
 * OnClickUpgrade, or by card id through OpenUpgradeWindw. OpenUpgradeWindw finds the Upgrade
 * object named with that id.
 */
using UnityEngine;

public class GameUpgradesController : MonoSingleton<GameUpgradesController> {

    public Sprite[] cardImageSprites;

    public UpgradeShipSelection[] shipSelections;
    public UpgradeShipSelection currentShipSelection;
    public Upgrade currentUpgradeSelection;

    public Transform selectedSprite;

    public CardShipInfo cardShipInfo;
    public CardAbilityInfo cardAbilityInfo;
    public Upgrade[] allUpgrades;

    public override void Init() {
        base.Init();
    }

    void OnEnable()
    {
        // Each time the screen is enabled, the first ship is selected again.
        OnSelectShip(shipSelections[0]);
    }

    public void OnSelectShip(UpgradeShipSelection selection) {
        currentShipSelection = selection;
        selectedSprite.position = selection.shipImage.transform.position;
        // Only the panel of the selected ship stays active.
        foreach (var shipSel in shipSelections) {
            bool active = shipSel == selection;
            shipSel.shipUpgradesParent.SetActive(active);
        }
    }

    public Sprite GetCardImageSprite(int id) {
        foreach (var cg in cardImageSprites) {
            if (cg.name == id.ToString()) {
                return cg;
            }
        }
        return null;
    }

    internal void OnClickUpgrade(Upgrade selectedUpgrade) {
        OpenUpgradeWindow(selectedUpgrade);
    }

    public void ClearSelection() {
    }

    private void OpenUpgradeWindow(Upgrade selectedUpgrade) {
        // Chooses the window by card type; passive cards open nothing.
        if (selectedUpgrade.gameCardData.type == GameCardData.Type.Spaceship) {
            cardShipInfo.gameObject.SetActive(true);
            cardShipInfo.InitAsUpgrade(selectedUpgrade);
        } else if (selectedUpgrade.gameCardData.type == GameCardData.Type.Ability) {
            ShipData shipData = MonoSingleton<LocalShipDataBase>.instance.GetServerShip(selectedUpgrade.gameCardData.spaceship_id);
            cardAbilityInfo.gameObject.SetActive(true);
            cardAbilityInfo.InitAsUpgrade(selectedUpgrade);
        } else if (selectedUpgrade.gameCardData.type == GameCardData.Type.Passive) {

        }
    }

    public void OpenUpgradeWindw(int card_id) {
        Upgrade selectedUpgrade = null;
        foreach (Upgrade u in allUpgrades) {
            if (u.name == card_id.ToString()) {
                selectedUpgrade = u;
                break;
            }
        }
        if (selectedUpgrade == null) {
            print("couldnt find upgrade for card_id:" + card_id);
            return;
        }
        // OnEnable is run directly before OpenUpgradeWindow reads the upgrade's gameCardData.
        selectedUpgrade.OnEnable();
        OpenUpgradeWindow(selectedUpgrade);
    }
}
