/*
 * Keeps the first instance alive across scenes, registers the remove-ads product and the numbered
 * diamond packages with Unity IAP, and becomes its listener. Until OnInitialized hands over the
 * store controller, every purchase request only shows the failure message. A finished purchase is
 * routed by product id: remove_ads goes to the home screen's ads purchase, and any other id goes
 * to the shop with its package number.
 */
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Buys diamond packages and the removal of ads through the store, and hands a completed purchase to
/// the screen that sells it.
/// </summary>
public class InAppPurchaser : MonoBehaviour, IStoreListener
{
    public static InAppPurchaser instance;
    private const string removeAdsProduct = "remove_ads";
    private const string diamondsProduct = "diamonds_package_";
    /// <summary>
    /// Shop packages are numbered from 1.
    /// </summary>
    public int packages = 3;
    private IStoreController controller;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            ConfigurationBuilder builder = new ConfigurationBuilder();
            builder.AddProduct(removeAdsProduct, ProductType.NonConsumable);
            // packages is read once here, so with 3 the products diamonds_package_1 to
            // diamonds_package_3 are registered.
            for (int i = 1; i <= packages; i++)
            {
                builder.AddProduct(diamondsProduct + i, ProductType.Consumable);
            }
            UnityPurchasing.Initialize(this, builder);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    public void OnInitialized(IStoreController controller)
    {
        this.controller = controller;
    }

    public void BuyDiamonds(int id)
    {
        Buy(diamondsProduct + id);
    }

    public void BuyRemoveAds()
    {
        Buy(removeAdsProduct);
    }

    void Buy(string productId)
    {
        if (controller != null)
        {
            controller.InitiatePurchase(productId);
        }
        else
        {
            Util.ShowMessage(LocalizationManager.instance.GetLocalizedValue("PURCHASE_FAILED"));
        }
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        string id = args.purchasedProduct.id;
        if (id == removeAdsProduct)
        {
            HomeManager.instance.adsPurchase.CompletedPurchase();
        }
        else
        {
            // The number after the prefix picks the package, so diamonds_package_2 gives 2.
            Shop.instance.CompletedPurchase(int.Parse(id.Replace(diamondsProduct, string.Empty)));
        }
        // Complete tells Unity IAP that the purchase has been handled and need not be delivered
        // again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Util.ShowMessage(LocalizationManager.instance.GetLocalizedValue("PURCHASE_FAILED"));
    }
}
