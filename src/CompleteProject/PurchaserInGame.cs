/*
 * Sells four consumable coin packs through Unity IAP and credits them to the "coins" PlayerPrefs
 * balance. Start either initializes purchasing or, when an earlier instance already set the static
 * store controller, replays OnInitialized to fill the price labels. The buy methods pass a product
 * id to BuyProductID, which starts a purchase only after initialization has succeeded. The store
 * then answers through ProcessPurchase or OnPurchaseFailed. The controller and extension provider
 * are static, so every instance shares one initialized store.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using System.IO;

namespace CompleteProject
{
    // Deriving the Purchaser class from IStoreListener enables it to receive messages from Unity Purchasing.
    public class PurchaserInGame : MonoBehaviour, IStoreListener
    {
        // Unity IAP objects 
        private static IStoreController m_StoreController;
        /// <summary>
        /// Set only by OnInitialized, and IsInitialized needs both this and the controller to be
        /// non-null.
        /// </summary>
        private static IExtensionProvider m_StoreExtensionProvider;

        //Inspektör'de girilen stringler burada artık kullanılmıyor, bunun yerine ürün ismi üretmek gerektiğinde
        //static değişkenler kullanılıyor. Android üzerinde google play store consoleda tanımlanan inappların
        //isimleri buradaki static stringler ile aynı olması gerekiyor. IOS içinde sonlarındaki coins_ sonrası sayı
        //kısmını _ ile verip, mesela 5_000_coins diye tanımlayıp kullanabiliriz.
        public UnityEngine.UI.Text coins10;
        public UnityEngine.UI.Text coins20;
        public UnityEngine.UI.Text coins30;
        public UnityEngine.UI.Text coins40;
        /// <summary>
        /// Products are registered and bought under these static ids, and ProcessPurchase matches
        /// purchases against them. The Google Play ids registered alongside them are the same
        /// strings.
        /// </summary>
        public static string coins_10 = "5_000_coins";
        public static string coins_20 = "20_000_coins";
        public static string coins_30 = "50_000_coins";
        public static string coins_40 = "200_000_coins";

        void Start()
        {
            // A later instance skips re-initializing and only refreshes its own price labels from
            // the shared controller.
            if (m_StoreController == null)
            {
                InitializePurchasing();
            }
            else
            {
                OnInitialized(m_StoreController, m_StoreExtensionProvider);
            }
        }

        public void buy10()
        {
            // The click is logged after BuyProductID returns, whether or not a purchase actually
            // started.
            BuyProductID(coins_10);
            GoogleAnalyticsV4.instance.LogEvent("Market", "Clicked", "Clicked 10 coins", 1);
        }

        public void buy20()
        {
            BuyProductID(coins_20);
            GoogleAnalyticsV4.instance.LogEvent("Market", "Clicked", "Clicked 20 coins", 1);
        }

        public void buy30()
        {
            BuyProductID(coins_30);
            GoogleAnalyticsV4.instance.LogEvent("Market", "Clicked", "Clicked 30 coins", 1);
        }

        public void buy40()
        {
            BuyProductID(coins_40);
            GoogleAnalyticsV4.instance.LogEvent("Market", "Clicked", "Clicked 40 coins", 1);
        }

        public void InitializePurchasing()
        {
            // Keeps Initialize from being called again once the shared controller and provider
            // exist.
            if (IsInitialized())
            {
                return;
            }

            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
                
            // Each pack is registered under its static id and mapped to the same string for Google
            // Play. Because they are consumables, they can be bought again after each completed
            // purchase.
            builder.AddProduct(coins_10, ProductType.Consumable, new IDs(){{ "5_000_coins", GooglePlay.Name}});
            builder.AddProduct(coins_20, ProductType.Consumable, new IDs(){{ "20_000_coins", GooglePlay.Name}});
            builder.AddProduct(coins_30, ProductType.Consumable, new IDs(){{ "50_000_coins", GooglePlay.Name}});
            builder.AddProduct(coins_40, ProductType.Consumable, new IDs(){{ "200_000_coins", GooglePlay.Name}});
            

            // This call is asynchronous, and the result arrives later through OnInitialized or
            // OnInitializeFailed on this instance.
            UnityPurchasing.Initialize(this, builder);
        }


        private bool IsInitialized()
        {
            return m_StoreController != null && m_StoreExtensionProvider != null;
        }

        void BuyProductID(string productId)
        {
            if (IsInitialized())
            {
                Product product = m_StoreController.products.WithID(productId);

                // An id the store does not know, or one it marks unavailable, is only logged. No
                // purchase starts and the caller gets no signal.
                if (product != null && product.availableToPurchase)
                {
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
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

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            Debug.Log("OnInitialized: PASS");

            m_StoreController = controller;
            m_StoreExtensionProvider = extensions;

            // The labels are looked up by literal ids that equal the current static ids, so if
            // those statics change, these strings must change with them.
            coins10.text = m_StoreController.products.WithID("5_000_coins").metadata.localizedPriceString;
            coins20.text = m_StoreController.products.WithID("20_000_coins").metadata.localizedPriceString;
            coins30.text = m_StoreController.products.WithID("50_000_coins").metadata.localizedPriceString;
            coins40.text = m_StoreController.products.WithID("200_000_coins").metadata.localizedPriceString;
        }


        public void OnInitializeFailed(InitializationFailureReason error)
        {
            GoogleAnalyticsV4.instance.LogEvent("Market", "OnInitializeFailed", error.ToString(), 1);
            Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {

            /***delete unity purchasing cache*/
            var path = Path.Combine(Path.Combine(Application.persistentDataPath, "Unity"), "UnityPurchasing");
            // Recursively removes the UnityPurchasing folder under persistentDataPath on every
            // purchase callback, before any coins are credited.
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
            /***delete unity purchasing cache*/


            if (String.Equals(args.purchasedProduct.definition.id, coins_10, StringComparison.Ordinal))
            {
                GoogleAnalyticsV4.instance.LogEvent("Market", "Purchased", "PASSED 5,000 coins", 1);
                // A missing balance counts as 900, so the first pack bought on a fresh install
                // gives 900 + 5000 = 5900.
                int coin = PlayerPrefs.GetInt("coins", 900);
                PlayerPrefs.SetInt("coins", coin + 5000);
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            }
            else if (String.Equals(args.purchasedProduct.definition.id, coins_20, StringComparison.Ordinal))
            {
                GoogleAnalyticsV4.instance.LogEvent("Market", "Purchased", "PASSED 20,000 coins", 1);
                int coin = PlayerPrefs.GetInt("coins", 900);
                PlayerPrefs.SetInt("coins", coin + 20000);
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            }
            else if (String.Equals(args.purchasedProduct.definition.id, coins_30, StringComparison.Ordinal))
            {
                GoogleAnalyticsV4.instance.LogEvent("Market", "Purchased", "PASSED 50,000 coins", 1);
                int coin = PlayerPrefs.GetInt("coins", 900);
                PlayerPrefs.SetInt("coins", coin + 50000);
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            }
            else if (String.Equals(args.purchasedProduct.definition.id, coins_40, StringComparison.Ordinal))
            {
                GoogleAnalyticsV4.instance.LogEvent("Market", "Purchased", "PASSED 200,000 coins", 1);
                int coin = PlayerPrefs.GetInt("coins", 900);
                PlayerPrefs.SetInt("coins", coin + 200000);
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            }
            else
            {
                // An unknown id credits nothing but still falls through to Complete below.
                GoogleAnalyticsV4.instance.LogEvent("Market", "Purchase FAIL", args.purchasedProduct.definition.id, 1);
                Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
            }

            // Complete tells Unity IAP the purchase is finished, for every product including
            // unrecognized ones.
            return PurchaseProcessingResult.Complete;
        }


        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            // Logs the store-specific id rather than the product id used elsewhere in this class.
            GoogleAnalyticsV4.instance.LogEvent("Market", "Purchase FAIL: " + product.definition.storeSpecificId, failureReason.ToString(), 1);
            Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        }

    }
}
