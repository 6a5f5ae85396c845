/*
 * Registers four consumable coin packs and one non-consumable no-ads product with Unity IAP when
 * the component starts. It keeps the controller that OnInitialized hands back, and both public buy
 * methods go through one Buy that refuses to act until that controller exists. The store reports
 * back through the IStoreListener methods, which only log. ProcessPurchase marks every purchase
 * complete at once and grants nothing itself.
 */
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Sets up the store at Start with the coin packs and the no-ads product, and buys them through it;
/// what the store answers is logged.
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Set in Awake, so it points at the last Purchaser that woke up.
    /// </summary>
    public static Purchaser instance;
    public static string kProductIDConsumable_coin100 = "coin100";
    public static string kProductIDConsumable_coin200 = "coin200";
    public static string kProductIDConsumable_coin300 = "coin300";
    public static string kProductIDConsumable_coin500 = "coin500";
    public static string kProductIDNonConsumable_noadd = "noadd";
    private IStoreController storeController;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(kProductIDConsumable_coin100, ProductType.Consumable);
        builder.AddProduct(kProductIDConsumable_coin200, ProductType.Consumable);
        builder.AddProduct(kProductIDConsumable_coin300, ProductType.Consumable);
        builder.AddProduct(kProductIDConsumable_coin500, ProductType.Consumable);
        builder.AddProduct(kProductIDNonConsumable_noadd, ProductType.NonConsumable);
        UnityPurchasing.Initialize(this, builder);
    }

    public void BuyConsumable(string productId)
    {
        Buy(productId);
    }

    public void BuyNonConsumable(string productId)
    {
        Buy(productId);
    }

    void Buy(string productId)
    {
        // Before OnInitialized has run, a purchase attempt is logged and dropped, not queued for
        // later.
        if (storeController == null)
        {
            Debug.Log("Store not initialized yet, cannot buy " + productId);
            return;
        }
        storeController.InitiatePurchase(productId);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("Store initialized");
        storeController = controller;
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        Debug.Log("Purchased " + args.purchasedProduct.definition.id);
        // Complete tells the store that processing is finished, so the same purchase is not
        // delivered again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log("Purchase of " + product.definition.id + " failed: " + failureReason);
    }
}
