/*
 * A plain serializable record of one ship's stats, weapon slots, names and runtime state. The copy
 * constructor copies every field except state, which stays at Init, the enum's first value.
 */
using UnityEngine;

[System.Serializable]
public class ShipData 
{
    public enum State {
        Init,
        Idle,
        Moving,
        Dead
    }

    public int id;
    public int max_hp;
    public float hp;
    public int max_energy;
    public float energy;
    public float acceleration_speed;
    public float max_speed;
    public float rotation_speed;

    public int projectile_small_index;
    public int projectile_big_index;

    public string name;
    public string description;
    public float drag;
    public float hpRegen;
    public float energyRegen;
    public string prefabName;
    public string engineSound;
    public string enterSound;
    
    public State state;

    public ShipData() {}

    /// <summary>
    /// other must not be null, since every field is read from it; string fields end up referring to
    /// the same string objects.
    /// </summary>
    public ShipData(ShipData other) {
        id = other.id;
        max_hp = other.max_hp;
        hp = other.hp;
        max_energy = other.max_energy;
        energy = other.energy;
        acceleration_speed = other.acceleration_speed;
        max_speed = other.max_speed;
        rotation_speed = other.rotation_speed;

        projectile_small_index = other.projectile_small_index;
        projectile_big_index = other.projectile_big_index;

        name = other.name;
        description = other.description;
        drag = other.drag;
        hpRegen = other.hpRegen;
        energyRegen = other.energyRegen;
        prefabName = other.prefabName;
        engineSound = other.engineSound;
        enterSound = other.enterSound;
    }

    /// <summary>
    /// Builds a new instance through Unity's JsonUtility, which matches JSON keys to these public
    /// field names, such as max_hp or hpRegen, so the keys must match those names exactly.
    /// </summary>
    public static ShipData CreateFromJSON(string jsonString)
    {
        return JsonUtility.FromJson<ShipData>(jsonString);
    }
}
