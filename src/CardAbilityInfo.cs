/*
 * Fills an ability card's stat rows from an upgrade's data and hides the rows whose current value
 * is zero. InitAsUpgrade sets the base card, name and description. Then, for damage, distance and
 * speed, it either parks the row outside the grid and deactivates it, or activates the row under
 * the grid and writes its rounded value and next-level increment. A coroutine enables the grid a
 * frame later so it lays out only the rows present, and afterwards returns every row under the
 * grid.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CardAbilityInfo : Card
{
    public UILabel description;

    public UILabel damage;
    public UILabel damageAdd;

    public UILabel range;
    public UILabel rangeAdd;

    public UILabel speed;
    public UILabel speedAdd;

    public UILabel duration;
    public UILabel durationAdd;

    public UILabel cooldown;
    public UILabel cooldownAdd;

    /// <summary>
    /// Found lazily among the children on the first init and reused later; both InitAsUpgrade and
    /// ResetGrid depend on it.
    /// </summary>
    UIGrid grid;

    public override void InitAsUpgrade(Upgrade selectedUpgrade) {
        base.InitAsUpgrade(selectedUpgrade);

        mainNameLabel.text = selectedUpgrade.gameCardData.name;
        description.text = selectedUpgrade.gameCardData.description;

        int infoCount = 3;

        if(!grid) grid = GetComponentInChildren<UIGrid>();

        if (selectedUpgrade.playerCardData.damage == 0) {
            // Moving the row to the grid's parent keeps it out of the grid's child layout while it
            // is hidden.
            damage.transform.parent.SetParent(grid.transform.parent);
            damage.transform.parent.gameObject.SetActive(false);
            infoCount--;
        }
        else {
            damage.transform.parent.gameObject.SetActive(true);
            damage.transform.parent.SetParent(grid.transform);
            damage.text = Mathf.RoundToInt(selectedUpgrade.playerCardData.damage).ToString();
            damageAdd.text = "[+" + selectedUpgrade.playerCardData.next_damage.ToString("0.00") + "]";
        }
        if (selectedUpgrade.playerCardData.max_distance == 0) {
            duration.transform.parent.SetParent(grid.transform.parent);
            duration.transform.parent.gameObject.SetActive(false);
            infoCount--;
        }
        else {
            duration.transform.parent.gameObject.SetActive(true);
            duration.transform.parent.SetParent(grid.transform);
            // The duration row shows max_distance. For example, 12.4 becomes "12", and an
            // increment of 0.5 is shown as "[+0.50]".
            duration.text = Mathf.RoundToInt(selectedUpgrade.playerCardData.max_distance).ToString();
            durationAdd.text = "[+" + selectedUpgrade.playerCardData.next_max_distance.ToString("0.00") + "]";
        }
        if (selectedUpgrade.playerCardData.speed == 0) {
            speed.transform.parent.SetParent(grid.transform.parent);
            speed.transform.parent.gameObject.SetActive(false);
            infoCount--;
        }
        else {
            speed.transform.parent.gameObject.SetActive(true);
            speed.transform.parent.SetParent(grid.transform);
            speed.text = Mathf.RoundToInt(selectedUpgrade.playerCardData.speed).ToString();
            speedAdd.text = "[+" + selectedUpgrade.playerCardData.next_speed.ToString("0.00") + "]";
        }

        //give wait 1 frame for grid to start, then turn on after a frame to recalculate position
        StartCoroutine(ResetGrid());
    }

    IEnumerator ResetGrid() {
        yield return new WaitForEndOfFrame();
        grid.enabled = true;
        yield return new WaitForEndOfFrame();

        // This runs after layout, so hidden rows regain their grid parent before the next init
        // decides their visibility again.
        damage.transform.parent.SetParent(grid.transform);
        duration.transform.parent.SetParent(grid.transform);
        speed.transform.parent.SetParent(grid.transform);
    }
}
