/*
 * Routes shop purchases: each OnClickBuy overload opens the buy window for its item type and
 * initialises it with the clicked item. Crystal purchases need a signed-in game services user.
 * Without one, a confirmation window offers to log in and, if accepted, opens the settings window
 * and starts its Google login. Store transactions come back from GameBillingController through
 * OnDidFinishTransaction and go on to ServerController. OnBuyCrystalsFromServer notifies the buy
 * window.
 */
using UnityEngine;
using System.Collections;
using VoxelBusters.NativePlugins;

public class GameShopController : MonoSingleton<GameShopController> {

    public int[] rotatingCards;

    public ShopCrateData[] shopCrates;

    public Sprite[] crateSpritesClosed;
    public Sprite[] crateSpritesOpen;

    public CardBuyShips cardBuyShips;
    public CardBuyShopIem cardBuyShopItem;
    public CardBuyCrate cardBuyCrate;

    public GameBillingController billingController;

    public CreditsForCrystals[] buy_credits_for_crystals;

    public override void Init() {
        base.Init();
        // The billing controller must sit on the same GameObject. Otherwise this is null and
        // GameShopItemCrystals cannot look up products.
        billingController = GetComponent<GameBillingController>();
    }

    public void OnClickBuy(GameShopItemCard gameShopItem) {
        cardBuyShips.gameObject.SetActive(true);
        cardBuyShips.Init(gameShopItem);
    }

    public void OnClickBuy(GameShopItemCrate gameShopItem) {
        cardBuyCrate.gameObject.SetActive(true);
        cardBuyCrate.Init(gameShopItem);
    }

    public void OnClickBuy(GameShopItemCredits gameShopItem) {
        cardBuyShopItem.gameObject.SetActive(true);
        cardBuyShopItem.InitAsCredits(gameShopItem);
    }

    public void OnClickBuy(GameShopItemCrystals gameShopItem) {
        if (!NPBinding.GameServices.LocalUser.IsAuthenticated) {//if user is not signed in
            DirectUserToLogIn();
        }
        else {//user is signed in
            cardBuyShopItem.gameObject.SetActive(true);
            cardBuyShopItem.InitAsCrystals(gameShopItem);
        }
    }

    void DirectUserToLogIn() {
        MonoSingleton<GUIController>.instance.confirmationWindow.gameObject.SetActive(true);
        // The window calls back by method name, so "OnLoginAccepted" must match the handler below,
        // which receives the user's choice.
        MonoSingleton<GUIController>.instance.confirmationWindow.Init(gameObject, "OnLoginAccepted", "To buy crystals, you need to log in with google services.\nDo you want to login now?");
    }

    public void OnLoginAccepted(bool accepted) {
        if (accepted) {
            StartCoroutine(OnLoginAcceptedCR());
        }
    }
    IEnumerator OnLoginAcceptedCR() {
        MonoSingleton<GUIController>.instance.settingsWindow.gameObject.SetActive(true);
        // The login call is deferred to the end of the frame in which the settings window was
        // activated.
        yield return new WaitForEndOfFrame();
        MonoSingleton<GUIController>.instance.settingsWindow.OnClickGoogleLogIn();
    }

    internal void OnDidFinishTransaction(BillingTransaction _transaction) { // ref - http://voxelbusters.com/iap-documentation/
        Debug.Log("Product Identifier = " + _transaction.ProductIdentifier);
        Debug.Log("Transaction State = " + _transaction.TransactionState);
        Debug.Log("Verification State = " + _transaction.VerificationState);
        Debug.Log("Transaction Date[UTC] = " + _transaction.TransactionDateUTC);
        Debug.Log("Transaction Date[Local] = " + _transaction.TransactionDateLocal);
        Debug.Log("Transaction Identifier = " + _transaction.TransactionIdentifier);
        Debug.Log("Transaction Receipt = " + _transaction.TransactionReceipt);
        Debug.Log("Error = " + _transaction.Error);

        // Only purchased transactions are sent on, and ServerController receives this controller
        // along with the transaction.
        if (_transaction.TransactionState == eBillingTransactionState.PURCHASED) {
            MonoSingleton<ServerController>.instance.BuyCrystals(this, _transaction);
        }
    }

    internal void OnBuyCrystalsFromServer() {
        cardBuyShopItem.OnBuyCrystals();
    }
}

[System.Serializable]
public class ShopCrateData
{
    public string name;
    public int type;
    public int crystal_cost;
    public int cost_unlock_per_hour;
    public int cards_given_min;
    public int cards_given_max;
    public int crystals_given_max;
    public int crystals_given_min;
    public int credits_given_max;
    public int credits_given_min;
}
