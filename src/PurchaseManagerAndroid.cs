/*
 * Android implementation of the purchase manager. Setup chains billing init, then product-detail
 * retrieval. Only after both succeed is IsInited set, prices are copied into the products, owned
 * unconsumed items are consumed, and SignalOnInit fires. A purchase flows from BuyItem through
 * _onTransactionComplete, which checks the payload and consumes the item, to _onProductConsumed,
 * which credits the player, queues server verification and signals success. m_currentPayload links
 * one BuyItem call to its transaction callback.
 */
using System.Collections.Generic;

public class PurchaseManagerAndroid : PurchaseManager {
	/// <summary>
	/// Random token sent with the current purchase and compared against the payload returned by the
	/// store. It is null when no purchase is pending.
	/// </summary>
	private string m_currentPayload;

	/// <summary>
	/// Products are read from the local database and sorted, then registered with the store. Init
	/// callbacks are hooked only if the inventory is not loaded yet; otherwise IsInited stays
	/// false.
	/// </summary>
	public PurchaseManagerAndroid() {
		m_purchasesToVerify = new List<VerifyPurchaseDTO>();

		// getting all products
		AllProducts = ObvoVan.Gem.LocalDB.GetByLocation<StoreProduct>("StoreProduct.", null);
		AllProducts.Sort();

		// adding our products
		foreach (StoreProduct p in AllProducts) {
			SA_Singleton<AndroidInAppPurchaseManager>.instance.addProduct(p.ProductID);
		}
		
		AndroidInAppPurchaseManager.ActionProductPurchased += _onTransactionComplete;
		AndroidInAppPurchaseManager.ActionProductConsumed += _onProductConsumed;
		
		if (!SA_Singleton<AndroidInAppPurchaseManager>.instance.IsInventoryLoaded) {
			AndroidInAppPurchaseManager.ActionBillingSetupFinished += _onStoreKitInited;
			SA_Singleton<AndroidInAppPurchaseManager>.instance.loadStore();
		}
	}

	/// <summary>
	/// True only after init, with at least one local product and at least one product returned by
	/// the store.
	/// </summary>
	public override bool HasPurchases {
		get {
			if (!IsInited) {
				return false;
			}

			return AllProducts != null && AllProducts.Count > 0 && SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.products.Count > 0;
		}
	}

	public override void Destroy () {
		base.Destroy ();

		AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= _onRetriveProductsFinished;
		AndroidInAppPurchaseManager.ActionBillingSetupFinished -= _onStoreKitInited;
		AndroidInAppPurchaseManager.ActionProductPurchased -= _onTransactionComplete;
		AndroidInAppPurchaseManager.ActionProductConsumed -= _onProductConsumed;
	}
	
	/// <summary>
	/// Does nothing when the inventory is not loaded. If a commercial promotion targets this
	/// product, it is attached to the purchase handler so _onProductConsumed can credit its
	/// contents. Pipe characters are replaced in the generated payload before it is sent.
	/// </summary>
	override public void BuyItem(string productID) {
		if (!SA_Singleton<AndroidInAppPurchaseManager>.instance.IsInventoryLoaded) {
			UnityEngine.Debug.LogError("[PurchaseManagerAndroid] Couldn't buy " + productID + " as the store isn't loaded yet");
			return;
		}

		IsInPurchaseProcess = true;

		// Go on only if the inventory is loaded

		NotifyNewPromotionDTO commercialPromotion = Main.instance.CatapultPromotion != null ? Main.instance.CatapultPromotion.CommercialPromotion : null;
		if(commercialPromotion != null && commercialPromotion.StoreProductID == productID && Main.instance.CatapultPurchase != null)
		{
			Main.instance.CatapultPurchase.CommercialPromotion = commercialPromotion;
		}

		m_currentPayload = ObvoVan.CEntityUtil.GeneratePassword();
		m_currentPayload = m_currentPayload.Replace("|", "a");
		SA_Singleton<AndroidInAppPurchaseManager>.instance.purchase(productID, m_currentPayload);
	}
	
	/// <summary>
	/// Issues no store request. After the inventory check, it raises the restore-failed signal and
	/// clears the in-purchase flag.
	/// </summary>
	override public void RestorePurchases() {
		if (!SA_Singleton<AndroidInAppPurchaseManager>.instance.IsInventoryLoaded) {
			UnityEngine.Debug.LogError("[PurchaseManagerAndroid] Can't restore previously purchase products as we aren't ready yet");
			return;
		}

		IsInPurchaseProcess = true;
		_dispatchSignalRestoreTransactionFailed();
		_resetAfterTransaction();
	}

