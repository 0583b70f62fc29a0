/*
 * Fills a ship card's stat labels from an upgrade: each stat shows its current value rounded to an
 * integer beside the next-level increment in brackets with two decimals.
 */
using UnityEngine;

public class CardShipInfo : Card
{
    public UILabel description;

    public UILabel hp;
    public UILabel hpAdd;

    public UILabel hpRegen;
    public UILabel hpRegenAdd;

    public UILabel energy;
    public UILabel energyAdd;

    public UILabel energyRegen;
    public UILabel energyRegenAdd;

    public UILabel acceleration;
    public UILabel accelerationAdd;

    public UILabel maxSpeed;
    public UILabel maxSpeedAdd;

    public override void InitAsUpgrade(Upgrade selectedUpgrade) {
        base.InitAsUpgrade(selectedUpgrade);

        // The name and description come from the card's game data; the stats come from the
        // player's own card data.
        mainNameLabel.text = selectedUpgrade.gameCardData.name;
        description.text = selectedUpgrade.gameCardData.description;
        // For example, max_hp 149.6 shows "150", and next_max_hp 2.5 shows "[+2.50]".
        hp.text = Mathf.RoundToInt(selectedUpgrade.playerCardData.max_hp).ToString();
        hpAdd.text = "[+" + selectedUpgrade.playerCardData.next_max_hp.ToString("0.00") + "]";
        energy.text = Mathf.RoundToInt(selectedUpgrade.playerCardData.max_energy).ToString();
        energyAdd.text = "[+" + selectedUpgrade.playerCardData.next_max_energy.ToString("0.00") + "]";
        energyRegen.text = Mathf.RoundToInt(selectedUpgrade.playerCardData.energy_regen).ToString();
        energyRegenAdd.text = "[+" + selectedUpgrade.playerCardData.next_energy_regen.ToString("0.00") + "]";
        hpRegen.text = Mathf.RoundToInt(selectedUpgrade.playerCardData.hp_regen).ToString();
        hpRegenAdd.text = "[+" + selectedUpgrade.playerCardData.next_hp_regen.ToString("0.00") + "]";
        maxSpeed.text = Mathf.RoundToInt(selectedUpgrade.playerCardData.max_speed).ToString();
        maxSpeedAdd.text = "[+" + selectedUpgrade.playerCardData.next_max_speed.ToString("0.00") + "]";
        acceleration.text = Mathf.RoundToInt(selectedUpgrade.playerCardData.acceleration_speed).ToString();
        // Acceleration gets no increment, so its add label is cleared rather than left showing old
        // text.
        accelerationAdd.text = string.Empty;
    }
}
