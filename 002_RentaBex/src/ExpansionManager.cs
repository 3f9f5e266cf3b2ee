/*
 * Keeps the game's expansions and sells them through Unity IAP as non-consumable products. A
 * single persistent instance starts store initialization, and OnInitialized stores the controller
 * that the static helpers use; until that callback most helpers return a fallback ("ERROR", false
 * or null). InitiatePurchase results come back through ProcessPurchase, which stores a receipt
 * flag in PlayerPrefs, shows a message unless a restore is running and raises OnPurchase.
 * OnPurchaseFailed raises the same event with failed set to true. Ownership is checked against the
 * PlayerPrefs flag first, then against store receipts.
 */
using System;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using System.Collections.Generic;

public class ExpansionManager : MonoBehaviour, IStoreListener
{

    #region Static & constant data

    public const string GooglePlayKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
    /// <summary>
    /// Set by the first Awake; every static method reads instance.expansions or
    /// instance.storeController, so that Awake must have run.
    /// </summary>
    private static ExpansionManager instance = null;

    // Unity store controller
    protected IStoreController storeController;
    protected IExtensionProvider extensions;
    /// <summary>
    /// True during a restore so ProcessPurchase skips the congratulation message for each restored
    /// product.
    /// </summary>
    private static bool supressPurchaseMsgs = false;

    /// <summary>
    /// failed is false when raised from ProcessPurchase and true from OnPurchaseFailed.
    /// </summary>
    public delegate void PurchaseDelegate(Product product, bool failed);
    public static event PurchaseDelegate OnPurchase;

    private static bool initialized = false;

    // Available expansions
    public List<Expansion> expansions = new List<Expansion>();

