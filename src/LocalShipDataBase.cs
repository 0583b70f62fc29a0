/*
 * Holds the game's ship and projectile tables as a singleton. Init builds nine built-in ships and
 * nineteen projectiles in code. Each ship names its small and big weapon by position in the
 * projectile list. UpdateFromJSON builds a second ship list from a server message: each entry
 * starts as a copy of the built-in ship with the same id, and the server then overwrites its
 * stats, name and description. Lookups find ships by id, but the random pickers index the server
 * list by position, so Init must run before UpdateFromJSON, and UpdateFromJSON before any
 * server-list lookup.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using SimpleJSON;

public class LocalShipDataBase : MonoSingleton<LocalShipDataBase>
{
    /// <summary>
    /// Built-in ships, rebuilt by each Init call; each entry's id equals its position, 0 to 8.
    /// </summary>
    public List<ShipData> localShips;
    /// <summary>
    /// In this class only UpdateFromJSON assigns this list, replacing the whole list on each call;
    /// entries keep the order of the server's msgs array.
    /// </summary>
    public List<ShipData> serverShips;
    /// <summary>
    /// Read by position, not by a search on id: a ship's projectile_small_index and
    /// projectile_big_index, and the shoot buttons, index straight into this list, whose ids 0 to
    /// 18 match those positions.
    /// </summary>
    public List<ProjectileData> availableProjectiles;
    public GameObject[] projectilePrefabs;

    /// <summary>
    /// Ship indexes already handed out by GetRandomAIShip; cleared once all three are used.
    /// </summary>
    private List<int> lastRandomAiShips;

    /// <summary>
    /// Builds every table from scratch; calling it again discards the earlier lists, including the
    /// record of AI ships already handed out.
    /// </summary>
    public override void Init()
    {
        base.Init();

        localShips = new List<ShipData>();
        lastRandomAiShips = new List<int>();

        ShipData data = null;

        // ship 0
        data = new ShipData();
        data.name = "Big Green";
        data.description = "Strong bullets but short, has super power of little minions";
        // The server never supplies prefabName, engineSound or enterSound, so every server ship
        // keeps these three values from this table through the copy in UpdateFromJSON.
        data.prefabName = "ship1";
        data.max_hp = 200;
        data.max_energy = 200;
        data.max_speed = 10;
        data.rotation_speed = 5;
        data.acceleration_speed = 5;
        // Both indexes are positions in availableProjectiles, built further down; here 4 and 6
        // pick entries with use_press true, so both of this ship's buttons fire on press rather
        // than on click.
        data.projectile_small_index = 4;
        data.projectile_big_index = 6;
        data.drag = 1;
        data.hpRegen = 1; 
        data.energyRegen = 10; 
        data.engineSound = "SpaceShip_Engine_Small_Loop_00_seamless";
        data.enterSound = "WarpDrive_02";
        // The id must equal the list position and stay unique: GetLocalShip returns the first ship
        // with a matching id, and every ship_index in the server message must name one of these
        // ids.
        data.id = 0;
        localShips.Add(data);

        // ship 1
        data = new ShipData();
        data.name = "Fatso Blue Small";
        data.description = "?";
        data.prefabName = "ship2";
        data.max_hp = 200;
        data.max_energy = 200;
        data.max_speed = 10;
        data.rotation_speed = 5;
        data.acceleration_speed = 5;
        data.projectile_small_index = 3;
        data.projectile_big_index = 1;
        data.drag = 1;
        data.hpRegen = 1; 
        data.energyRegen = 10;
        data.engineSound = "SpaceShip_Engine_Small_Loop_00_seamless";
        data.enterSound = "WarpDrive_01";
        data.id = 1;
        localShips.Add(data);

        // ship 2
        data = new ShipData();
        data.name = "Big Blue";
        data.description = "Long Shots, hold and release for big big explosion, and super power shield";
        data.prefabName = "ship3";
        data.max_hp = 200;
        data.max_energy = 200;
        data.max_speed = 10;
        data.rotation_speed = 5;
        data.acceleration_speed = 5;
        data.projectile_small_index = 0;
        data.projectile_big_index = 1;
        data.drag = 1;
        data.hpRegen = 1; 
        data.energyRegen = 10;
        data.engineSound = "SpaceShip_Engine_Large_Loop_00_seamless";
        data.enterSound = "WarpDrive_00";
        data.id = 2;
        localShips.Add(data);

        // ship 3
        data = new ShipData();
        data.name = "Yeaht";
        data.description = "?";
        data.prefabName = "ship4";
        data.max_hp = 500;
        data.max_energy = 200;
        data.max_speed = 10;
        data.rotation_speed = 5;
        data.acceleration_speed = 5;
        data.projectile_small_index = 8;
        data.projectile_big_index = 7;
        data.drag = 1;
        data.hpRegen = 1; 
        data.energyRegen = 10; 
        data.engineSound = "SpaceShip_Engine_Small_Loop_00_seamless";
        data.enterSound = "Robot_Activated_00";
        data.id = 3;
        localShips.Add(data);

        // ship 4
        data = new ShipData();
        data.name = "Shipus Maximus";
        data.description = "?";
        data.prefabName = "ship5";
        data.max_hp = 200;
        data.max_energy = 200;
        data.max_speed = 10;
        data.rotation_speed = 5;
        data.acceleration_speed = 5;
        data.projectile_small_index = 0;
        data.projectile_big_index = 1;
        data.drag = 1;
        data.hpRegen = 1; 
        data.energyRegen = 10;
        data.engineSound = "SpaceShip_Engine_Small_Loop_00_seamless";
        data.enterSound = "Robot_Activated_00";
        data.id = 4;
        localShips.Add(data);

        // ship 5
        data = new ShipData();
        data.name = "The Titanic";
        data.description = "?";
        data.prefabName = "ship6";
        data.max_hp = 500;
        data.max_energy = 200;
        data.max_speed = 10;
        data.rotation_speed = 5;
        data.acceleration_speed = 5;
        data.projectile_small_index = 0;
        data.projectile_big_index = 1;
        data.drag = 1;
        data.hpRegen = 1; 
        data.energyRegen = 10; 
        data.engineSound = "SpaceShip_Engine_Large_Loop_00_seamless";
        data.enterSound = "Techno_Robotics_38";
        data.id = 5;
        localShips.Add(data);

        // ship 6
        data = new ShipData();
        data.name = "The Bistro";
        data.description = "Built like a steakhouse but handles like a bistro";
        data.prefabName = "ship7";
        data.max_hp = 300;
        data.max_energy = 200;
        data.max_speed = 5;
        data.rotation_speed = 1;
        data.acceleration_speed = 3;
        data.projectile_small_index = 0;
        data.projectile_big_index = 1;
        data.drag = 1;
        data.hpRegen = 1; 
        data.energyRegen = 10; 
        data.engineSound = "SpaceShip_Engine_Large_Loop_00_seamless";
        data.enterSound = "Robot_Talk_02";
        data.id = 6;
        localShips.Add(data);

        // ship 7
        data = new ShipData();
        data.name = "Planet Express";
        data.description = "?";
        data.prefabName = "ship8";
        data.max_hp = 100;
        data.max_energy = 200;
        data.max_speed = 20;
        data.rotation_speed = 10;
        data.acceleration_speed = 10;
        data.projectile_small_index = 0;
        data.projectile_big_index = 1;
        data.drag = 1;
        data.hpRegen = 1; 
        data.energyRegen = 10; 
        data.engineSound = "SpaceShip_Engine_Small_Loop_00_seamless";
        data.enterSound = "Robot_Talk_01";
        data.id = 7;
        localShips.Add(data);

        // ship 8
        data = new ShipData();
        data.name = "Conan";
        data.description = "?";
        data.prefabName = "ship9";
        data.max_hp = 200;
        data.max_energy = 200;
        data.max_speed = 5;
        data.rotation_speed = 2;
        data.acceleration_speed = 5;
        data.projectile_small_index = 0;
        data.projectile_big_index = 5;
        data.drag = 1;
        data.hpRegen = 1; 
        data.energyRegen = 10; 
        data.engineSound = "SpaceShip_Engine_Large_Loop_00_seamless";
        data.enterSound = "Robot_Talk_00";
        data.id = 8;
        localShips.Add(data);

        // Entries are added in id order, so id 0 lands at position 0 and id 18 at position 18;
        // use_press true makes the shoot buttons fire on press, false on click.
        availableProjectiles = new List<ProjectileData>();

        // Projectile00
        ProjectileData p = null; p = new ProjectileData(); p.aoe = 0; p.damage = 10; p.life_time = 1; p.max_distance = 20; p.speed = 10; p.energy_cost = 5; p.cooldown = 0.25f; p.id = 0; p.prefabName = "projectile0"; p.launchSound = "Laser_09"; p.hitSound = "explosion_enemy"; p.explosionName = "laser_explosion_big_0"; p.use_press = false; availableProjectiles.Add(p);
        // Projectile01
        p = new ProjectileData(); p.aoe = 0; p.damage = 30; p.life_time = 8; p.max_distance = 1000; p.speed = 10; p.energy_cost = 30; p.cooldown = 0.25f; p.id = 1; p.prefabName = "projectile1"; p.launchSound = "ROCKET_Launch_Deep_Slow_mono"; p.hitSound = "explosion_player"; p.explosionName = "explosion_big_0"; p.use_press = false; availableProjectiles.Add(p);
        // Projectile02
        p = new ProjectileData(); p.aoe = 0; p.damage = 30; p.life_time = 10; p.max_distance = 1000; p.speed = 1; p.energy_cost = 30; p.cooldown = 0.25f; p.id = 2; p.prefabName = "projectile2"; p.launchSound = "Laser_08"; p.hitSound = "explosion_player"; p.explosionName = "explosion_big_0"; p.use_press = false; availableProjectiles.Add(p);
        // Projectile03
        p = new ProjectileData(); p.aoe = 0; p.damage = 5; p.life_time = 20; p.speed = 10; p.max_distance = 20; p.energy_cost = 3; p.cooldown = 0.25f; p.id = 3; p.prefabName = "projectile3"; p.launchSound = "WEAPON_Gatling_Gun_01_mono"; p.hitSound = "explosion_enemy"; p.explosionName = "laser_explosion_big_0"; p.use_press = true; availableProjectiles.Add(p);
        // Projectile04
        p = new ProjectileData(); p.aoe = 0; p.damage = 15; p.life_time = 10; p.speed = 1; p.max_distance = 5; p.energy_cost = 20; p.cooldown = 0.25f; p.id = 4; p.prefabName = "projectile4"; p.launchSound = "WEAPON_Energy_Beam_01_loop_mono"; p.hitSound = "explosion_player"; p.explosionName = "explosion_big_0"; p.use_press = true; availableProjectiles.Add(p);
        // Projectile05
        p = new ProjectileData(); p.aoe = 0; p.damage = 30; p.life_time = 10; p.max_distance = 50; p.speed = 10; p.energy_cost = 30; p.cooldown = 0.25f; p.id =5; p.prefabName = "projectile5"; p.launchSound = "SHOCK_RIFLE_Deep_Dropping_Tail_01_mono"; p.hitSound = "explosion_player"; p.explosionName = "explosion_big_0"; p.use_press = true; availableProjectiles.Add(p);
        // Projectile06
        p = new ProjectileData(); p.aoe = 0; p.damage = 1; p.life_time = 10; p.speed = 1; p.max_distance = 1; p.energy_cost = 20; p.cooldown = 0.25f; p.id = 6; p.prefabName = "projectile6"; p.launchSound = "SpaceSounds_fx_22_shield"; p.hitSound = "explosion_player"; p.explosionName = "laser_explosion_big_0"; p.use_press = true; availableProjectiles.Add(p);
        // Projectile07
        p = new ProjectileData(); p.aoe = 0; p.damage = 1; p.life_time = 0; p.speed = 1; p.max_distance = 1000; p.energy_cost = 40; p.cooldown = 0.25f; p.id = 7; p.prefabName = "projectile7"; p.launchSound = "Warp_14"; p.hitSound = "explosion_player"; p.explosionName = "laser_explosion_big_0"; p.use_press = false; availableProjectiles.Add(p);
        // Projectile08
        p = new ProjectileData(); p.aoe = 0; p.damage = 5; p.life_time = 0; p.speed = 1; p.max_distance = 8; p.energy_cost = 5; p.cooldown = 0.25f; p.id = 8; p.prefabName = "projectile8"; p.launchSound = "WEAPON_Energy_Beam_05_loop_mono"; p.hitSound = "explosion_player"; p.explosionName = "laser_explosion_big_0"; p.use_press = true; availableProjectiles.Add(p);
        // Projectile09
        p = new ProjectileData(); p.aoe = 0; p.damage = 5; p.life_time = 100; p.speed = 5; p.max_distance = 100; p.energy_cost = 2; p.cooldown = 0.25f; p.id = 9; p.prefabName = "projectile9"; p.launchSound = "CHARGE_Complex_Wet_12_Semi_Down_500ms_stereo"; p.hitSound = "EXPLOSION_Medium_Impact_Long_Smooth_Rumbling_Tail_stereo"; p.explosionName = "lightningExplosionBase"; p.use_press = true; availableProjectiles.Add(p);
        // Projectile10
        p = new ProjectileData(); p.aoe = 0; p.damage = 10; p.life_time = 0; p.speed = 0; p.max_distance = 0; p.energy_cost = 10; p.cooldown = 0.25f; p.id = 10; p.prefabName = "projectile10"; p.launchSound = "COMPUTER_Sci-Fi_Processing_04_loop_mono"; p.hitSound = ""; p.explosionName = ""; p.use_press = true; availableProjectiles.Add(p);
        // Projectile11
        p = new ProjectileData(); p.aoe = 0; p.damage = 10; p.life_time = 0; p.speed = 0; p.max_distance = 0; p.energy_cost = 10; p.cooldown = 0.25f; p.id = 11; p.prefabName = "projectile11"; p.launchSound = "SpaceShip_Engine_Medium_Loop_00_seamless"; p.hitSound = ""; p.explosionName = ""; p.use_press = true; availableProjectiles.Add(p);
        // Projectile12
        p = new ProjectileData(); p.aoe = 0; p.damage = 50; p.life_time = 0; p.speed = 0; p.max_distance = 0; p.energy_cost = 10; p.cooldown = 0.25f; p.id = 12; p.prefabName = "projectile12"; p.launchSound = "Utilities-Mine or System activation-13"; p.hitSound = "explosion_player"; p.explosionName = "explosion_big_0"; p.use_press = false; availableProjectiles.Add(p);
        // Projectile13
        p = new ProjectileData(); p.aoe = 0; p.damage = 0; p.life_time = 0; p.speed = 0; p.max_distance = 0; p.energy_cost = 10; p.cooldown = 5f; p.id = 13; p.prefabName = "projectile13"; p.launchSound = "Shuttle_10"; p.hitSound = "Metal_Clang_13"; p.explosionName = "Dust"; p.use_press = false; availableProjectiles.Add(p);
        // Projectile14
        p = new ProjectileData(); p.aoe = 0; p.damage = 0; p.life_time = 0; p.speed = 0; p.max_distance = 0; p.energy_cost = 10; p.cooldown = 5f; p.id = 14; p.prefabName = "projectile14"; p.launchSound = "THRUSTER_Burning_Air_loop_mono"; p.hitSound = "explosion_player"; p.explosionName = "fireExplosionBase"; p.use_press = true; availableProjectiles.Add(p);
        // Projectile15
        p = new ProjectileData(); p.aoe = 0; p.damage = 0; p.life_time = 0; p.speed = 0; p.max_distance = 0; p.energy_cost = 10; p.cooldown = 5f; p.id = 15; p.prefabName = "projectile15"; p.launchSound = "BLASTER_Weak_Subtle_Distorted_stereo"; p.hitSound = "SPLASH_Big_Rumble_Noise_stereo"; p.explosionName = "plagueBlast"; p.use_press = false; availableProjectiles.Add(p);
        // Projectile16
        p = new ProjectileData(); p.aoe = 0; p.damage = 0; p.life_time = 0; p.speed = 0; p.max_distance = 0; p.energy_cost = 10; p.cooldown = 5f; p.id = 16; p.prefabName = "projectile16"; p.launchSound = "Heavy_Shifter_01"; p.hitSound = "explosion_player"; p.explosionName = "explosion_big_0"; p.use_press = true; availableProjectiles.Add(p);
        // Projectile17
        p = new ProjectileData(); p.aoe = 0; p.damage = 5; p.life_time = 20; p.speed = 10; p.max_distance = 20; p.energy_cost = 3; p.cooldown = 0.25f; p.id = 17; p.prefabName = "projectile17"; p.launchSound = "WEAPON_Gatling_Gun_01_mono"; p.hitSound = "explosion_enemy"; p.explosionName = "laser_explosion_big_0"; p.use_press = true; availableProjectiles.Add(p);
        // Projectile18
        p = new ProjectileData(); p.aoe = 0; p.damage = 5; p.life_time = 20; p.speed = 10; p.max_distance = 20; p.energy_cost = 3; p.cooldown = 0.25f; p.id = 18; p.prefabName = "projectile18"; p.launchSound = "WEAPON_Gatling_Gun_01_mono"; p.hitSound = "explosion_enemy"; p.explosionName = "laser_explosion_big_0"; p.use_press = true; availableProjectiles.Add(p);
        }
    /// <summary>
    /// Rebuilds serverShips from JSON text whose msgs array holds one object per ship; each
    /// object's ship_index picks the built-in template to start from.
    /// </summary>
    internal void UpdateFromJSON(string text)
     {
        JSONNode node = JSON.Parse(text);
        // A fresh list replaces the old one, so ships left out of the new message disappear, and
        // anything still holding the old list keeps the old entries.
        serverShips = new List<ShipData>();
        for (int i = 0; i < node["msgs"].Count; i++)
        {
            int shipIndex = node["msgs"][i]["ship_index"].AsInt;
            // ship_index must match a built-in id from 0 to 8; otherwise GetLocalShip returns null
            // and this copy constructor throws on it. Copying means server values never change the
            // entries in localShips.
            ShipData shipData = new ShipData(GetLocalShip(shipIndex));
            // The copy already carries this id; setting it again ties the server entry to
            // ship_index explicitly.
            shipData.id = shipIndex;
            // From here the server values overwrite stats, name and description; the JSON keys use
            // snake_case, so hp_regen feeds hpRegen and energy_regen feeds energyRegen.
            shipData.max_hp = node["msgs"][i]["max_hp"].AsInt;
            shipData.max_energy = node["msgs"][i]["max_energy"].AsInt;
            shipData.acceleration_speed = node["msgs"][i]["acceleration_speed"].AsFloat;
            shipData.max_speed = node["msgs"][i]["max_speed"].AsFloat;
            shipData.rotation_speed = node["msgs"][i]["rotation_speed"].AsFloat;
            shipData.projectile_small_index = node["msgs"][i]["projectile_small_index"].AsInt;
            shipData.projectile_big_index = node["msgs"][i]["projectile_big_index"].AsInt;
            // Text fields are read through Value, numeric ones through AsInt or AsFloat to match
            // each field's type.
            shipData.name = node["msgs"][i]["name"].Value;
            shipData.drag = node["msgs"][i]["drag"].AsFloat;
            shipData.hpRegen = node["msgs"][i]["hp_regen"].AsFloat;
            shipData.energyRegen = node["msgs"][i]["energy_regen"].AsFloat;
            shipData.description = node["msgs"][i]["description"].Value;
            // Added in message order, which is the order GetRandomShip and GetRandomAIShip index
            // by.
            serverShips.Add(shipData);
        }
    }

    /// <summary>
    /// Linear search by id, not by position; returns the first match, or null when no ship has that
    /// id, for example 9.
    /// </summary>
    public ShipData GetLocalShip(int shipIndex)
    {
        foreach (ShipData ship in localShips)
        {
            if (ship.id == shipIndex)
                return ship;
        }
        return null;
    }

    /// <summary>
    /// Same search over the server list, which UpdateFromJSON must have filled; if the message
    /// repeats a ship_index, the first entry wins.
    /// </summary>
    public ShipData GetServerShip(int shipIndex)
    {
        foreach (ShipData ship in serverShips)
        {
            if (ship.id == shipIndex)
                return ship;
        }
        return null;
    }

    /// <summary>
    /// NGUITools.RandomRange includes both bounds, so Count-1 as the upper bound lets any position
    /// be chosen: with 9 server ships it picks 0 to 8. An empty list gives index 0, which throws.
    /// </summary>
    public ShipData GetRandomShip() {
        return serverShips[NGUITools.RandomRange(0, serverShips.Count-1)];
    }

    /// <summary>
    /// Hands out server positions 1, 2 and 3 without repeats: each round of three calls returns
    /// each of them once, in random order, and then the round starts over.
    /// </summary>
    internal ShipData GetRandomAIShip()
    {
        // Draws 0, 1 or 2 (both bounds included); the mapping below shifts it up by one, so
        // position 0 is never chosen.
        int shipId = NGUITools.RandomRange(0, 2);
        int shipIndex = 0;

        if (shipId == 0) shipIndex = 1;
        if (shipId == 1) shipIndex = 2;
        if (shipId == 2) shipIndex = 3;

        // Retries by recursion; once all three indexes are used, the list starts over.
        if (lastRandomAiShips.Count >= 3)
            lastRandomAiShips.Clear();
        // Example: with positions 1 and 3 already used, draws of 0 or 2 recurse until a draw of 1
        // yields position 2; the list then holds three entries and the next call clears it first.
        if (lastRandomAiShips.Contains(shipIndex))
        {
            // The recursion ends because after the clearing check the list holds at most two used
            // positions, leaving at least one of the three free.
            return GetRandomAIShip();
        }
        
        lastRandomAiShips.Add(shipIndex);
        // Indexes by position, not by id, so serverShips needs at least four entries, and which
        // ship comes back depends on the server's message order.
        return serverShips[shipIndex];
    }
}
