using System;
using com.ootii.Messages;
using UnityEngine;
using UnityEngine.Purchasing;

public class Purchaser : MonoBehaviour, IStoreListener
{

    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

    private static string kProductIDNonConsumable = "nonconsumable";

    public System.String GoogleKey;
    public string kProductNameAppleNonConsumable = string.Empty;
    public string kProductNameGooglePlayNonConsumable = string.Empty;

    public delegate void IAPBought();
    public static event IAPBought OnIAPBought;
    void Start()
    {
        MessageDispatcher.AddListener("OnParentRemoveAds", OnParentGateReturn);

        // If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null)
        {
            // Begin to configure our connection to Purchasing
            InitializePurchasing();
        }
    }
	
    void OnDisable()
    {
         MessageDispatcher.RemoveListener("OnParentRemoveAds", OnParentGateReturn);
    }

    void OnParentGateReturn(IMessage rMessage)
    {
        string status = (string)rMessage.Data;
        if (status == "removeads")
        {
            BuyProductID(kProductIDNonConsumable);
        }
        else if (status == "restoreads")
        {
            if (!IsInitialized())
            {
                return;
            }

            if ((Application.platform == RuntimePlatform.IPhonePlayer) || (Application.platform == RuntimePlatform.OSXPlayer))
            {
                var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();

                apple.RestoreTransactions((result) =>
                {
                    if (result)
                    {
                        ES2.Save(1, "RemoveAds");
                        MessageDispatcher.SendMessage(this, "OnIAPBought", 0f, 0);
                    }
                });
            }
        }
    }

    public void InitializePurchasing()
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // ... we are done here.
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.Configure<IGooglePlayConfiguration>().SetPublicKey(GoogleKey);

        // Add a product to sell / restore by way of its identifier, associating the general identifier
        // with its store-specific identifiers.

        builder.AddProduct(kProductIDNonConsumable, ProductType.NonConsumable, new IDs()
        {
            { kProductNameAppleNonConsumable, AppleAppStore.Name },
            { kProductNameGooglePlayNonConsumable, GooglePlay.Name },

            });

        UnityPurchasing.Initialize(this, builder);
    }


    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }


    public void BuyRemoveAds()
    {
        MessageDispatcher.SendMessage(this, "PARENTGATE", "REMOVEADS", 0);

    }

    void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        try
        {
            if (IsInitialized())
            {
                Product product = m_StoreController.products.WithID(productId);
                // ... look up the Product reference with the general product identifier and the Purchasing 
                // system's products collection.


                // If the look up found a product for this device's store and that product is ready to be sold ... 
                if (product != null && product.availableToPurchase)
                {
                    m_StoreController.InitiatePurchase(product);
                }
            }
        }
        catch (System.Exception )
        {

        }
    }

    public void RestorePurchases()
    {
        MessageDispatcher.SendMessage(this, "PARENTGATE", "RESTOREADS", 0);

    }



    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
    }


    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // A non-consumable product has been purchased by this user.
        if (String.Equals(args.purchasedProduct.definition.id, kProductIDNonConsumable, StringComparison.Ordinal))
        {
            ES2.Save(1, "RemoveAds");
            MessageDispatcher.SendMessage(this, "OnIAPBought", 0f, 0);

            if (OnIAPBought != null)
            {
                OnIAPBought();
            }
        }

        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed.
    }

}
