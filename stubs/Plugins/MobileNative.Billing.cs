// Stand-in for the mobile native plug-in family's in-app billing (Android's store and iOS's StoreKit).
// The store sets up and lists the products the game adds, each at the one stand-in price (0.99 USD,
// its title the product id). It takes no payment: every purchase answers unpaid (a failed result),
// unless a test's own call to PayNextPurchaseForTest() made that next purchase paid. Answers come
// next frame, as the store's callbacks would.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public class GoogleProductTemplate
{
	public string SKU;
	public string title;
	public string price;
	public string priceAmountMicros;
	public string priceCurrencyCode;
}

public class GooglePurchaseTemplate
{
	public string SKU;
	public string developerPayload;
	public string originalJson;
	public string signature;
	public GooglePurchaseState state;
}

public class BillingResult
{
	public BillingResult(int response, string message, GooglePurchaseTemplate purchase = null)
	{
		this.response = response;
		this.message = message;
		this.purchase = purchase;
	}

	/// <summary>The store's response code: 0 is OK.</summary>
	public int response { get; private set; }
	public string message { get; private set; }
	public GooglePurchaseTemplate purchase { get; private set; }

	public bool isSuccess
	{
		get { return response == AndroidInAppPurchaseManager.RESPONSE_OK; }
	}
}

public class AndroidInventory
{
	public List<GoogleProductTemplate> products = new List<GoogleProductTemplate>();
	public List<GooglePurchaseTemplate> purchases = new List<GooglePurchaseTemplate>();

	public GoogleProductTemplate GetProductDetails(string SKU)
	{
		return products.Find(p => p.SKU == SKU);
	}

	public bool IsProductPurchased(string SKU)
	{
		return purchases.Exists(p => p.SKU == SKU);
	}
}

public class AndroidInAppPurchaseManager : SA_Singleton<AndroidInAppPurchaseManager>
{
	// The store's response codes used here.
	internal const int RESPONSE_OK = 0;
	private const int RESPONSE_BILLING_UNAVAILABLE = 3;
	private const int RESPONSE_ITEM_UNAVAILABLE = 4;
	private const int RESPONSE_ERROR = 6;
	private const int RESPONSE_ITEM_NOT_OWNED = 8;

	public static event Action<BillingResult> ActionBillingSetupFinished;
	public static event Action<BillingResult> ActionRetrieveProducsFinished;
	public static event Action<BillingResult> ActionProductPurchased;
	public static event Action<BillingResult> ActionProductConsumed;

	private static bool s_payNextPurchase;

	private readonly List<string> m_skus = new List<string>();
	private bool m_isSetUp;

	/// <summary>For tests only: the next purchase call is answered paid.</summary>
	public static void PayNextPurchaseForTest()
	{
		s_payNextPurchase = true;
	}

	public AndroidInventory inventory { get; private set; } = new AndroidInventory();

	public bool IsInventoryLoaded { get; private set; }

	public void addProduct(string SKU)
	{
		if (!m_skus.Contains(SKU)) m_skus.Add(SKU);
	}

	public void loadStore()
	{
		callNextFrame(() =>
		{
			m_isSetUp = true;
			_raise(ActionBillingSetupFinished, new BillingResult(RESPONSE_OK, "Billing set up"));
		});
	}

	public void retrieveProducDetails()
	{
		callNextFrame(() =>
		{
			if (!m_isSetUp)
			{
				_raise(ActionRetrieveProducsFinished, new BillingResult(RESPONSE_BILLING_UNAVAILABLE, "Billing is not set up"));
				return;
			}

			foreach (string sku in m_skus)
			{
				if (inventory.GetProductDetails(sku) != null) continue;
				GoogleProductTemplate product = new GoogleProductTemplate();
				product.SKU = sku;
				product.title = sku;
				product.price = "0.99 USD";
				product.priceAmountMicros = "990000";
				product.priceCurrencyCode = "USD";
				inventory.products.Add(product);
			}
			IsInventoryLoaded = true;
			_raise(ActionRetrieveProducsFinished, new BillingResult(RESPONSE_OK, "Product details retrieved"));
		});
	}

