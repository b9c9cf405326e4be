/*
 * Platform-independent base for in-app purchases. It exposes the product list and status flags,
 * raises init, success and failure events, and drains a queue of purchases awaiting server
 * verification. Subclasses fill AllProducts and m_purchasesToVerify, drive the store, and call the
 * protected _dispatch methods to raise events.
 */
using System.Collections.Generic;
using UnityEngine;

public class PurchaseManager {
	public delegate void SignalOnInitHandler();
	public event SignalOnInitHandler SignalOnInit;
	
	public delegate void SignalOnTransactionSucceed();
	public event SignalOnTransactionSucceed SignalTransactionSucceeded;
	
	public delegate void SignalOnTransactionFailed();
	public event SignalOnTransactionFailed SignalTransactionFailed;
	
	public delegate void SignalOnRestoreTransactionFailed();
	public event SignalOnRestoreTransactionFailed SignalRestoreTransactionFailed;

	public bool IsInited {
		get;
		protected set;
	}
	
	public bool IsInPurchaseProcess {
		get;
		protected set;
	}
	
	public List<StoreProduct> AllProducts {
		get;
		protected set;
	}
	
	protected bool m_shouldCheckWithSandbox;
	protected List<VerifyPurchaseDTO> m_purchasesToVerify;
	
	public virtual bool HasPurchases { 
		get;
		protected set;
	}
	
	/// <summary>
	/// Drops all event subscribers and the verification queue. Queued purchases not yet verified
	/// are logged and lost.
	/// </summary>
	public virtual void Destroy() {
		SignalOnInit = null;
		SignalRestoreTransactionFailed = null;
		SignalTransactionFailed = null;
		SignalTransactionSucceeded = null;
		if (m_purchasesToVerify != null && m_purchasesToVerify.Count > 0) {
			Debug.LogError("[PurchaseManager] We're being destroyed, but we have " + m_purchasesToVerify.Count + " unverified purchases");
		}
		m_purchasesToVerify = null;
	}
	
	public virtual void BuyItem(string productID) {}
	public virtual void RestorePurchases() {}
	
	/// <summary>
	/// Linear search over AllProducts, returning null when no product ID matches.
	/// </summary>
	public StoreProduct GetStoreProductByID(string productID) {
		foreach (StoreProduct p in AllProducts) {
			if (p.ProductID == productID) {
				return p;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Meant to be called every frame. It sends at most one verification attempt per call, oldest
	/// first, and only while connected. A purchase leaves the queue only when VerifyPurchase
	/// returns true, so a refused attempt is retried on a later call.
	/// </summary>
	public virtual void Update() {
		if (m_purchasesToVerify.Count == 0) {
			return;
		}
		
		if (!ObvoVan.Gem.HasInstance || ObvoVan.Gem.Catapult == null || !ObvoVan.Gem.Catapult.IsConnected) {
			return;
		}
		
		VerifyPurchaseDTO purchase = m_purchasesToVerify[0];
		if (Main.instance.CatapultPurchase.VerifyPurchase(purchase)) {
			m_purchasesToVerify.RemoveAt(0);
		}
	}
	
	protected virtual void _onStoreKitInited() {}
	protected virtual void _onTransactionComplete(UnionAssets.FLE.CEvent e) {}
	protected virtual void _onRestoreTransactionComplete(UnionAssets.FLE.CEvent e) {}
	protected virtual void _onRestoreTransactionFailed() {}
	protected virtual void _onVerificationResponse(UnionAssets.FLE.CEvent e) {}
	
	protected virtual void _resetAfterTransaction() {}
	
	/// <summary>
	/// Each dispatch helper checks for subscribers first, because invoking an event with no
	/// handlers would throw.
	/// </summary>
	protected virtual void _dispatchSignalOnInit() {
		if (SignalOnInit != null) {
			SignalOnInit();
		}
	}
	
	protected virtual void _dispatchSignalTransactionSucceeded() {
		if (SignalTransactionSucceeded != null) {
			SignalTransactionSucceeded();
		}
	}
	
	protected virtual void _dispatchSignalTransactionFailed() {
		if (SignalTransactionFailed != null) {
			SignalTransactionFailed();
		}
	}
	
	protected virtual void _dispatchSignalRestoreTransactionFailed() {
		if (SignalRestoreTransactionFailed != null) {
			SignalRestoreTransactionFailed();
		}
	}

}
