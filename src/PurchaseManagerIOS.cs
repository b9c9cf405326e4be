/*
 * Runs in-app purchases on iOS through the IOSInAppPurchaseManager plugin, driven by its events.
 * The constructor registers every StoreProduct from LocalDB with the plugin, subscribes the
 * handlers and loads the store, and _onStoreKitInited then copies store prices into the products
 * and marks the manager ready. A purchase goes through BuyItem, transaction_complete, a receipt
 * check against the production endpoint with one retry against the sandbox endpoint, and then
 * _onVerificationResponse, which queues a VerifyPurchaseDTO and credits the player locally.
 * IsInPurchaseProcess and the preloader are set when a buy or restore starts and cleared by
 * _resetAfterTransaction.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using UnionAssets.FLE;

using static ObvoVan.Gem;
using Newtonsoft.Json.Linq;

public class PurchaseManagerIOS : PurchaseManager 
{
	public PurchaseManagerIOS()
	{
		m_purchasesToVerify = new List<VerifyPurchaseDTO>();
		
		AllProducts = LocalDB.GetByLocation<StoreProduct>("StoreProduct.",null);
		AllProducts.Sort();

		foreach (StoreProduct t_storeProduct in AllProducts)
			IOSInAppPurchaseManager.instance.addProductId(t_storeProduct.ProductID);

		IOSInAppPurchaseManager.instance.addEventListener("transaction_complete", _onTransactionComplete);

		IOSInAppPurchaseManager.instance.addEventListener("restore_transaction_complete", _onRestoreTransactionComplete);
		IOSInAppPurchaseManager.instance.addEventListener("restore_transaction_failed", _onRestoreTransactionFailed);
			
		IOSInAppPurchaseManager.instance.addEventListener("verification_response", _onVerificationResponse);
		IOSInAppPurchaseManager.instance.addEventListener("store_kit_initialized", _onStoreKitInited);

		//Initing Store
		if (!IOSInAppPurchaseManager.instance.IsStoreLoaded) 
			IOSInAppPurchaseManager.instance.loadStore();
	}

	/// <summary>
	/// False until store kit has initialised, and also when either the local product list or the
	/// store's product list is empty.
	/// </summary>
	public override bool HasPurchases
	{
		get
		{
			if (!IsInited)
				return false;
			
			return (AllProducts != null && AllProducts.Count > 0 && IOSInAppPurchaseManager.instance.products.Count > 0);
		}
	}

	/// <summary>
	/// Each listener added in the constructor is removed here, so the plugin keeps no handlers on a
	/// destroyed manager.
	/// </summary>
	public override void Destroy()
	{
		base.Destroy();
		
		if (IOSInAppPurchaseManager.instance != null)
		{
			IOSInAppPurchaseManager.instance.removeEventListener("transaction_complete", _onTransactionComplete);
		
			IOSInAppPurchaseManager.instance.removeEventListener("restore_transaction_complete", _onRestoreTransactionComplete);
			IOSInAppPurchaseManager.instance.removeEventListener("restore_transaction_failed", _onRestoreTransactionFailed);

			IOSInAppPurchaseManager.instance.removeEventListener("verification_response", _onVerificationResponse);
			IOSInAppPurchaseManager.instance.removeEventListener("store_kit_initialized", _onStoreKitInited);
		}
	}

	public override void BuyItem(string productID)
	{
		if (!IOSInAppPurchaseManager.instance.IsStoreLoaded)
		{
			Debug.LogError("[PurchaseManager] Couldn't buy " + productID + " as the store isn't loaded yet");
			return;
		}
		
		IsInPurchaseProcess = true;

		NotifyNewPromotionDTO t_commPromo = (null != Main.instance.CatapultPromotion) ? Main.instance.CatapultPromotion.CommercialPromotion : null;
		// If the current commercial promotion is for this product, it is attached to
		// CatapultPurchase now, so _onVerificationResponse can read its key and amounts when a
		// pack is verified.
		if (t_commPromo != null && t_commPromo.StoreProductID == productID && Main.instance.CatapultPurchase != null)
			Main.instance.CatapultPurchase.CommercialPromotion = t_commPromo;

		Main.instance.ShowPreloader();

		IOSInAppPurchaseManager.instance.buyProduct(productID);
	}

	public override void RestorePurchases()
	{
		if (!IOSInAppPurchaseManager.instance.IsStoreLoaded)
		{
			Debug.LogError("[PurchaseManager] Can't restore previously purchase products as we aren't ready yet");
			return;
		}
	
		IsInPurchaseProcess = true;

		Main.instance.ShowPreloader();

		IOSInAppPurchaseManager.instance.restorePurchases();
	}

	protected override void _onStoreKitInited()
	{
		// Unsubscribes itself, so the price copy and the init signal run only once.
		IOSInAppPurchaseManager.instance.removeEventListener("store_kit_initialized", _onStoreKitInited);
		Debug.Log("[PurchaseManager] Storekit inited; avaliable products count: " + IOSInAppPurchaseManager.instance.products.Count);

		foreach (StoreProduct t_product in AllProducts)
		{
			// Products the store did not return keep the price and currency they had from LocalDB.
			IOSProductTemplate t_template = _getTemplateByID(t_product.ProductID);
			if (t_template != null)
			{
				t_product.Price = t_template.price;
				t_product.CurrencyCode = t_template.currencyCode;
			}
		}

		IsInited = true;
		_dispatchSignalOnInit();
	}

	protected override void _onTransactionComplete(CEvent e)
	{
		IOSStoreKitResponse t_response = e.data as IOSStoreKitResponse;
	
		// Restored transactions are verified the same way as new purchases; clearing the flag lets
		// a failed production check fall back to the sandbox once.
		if (t_response.state == InAppPurchaseState.Purchased || t_response.state == InAppPurchaseState.Restored)
		{
			m_shouldCheckWithSandbox = false;
			IOSInAppPurchaseManager.instance.verifyLastPurchase("https://buy.itunes.apple.com/verifyReceipt");
			return;
		}
		else if (t_response.state == InAppPurchaseState.Failed)
			Debug.LogError("[PurchaseManager] Failed to purchase " + (t_response != null ? t_response.productIdentifier : string.Empty) + ": error: " + t_response.error);
		else
			Debug.LogError("[PurchaseManager] Unknown State in onComplete: " + t_response.state);
		
		_dispatchSignalTransactionFailed();
		_resetAfterTransaction();
	}

	protected override void _onRestoreTransactionComplete(CEvent e)
	{
		IOSStoreKitVerificationResponse t_response = e.data as IOSStoreKitVerificationResponse;
		
		//Look a t_response.receipt for more details
		Debug.Log("[PurchaseManager] Restore Complete! Status: " + (t_response != null ? t_response.status + string.Empty : null));

		_resetAfterTransaction();
	}
	
	protected override void _onRestoreTransactionFailed()
	{
		Debug.LogError("[PurchaseManager] Restore Failed");

		_dispatchSignalRestoreTransactionFailed();
		_resetAfterTransaction();
	}

	protected override void _onVerificationResponse(CEvent e)
	{
		IOSStoreKitVerificationResponse t_response = e.data as IOSStoreKitVerificationResponse;
		// A nonzero status is a failed check. The first failure retries against the sandbox
		// endpoint and sets the flag; a second failure, with the flag already set, reports the
		// transaction as failed.
		if (t_response.status != 0)
		{
			if (m_shouldCheckWithSandbox)
			{
				Debug.Log("[PurchaseManager] Transaction verification has failed with the status: " + t_response.status + " for the product: " + t_response.productIdentifier);

				_dispatchSignalTransactionFailed();
				_resetAfterTransaction();
			}
			else
			{
				m_shouldCheckWithSandbox = true;
				IOSInAppPurchaseManager.instance.verifyLastPurchase("https://sandbox.itunes.apple.com/verifyReceipt");
			}

			return;
		}

		Debug.Log("[PurchaseManager] Transaction verification succeeded with the status: " + t_response.status + " for the product: " + t_response.productIdentifier);
	
		//Get the product
		StoreProduct t_product = GetStoreProductByID(t_response.productIdentifier);

		if (t_product == null)
		{
			Debug.LogError("[PurchaseManager] Can't log the product id:" + t_response.productIdentifier + " with our product primary money template");
			return;
		}

		string t_transactionID = null;
		
		// get the iOS transaction ID
		if (t_response != null)
		{
			try
			{
				// The transaction id is read from the receipt object inside the raw JSON; if
				// parsing or the lookup fails, nothing is queued or credited.
				JObject t_originalJSON = JObject.Parse(t_response.originalJSON);		
				t_transactionID = t_originalJSON["receipt"]["transaction_id"].ToString();
			}
			catch (Exception ex)
			{
				Debug.LogError("[PurchaseManager] Can't verify the purchase " + t_response.productIdentifier + ", as we couldn't get the transaction id: " + ex);
				return;
			}
		}

		VerifyPurchaseDTO t_verifyPurchaseDTO = new VerifyPurchaseDTO();
		t_verifyPurchaseDTO.Platform = (int)Platform;
		t_verifyPurchaseDTO.ProductID = t_product.ProductID;
		t_verifyPurchaseDTO.TransactionID = t_transactionID;
		t_verifyPurchaseDTO.Receipt = t_response.receipt;
		t_verifyPurchaseDTO.ProductType = t_product.Type;
		t_verifyPurchaseDTO.Amount = t_product.Amount;
		t_verifyPurchaseDTO.Price = t_product.Price;
		t_verifyPurchaseDTO.CurrencyCode = t_product.CurrencyCode;

		//this is a little bit ugly - probably neater way to do this.
		if (t_product.Type == 3) //we must be using a pack catalog
		{
			if (Main.instance.CatapultPurchase.CommercialPromotion != null)
				t_verifyPurchaseDTO.PackPromoID = Main.instance.CatapultPurchase.CommercialPromotion.Key;
		}

		// Queued in m_purchasesToVerify, while the balances below are credited locally right away.
		m_purchasesToVerify.Add(t_verifyPurchaseDTO);

		//for for the animation
		if (t_product.Type == 1)
		{
			Main.instance.Player.NumPrimaryMoneyWinToAnimate += t_product.Amount;
			Main.instance.Player.MoneyPrimary += t_product.Amount;
		}
		else if (t_product.Type == 2)
		{
			Main.instance.Player.NumSecondaryMoneyWinToAnimate += t_product.Amount;
			Main.instance.Player.MoneySecondary += t_product.Amount;
		}
		else if (t_product.Type == 3 && Main.instance.CatapultPurchase.CommercialPromotion.Key != null) //this is a little bit ugly - probably neater way to do this.
		{
			Main.instance.Player.NumPrimaryMoneyWinToAnimate += Main.instance.CatapultPurchase.CommercialPromotion.PrimaryMoney;
			Main.instance.Player.MoneyPrimary += Main.instance.CatapultPurchase.CommercialPromotion.PrimaryMoney;

			Main.instance.Player.NumSecondaryMoneyWinToAnimate += Main.instance.CatapultPurchase.CommercialPromotion.SecondaryMoney;
			Main.instance.Player.MoneySecondary += Main.instance.CatapultPurchase.CommercialPromotion.SecondaryMoney;
		}

		_dispatchSignalTransactionSucceeded();
		_resetAfterTransaction();
	}

	protected override void _resetAfterTransaction()
	{
		IsInPurchaseProcess = false;
		Main.instance.HidePreloader();
	}

	/// <summary>
	/// Linear search of the store's products by id; returns null when none match.
	/// </summary>
	protected IOSProductTemplate _getTemplateByID(string purchaseID)
	{
		foreach (IOSProductTemplate t_product in IOSInAppPurchaseManager.instance.products)
			if (t_product.id == purchaseID)
				return t_product;

		return null;
	}
}
