/*
 * Publishes purchase requests through Gem.Catapult and applies the replies to
 * Main.instance.Player: money, ball, verified products and tracking. VerifyPurchase covers store
 * purchases, and its reply reads CommercialPromotion, which is set from outside, to decide whether
 * the product bought was the promotion. PurchaseInGameItem covers items bought with game money,
 * and its reply raises SignalOnPurchaseInGameItem. Both public methods return Publish's result
 * unchanged.
 */
using System;
using UnityEngine;

public class PurchaseCatapultConnection
{
	public delegate void SignalOnPurchaseInGameItemHandler(InGameProduct product);
	public event SignalOnPurchaseInGameItemHandler SignalOnPurchaseInGameItem;
	
	public NotifyNewPromotionDTO CommercialPromotion;
	
	
	public PurchaseCatapultConnection()
	{
	}


	/// <summary>
	/// Clearing the event drops every subscriber at once.
	/// </summary>
	public void Destroy()
	{
		SignalOnPurchaseInGameItem = null;
	}
	
	
	// 
	// Public methods
	// 
	public bool VerifyPurchase(VerifyPurchaseDTO dto)
	{
		return ObvoVan.Gem.Catapult.Publish("com.obvovan.microgolfmulti.server.event.purchase.VerifyPurchase", dto, _onVerifyPurchase);
    }
    
    
    public bool PurchaseInGameItem(InGameProduct item, bool setAsCurrentBall)
    {
    	PurchaseInGameItemDTO dto = new PurchaseInGameItemDTO();
    	dto.ItemKey = item.Key;
    	// The current-ball flag is only sent for items of Type 3; every other type sends false.
    	dto.SetAsCurrentBall = item.Type == 3 ? setAsCurrentBall : false;
    	return ObvoVan.Gem.Catapult.Publish("com.obvovan.microgolfmulti.server.event.purchase.PurchaseInGameItem", dto, _onPurchaseInGameItem);
    }
	
	
	// 
	// Callbacks
	// 
	private void _onVerifyPurchase(ObvoVan.CEventDTO dto)
	{
		// An invalid reply returns before the preloader is hidden or any player data is changed.
		if (!dto.Validate<VerifyPurchaseRetDTO>(true, true)) return;
		
		if (!Main.HasInstance || Main.instance.Player == null) return;
		Main.instance.HidePreloader();
		Player player = Main.instance.Player;
		
		VerifyPurchaseRetDTO retDTO = (VerifyPurchaseRetDTO) dto.Attachment;
		player.MoneyPrimary = retDTO.MoneyPrimary;
		player.MoneySecondary = retDTO.MoneySecondary;
		
		if (retDTO.PlayerBall != null)
		{
			// The old ball is destroyed before it is replaced, except the shared
			// PlayerBall.DEFAULT, which must stay alive.
			if (player.PlayerBall != null && player.PlayerBall != PlayerBall.DEFAULT) player.PlayerBall.Destroy();
			
			player.PlayerBall = retDTO.PlayerBall;
		}
		
		if (retDTO.InGameProductsKeys != null)
		{
			foreach (string inGameProductKey in retDTO.InGameProductsKeys)
			{
				// Keys that LocalDB cannot resolve are skipped without a log.
				InGameProduct inGameProduct = ObvoVan.Gem.LocalDB.Get<InGameProduct>(inGameProductKey);
				if (inGameProduct != null) player.InGamePurchaseVerified(inGameProduct);
			}
		}
		
		// For these two failure statuses the money animation counters are zeroed and raycasts are
		// re-enabled; money, ball and products from the reply have already been applied above.
		if (retDTO.Status == (int) TransactionStatusType.FAILED_ALREADY_PURCHASED || retDTO.Status == (int) TransactionStatusType.FAILED_UNVERIFIABLE)
		{
			player.NumPrimaryMoneyWinToAnimate = 0; 
			player.NumSecondaryMoneyWinToAnimate = 0;
			Main.instance.ManageRaycasts(true);
		}
		else
		{
			// We get the current store product
			StoreProduct storeProduct = Main.instance.Purchase.GetStoreProductByID(retDTO.ProductID);
			
			if (storeProduct != null)
			{
				NotifyNewPromotionDTO promotionDTO = CommercialPromotion;
				// A purchase counts as the promotion only when the saved promotion's
				// StoreProductID matches this product's ID.
				bool isPromotion = promotionDTO != null && promotionDTO.StoreProductID == storeProduct.ProductID;
				
				// A Type 3 product with no matching promotion is only logged; it is still verified
				// and then tracked as an ordinary pack.
				if (storeProduct.Type == 3 && !isPromotion)
				{
					Debug.LogWarning("[PurchaseCatapultConnection] When verifying purchase of " + storeProduct +
									 ", it's not a promo, but it should be - do we have a promo saved (" + (promotionDTO != null) + ")");
				}
				
				player.StorePurchaseVerified(storeProduct);
				
				// Promo tracking needs both Type 3 and a match, so a matched promotion of another
				// type is tracked as an ordinary pack.
				if (isPromotion) player.PackPurchaseVerified(promotionDTO.Key);
				
				// We track the products bought by the player
				if (storeProduct.Type == 3 && isPromotion)
					Main.instance.Tracking.TrackPromoBuy(storeProduct, promotionDTO.Key, promotionDTO.GroupID, promotionDTO.CampaignID);
				else
					Main.instance.Tracking.TrackBoughtPack(storeProduct);
			}
			else
			{
				Debug.LogError("[PurchaseCatapultConnection._onVerifyPurchase] Impossible to get the store product and then we can't track the purchase of product:" + retDTO.ProductID);
			}
		}
		
		Debug.Log("[PurchaseCatapultConnection] The player has verified(?) a purchase (" + (TransactionStatusType) retDTO.Status +
				  ") - their money is now " + player.MoneyPrimary + "/" + player.MoneySecondary);
	}
    
    
    /// <summary>
    /// An invalid reply leaves retDTO null, but the event is still raised, with a null product, so
    /// listeners hear back; the event is skipped only when Main, the player or LocalDB is absent.
    /// </summary>
    private void _onPurchaseInGameItem(ObvoVan.CEventDTO dto)
    {
    	PurchaseInGameItemRetDTO retDTO = null;
    	if (dto.Validate<PurchaseInGameItemRetDTO>(true, true)) retDTO = (PurchaseInGameItemRetDTO) dto.Attachment;
    	
    	if (!Main.HasInstance || Main.instance.Player == null) return;
    	if (!ObvoVan.Gem.HasInstance || ObvoVan.Gem.LocalDB == null) return;
    	
    	InGameProduct product = null;
    	
    	if (retDTO != null)
    	{
    		Player player = Main.instance.Player;
    		player.MoneyPrimary = retDTO.MoneyPrimary;
    		player.MoneySecondary = retDTO.MoneySecondary;
    	
    		if (retDTO.PlayerBall != null)
    		{
    			// The same rule as in verification applies: the old ball is destroyed unless it is
    			// PlayerBall.DEFAULT.
    			if (player.PlayerBall != null && player.PlayerBall != PlayerBall.DEFAULT) player.PlayerBall.Destroy();
    			player.PlayerBall = retDTO.PlayerBall;
    			// The ball and its colour are only replaced when the server sends a ball.
    			player.CurrentPlayerColour = new PlayerScoresColoursCustom(player.PlayerBall.GetBallGraphicsForMainPlayer().SpriteColour);
    		}
    	
    		Debug.Log("[PurchaseCatapultConnection] The player's money is now " + player.MoneyPrimary + "/" + player.MoneySecondary + ", and their ball is now " + player.PlayerBall);
    	
    		product = ObvoVan.Gem.LocalDB.Get<InGameProduct>(retDTO.ItemKey);
    	
    		if (product != null)
    		{
    			player.InGamePurchaseVerified(product);
    			
    			// We track the item bought by the player
				Main.instance.Tracking.TrackBoughtInGameProduct(product);
    		}
    		else
    		{
    			Debug.LogError("[PurchaseCatapultConnection] Can't find the InGameProduct for key " + retDTO.ItemKey);
    		}
    	}
    	
    	// The product is null when the reply was invalid or its ItemKey is not in LocalDB.
    	if (SignalOnPurchaseInGameItem != null) SignalOnPurchaseInGameItem(product);
    }
}
