// Stand-in for Unity IAP's codeless store (UnityEngine.Purchasing): it initializes with the products of the IAP catalog; every purchase fails as unpaid, and only a test's call completes one.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Only PaymentDeclined exists here. Unity IAP's enum has further reasons, such as
    /// UserCancelled and ProductUnavailable.
    /// </summary>
    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    public class ProductDefinition
    {
        public string id { get; private set; }

        internal ProductDefinition(string id)
        {
            this.id = id;
        }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; private set; }

        internal ProductMetadata(string localizedPriceString)
        {
            this.localizedPriceString = localizedPriceString;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }

        /// <summary>
        /// Nothing is ever paid here, so no product has a receipt.
        /// </summary>
        public string receipt
        {
            get { return null; }
        }

        internal Product(string id, string price)
        {
            definition = new ProductDefinition(id);
            metadata = new ProductMetadata(price);
        }
    }

    /// <summary>
    /// The store. It is made on first use of Instance (an IAPButton or IAPListener coming alive) and
    /// answers one frame later: with the products of Resources/IAPProductCatalog.json (Unity IAP's
    /// catalog: products[].id, products[].googlePrice.num) it is initialized, without any it fails.
    /// </summary>
    public class CodelessIAPStoreListener
    {
        static CodelessIAPStoreListener instance;

        public static Action OnInitializedAction;
        public static Action OnInitializeFailedAction;

        public static bool initializationComplete { get; private set; }

        readonly Dictionary<string, Product> products = new Dictionary<string, Product>();
        readonly List<IAPButton> buttons = new List<IAPButton>();
        readonly List<IAPListener> listeners = new List<IAPListener>();

        public static CodelessIAPStoreListener Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new CodelessIAPStoreListener();
                    IAPUtil.NextFrame(instance.Initialize);
                }
                return instance;
            }
        }

        void Initialize()
        {
            TextAsset catalog = Resources.Load<TextAsset>("IAPProductCatalog");
            if (catalog != null)
            {
                using (JsonDocument document = JsonDocument.Parse(catalog.text))
                {
                    JsonElement list, price, num;
                    if (document.RootElement.TryGetProperty("products", out list))
                    {
                        foreach (JsonElement item in list.EnumerateArray())
                        {
                            string id = item.GetProperty("id").GetString();
                            // The price is built from the catalog's googlePrice.num as "$" plus
                            // two decimals: 0.99 gives "$0.99", and a product with no price gives
                            // "$0.00". In Unity IAP, localizedPriceString comes from the store, in
                            // the user's currency.
                            double value = item.TryGetProperty("googlePrice", out price) && price.TryGetProperty("num", out num) ? num.GetDouble() : 0;
                            products[id] = new Product(id, "$" + value.ToString("0.00", CultureInfo.InvariantCulture));
                        }
                    }
                }
            }
            if (products.Count == 0)
            {
                Debug.LogError("[IAP] initialization failed: NoProductsAvailable");
                if (OnInitializeFailedAction != null)
                    OnInitializeFailedAction();
                return;
            }
            initializationComplete = true;
            Debug.Log("[IAP] initialized with " + products.Count + " products");
            if (OnInitializedAction != null)
                OnInitializedAction();
        }

        public Product GetProduct(string productID)
        {
            Product product;
            products.TryGetValue(productID, out product);
            return product;
        }

        internal void AddButton(IAPButton button)
        {
            buttons.Add(button);
        }

        internal void RemoveButton(IAPButton button)
        {
            buttons.Remove(button);
        }

        internal void AddListener(IAPListener listener)
        {
            listeners.Add(listener);
        }

        internal void RemoveListener(IAPListener listener)
        {
            listeners.Remove(listener);
        }

        /// <summary>
        /// The store's answer comes one frame later: the payment is declined.
        /// </summary>
        public void InitiatePurchase(string productID)
        {
            Product product = GetProduct(productID);
            if (product == null)
            {
                Debug.LogError("[IAP] unable to purchase unknown product " + productID);
                return;
            }
            Debug.Log("[IAP] purchase " + productID);
            IAPUtil.NextFrame(() =>
            {
                Debug.Log("[IAP] purchase of " + productID + " failed: " + PurchaseFailureReason.PaymentDeclined);
                foreach (IAPButton button in buttons.ToArray())
                    if (button != null && button.productId == productID)
                        button.onPurchaseFailed.Invoke(product, PurchaseFailureReason.PaymentDeclined);
                foreach (IAPListener listener in listeners.ToArray())
                    if (listener != null)
                        listener.onPurchaseFailed.Invoke(product, PurchaseFailureReason.PaymentDeclined);
            });
        }

        /// <summary>
        /// For tests only: the purchase of this product succeeds now, as a paid purchase would
        /// (the buttons for it and every listener hear of it). Still no receipt.
        /// </summary>
        public void CompletePurchaseForTest(string productID)
        {
            Product product = GetProduct(productID);
            if (product == null)
            {
                Debug.LogError("[IAP] unable to purchase unknown product " + productID);
                return;
            }
            Debug.Log("[IAP] purchase of " + productID + " completed");
            foreach (IAPButton button in buttons.ToArray())
                if (button != null && button.productId == productID)
                    button.onPurchaseComplete.Invoke(product);
            foreach (IAPListener listener in listeners.ToArray())
                if (listener != null)
                    listener.onPurchaseComplete.Invoke(product);
        }
    }

    [Serializable]
    public class OnPurchaseCompletedEvent : UnityEvent<Product>
    {
    }

    [Serializable]
    public class OnPurchaseFailedEvent : UnityEvent<Product, PurchaseFailureReason>
    {
    }

    /// <summary>
    /// A purchase button: a click on its Button buys productId.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class IAPButton : MonoBehaviour
    {
        public string productId;
        public OnPurchaseCompletedEvent onPurchaseComplete = new OnPurchaseCompletedEvent();
        public OnPurchaseFailedEvent onPurchaseFailed = new OnPurchaseFailedEvent();

        void Start()
        {
            GetComponent<Button>().onClick.AddListener(PurchaseProduct);
        }

        void OnEnable()
        {
            CodelessIAPStoreListener.Instance.AddButton(this);
        }

        void OnDisable()
        {
            CodelessIAPStoreListener.Instance.RemoveButton(this);
        }

        public void PurchaseProduct()
        {
            CodelessIAPStoreListener.Instance.InitiatePurchase(productId);
        }
    }

    /// <summary>
    /// Hears every purchase (the "IAP Listener" prefab holds one); it stays across scene loads.
    /// </summary>
    public class IAPListener : MonoBehaviour
    {
        public OnPurchaseCompletedEvent onPurchaseComplete = new OnPurchaseCompletedEvent();
        public OnPurchaseFailedEvent onPurchaseFailed = new OnPurchaseFailedEvent();

        void OnEnable()
        {
            // This stub always keeps the listener across scene loads. Unity's IAPListener does so
            // only when its dontDestroyOnLoad option is set.
            DontDestroyOnLoad(gameObject);
            CodelessIAPStoreListener.Instance.AddListener(this);
        }

        void OnDisable()
        {
            CodelessIAPStoreListener.Instance.RemoveListener(this);
        }
    }

    /// <summary>
    /// The store's native side answers on a later frame, through this hidden object.
    /// </summary>
    internal class IAPUtil : MonoBehaviour
    {
        static IAPUtil util;

        internal static void NextFrame(Action action)
        {
            if (util == null)
            {
                GameObject go = new GameObject("IAPUtil");
                DontDestroyOnLoad(go);
                util = go.AddComponent<IAPUtil>();
            }
            util.StartCoroutine(Run(action));
        }

        static IEnumerator Run(Action action)
        {
            yield return null;
            action();
        }
    }

    /// <summary>
    /// Unity IAP's Result also has Unsupported. This stub has only True and False.
    /// </summary>
    public enum Result
    {
        True,
        False
    }

    public class SubscriptionInfo
    {
        readonly bool subscribed;

        internal SubscriptionInfo(bool subscribed)
        {
            this.subscribed = subscribed;
        }

        public Result isSubscribed()
        {
            return subscribed ? Result.True : Result.False;
        }

        public Result isExpired()
        {
            return subscribed ? Result.False : Result.True;
        }
    }

    /// <summary>
    /// Reads the subscription from the product's receipt; without a receipt there is none.
    /// </summary>
    public class SubscriptionManager
    {
        readonly Product product;

        /// <summary>
        /// This stub ignores intro_json. Unity IAP reads introductory price details from it.
        /// </summary>
        public SubscriptionManager(Product product, string intro_json)
        {
            this.product = product;
        }

        public SubscriptionInfo getSubscriptionInfo()
        {
            // Because receipt is always null here, every product reads as not subscribed and as
            // expired.
            return new SubscriptionInfo(product.receipt != null);
        }
    }
}
