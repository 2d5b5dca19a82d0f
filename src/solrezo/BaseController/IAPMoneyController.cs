using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using solrezo.DataManager;
using solrezo.model;
using System.Collections.Generic;
using solrezo;
using TMPro;

namespace solrezo.BaseController
{
    /// <summary>
    /// Owns the Unity IAP connection: registers one store product per Tariff built from the saved
    /// IAP list, fills price labels once the store answers, sets vipLevel from the subscription
    /// receipt, and raises OnIapLoading, OnIapSuccess and OnIapFail for the UI.
    /// </summary>
    public class IAPMoneyController : MonoBehaviour, IStoreListener
    {
        /// <summary>
        /// Static, so a second instance created after a scene load finds the store already set up
        /// and skips initialization in Start.
        /// </summary>
        public static IStoreController m_StoreController;          // The Unity Purchasing system.
        private static IExtensionProvider m_StoreExtensionProvider;      // The store-specific Purchasing subsystems.

        //IAP
        private static string kProductIDNonConsumable = "nonconsumable";
        private static string kProductIDSubscription = "subscription";

        // Apple App Store-specific product identifier for the non-consumable product.
        private static string kProductNameAppleNonConsumable = "com.unity3d.test.services.purchasing.nonconsumable";

        // Apple App Store-specific product identifier for the subscription product.
        private static string kProductNameAppleSubscription = "com.unity3d.test.services.purchasing.subscription";

        // Google Play Store-specific product identifier for the non-consumable product.
        private static string kProductNameGooglePlayNonConsumable = "com.unity3d.test.services.purchasing.nonconsumable";

        // Google Play Store-specific product identifier for the subscription product.
        private static string kProductNameGooglePlaySubscription = "com.unity3d.test.services.purchasing.subscription";

        private string productPrefix = "";
        private const string IAP_PACKET_NAME = "com.privevex";

        public delegate void IapLoading(bool show);

        /// <summary>
        /// The events start with an empty handler, so raising them needs no null check even when no
        /// one has subscribed.
        /// </summary>
        public event IapLoading OnIapLoading = (bool a) => { };

        public delegate void IapSuccess(Tariff data);

        public event IapSuccess OnIapSuccess = (Tariff a) => { };

        public delegate void IapFail(string msg);

        public event IapFail OnIapFail = (string a) => { };

        public List<Tariff> AllPackageIAP = new List<Tariff>();

        public static IAPMoneyController _instance;

        /// <summary>
        /// Falls back to the component on MainController's object when Awake has not yet run here,
        /// and returns null if that object has no IAPMoneyController.
        /// </summary>
        public static IAPMoneyController Instance()
        {
            if (_instance == null)
                _instance = MainController.GetInstance().GetComponent<IAPMoneyController>();

            return _instance;
        }

        public ItemIAPController[] listITemIap;

        public bool IsVerifyIAP;

        private IAppleExtensions m_AppleExtensions;