    /// <summary>
    /// A later copy destroys its whole GameObject; the first one survives scene loads.
    /// </summary>
    void Awake()
    {
        if (instance)
        {
            Destroy(this.gameObject);
            return;
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
    }

    void Start()
    {
        Initialize();
    }

    public static void Initialize()
    {
        // The flag only turns true in OnInitialized, so a call made before that callback starts
        // another initialization.
        if (Initialized)
        {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.Configure<IGooglePlayConfiguration>().SetPublicKey(GooglePlayKey);
        foreach(Expansion e in instance.expansions)
        {
            // Every expansion except Skip becomes a non-consumable product under its unibillID.
            if (e.id == ExpansionID.Skip) continue;
            builder.AddProduct(e.unibillID, ProductType.NonConsumable);
        }

        var appleConfig = builder.Configure<IAppleConfiguration>();
        bool canMakePayments = appleConfig.canMakePayments;

        // A device that cannot pay gets a 5-second error, but initialization still goes ahead.
        if (!canMakePayments)
        {
            StatusPanel.ShowMessage("Purchases are restricted in your device. Please check your settings!", StatusMessageType.ERROR, 5);
        }

        UnityPurchasing.Initialize(instance, builder);
    }

    public static bool Initialized
    {
        get
        {
            return initialized;
        }
    }

    /// <summary>
    /// Builds a new list of the expansions whose Unlocked is true; empty when none are.
    /// </summary>
    public static List<Expansion> AvailableExpansions()
    {
        List<Expansion> result = new List<Expansion>();

        foreach (Expansion expansion in instance.expansions)
        {
            if (expansion.Unlocked)
            {
                result.Add(expansion);
            }
        }

        return result;
    }

    /// <summary>
    /// Linear search returning the first match, or null when no expansion has the ID.
    /// </summary>
    public static Expansion GetByID(ExpansionID id)
    {
        foreach (Expansion e in instance.expansions)
        {
            if (e.id == id)
            {
                return e;
            }
        }
        return null;
    }

    /// <summary>
    /// Does nothing before initialization; clearing the flag lets the congratulation message show
    /// for this purchase.
    /// </summary>
    public static void PurchaseExpansion(Expansion e)
    {
        if (!initialized)
        {
            return;
        }
        supressPurchaseMsgs = false;
        instance.storeController.InitiatePurchase(e.unibillID);
    }

    /// <summary>
    /// Localized price of the store product whose ID equals unibillID; "ERROR" before
    /// initialization or when no product matches.
    /// </summary>
    public static string GetPrice(Expansion e)
    {
        if (!initialized)
        {
            return "ERROR";
        }

        foreach (Product p in instance.storeController.products.all)
        {
            if (p.definition.id.Equals(e.unibillID))
            {
                return p.metadata.localizedPriceString;
            }
        }
        
        return "ERROR";
    }

    /// <summary>
    /// A non-empty PlayerPrefs receipt counts as owned even before the store is ready; otherwise
    /// the store product's hasReceipt decides, and false when neither applies.
    /// </summary>
    public static bool HasExpansion(Expansion e)
    {
        string receipt = PlayerPrefs.GetString("receipt." + e.unibillID);
        if(!string.IsNullOrEmpty(receipt))
        {
            return true;
        }

        if (!initialized)
        {
            return false;
        }
        
        foreach (Product p in instance.storeController.products.all)
        {
            if (p.definition.id.Equals(e.unibillID))
            {
                return p.hasReceipt;
            }
        }

        return false;
    }

    public static Product GetProduct(Expansion e)
    {
        if (!initialized)
        {
            return null;
        }

        return instance.storeController.products.WithID(e.unibillID);
    }

    /// <summary>
    /// Null before initialization even though the list is local, and null when no unibillID matches
    /// the product's ID.
    /// </summary>
    public static Expansion GetExpansion(Product p)
    {
        if (!initialized)
        {
            return null;
        }

        return instance.expansions.Find((Expansion e) => { return e.unibillID == p.definition.id; });
    }

    /// <summary>
    /// Returns the instance's own list, so changes to it change the manager's expansions.
    /// </summary>
    public static List<Expansion> AllExpansions()
    {
        return instance.expansions;
    }

    /// <summary>
    /// Needs initialization and extensions; restored products arrive through ProcessPurchase with
    /// messages suppressed until OnTransactionsRestored clears the flag.
    /// </summary>
    public static void RestoreTransactions()
    {
        if (!Initialized) return;

        supressPurchaseMsgs = true;
        if (instance && instance.extensions != null)
        {
            IAppleExtensions apple = instance.extensions.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions(OnTransactionsRestored);
        }
    }

    /// <summary>
    /// Either outcome shows a 3-second message, then purchase messages are enabled again.
    /// </summary>
    private static void OnTransactionsRestored(bool success)
    {
        if(!success)
        {
            StatusPanel.ShowMessage("There was an error restoring your purchases, please try again!", StatusMessageType.ERROR, 3);
        }
        else
        {
            StatusPanel.ShowMessage("Your purchases have been restored!", StatusMessageType.NORMAL, 3);
        }
        supressPurchaseMsgs = false;
    }


    #endregion

    #region IStoreListener implementations

    //Unity Purchasing calls OnInitialized() when IAP is properly set up. This method 
    //captures a reference to the extensions and store controller and sets the initialized flag.
    void IStoreListener.OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("IAP initalized");
        storeController = controller;
        this.extensions = extensions;

        // Deferred purchases on Apple show a short notice; the product arrives later through
        // ProcessPurchase.
        extensions.GetExtension<IAppleExtensions>().RegisterPurchaseDeferredListener(product =>
        {
            StatusPanel.ShowMessage("Your purchase is waiting authorization!", StatusMessageType.NORMAL, 1);  
        });

        ExpansionManager.initialized = true;
    }

    /// <summary>
    /// Clears the flag, logs the reason and shows a 3-second error.
    /// </summary>
    void IStoreListener.OnInitializeFailed(InitializationFailureReason error)
    {
        ExpansionManager.initialized = false;
        Debug.LogWarning("IAP Initilization error: " + error);

        string errorMessage = string.Empty;
        switch (error)
        {
            case InitializationFailureReason.PurchasingUnavailable:
                // Ask the user if billing is disabled in device settings.
                errorMessage = "In App Purchases disabled in device settings";
                break;
            // Falls through with AppNotKnown to the default message.
            case InitializationFailureReason.NoProductsAvailable:
                // Developer configuration error; check product metadata.
            case InitializationFailureReason.AppNotKnown:
            default:
                errorMessage = "Unknow error in the IAP initialization";
                break;
        }
        StatusPanel.ShowMessage(errorMessage, StatusMessageType.ERROR, 3);
    }

    //Unity Purchasing calls ProcessPurchase() when any purchase completes successfully. 
    PurchaseProcessingResult IStoreListener.ProcessPurchase(PurchaseEventArgs e)
    {
        if (!supressPurchaseMsgs)
        {
            StatusPanel.ShowMessage("Congratulations! You've unlocked the " + e.purchasedProduct.metadata.localizedTitle + " expansion!", StatusMessageType.NORMAL, 1);
        }

        // HasExpansion finds this entry when the product's store-specific ID equals the
        // expansion's unibillID.
        PlayerPrefs.SetString("receipt." + e.purchasedProduct.definition.storeSpecificId, "true");

        if (OnPurchase != null)
        {
            OnPurchase(e.purchasedProduct, false);
        }

        // Complete tells Unity IAP the purchase is delivered and need not be sent again.
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Maps the reason to a 3-second error message, then raises OnPurchase with failed set to true.
    /// </summary>
    void IStoreListener.OnPurchaseFailed(Product product, PurchaseFailureReason p)
    {
        string errorMessage = string.Empty;
        switch (p)
        { 
            case PurchaseFailureReason.PurchasingUnavailable:
                //Ask the user if billing is disabled in device settings.
                errorMessage = "Billing unavailable in this device. Please check your settings.";
                break;
            case PurchaseFailureReason.ExistingPurchasePending:
                errorMessage = "A purchase was already in progress, try restoring purchases";
                break;
            case PurchaseFailureReason.ProductUnavailable:
                //Developer configuration error; check product metadata.
                errorMessage = "Item no longer available for purchase. You must update your app.";
                break;
            case PurchaseFailureReason.SignatureInvalid:
                errorMessage = "There was an error validating your receipt's signature, try restoring purchases.";
                break;
            case PurchaseFailureReason.UserCancelled:
                errorMessage = "You cancelled the purchase, try again!";
                break;
            case PurchaseFailureReason.PaymentDeclined:
                errorMessage = "Your payment method has been declined, please verify your app store account details."; 
                break;
            case PurchaseFailureReason.DuplicateTransaction:
                errorMessage = "Duplicate transaction. This transaction has already been successful.";
                break;
            case PurchaseFailureReason.Unknown:
            default:
                errorMessage = "There was an unknow error. Please, try again";
                break;
        }

        StatusPanel.ShowMessage(errorMessage, StatusMessageType.ERROR, 3);

        if (OnPurchase != null)
        {
            OnPurchase(product, true);
        }
    }

    #endregion
}
