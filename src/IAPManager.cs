using System;
using UnityEngine;
using UnityEngine.Purchasing;

// Deriving the Purchaser class from IStoreListener enables it to receive messages from Unity Purchasing.
public class IAPManager : MonoBehaviour, IStoreListener
{
    private MainMenuManager mainMenuManager;
    private GameManager gameManager;

    /// <summary>
    /// These ids register the products and are compared ordinally in ProcessPurchase, so both must
    /// match the store's product ids.
    /// </summary>
    public static string buy300Gold = "gold300";
    public static string buy750Gold = "gold750";
    public static string buy2500Gold = "gold2500";
    public static string buy25Undo = "undo25";
    public static string buy99Undo = "undo99";


    /// <summary>
    /// These are static, so the connection outlives this component, and Start skips initialization
    /// once a controller exists.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    /// <summary>
    /// The same button buys a different product by state: 750 gold in the main menu, 300 gold at
    /// game over, 25 undos in gameplay. Other states buy nothing.
    /// </summary>
    public void buyGoldFirstOption()
    {
        if (gameManager.GameState == GameManager.GameStates.MainMenu)
        {
            Buy750Gold();
        }
        if (gameManager.GameState == GameManager.GameStates.GameOver)
        {
            Buy300Gold();
        }
        if (gameManager.GameState == GameManager.GameStates.Gameplay)
        {
            Buy25Undo();
        }
    }

    /// <summary>
    /// Main menu and game over both buy 2500 gold, and gameplay buys 99 undos. Other states buy
    /// nothing.
    /// </summary>
    public void buyGoldSecondOption()
    {
        if (gameManager.GameState == GameManager.GameStates.MainMenu)
        {
            Buy2500Gold();
        }

        if (gameManager.GameState == GameManager.GameStates.GameOver)
        {
            Buy2500Gold();
        }
        if (gameManager.GameState == GameManager.GameStates.Gameplay)
        {
            Buy99Undo();
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // Looking for references.
        mainMenuManager = this.GetComponent<MainMenuManager>();
        // Both managers must sit on this same GameObject.
        gameManager = this.GetComponent<GameManager>();

        // If we haven't set up the Unity Purchasing reference.
        if (m_StoreController == null)
        {
            // Begin to configure our connection to Purchasing.
            InitializePurchasing();
        }
    }

    /// <summary>
    /// Initialization is asynchronous, so purchases before OnInitialized log a failure and do
    /// nothing.
    /// </summary>
    public void InitializePurchasing()
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // Then do nothing.
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Add a product to sell / restore by way of its identifier, associating the general identifier
        // with its store-specific identifiers.
        builder.AddProduct(buy300Gold, ProductType.Consumable);
        // All products are consumable, so each can be bought repeatedly.
        builder.AddProduct(buy750Gold, ProductType.Consumable);

        builder.AddProduct(buy2500Gold, ProductType.Consumable);
        builder.AddProduct(buy25Undo, ProductType.Consumable);
        builder.AddProduct(buy99Undo, ProductType.Consumable);
       

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// A failed initialization leaves both references null, so a later InitializePurchasing call
    /// tries again.
    /// </summary>
    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void Buy300Gold()

    {
        // Buy the Item
        BuyProductID(buy300Gold);
    }

    public void Buy750Gold()

    {
        // Buy the Item
        BuyProductID(buy750Gold);
    }

    public void Buy2500Gold()

    {
        // Buy the Item
        BuyProductID(buy2500Gold);
    }

    public void Buy25Undo()

    {
        // Buy the Item
        BuyProductID(buy25Undo);
    }

    public void Buy99Undo()

    {
        // Buy the Item
        BuyProductID(buy99Undo);
    }

    /// <summary>
    /// When not initialized, or when the product is missing or unavailable, this only logs; no
    /// purchase callback follows.
    /// </summary>
    void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            var product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));// ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
               m_StoreController.InitiatePurchase(product);
            }
            // Otherwise ...
            else
            {
                // ... report the product look-up failure situation  
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        // Otherwise ...
        else
        {
            // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or retrying initiailization.
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }


    //  
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
       
    }



    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// Always returns Complete, even for an unrecognized id, so the store treats every delivered
    /// purchase as finished. Rewards must be granted before returning.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // A consumable product has been purchased by this user.
        if (String.Equals(args.purchasedProduct.definition.id, buy300Gold, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            // Every reward goes through mainMenuManager, whatever the current game state.
            mainMenuManager.UpdateGold(300);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, buy750Gold, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            mainMenuManager.UpdateGold(750);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, buy2500Gold, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            mainMenuManager.UpdateGold(2500);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, buy25Undo, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            mainMenuManager.UpdateUndo(25);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, buy99Undo, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            mainMenuManager.UpdateUndo(99);
        }

        // Unrecognized product.
        else
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Logs the store-specific id, unlike the other logs, which use the general id.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));
        
    }
}
