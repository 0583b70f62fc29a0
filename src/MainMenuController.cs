/*
 * Drives the main menu: player stats, three tab screens and the crate slots. It uses PlayerPrefs
 * keys to tell which crates are new since the last refresh. UpdateDifference compares rank and
 * wins with saved values, and UpdatePlayerData fills the labels and slots. Opening or unlocking a
 * crate is requested from ServerController; OnOpenCrate and OnUnlockCrate then clear the slot and
 * spawn the open effect. SpawnResourceEffect animates currency icons before adding the amount to
 * its label.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MainMenuController : MonoSingleton<MainMenuController> {
    #region Fields
    public UILabel usernameLabel;
    public UILabel creditsAmountLabel;
    public UILabel crystalsAmountLabel;
    public UILabel rankLabel;

    public UI2DSprite battleSelection;
    public UI2DSprite shopSelection;
    public UI2DSprite upgradeSelection;

    public GameObject battleScreen;
    public GameObject shopScreen;
    public GameObject upgradeScreen;

    public Sprite selectedSprite;
    public Sprite unselectedSprite;

    public GameObject openCargoPrefab;
    private GameObject openCargo;

    public CrateSlot dailyCrate;
    public CrateSlotWins winsCrate;
    public CrateSlot[] crateSlots;
    public UnlockCargo unlockCargo;

    public HUDText hudTextMainMenu;

    public GameObject resourceCreditsPrefab;
    public GameObject resourceCrystalPrefab;
    public Transform creditTargetLocation;
    public Transform crystalTargetLocation;
    #endregion

    #region Logic
    /// <summary>
    /// When rank or wins differ from the saved values, the new value is saved but the data reverts
    /// to the saved one, so the labels still show the previous number. For example, saved rank 3
    /// and server rank 4 stores 4 but displays 3. The reverted data is written back to
    /// GamePlayerController. On first run, GetInt yields 0.
    /// </summary>
    public void UpdateDifference() {
        PlayerData mergePlayerData = MonoSingleton<GamePlayerController>.instance.playerData;

        int previousRank = PlayerPrefs.GetInt("Rank");
        int previousWins = PlayerPrefs.GetInt("Wins");

        if(mergePlayerData.rank != previousRank) {
            print("Rank updated!");
            PlayerPrefs.SetInt("Rank", mergePlayerData.rank);
            mergePlayerData.rank = previousRank;
        }
        
        if(mergePlayerData.consecutive_wins != previousWins) {
            print("Wins updated!");
            PlayerPrefs.SetInt("Wins", mergePlayerData.consecutive_wins);
            mergePlayerData.consecutive_wins = previousWins;
        }

        PlayerPrefs.Save();

        MonoSingleton<GamePlayerController>.instance.playerData = mergePlayerData;

        this.UpdatePlayerData(mergePlayerData);
    }

    /// <summary>
    /// The menu opens on the battle tab.
    /// </summary>
    public override void Init() {
        base.Init();

        this.OnClickBattle();
    }

    /// <summary>
    /// Blocks repeat GiftCrate requests until OnCrateGifted turns it back on.
    /// </summary>
    private bool enableGifting = true;
    public void UpdatePlayerData(PlayerData playerData) {
        this.usernameLabel.text = playerData.userName;
        this.creditsAmountLabel.text = playerData.credits.ToString();
        this.crystalsAmountLabel.text = playerData.crystals.ToString();
        this.rankLabel.text = playerData.rank.ToString();
        this.winsCrate.winsAmountLabel.text = playerData.consecutive_wins + "/5";

        // Empties every slot first, so slots without a matching crate end up blank.
        foreach(CrateSlot crateSlot in this.crateSlots) {
            crateSlot.UpdateCrateSlot(null);
        }
        this.dailyCrate.UpdateCrateSlot(null);
        this.winsCrate.UpdateCrateSlot(null);

        // On first run, seeds all six crate keys with 0. Only the DailyCrate key is checked.
        if(!PlayerPrefs.HasKey("DailyCrate")) {
            PlayerPrefs.SetInt("DailyCrate", 0);
            PlayerPrefs.SetInt("WinsCrate", 0);
            PlayerPrefs.SetInt("CrateSlot0", 0);
            PlayerPrefs.SetInt("CrateSlot1", 0);
            PlayerPrefs.SetInt("CrateSlot2", 0);
            PlayerPrefs.SetInt("CrateSlot3", 0);
        }

        // Reads the ids stored by the previous call before the loop below overwrites them, so new
        // crates can be detected.
        List<int> previousCrates = new List<int>();
        for(int i = 0; i < 4; i++) {
            previousCrates.Add(PlayerPrefs.GetInt("CrateSlot" + i));
        }

        // Type 10 fills the daily slot and type 11 the wins slot. Each plays its appear effect
        // only when the id differs from the one saved for that slot.
        foreach(CrateData crate in playerData.crates) {
            if(crate.crate_type == 10) {
                this.dailyCrate.UpdateCrateSlot(crate);

                if(PlayerPrefs.GetInt("DailyCrate") != crate.id) {
                    this.dailyCrate.ShowAppearEffect();
                }

                PlayerPrefs.SetInt("DailyCrate", crate.id);
            }
            if(crate.crate_type == 11) {
                this.winsCrate.winsAmountLabel.text = "5/5";
                this.winsCrate.UpdateCrateSlot(crate);

                if(PlayerPrefs.GetInt("WinsCrate") != crate.id) {
                    this.winsCrate.ShowAppearEffect();
                }

                PlayerPrefs.SetInt("WinsCrate", crate.id);
            }
        }

        // Crates with a type below 10 fill crateSlots in list order, skipping the special ones.
        // For example, types 10, 2, 5 put the type-2 crate in slot 0 and the type-5 crate in slot
        // 1.
        int playerDataCounter = 0;
        for(int i = 0; i < playerData.crates.Length; i++) {
            CrateData crate = playerData.crates[i];
            if(crate.crate_type < 10) {
                this.crateSlots[playerDataCounter].UpdateCrateSlot(crate);
                if(!previousCrates.Contains(crate.id)) {
                    this.crateSlots[playerDataCounter].ShowAppearEffect();
                }

                PlayerPrefs.SetInt("CrateSlot" + playerDataCounter, crate.id);

                playerDataCounter++;
            }
        }
        for(int i = playerDataCounter; i < this.crateSlots.Length; i++) {
            this.crateSlots[i].UpdateCrateSlot(null);
        }

        PlayerPrefs.Save();
    }

    public void GiftCrate() {
        if(!this.enableGifting) { return; }
        MonoSingleton<ServerController>.instance.GiftCrate(this.gameObject);
        this.enableGifting = false;
    }

    public void OnCrateGifted() {
        this.enableGifting = true;
    }

    /// <summary>
    /// Each tab handler swaps the sprites, shows one screen, saves the tab name and moves the
    /// background camera: 0 for shop, 1 for battle, 2 for upgrade.
    /// </summary>
    public void OnClickShop() {
        this.battleSelection.sprite2D = this.unselectedSprite;
        this.shopSelection.sprite2D = this.selectedSprite;
        this.upgradeSelection.sprite2D = this.unselectedSprite;

        this.battleScreen.gameObject.SetActive(false);
        this.shopScreen.gameObject.SetActive(true);
        this.upgradeScreen.gameObject.SetActive(false);

        PlayerPrefs.SetString("MainMenuScreenSelection", "Shop");

        MonoSingleton<CameraController>.instance.MoveBackgroundCamera(0);
    }

    public void OnClickBattle() {
        this.battleSelection.sprite2D = this.selectedSprite;
        this.shopSelection.sprite2D = this.unselectedSprite;
        this.upgradeSelection.sprite2D = this.unselectedSprite;

        this.battleScreen.gameObject.SetActive(true);
        this.shopScreen.gameObject.SetActive(false);
        this.upgradeScreen.gameObject.SetActive(false);

        PlayerPrefs.SetString("MainMenuScreenSelection", "Battle");

        MonoSingleton<CameraController>.instance.MoveBackgroundCamera(1);
    }

    public void OnClickUpgrade() {
        this.battleSelection.sprite2D = this.unselectedSprite;
        this.shopSelection.sprite2D = this.unselectedSprite;
        this.upgradeSelection.sprite2D = this.selectedSprite;

        this.battleScreen.gameObject.SetActive(false);
        this.shopScreen.gameObject.SetActive(false);
        this.upgradeScreen.gameObject.SetActive(true);

        PlayerPrefs.SetString("MainMenuScreenSelection", "Upgrade");

        MonoSingleton<CameraController>.instance.MoveBackgroundCamera(2);
    }

    public void OpenUnlockCargoWindow(CrateSlot crateSlot) {
        this.unlockCargo.gameObject.SetActive(true);
        this.unlockCargo.Init(crateSlot);
    }

    /// <summary>
    /// Sends the request only while no open-effect object exists; openCargo is assigned in
    /// OnOpenCrate.
    /// </summary>
    public void SpawnCrate(CrateData crateData) {
        if(this.openCargo == null) {
            MonoSingleton<ServerController>.instance.OpenCrate(crateData.id.ToString(), crateData.crate_type, this);
        } else {
            print("openCargo != null");
        }
    }

    public void UnlockCrate(CrateData crateData) {
        if(this.openCargo == null) {
            MonoSingleton<ServerController>.instance.UnlockCrate(crateData.id.ToString(), crateData.crate_type, this);
        } else {
            print("openCargo != null");
        }
    }

    /// <summary>
    /// Unlocking ends on the same path as opening.
    /// </summary>
    public void OnUnlockCrate(string crate_id, int crate_type, CardInCrate[] cardsInCrate) {
        this.OnOpenCrate(crate_id, crate_type, cardsInCrate);
    }

    public void OnOpenCrate(string crate_id, int crate_type, CardInCrate[] cardsInCrate) {
        foreach(CrateSlot crateSlot in this.crateSlots) {
            // Ids are compared as strings because crate_id arrives as text.
            if(crateSlot != null && crateSlot.crateData != null && crateSlot.crateData.id.ToString() == crate_id) {
                crateSlot.UpdateCrateSlot(null);
            }
        }
        if(this.dailyCrate.crateData != null && this.dailyCrate.crateData.id.ToString() == crate_id) {
            this.dailyCrate.UpdateCrateSlot(null);
        }
        if(this.winsCrate.crateData != null && this.winsCrate.crateData.id.ToString() == crate_id) {
            this.winsCrate.UpdateCrateSlot(null);
        }

        this.openCargo = NGUITools.AddChild(this.gameObject, this.openCargoPrefab);
        if(!this.openCargo.activeSelf) {
            this.openCargo.SetActive(true);
        }

        this.openCargo.GetComponent<OpenEffect>().Init(crate_type, cardsInCrate);

        // FT_OpenCrate records that the first-time analytics event was sent; later opens send the
        // regular event.
        if(!PlayerPrefs.HasKey("FT_OpenCrate")) {
            PlayerPrefs.SetInt("FT_OpenCrate", 1);
            MonoSingleton<AnalyticsController>.instance.FirstTime_OpenCrate();
        } else {
            MonoSingleton<AnalyticsController>.instance.OpenCrate();
        }
    }

    public void SpawnResourceEffect(int type, Vector3 pos, int amountOfCurrency) {
        this.StartCoroutine(this.SpawnResourceEffectCR(type, pos, amountOfCurrency));
    }

    /// <summary>
    /// Spawns half the amount rounded up, clamped to 1–25, one icon every 0.033–0.13 s. For
    /// example, 7 gives 4 icons, 100 gives 25 and 0 gives 1. After one more second, it adds the
    /// full amount to the label and punches the label's scale.
    /// </summary>
    private IEnumerator SpawnResourceEffectCR(int type, Vector3 pos, int amountOfCurrency) {
        int spawnAmount = amountOfCurrency;

        spawnAmount = Mathf.CeilToInt(amountOfCurrency * 0.5f);

        if(spawnAmount == 0) { spawnAmount = 1; }
        if(spawnAmount > 25) { spawnAmount = 25; }

        for(int i = 0; i < spawnAmount; i++) {
            GameObject prefab = type == 0 ? this.resourceCreditsPrefab : this.resourceCrystalPrefab;
            // The icon is cloned under the prefab's parent, so the prefab needs a parent. Each
            // icon is destroyed after 3 s.
            GameObject go = NGUITools.AddChild(prefab.transform.parent.gameObject, prefab);
            go.SetActive(true);
            go.transform.position = pos + UnityEngine.Random.insideUnitSphere * 0.05f;
            Destroy(go, 3);

            yield return new WaitForSeconds(UnityEngine.Random.Range(0.033f, 0.13f));
        }

        yield return new WaitForSeconds(1.0f);

        if(type == 0) {
            // Adds to the number currently displayed rather than to playerData, so the label must
            // hold plain digits for int.Parse.
            this.creditsAmountLabel.text = (int.Parse(this.creditsAmountLabel.text) + amountOfCurrency).ToString();
        } else {
            this.crystalsAmountLabel.text = (int.Parse(this.crystalsAmountLabel.text) + amountOfCurrency).ToString();
        }
        iTween.PunchScale(
            type == 0 ? this.creditsAmountLabel.gameObject : this.crystalsAmountLabel.gameObject,
            Vector3.one * 0.5f,
            1.0f
        );
    }

    protected void Update() {
        if(Input.GetMouseButtonUp(0)) {
        }
    }
    #endregion
}
