/*
 * Serializable battle outcome, a win flag plus an int array, passed to analytics.
 */
using UnityEngine;

[System.Serializable]
public class BattleResult
{
    public bool isWin;
    public int[] winning_ships;
}
