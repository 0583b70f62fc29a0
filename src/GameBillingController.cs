/*
 * Wraps the native billing plugin. RequestBillingProducts asks the store for the configured
 * products, and the result arrives through an event that stores them for GetProduct. BuyItem
 * starts a purchase and shows the loading indicator. The purchase event hides it again and passes
 * only verified, purchased transactions on to GameShopController.
 */
using VoxelBusters.NativePlugins;
using UnityEngine;

public class GameBillingController : MonoBehaviour
{
    public BillingProduct[] regProductsList;

    public void RequestBillingProducts() {
        NPBinding.Billing.RequestForBillingProducts(NPSettings.Billing.Products);
    }
    public BillingProduct GetProduct(string id) {
        // Linear search by identifier that returns null when nothing matches. It searches the list
        // from the last successful products request.
        foreach (BillingProduct product in regProductsList) {
            if (product.ProductIdentifier == id) {
                return product;
            }
        }
        return null;
    }
    /// <summary>
    /// Handlers are attached only while the component is enabled. Pairing with OnDisable keeps
    /// subscriptions from piling up across enable cycles.
    /// </summary>
    void OnEnable()
    {
        Billing.DidFinishRequestForBillingProductsEvent += OnDidFinishProductsRequest;
        Billing.DidFinishProductPurchaseEvent += OnDidFinishTransaction;

    }

    void OnDisable()
    {
        Billing.DidFinishRequestForBillingProductsEvent -= OnDidFinishProductsRequest;
        Billing.DidFinishProductPurchaseEvent -= OnDidFinishTransaction;
    }

    void OnDidFinishProductsRequest(BillingProduct[] _regProductsList, string _error) {
        // On error the previous product list is kept.
        if (_error != null) {
            print(_error);
        } else {
            regProductsList = _regProductsList;
        }
    }

    public void BuyItem(BillingProduct _product) {
        if (NPBinding.Billing.IsProductPurchased(_product)) {
            print("item is already purchased");
        } else {
            print("trying to buy " + _product.ProductIdentifier);
            NPBinding.Billing.BuyProduct(_product);
            MonoSingleton<GUIController>.instance.ShowLoading(true);
        }
    }

    void OnDidFinishTransaction(BillingTransaction _transaction) {
        // Loading is hidden for any result, since BuyItem showed it before the purchase.
        MonoSingleton<GUIController>.instance.ShowLoading(false);

        if (_transaction != null) {
            if (_transaction.VerificationState == eBillingTransactionVerificationState.SUCCESS) {
                if (_transaction.TransactionState == eBillingTransactionState.PURCHASED) {
                    print("eBillingTransactionState.PURCHASED SUCCESS");
                    MonoSingleton<GameShopController>.instance.OnDidFinishTransaction(_transaction);
                }
            }
        }
        else {
            print("_transaction == null");
        }
    }
}
