/*
 * Spawns and tracks networked power-ups during a match. Only the master client runs the spawn
 * loop. That loop picks a prefab and a free position, then sends an RPC so every client
 * instantiates the power-up, keyed by the network time of the spawn call. OnPickUp applies the
 * effect to the collecting ship and broadcasts a second RPC, so every client drops the entry and
 * animates it toward that ship. Init must run before any RPC arrives, since it creates the
 * dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GamePowerUpController : MonoSingleton<GamePowerUpController>
{
    public GameObject[] powerUpPrefabs;
    /// <summary>
    /// The key is the time stamp sent with the spawn RPC, so the same key names one power-up on
    /// every client; Add throws if two spawns carry the same stamp.
    /// </summary>
    public Dictionary<double, GamePowerUp> activePowerUps;

    GameObject powerUpsParent;

    #region init

    public override void Init()
    {
        base.Init();
        activePowerUps = new Dictionary<double, GamePowerUp>();
    }

    #endregion init

    public void OnMatchStart()
    {
        // Every client creates the parent here, because SpawnPowerUpRPC adds each power-up under
        // it.
        if (!powerUpsParent)
        {
            powerUpsParent = new GameObject("powerUpsParent");
        }

        if (PhotonNetwork.isMasterClient)
        {
            StartCoroutine(MatchCR());
        }
    }

    IEnumerator MatchCR()
    {
        float timer = 0;
        // The first spawn comes after 5 to 8 seconds and later ones every 3 to 6; cd is an int, so
        // waits are whole seconds.
        int cd = NGUITools.RandomRange(5, 8);
        while (true)
        {
            yield return null;
            timer += Time.deltaTime;
            if (timer >= cd)
            {
                cd = NGUITools.RandomRange(3, 6);
                timer = 0;
                // With seven or more active, this round is skipped, but the timer has already
                // reset.
                if (activePowerUps.Count > 6)
                    continue;
                var index = NGUITools.RandomRange(0,
                    powerUpPrefabs.Length - 1);
                Vector2 randPos = Vector2.zero;
                float dist1 = 0,
                    dist2 = 0;
                // Retries until the spot is at least 2.5 units from both ships and 4 from every
                // active power-up; a spot near a power-up retries without yielding.
                while (dist1 < 2.5f || dist2 < 2.5f)
                {
                    randPos = GetRandomPos();
                    bool tooClose = false;
                    foreach (GamePowerUp p in activePowerUps.Values)
                    {
                        float dist = Vector2.Distance(randPos,
                            p.transform.position);
                        if (dist < 4f)
                            tooClose = true;
                    }

                    if (tooClose) continue;
                    dist1 =
                        Vector2.Distance(randPos,
                            GamePlayerController.instance.playerShipController
                                .transform.position);
                    dist2 =
                        Vector2.Distance(randPos,
                            GamePlayerController.instance.enemyShipController
                                .transform.position);
                    // Each distance check waits a frame, so one search can span several frames.
                    yield return null;
                }

                SpawnPowerUp(index, randPos.x, randPos.y);
            }
        }
    }

    private Vector2 GetRandomPos()
    {
        // Example: x of 10 with a border scale.x of 0.5 gives 5, so the spawn area follows the
        // border's scale.
        float size = 12;
        var x = UnityEngine.Random.Range(-size, size);
        var y = UnityEngine.Random.Range(-size, size);
        Vector2 randPos = new Vector2(x, y);
        Vector3 scale = BorderController.instance.transform.localScale;
        randPos = new Vector2(x * scale.x, y * scale.y);
        return randPos;
    }

    public void SpawnPowerUp(int index, float x, float y)
    {
        // The target is all, including the master, so every client spawns through the same RPC.
        PhotonView.Get(this).RPC("SpawnPowerUpRPC", PhotonTargets.All,
            index, x, y, PhotonNetwork.time);
    }

    [PunRPC]
    public void SpawnPowerUpRPC(int index, float x, float y, double timeStamp)
    {
        if (powerUpPrefabs == null || index < 0 || index >= powerUpPrefabs.Length)
        {
            print("problem we dont have this power up prefab!");
            return;
        }

        GameObject prefab = powerUpPrefabs[index];
        var gObj = NGUITools.AddChild(powerUpsParent, prefab);
        gObj.transform.position = new Vector2(x, y);
        GamePowerUp gamePow = gObj.GetComponent<GamePowerUp>();
        gamePow.spawnTimeStamp = timeStamp;
        activePowerUps.Add(timeStamp, gamePow);
    }

    internal void OnPickUp(GamePowerUp gamePowerUp, Transform target)
    {
        // An entry removed by PickUpRPC is ignored here, so a power-up applies its effect once.
        if (!activePowerUps.ContainsValue(gamePowerUp))
            return;

        GameShipController controller = target.GetComponent<GameShipController>();

        switch (gamePowerUp.type)
        {
            case GamePowerUp.Type.HealPlayer:
                // Effects scale with the ship's maxima: with max_hp 500, a heal or a hit is 100.
                controller.AdjustHP(controller.shipData.max_hp * .2f, true);
                break;
            case GamePowerUp.Type.DamagePlayer:
                controller.GetHit(controller.shipData.max_hp * .2f);
                break;
            case GamePowerUp.Type.EnergyPlayer:
                controller.AdjustEnergy(controller.shipData.max_energy * .2f);
                break;
            case GamePowerUp.Type.BonusPlayer:
                controller.PowerUpBonus();
                break;

        }
        
        /*
         * because only one player controls the power up, (master client),
         * and because the player with the controller can be deciduous,
         * we will send a player ID instead of a bool isClone on the case
         * of single player mode e will send "-1"
         */
        int playerID = controller.photonView.ownerId;
        // In offline play an AI ship sends -1 instead of its owner ID.
        if (PhotonNetwork.offlineMode && controller.isAI) playerID = -1;
        PhotonView.Get(this).RPC("PickUpRPC", PhotonTargets.All,
                gamePowerUp.spawnTimeStamp, playerID);
    }

    [PunRPC]
    void PickUpRPC(double timeStamp, int targetPlayerId)
    {
        if (!activePowerUps.ContainsKey(timeStamp))
        {
            print("problem we dont have this power up!");
            return;
        }

        GamePowerUp gamePowerUp = null;
       var canGet= activePowerUps.TryGetValue(timeStamp, out gamePowerUp);
        if (!canGet)
        {
            print("problem we dont have this power up!");
            return;
        }
        // The local ship is chosen only when the sent ID equals the local player's ID; any other
        // value selects the enemy ship.
        GameShipController controller = PhotonNetwork.player.ID == targetPlayerId ? 
            GamePlayerController.instance.playerShipController 
            : GamePlayerController.instance.enemyShipController;

        // Disabling the trigger first blocks further pickups during the 0.2 s shrink; DestroyMe
        // runs at 0.33 s, after the shrink ends.
        gamePowerUp.triggerCollider.enabled = false;
        iTween.ScaleTo(gamePowerUp.gameObject,Vector3.one*.001f,.2f);
        gamePowerUp.moveToTarget = controller.transform;
        // Removing the entry frees a slot for the spawn loop's count check.
        activePowerUps.Remove(timeStamp);
        DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget(
            "Futuristic Alien Game Item Pick Up",gamePowerUp.transform);
        gamePowerUp.Invoke("DestroyMe", .33f);
    }
}
