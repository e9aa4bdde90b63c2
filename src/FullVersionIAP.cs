using UnityEngine;

using UnityEngine.Purchasing;
using System;

using System.Security.Cryptography;
using System.Text;

using System.Collections;

public class FullVersionIAP : MonoBehaviour, IStoreListener
{
    public static string kProductFullGameIAP = "busyshapesandcolorsfull";


    private static FullVersionIAP instance;

    private IStoreController m_StoreController;
    private IAppleExtensions m_AppleExtensions;
    private IExtensionProvider m_StoreExtensionProvider;
    private bool m_IsGooglePlayStoreSelected;

    public bool initComplete;
    public bool purchaseCompleted;

    public delegate void FailureCallBack();
    private FailureCallBack fCallBack;

    private FullVersionIAP()
    {
    }

    //Observer
    public delegate void PurchaseCompleted();
    public event PurchaseCompleted purchaseCompletedCallback;
    public void AddPurchaseCompletedObserver(PurchaseCompleted methode)
    {
        this.purchaseCompletedCallback += methode;
    }
    public void RemovePurchaseCompletedObserver(PurchaseCompleted methode)
    {
        this.purchaseCompletedCallback -= methode;
    }

    //Observer
    public delegate void PurchaseFailed();
    public event PurchaseFailed purchaseFailed;
    public void AddPurchaseFailedObserver(PurchaseFailed methode)
    {
        this.purchaseFailed += methode;
    }
    public void RemovePurchaseFailedObserver(PurchaseFailed methode)
    {
        this.purchaseFailed -= methode;
    }

    //Observer
    public delegate void RestorePurchaseCompleted();
    public event RestorePurchaseCompleted restorePurchaseCompleted;
    public void AddRestorePurchaseCompletedObserver(RestorePurchaseCompleted methode)
    {
        this.restorePurchaseCompleted += methode;
    }
    public void RemoveRestorePurchaseCompletedObserver(RestorePurchaseCompleted methode)
    {
        this.restorePurchaseCompleted -= methode;
    }

    public static FullVersionIAP Instance
    {
        get
        {
            return instance;
        }
    }
    void Awake()
    {
        if (instance == null)
        {
            Init();

            instance = this;
            DontDestroyOnLoad(instance.gameObject);
        }
        else if (this != instance)
        {
            if (instance.m_StoreController == null)
            {
                instance.Init();
            }
            Destroy(gameObject);
        }
    }

    void Start()
    {
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
        if (PlayerPrefs.GetString("IAP") == ComputeIAPHash() ||GameModeStateManager.FingerprintPlayBuild)
        {
            AccountManager.Instance.SetInApp(true);
        }
        else
        {
            AccountManager.Instance.SetInApp(false);
        }
        AccountManager.Instance.SaveUserData();
    }

    public void Init()
    {
        kProductFullGameIAP = GetProductName();
        
        DontDestroyOnLoad(this);

        // If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null)
        {
            // Begin to configure our connection to Purchasing
            InitializePurchasing();
        }
        else
        {
            initComplete = true;
        }

        if (PlayerPrefs.GetString("IAP") == ComputeIAPHash())
        {
            Debug.Log("PURCHASED");
            AccountManager.Instance.SetInApp(true);
        }
        else
        {
            AccountManager.Instance.SetInApp(false);
        }
        AccountManager.Instance.SaveUserData();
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

        builder.AddProduct(kProductFullGameIAP, ProductType.NonConsumable);


        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }


    public void RequestToBuyFullVersion(FailureCallBack callback)
    {
        fCallBack = callback;
        BuyFullVersion();
    }

    private void BuyFullVersion()
    {
        BuyProductID(kProductFullGameIAP);
    }
    private void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing system's products collection.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));// ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.