        /// <summary>
        /// Sets IsVerifyIAP, which stops AndroidInAppPurchaseReceipt and AppleInAppPurchaseReceipt
        /// from raising OnIapSuccess themselves.
        /// </summary>
        private void Initialize()
        {
            IsVerifyIAP = true;
        }
        void Awake()
        {

            _instance = this;
        }
        void Start()
        {
            _instance = this;
            Debug.LogError("IAPMoneyController");
            if (m_StoreController == null)
            {
                // Begin to configure our connection to Purchasing
                InitializePurchasing();
            }
            DontDestroyOnLoad(gameObject);
        }
        /// <summary>
        /// Builds AllPackageIAP only while it is empty, so calling this again never adds duplicate
        /// products; UI slots past the pack count are hidden, and packs past the slot count are
        /// still registered with the store.
        /// </summary>
        public void InitializePurchasing()
        {
            if (AllPackageIAP == null || AllPackageIAP.Count <= 0)
            {
                ListInAppIAPSave l = ListIAPManager.GetInstance().GetListInAppIAPSave();
                Debug.LogError("IAP: " + l.listInAppModel.Count);
                for (int i = 0; i < l.listInAppModel.Count; i++)
                {
                    InAppModel inapp = l.listInAppModel[i];
                    // Every Tariff gets 0 stamina and type 1; the store id is storePackName, and
                    // the same id is used for both Apple and Google below.
                    Tariff tariff = new Tariff(inapp.packID, inapp.packName, inapp.priceUSD, inapp.coins, inapp.gem, 0, 1, inapp.storePackName);
                    AllPackageIAP.Add(tariff);
                    // A pack with no UI slot is still added to AllPackageIAP and so to the
                    // builder.
                    if (listITemIap.Length> i)
                    {
                        listITemIap[i].gameObject.SetActive(true);
                        listITemIap[i].ProductID = inapp.storePackName;
                        listITemIap[i].lblAmount.text = "+" + MPHelper.FormatGameMoney(inapp.gem) + " Gem";
                    }
                }
                for (int i = l.listInAppModel.Count; i < listITemIap.Length; i++)
                {
                    listITemIap[i].gameObject.SetActive(false);
                }
            }
            // If we have already connected to Purchasing ...
            if (IsInitialized())
            {
                // ... we are done here.
                return;
            }

            Debug.Log("InitializePurchasing");

            // Create a builder, first passing in a suite of Unity provided stores.
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            // Add a product to sell / restore by way of its identifier, associating the general identifier
            // with its store-specific identifers.
            for (int i = 0; i < AllPackageIAP.Count; i++)
            {
                Tariff data = AllPackageIAP[i];

                String productID = data.getProducId();

                // Only the pack with id 100 is registered as a subscription; every other pack is
                // consumable, and OnInitialized reads VIP status from the subscription.
                if (data.getId() == 100)
                {

                    builder.AddProduct(productID, ProductType.Subscription, new IDs()
                     {
                        { data.getStorePackage(), AppleAppStore.Name },
                        { data.getStorePackage(), GooglePlay.Name }
                     });
                }
                else
                {
                    builder.AddProduct(productID, ProductType.Consumable, new IDs()
                     {
                        { data.getStorePackage(), AppleAppStore.Name },
                        { data.getStorePackage(), GooglePlay.Name }
                     });
                }
            }

            // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
            // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
            UnityPurchasing.Initialize(this, builder);
        }


        /// <summary>
        /// Both references are set together in OnInitialized, so a half-initialized state is
        /// treated as not initialized.
        /// </summary>
        private bool IsInitialized()
        {
            // Only say we are initialized if both the Purchasing references are set.
            return m_StoreController != null && m_StoreExtensionProvider != null;
        }
        /// <summary>
        /// index must be a valid slot in listITemIap; a hidden slot still holds whatever ProductID
        /// it had before.
        /// </summary>
        public void BuyITem(int index)
        {
            BuyConsumable(listITemIap[index].ProductID);
        }
        public void BuyConsumable(string _kProductIDConsumable)
        {
            // Buy the consumable product using its general identifier. Expect a response either 
            // through ProcessPurchase or OnPurchaseFailed asynchronously.
            BuyProductID(_kProductIDConsumable);
        }

        /// <summary>
        /// The argument is ignored and the fixed kProductIDNonConsumable is always bought.
        /// </summary>
        public void BuyNonConsumable(string _kProductIDNonConsumable)
        {
            // Buy the non-consumable product using its general identifier. Expect a response either 
            // through ProcessPurchase or OnPurchaseFailed asynchronously.
            BuyProductID(kProductIDNonConsumable);
        }

        public void BuySubscription()
        {
            // Buy the subscription product using its the general identifier. Expect a response either 
            // through ProcessPurchase or OnPurchaseFailed asynchronously.
            // Notice how we use the general product identifier in spite of this ID being mapped to
            // custom store-specific identifiers above.
            BuyProductID(kProductIDSubscription);
        }
        /// <summary>
        /// OnIapLoading(true) is raised before the product lookup, and the not-found,
        /// not-initialized and exception paths never raise OnIapLoading(false), so the UI gets no
        /// matching false from here.
        /// </summary>
        private void BuyProductID(string productId)
        {
            try
            {
                if (IsInitialized())
                {
                    OnIapLoading(true);
                    // ... look up the Product reference with the general product identifier and the Purchasing 
                    // system's products collection.
                    Product product = m_StoreController.products.WithID(productId);
                    // If the look up found a product for this device's store and that product is ready to be sold ... 
                    if (product != null && product.availableToPurchase)
                    {
                        Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                        // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
                        // asynchronously.
                        m_StoreController.InitiatePurchase(product);
                    }

                    else
                    {
                        Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                    }
                }
                else
                {
                    Debug.Log("BuyProductID FAIL. Not initialized.");
                }
            }
            catch (Exception e)
            {
                Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
            }
        }