	/// <summary>
	/// Unsubscribes at once so this runs a single time. Product details are requested only on
	/// success; a failed setup leaves IsInited false.
	/// </summary>
	protected void _onStoreKitInited(BillingResult result) {
		AndroidInAppPurchaseManager.ActionBillingSetupFinished -= _onStoreKitInited;
		if (result.isSuccess) {
			SA_Singleton<AndroidInAppPurchaseManager>.instance.retrieveProducDetails();
			
			AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += _onRetriveProductsFinished;
		} 
	}
	
	protected void _onRetriveProductsFinished(BillingResult result) {
		AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= _onRetriveProductsFinished;
		
		if (result.isSuccess) {
			IsInited = true;

			UnityEngine.Debug.Log("Success to init purchase manager android Billing init complete inventory of the player contains: " + SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.purchases.Count + " purchases");
			
			foreach (StoreProduct p in AllProducts) {
				GoogleProductTemplate t = _getTemplateByID(p.ProductID);
				if (t != null) {
					int microPrice = 0;
					// Micro-units are divided by one million, so 990000 becomes "0.99". A value
					// that does not fit an int, or is not numeric, falls back to the store's
					// localised price string.
					if (int.TryParse(t.priceAmountMicros, out microPrice)) {
						float price = microPrice / 1000000f;
						p.Price = price.ToString("F2");
					} else {
						UnityEngine.Debug.LogError("[PurchaseManagerAndroid] Couldn't parse the micro price " + t.priceAmountMicros + " for product " + p.ProductID + " - just setting the localised price");
						p.Price = t.price;
					}
					
					p.CurrencyCode = t.priceCurrencyCode;
				} else {
					UnityEngine.Debug.Log("[PurchaseManagerAndroid] There's no template for product " + p.ProductID);
				}
			}
			
			// Items still owned from earlier sessions are consumed now. Each consumption goes
			// through _onProductConsumed, which credits the player and queues verification.
			foreach (GooglePurchaseTemplate p in SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.purchases) {
				UnityEngine.Debug.Log ("The product sku:" + p.SKU + " has been purchased, state:" + p.state + " but seem to be not consumed so we have to consume it now");
				if(SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased(p.SKU)) {
					SA_Singleton<AndroidInAppPurchaseManager>.instance.consume(p.SKU);
				}
			}

			_dispatchSignalOnInit();
			
		} else {
			UnityEngine.Debug.LogError("Error when trying to init puchase manager android. Connection Responce" + result.response.ToString() + " " + result.message);
		}
	}
	
	/// <summary>
	/// A success counts only when the returned payload equals the one sent by BuyItem. In that case
	/// the item is consumed, and completion continues in _onProductConsumed without resetting the
	/// flag. A store failure or payload mismatch raises the failure signal, clears the in-purchase
	/// flag, and forgets the payload.
	/// </summary>
	protected void _onTransactionComplete(BillingResult result) {
		if (result.isSuccess) {
			if (m_currentPayload != null && result.purchase.developerPayload == m_currentPayload) {
				UnityEngine.Debug.Log("[PurchaseManagerAndroid] success to purchase " + result.purchase.SKU + ", message: " + result.message + ". we now have to consume it");
				SA_Singleton<AndroidInAppPurchaseManager>.instance.consume(result.purchase.SKU);
				m_currentPayload = null;
				return;
			} else {
				UnityEngine.Debug.LogError("[PurchaseManagerAndroid] Failed to purchase " + result.purchase.SKU + ", because of the payLoad is not good, our:" + m_currentPayload + " his:" + result.purchase.developerPayload);
			}
		}
		
		// Failure Purchase
		UnityEngine.Debug.LogError("[PurchaseManagerAndroid] Failed to purchase " + ((result != null && result.purchase != null) ? result.purchase.SKU : string.Empty) + ", message: " + result.message);
		_dispatchSignalTransactionFailed();
		
		// RESET AFTER TRANSACTION
		_resetAfterTransaction();
		m_currentPayload = null;
	}
	
