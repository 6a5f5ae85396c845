// Stand-in for Unity IAP, the billing service: a purchase is declined unless a test's own call makes the store pay.
using System.Collections.Generic;

namespace UnityEngine.Purchasing;

public enum ProductType { Consumable, NonConsumable }
public enum PurchaseProcessingResult { Complete }
public enum PurchaseFailureReason { ProductUnavailable, PaymentDeclined }

public interface IExtensionProvider { }

public interface IStoreController
{
    void InitiatePurchase(string productId);
}

public interface IStoreListener
{
    void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
    void OnPurchaseFailed(Product i, PurchaseFailureReason p);
}

public class ProductDefinition(string id)
{
    public string id { get; } = id;
}

public class Product(ProductDefinition definition)
{
    public ProductDefinition definition { get; } = definition;
}

public class PurchaseEventArgs(Product purchasedProduct)
{
    public Product purchasedProduct { get; } = purchasedProduct;
}

public class StandardPurchasingModule
{
    public static StandardPurchasingModule Instance() => new();
}

public class ConfigurationBuilder
{
    internal readonly List<ProductDefinition> products = new();
    public static ConfigurationBuilder Instance(StandardPurchasingModule first) => new();

    public ConfigurationBuilder AddProduct(string id, ProductType type)
    {
        // The product type is dropped here, whereas Unity IAP keeps it in the product's
        // definition.
        products.Add(new(id));
        return this;
    }
}

public static class UnityPurchasing
{
    // Stand-in only: whether the store takes payment; false unless a test sets it.
    public static bool testPays;

    /// <summary>
    /// Initialization completes at once with no extension provider, whereas Unity IAP answers
    /// later, after reaching the store, and hands over a real provider.
    /// </summary>
    public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) => listener.OnInitialized(new Store(listener, builder.products), null);

    class Store(IStoreListener listener, List<ProductDefinition> products) : IStoreController
    {
        public void InitiatePurchase(string productId)
        {
            var definition = products.Find(p => p.id == productId);
            var product = new Product(definition ?? new(productId));
            if (definition != null && testPays)
                listener.ProcessPurchase(new(product));
            else
                listener.OnPurchaseFailed(product, definition == null ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.PaymentDeclined);
        }
    }
}