        /// <summary>
        /// Restore is only requested on Apple platforms; restored products come back through
        /// ProcessPurchase like new purchases.
        /// </summary>
        public void RestorePurchases()
        {
            // If Purchasing has not yet been set up ...
            if (!IsInitialized())
            {
                // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
                Debug.Log("RestorePurchases FAIL. Not initialized.");
                return;
            }

            // If we are running on an Apple device ... 
            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer)
            {
                // ... begin restoring purchases
                Debug.Log("RestorePurchases started ...");

                // Fetch the Apple store-specific subsystem.
                var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
                // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
                // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
                apple.RestoreTransactions((result) => {
                    // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                    // no purchases are available to be restored.
                    Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                });
            }
            // Otherwise ...
            else
            {
                // We are not running on an Apple device. No work is necessary to restore purchases.
                Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            }
        }

        //  
        // --- IStoreListener
        //

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            // Purchasing has succeeded initializing. Collect our Purchasing references.
            Debug.Log("OnInitialized: PASS");

            // Called on every platform; GetIntroductoryPriceDictionary below needs this extension.
            m_AppleExtensions = extensions.GetExtension<IAppleExtensions>();

            // Overall Purchasing system, configured with products for this application.
            m_StoreController = controller;
            // Store specific subsystem, for accessing device-specific store features.
            m_StoreExtensionProvider = extensions;


            // Prices are filled in before the VIP check, so the labels update even if receipt
            // parsing below throws.
            foreach (var item in m_StoreController.products.all)
            {
                CheckIapPrice(item);
            }