	/// <summary>
	/// A failed consume only resets the flag and raises no signal. An unknown SKU, or an order ID
	/// that cannot be read from the purchase JSON, returns without crediting or signalling and
	/// leaves IsInPurchaseProcess unchanged.
	/// </summary>
	private void _onProductConsumed(BillingResult result) {
		if (!result.isSuccess) {
			UnityEngine.Debug.LogError("[PurchaseManagerAndroid] Failed to consume " + result.purchase.SKU + ", msg:" + result.message);
			
			_resetAfterTransaction();
			return;
		}
		
		GooglePurchaseTemplate p = result.purchase;
		StoreProduct product = GetStoreProductByID(p.SKU);
		if (product == null) {
			UnityEngine.Debug.LogError("[PurchaseManagerAndroid] Can't log the purchase SKU:" + p.SKU + " with our product primary money template");
			return;
		}
		
		string transactionID = null;
		
		if (p != null) {
			try {
				// The orderId field of the store's original JSON is used as the transaction ID. A
				// parse error or missing field lands in the catch.
				Newtonsoft.Json.Linq.JObject w = Newtonsoft.Json.Linq.JObject.Parse(p.originalJson);
				transactionID = w["orderId"].ToString();
			} catch (System.Exception e) {
				UnityEngine.Debug.LogError("[PurchaseManagerAndroid] Can't verify the purchase " + p.SKU + ", as we couldn't get the transaction id: " + e);
				return;
			}
		}
		
		VerifyPurchaseDTO newPurchase = new VerifyPurchaseDTO();
		newPurchase.Platform = (int)ObvoVan.Gem.Platform;
		newPurchase.ProductID = product.ProductID;
		newPurchase.TransactionID = transactionID;
		newPurchase.Receipt = result.purchase.originalJson;
		newPurchase.ProductType = product.Type;
		newPurchase.Amount = product.Amount;
		newPurchase.Price = product.Price;
		newPurchase.CurrencyCode = product.CurrencyCode;
		newPurchase.AndroidSignedJSON = result.purchase.signature;
		
		// Packs carry the promotion key only when a commercial promotion is currently attached to
		// the purchase handler.
		if(product.Type == (int)StoreProductType.PACK && Main.instance.CatapultPurchase.CommercialPromotion != null)
		{
			newPurchase.PackPromoID = Main.instance.CatapultPurchase.CommercialPromotion.Key;
		}
		
		// The purchase is queued for server verification by the base Update, while the player is
		// credited locally right away.
		m_purchasesToVerify.Add(newPurchase);
		
		if(product.Type == (int)StoreProductType.PRIMARY_MONEY) {
			Main.instance.Player.NumPrimaryMoneyWinToAnimate += product.Amount;
			Main.instance.Player.MoneyPrimary += product.Amount;
		} else if(product.Type == (int)StoreProductType.SECONDARY_MONEY) {
			Main.instance.Player.NumSecondaryMoneyWinToAnimate += product.Amount;
			Main.instance.Player.MoneySecondary += product.Amount;
		} else if(product.Type == (int)StoreProductType.PACK && Main.instance.CatapultPurchase.CommercialPromotion != null) {
			Main.instance.Player.NumPrimaryMoneyWinToAnimate += Main.instance.CatapultPurchase.CommercialPromotion.PrimaryMoney;
			Main.instance.Player.MoneyPrimary += Main.instance.CatapultPurchase.CommercialPromotion.PrimaryMoney;
			Main.instance.Player.NumSecondaryMoneyWinToAnimate += Main.instance.CatapultPurchase.CommercialPromotion.SecondaryMoney;
			Main.instance.Player.MoneySecondary += Main.instance.CatapultPurchase.CommercialPromotion.SecondaryMoney;
		}
		
		UnityEngine.Debug.Log("Purchase has been consumed sku:" + p.SKU + ", storeProduct amout:" + product.Amount + " (of which bonus: " + product.BonusAmount + ") price:" + product.Price);
		_dispatchSignalTransactionSucceeded();
		
		_resetAfterTransaction();
	}
	
	protected override void _resetAfterTransaction() {
		UnityEngine.Debug.Log("_resetAfterTransaction");
		IsInPurchaseProcess = false;
	}
	
	/// <summary>
	/// Linear search of the store inventory by SKU. Returns null when the store has no details for
	/// that product.
	/// </summary>
	protected GoogleProductTemplate _getTemplateByID(string purchaseID) {
		foreach(GoogleProductTemplate inventoryProduct in SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.products) {
			if (inventoryProduct.SKU == purchaseID) {
				return inventoryProduct;
			}
		}
		return null;
	}
}