                GoogleAnalyticsSingleton.Instance.LogEvent("IAP", "Initiating Purchase", productId);
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                GoogleAnalyticsSingleton.Instance.LogEvent("IAP", "BuyProductID Fail", productId);
            }
        }
        else
        {
            // Otherwise ...
            Debug.Log("BuyProductID FAIL. Not initialized.");
            GoogleAnalyticsSingleton.Instance.LogEvent("IAP", "BuyProductID Fail", "Not Initialized");
        }

    }

    
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            GoogleAnalyticsSingleton.Instance.LogEvent("IAP", "Restore Purchases Fail", "Not Initialized");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases

            Debug.Log("RestorePurchases started ...");

            GoogleAnalyticsSingleton.Instance.LogEvent("IAP", "Restoring Purchases", string.Empty);
            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) =>
            {
                if (m_StoreController.products.WithID(kProductFullGameIAP).hasReceipt)
                {
                    GoogleAnalyticsSingleton.Instance.LogEvent("IAP", "Purchase Restored", kProductFullGameIAP);
                    UnlockFullVersion();
                    restorePurchaseCompleted();
                }
            });
        }
        // Otherwise ...
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }

        if (m_StoreController.products.WithID(kProductFullGameIAP).hasReceipt)
        {
            Debug.Log("NO RECEIPT FOUND; REFUND WORKED??");
        }
    }

    private void UnlockFullVersion()
    {
        GoogleAnalyticsSingleton.Instance.LogEvent("IAP", "Unlocking Full Version", string.Empty);
        PlayerPrefs.SetString("IAP", ComputeIAPHash());
        PlayerPrefs.Save();
        AccountManager.Instance.SetInApp(true);
        AccountManager.Instance.SaveUserData();
    }


    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;

        if (m_StoreController.products.WithID(kProductFullGameIAP).hasReceipt)
        {
            Debug.Log("Receipt Found");
        }
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
        initComplete = true;
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        Debug.Log("Purchase OK: " + args.purchasedProduct.definition.id);
        Debug.Log("Receipt: " + args.purchasedProduct.receipt);
        GoogleAnalyticsSingleton.Instance.LogEvent("IAP", "Purchase validated", string.Empty);
        UnlockFullVersion();
        purchaseCompleted = true;

        purchaseCompletedCallback();

        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }

    

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        
        if (failureReason != PurchaseFailureReason.UserCancelled)
        {
            fCallBack();
        }
        purchaseFailed();
    }

    private void OnDeferred(Product item)
    {
        Debug.Log("Purchase deferred: " + item.definition.id);
    }

    public static string ComputeIAPHash()
    {
        var bytesToEncode = Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier);

        byte[] byteSalt = Encoding.UTF8.GetBytes("IAPPurchased");

        var salted = new byte[byteSalt.Length + bytesToEncode.Length];

        for (int i = 0; i < byteSalt.Length; i++)
        {
            salted[i] = byteSalt[i];
        }

        for (int i = 0; i < bytesToEncode.Length; i++)
        {
            salted[byteSalt.Length + i] = bytesToEncode[i];
        }


        HashAlgorithm sha256 = new MD5CryptoServiceProvider();  // The hashing algorithm

        var hashedPlayerName = sha256.ComputeHash(salted);

        byte[] hashInputBytes = new byte[bytesToEncode.Length + hashedPlayerName.Length];


        // Copy hash bytes into resulting array
        for (int i = 0; i < hashedPlayerName.Length; i++)
        {
            hashInputBytes[i] = hashedPlayerName[i];
        }
        // Append device identifier bytes to the result
        for (int i = 0; i < bytesToEncode.Length; i++)
        {
            hashInputBytes[hashedPlayerName.Length + i] = bytesToEncode[i];
        }


        string B64s = Convert.ToBase64String(hashInputBytes);
        return B64s;
    }

    public string GetLocalisedPrice()
    {
        return m_StoreController.products.WithStoreSpecificID(kProductFullGameIAP).metadata.localizedPriceString;
    }

    public string GetProductName()
    {
        return kProductFullGameIAP;
    }
    
    
    public IEnumerator CheckInternetConnection(Action<bool> action)
    {
        yield return Yielders.EndOfFrame;
        if (!IsConnected())
        {
            action(false);
        }
        else
        {
            action(true);
        }
    }

    private void FailedInit()
    {
        Debug.Log("Initial Init failed");
    }

    public bool IsConnected()
    {
        if (m_StoreController == null)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// The following is some logic for attempting reconnect every 2 seconds IF not inApp AND NOT ConntectionReady
    /// </summary>
    private float timeSinceLastConnect = 0f;

    private const float TIME_BETWEEN_CONNECT_ATTEMPTS = 2f;
    void FixedUpdate()
    {
        if (!AccountManager.Instance.InApp() && !Instance.IsConnected())
        {
            timeSinceLastConnect += Time.deltaTime;
            if (timeSinceLastConnect > TIME_BETWEEN_CONNECT_ATTEMPTS)
            {
                timeSinceLastConnect = 0f;
                Instance.Init();
            }
        }
    }
}