            var introductory_info_dict = m_AppleExtensions.GetIntroductoryPriceDictionary();
            foreach (var item in controller.products.all)
            {

                if (item.availableToPurchase)
                {
                    if ((item.receipt != null))
                    {
                        if (item.definition.type == ProductType.Subscription)
                        {
                            if (checkIfProductIsAvailableForSubscriptionManager(item.receipt))
                            {
                                // Without an intro-price entry for this product,
                                // SubscriptionManager gets null intro data.
                                string intro_json = (introductory_info_dict == null || !introductory_info_dict.ContainsKey(item.definition.storeSpecificId)) ? null : introductory_info_dict[item.definition.storeSpecificId];
                                SubscriptionManager p = new SubscriptionManager(item, intro_json);
                                SubscriptionInfo info = p.getSubscriptionInfo();
                                Debug.Log("product id is: " + info.getProductId());
                                Debug.Log("purchase date is: " + info.getPurchaseDate());
                                Debug.Log("subscription next billing date is: " + info.getExpireDate());
                                Debug.Log("is subscribed? " + info.isSubscribed().ToString());
                                Debug.Log("is expired? " + info.isExpired().ToString());
                                Debug.Log("is cancelled? " + info.isCancelled());
                                Debug.Log("product is in free trial peroid? " + info.isFreeTrial());
                                Debug.Log("product is auto renewing? " + info.isAutoRenewing());
                                Debug.Log("subscription remaining valid time until next billing date is: " + info.getRemainingTime());
                                Debug.Log("is this product in introductory price period? " + info.isIntroductoryPricePeriod());
                                Debug.Log("the product introductory localized price is: " + info.getIntroductoryPrice());
                                Debug.Log("the product introductory price period is: " + info.getIntroductoryPricePeriod());
                                Debug.Log("the number of product introductory price period cycles is: " + info.getIntroductoryPricePeriodCycles());

                                // VIP 2 needs all three flags known and favourable; an unknown
                                // Result on any of them sets VIP 1.
                                if (info.isSubscribed() == Result.True
                                    && info.isExpired() == Result.False
                                    && info.isCancelled() == Result.False)
                                {
                                    GameDataManager.GetInstance().playerData._playerdata.vipLevel = 2;
                                    PlayerManager.GetInstance().SavePlayerData();
                                }
                                else
                                {
                                    GameDataManager.GetInstance().playerData._playerdata.vipLevel = 1;
                                    PlayerManager.GetInstance().SavePlayerData();
                                }
                            }
                            else
                            {
                                Debug.Log("This product is not available for SubscriptionManager class, only products that are purchase by 1.19+ SDK can use this class.");
                            }
                        }
                        else
                        {
                            Debug.Log("the product is not a subscription product");
                        }
                    }
                    else
                    {
                        Debug.Log("the product should have a valid receipt");
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when the receipt can feed SubscriptionManager: Google receipts must
        /// carry developerPayload with both trial fields, and Apple, Amazon and Mac store receipts
        /// pass with no further checks.
        /// </summary>
        private bool checkIfProductIsAvailableForSubscriptionManager(string receipt)
        {
            var receipt_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode(receipt);
            // A receipt that does not decode to a JSON object fails the cast or the key lookup
            // here and throws.
            if (!receipt_wrapper.ContainsKey("Store") || !receipt_wrapper.ContainsKey("Payload"))
            {
                Debug.Log("The product receipt does not contain enough information");
                return false;
            }
            var store = (string)receipt_wrapper["Store"];
            var payload = (string)receipt_wrapper["Payload"];

            if (payload != null)
            {
                switch (store)
                {
                    case GooglePlay.Name:
                        {
                            var payload_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode(payload);
                            if (!payload_wrapper.ContainsKey("json"))
                            {
                                Debug.Log("The product receipt does not contain enough information, the 'json' field is missing");
                                return false;
                            }
                            var original_json_payload_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode((string)payload_wrapper["json"]);
                            if (original_json_payload_wrapper == null || !original_json_payload_wrapper.ContainsKey("developerPayload"))
                            {
                                Debug.Log("The product receipt does not contain enough information, the 'developerPayload' field is missing");
                                return false;
                            }
                            var developerPayloadJSON = (Dictionary<string, object>)MiniJson.JsonDecode((string)original_json_payload_wrapper["developerPayload"]);
                            if (developerPayloadJSON == null || !developerPayloadJSON.ContainsKey("is_free_trial") || !developerPayloadJSON.ContainsKey("has_introductory_price_trial"))
                            {
                                Debug.Log("The product receipt does not contain enough information, the product is not purchased using 1.19 or later");
                                return false;
                            }
                            return true;
                        }
                    case AppleAppStore.Name:
                    case AmazonApps.Name:
                    case MacAppStore.Name:
                        {
                            return true;
                        }
                    default:
                        {
                            return false;
                        }
                }
            }
            return false;

        }
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
            Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
        }


        /// <summary>
        /// Always returns Complete, so the store will not resend this purchase even if crediting
        /// failed or the receipt was rejected.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            OnIapLoading(true);
            Debug.Log("ProcessPurchase IAP :" + args.purchasedProduct.definition.id);

            bool validPurchase = true; // Presume valid for platforms with no R.V.

            // Only Google Play tangle data is given, with no Apple root certificate.
            var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), null, Application.identifier);
            try
            {
                var result = validator.Validate(args.purchasedProduct.receipt);
                // For informational purposes, we list the receipt(s)
                Debug.Log("Receipt is valid. Contents:");
                foreach (IPurchaseReceipt productReceipt in result)
                {


                    Debug.Log(productReceipt.productID);
                    Debug.Log(productReceipt.purchaseDate);
                    Debug.Log(productReceipt.transactionID);
                }
            }
            catch (IAPSecurityException)
            {
                Debug.Log("Invalid receipt, not unlocking content");
                validPurchase = false;
            }

            // Unlock the appropriate content here.

