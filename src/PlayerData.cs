/*
 * Serializable player profile with account fields, rank, fleets, currencies, cards, crates and
 * play stats. CreateFromJSON fills one from a JSON string with Unity's JsonUtility, matching keys
 * to field names.
 */
using UnityEngine;

[System.Serializable]
public class PlayerData
{
    public string userName;
    public string password;
    public string email;
    public int rank;
    public ShipData[] fleet;
    public ShipData[] currentMatchFleet;
    public GameResult lastGameResult;
    public int crystals;
    public int credits;
    public CardData[] cards;
    public CrateData[] crates;
    public int consecutive_wins;
    public bool useGoogle;
    public System.DateTime created;
    public int amount_games_played;
    public bool isPowerUser;

    public static PlayerData CreateFromJSON(string jsonString)
    {
        return JsonUtility.FromJson<PlayerData>(jsonString);
    }
}
