/*
 * Runs the in-match ship picker. InitMenu fills the menu items from the server ship list, covers
 * ships already used, and preselects the first unused one. Select highlights an item and shows its
 * card text and picture, or a placeholder for the random entry, which leaves selectedShipData
 * null. GetSelectedShip then resolves the choice, drawing a random unused ship when it is null,
 * and records the id in usedShips so later rounds exclude it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InGameFleetMenuController : MonoSingleton<InGameFleetMenuController> {
    #region Fields
    public AvailableShipsMenuItem[] availableShipsMenuItems;
    public AvailableShipsMenuItemRandom randomSelectionItem;
    public UILabel selectedShipNameLabel;
    public UILabel selectedShipDescriptionLabel;
    public UITexture selectedShipTexture;

    private ShipData selectedShipData;
    public GameObject child;
    /// <summary>
    /// Ship ids handed out by GetSelectedShip. They persist across Show calls and are only reset by
    /// Init.
    /// </summary>
    private List<int> usedShips;

    public UILabel player1Label;
    public UILabel player2Label;
    #endregion

    #region Initialization
    public override void Init() {
        base.Init();

        this.usedShips = new List<int>();

        // Init hides the menu, so InitMenu first runs when Show(true) is called.
        this.Show(false);
    }

    public void InitMenu() {
        string botName = MonoSingleton<GameController>.instance.photonConnectionController.rankedBotName;
        // An empty rankedBotName falls back to "Trainer" offline. Online, the label shows the
        // first other player's name.
        string offlineName = botName == string.Empty ? "Trainer" : botName;
        string enemyName = PhotonNetwork.offlineMode ? offlineName : PhotonNetwork.otherPlayers[0].name;

        this.player1Label.text = PhotonNetwork.playerName;
        this.player2Label.text = enemyName;

        ShipData[] ships = MonoSingleton<LocalShipDataBase>.instance.serverShips.ToArray();
        for(int i = 0; i < ships.Length; i++) {
            // Items and server ships are paired by index, so availableShipsMenuItems needs at
            // least as many entries as there are server ships.
            this.availableShipsMenuItems[i].Init(ships[i]);

            if(this.usedShips.Contains(ships[i].id) && !this.availableShipsMenuItems[i].gameObject.Equals(this.randomSelectionItem.gameObject)) {
                this.availableShipsMenuItems[i].DisableSelection();
            }
        }

        int firstAvailableIndex = 0;
        // Advances until a ship id is not in usedShips. For example, if ships 0 and 1 are used,
        // item 2 is selected.
        for(; this.usedShips.Contains(ships[firstAvailableIndex].id); firstAvailableIndex++);
        this.Select(this.availableShipsMenuItems[firstAvailableIndex]);
    }
    #endregion

    #region Logic
    public void Select(AvailableShipsMenuItem menuItem) {
        // A used ship can't be selected again, but the random entry always can.
        if(this.usedShips.Contains(menuItem.shipData.id) && (menuItem != this.randomSelectionItem)) {
            print("usedShips.Contains(menuItem.shipData.id");
            return;
        }

        this.randomSelectionItem.GetComponent<UISprite>().color = Color.white;
        foreach(AvailableShipsMenuItem item in this.availableShipsMenuItems) {
            item.GetComponent<UISprite>().color = Color.white;
        }
        menuItem.GetComponent<UISprite>().color = Color.green;

        int shipId = menuItem.shipData.id;
        // The random entry clears selectedShipData, so GetSelectedShip makes the pick when it is
        // called.
        if (menuItem == this.randomSelectionItem) {
            this.selectedShipData = null;
            this.selectedShipNameLabel.text = "Random Spaceship";
            this.selectedShipDescriptionLabel.text = "I'm feeling lucky";
            this.selectedShipTexture.mainTexture = null;

            return;
        }

        this.selectedShipData = MonoSingleton<LocalShipDataBase>.instance.GetServerShip(shipId);
        GameCardData gameCardData = MonoSingleton<GameCardsController>.instance.GetServerCardDataByShipId(shipId);

        this.selectedShipNameLabel.text = gameCardData.name;
        this.selectedShipDescriptionLabel.text = gameCardData.description;
        this.selectedShipTexture.mainTexture = Resources.Load(menuItem.shipData.prefabName) as Texture;
    }

    public void Show(bool show) {
        this.child.SetActive(show);

        if(show) {
            this.InitMenu();
        }
    }

    public ShipData GetSelectedShip() {
        if(this.selectedShipData == null) {
            ShipData randomSelection = MonoSingleton<LocalShipDataBase>.instance.GetRandomShip();
            // Draws again by recursing until it gets an id not yet in usedShips.
            if(this.usedShips.Contains(randomSelection.id)) { return this.GetSelectedShip(); }

            this.usedShips.Add(randomSelection.id);
            return randomSelection;
        }

        this.usedShips.Add(this.selectedShipData.id);
        return this.selectedShipData;
    }
    #endregion
}