            if (validPurchase)
            {
                try
                {
                    // Credits through the Google receipt layout on every platform; any parse
                    // failure is caught and only logged, and OnIapLoading(false) is not raised.
                    AndroidInAppPurchaseReceipt(args);
                }
                catch
                {
                    Debug.LogError("error iap");
                }
            }
            // Return a flag indicating whether this product has completely been received, or if the application needs 
            // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
            // saving purchased products to the cloud, and when that save is delayed. 
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
            OnIapLoading(false);
            OnIapFail("Giao dịch bị huỷ.");
            // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
            // this reason with the user to guide their troubleshooting actions.
        }

        /// <summary>
        /// Reads productId from the Google receipt's Payload.json layer and raises OnIapSuccess
        /// with the matching Tariff only while IsVerifyIAP is false; the Tariff is null when no
        /// pack matches.
        /// </summary>
        public void AndroidInAppPurchaseReceipt(PurchaseEventArgs args)
        {
            Debug.LogError("AndroidInAppPurchaseReceipt " + args.purchasedProduct.definition.id);
            String originalJson = args.purchasedProduct.receipt;


            IDictionary wrapper = (IDictionary)MiniJSON.Json.Deserialize(originalJson);
            Debug.Log("Android Receopt1: " + wrapper["Payload"].ToString());
            Debug.Log("Android Receopt2: " + originalJson);

            IDictionary wrapper1 = (IDictionary)MiniJSON.Json.Deserialize(wrapper["Payload"].ToString());

            if (wrapper1["json"] == null)
            {
                Debug.Log("====> paster loi");
                return;
            }

            Debug.Log("Android Receopt3: " + wrapper1["json"].ToString());
            IDictionary dict = (IDictionary)MiniJSON.Json.Deserialize(wrapper1["json"].ToString());




            string productId = dict["productId"].ToString();
            if (!IsVerifyIAP)
            {
                OnIapSuccess(GetProducIdAndroid(productId));
            }


        }
        /// <summary>
        /// Parses the receipt like the Android path, then starts WaitForRequest, which only yields
        /// one frame.
        /// </summary>
        public void WinPhoneInAppPurchaseReceipt(PurchaseEventArgs args)
        {
            String originalJson = args.purchasedProduct.receipt;
            Debug.Log("winphone receipt: " + originalJson);

            IDictionary wrapper = (IDictionary)MiniJSON.Json.Deserialize(originalJson);
            Debug.Log("Android Receopt1: " + wrapper["Payload"].ToString());
            Debug.Log("Android Receopt2: " + originalJson);

            IDictionary wrapper1 = (IDictionary)MiniJSON.Json.Deserialize(wrapper["Payload"].ToString());

            if (wrapper1["json"] == null)
            {
                Debug.Log("====> paster loi");
                return;
            }

            Debug.Log("Android Receopt3: " + wrapper1["json"].ToString());
            IDictionary dict = (IDictionary)MiniJSON.Json.Deserialize(wrapper1["json"].ToString());
            string productId = dict["productId"].ToString();//sử dụng cách khiền vì parser của unity không hỗ trợ complex object
            WWWForm form = new WWWForm();
            form.AddField("uid", Application.version);
            form.AddField("data", wrapper1["json"].ToString());
            StartCoroutine(WaitForRequest(form));
        }
        /// <summary>
        /// The product id is the Unity definition id, so it is matched with GetProducIdIOS.
        /// </summary>
        public void AppleInAppPurchaseReceipt(PurchaseEventArgs args)
        {
            IAppleConfiguration apple = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance()).Configure<IAppleConfiguration>();

            string productId = args.purchasedProduct.definition.id;


            if (!IsVerifyIAP)
            {
                OnIapSuccess(GetProducIdIOS(productId));
                return;
            }

            // Throws when no Tariff matches productId.
            int idProduct = GetProducIdIOS(productId).getId();

            Debug.Log("idProduct: " + idProduct);

            WWWForm form = new WWWForm();
            form.AddField("uid", 11);
            form.AddField("id", idProduct.ToString());
            form.AddField("data", apple.appReceipt);
            StartCoroutine(WaitForRequest(form));
        }
        IEnumerator WaitForRequest(WWWForm form)
        {
            yield return null;
        }

        /// <summary>
        /// The label gets the price and currency with a space; realPrice gets them with none, e.g.
        /// "0.99" and "USD" give "0.99 USD" and "0.99USD".
        /// </summary>
        public void CheckIapPrice(Product product)
        {
            for (int i = 0; i < listITemIap.Length; i++)
            {
                if (string.Equals(product.definition.id, listITemIap[i].ProductID, StringComparison.Ordinal))
                {
                    listITemIap[i].lblMoney.text = product.metadata.localizedPriceString + " " + product.metadata.isoCurrencyCode;
                    break;
                }
            }
            foreach (Tariff trari in AllPackageIAP)
            {
                if (trari.getStorePackage().Equals(product.definition.id))
                {
                    trari.realPrice = product.metadata.localizedPriceString + product.metadata.isoCurrencyCode;
                }
            }
        }
        /// <summary>
        /// productPrefix is empty, so this matches the Google productId against each store package
        /// as is.
        /// </summary>
        public Tariff GetProducIdAndroid(String productId)
        {
            productId = productPrefix + productId;
            foreach (Tariff trari in AllPackageIAP)
            {
                if (trari.getStorePackage().Equals(productId))
                {
                    return trari;
                }
            }
            return null;
        }
        /// <summary>
        /// Matches the definition id, not the store package, and returns null when nothing matches.
        /// </summary>
        public Tariff GetProducIdIOS(String productIdPayload)
        {
            foreach (Tariff trari in AllPackageIAP)
            {
                if (trari.getProducId().Equals(productIdPayload))
                {
                    return trari;
                }
            }
            return null;
        }
    }
}