	public void purchase(string SKU, string developerPayload)
	{
		bool paid = s_payNextPurchase;
		s_payNextPurchase = false;

		callNextFrame(() =>
		{
			// Buying a SKU that is already owned adds a second purchase here; Google Play answers
			// ITEM_ALREADY_OWNED (7) until the purchase is consumed.
			if (inventory.GetProductDetails(SKU) == null)
			{
				_raise(ActionProductPurchased, new BillingResult(RESPONSE_ITEM_UNAVAILABLE, "Unknown product " + SKU));
				return;
			}
			if (!paid)
			{
				_raise(ActionProductPurchased, new BillingResult(RESPONSE_ERROR, "Not paid: the store stand-in takes no payment"));
				return;
			}

			GooglePurchaseTemplate bought = new GooglePurchaseTemplate();
			bought.SKU = SKU;
			bought.developerPayload = developerPayload;
			bought.state = GooglePurchaseState.PURCHASED;
			// Google signs originalJson with the app's key; an empty signature here fails any
			// signature check.
			bought.signature = string.Empty;
			JObject json = new JObject();
			json["orderId"] = "standin." + Guid.NewGuid().ToString("N");
			json["productId"] = SKU;
			json["purchaseTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			json["purchaseState"] = (int)GooglePurchaseState.PURCHASED;
			json["developerPayload"] = developerPayload;
			bought.originalJson = json.ToString(Newtonsoft.Json.Formatting.None);
			inventory.purchases.Add(bought);

			_raise(ActionProductPurchased, new BillingResult(RESPONSE_OK, "Purchased", bought));
		});
	}

	public void consume(string SKU)
	{
		callNextFrame(() =>
		{
			GooglePurchaseTemplate owned = inventory.purchases.Find(p => p.SKU == SKU);
			if (owned == null)
			{
				GooglePurchaseTemplate notOwned = new GooglePurchaseTemplate();
				notOwned.SKU = SKU;
				_raise(ActionProductConsumed, new BillingResult(RESPONSE_ITEM_NOT_OWNED, "Not owned: " + SKU, notOwned));
				return;
			}

			inventory.purchases.Remove(owned);
			_raise(ActionProductConsumed, new BillingResult(RESPONSE_OK, "Consumed", owned));
		});
	}

	private static void _raise(Action<BillingResult> action, BillingResult result)
	{
		if (action != null) action(result);
	}
}

public class IOSProductTemplate
{
	public string id;
	public string price;
	public string currencyCode;
}

public class IOSStoreKitResponse
{
	public string productIdentifier;
	public InAppPurchaseState state;
	public string error;
}

public class IOSStoreKitVerificationResponse
{
	/// <summary>0 when the receipt is valid.</summary>
	public int status;
	public string productIdentifier;
	public string receipt;
	public string originalJSON;
}

/// <summary>
/// Events: "store_kit_initialized", "transaction_complete" (data IOSStoreKitResponse),
/// "verification_response" (data IOSStoreKitVerificationResponse), "restore_transaction_failed".
/// </summary>
public class IOSInAppPurchaseManager : SA_Singleton<IOSInAppPurchaseManager>
{
	// Status of a verification with no paid purchase to verify (the App Store's "receipt data missing").
	private const int STATUS_NO_PURCHASE = 21002;

	private static bool s_payNextPurchase;

	private readonly List<string> m_ids = new List<string>();
	private IOSStoreKitResponse m_lastPaid;
	private string m_lastTransactionId;

	/// <summary>For tests only: the next buyProduct call is answered paid.</summary>
	public static void PayNextPurchaseForTest()
	{
		s_payNextPurchase = true;
	}

	public List<IOSProductTemplate> products { get; private set; } = new List<IOSProductTemplate>();

	public bool IsStoreLoaded { get; private set; }

	public void addProductId(string productId)
	{
		if (!m_ids.Contains(productId)) m_ids.Add(productId);
	}

	public void loadStore()
	{
		callNextFrame(() =>
		{
			foreach (string id in m_ids)
			{
				if (products.Exists(p => p.id == id)) continue;
				IOSProductTemplate product = new IOSProductTemplate();
				product.id = id;
				product.price = "0.99";
				product.currencyCode = "USD";
				products.Add(product);
			}
			IsStoreLoaded = true;
			dispatch("store_kit_initialized");
		});
	}

	public void buyProduct(string productId)
	{
		bool paid = s_payNextPurchase;
		s_payNextPurchase = false;

		callNextFrame(() =>
		{
			IOSStoreKitResponse response = new IOSStoreKitResponse();
			response.productIdentifier = productId;
			m_lastPaid = null;
			if (!products.Exists(p => p.id == productId))
			{
				response.state = InAppPurchaseState.Failed;
				response.error = "Unknown product " + productId;
			}
			else if (!paid)
			{
				response.state = InAppPurchaseState.Failed;
				response.error = "Not paid: the store stand-in takes no payment";
			}
			else
			{
				response.state = InAppPurchaseState.Purchased;
				m_lastPaid = response;
				m_lastTransactionId = "standin." + Guid.NewGuid().ToString("N");
			}
			dispatch("transaction_complete", response);
		});
	}

	/// <summary>Nothing is kept to restore: answers "restore_transaction_failed".</summary>
	public void restorePurchases()
	{
		callNextFrame(() => dispatch("restore_transaction_failed"));
	}

	/// <summary>
	/// Verifies the last paid purchase here (verificationUrl is not contacted): status 0 with its
	/// receipt, or a non-zero status when there is none.
	/// </summary>
	public void verifyLastPurchase(string verificationUrl)
	{
		callNextFrame(() =>
		{
			IOSStoreKitVerificationResponse response = new IOSStoreKitVerificationResponse();
			if (m_lastPaid == null)
			{
				response.status = STATUS_NO_PURCHASE;
			}
			else
			{
				JObject receipt = new JObject();
				receipt["product_id"] = m_lastPaid.productIdentifier;
				receipt["transaction_id"] = m_lastTransactionId;
				JObject json = new JObject();
				json["status"] = 0;
				json["receipt"] = receipt;
				response.status = 0;
				response.productIdentifier = m_lastPaid.productIdentifier;
				response.originalJSON = json.ToString(Newtonsoft.Json.Formatting.None);
				// The App Store gives its own base64 receipt; here it is only base64 of this small
				// JSON.
				response.receipt = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(receipt.ToString(Newtonsoft.Json.Formatting.None)));
			}
			dispatch("verification_response", response);
		});
	}
}
