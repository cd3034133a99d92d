/*
 * InitializePurchasing registers every pack as a consumable with Unity IAP; the store calls back
 * OnInitialized, which keeps the controller, and from then on products can be looked up and bought
 * by pack index. ProcessPurchase matches the bought id against ProductIDs and credits the diamonds
 * at the same index, so both arrays must stay aligned.
 */
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Diamond packs sold through the store, in the order of the gem cells. A completed purchase adds
/// the pack's diamonds to the player.
/// </summary>
public class PaymentManager : IStoreListener
{
    public static readonly string[] ProductIDs = { "diamond_10", "diamond_30", "diamond_60", "diamond_130", "diamond_280", "diamond_600" };
    public static readonly int[] Diamonds = { 10, 30, 60, 130, 280, 600 };

    private IStoreController _controller;

    public void InitializePurchasing()
    {
        // Once a controller has been received, further calls do nothing; a failed initialization
        // leaves it null, so a later call tries again.
        if (IsInitialized())
            return;
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (string id in ProductIDs)
        {
            builder.AddProduct(id, ProductType.Consumable);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    public bool IsInitialized()
    {
        return _controller != null;
    }

    /// <summary>
    /// The store's product of pack index, or null when there is none.
    /// </summary>
    public Product GetProductWithIndex(int index)
    {
        if (!IsInitialized() || index < 0 || index >= ProductIDs.Length)
            return null;
        return _controller.products.WithID(ProductIDs[index]);
    }

    public void BuyProductByIndex(int index)
    {
        // An unknown index or a store not yet initialized makes the purchase do nothing.
        Product product = GetProductWithIndex(index);
        if (product != null)
            _controller.InitiatePurchase(product);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        _controller = controller;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("IAP initialization failed: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // An id not in ProductIDs adds nothing but is still reported Complete.
        int index = System.Array.IndexOf(ProductIDs, e.purchasedProduct.definition.id);
        if (index >= 0)
            Singleton<Player>.Instance.gainGameCoin(Diamonds[index]);
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.Log("Purchase of " + product.definition.id + " failed: " + reason);
    }
}
