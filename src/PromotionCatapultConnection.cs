using UnityEngine;

/// <summary>
/// Holds the latest promotion pushed by the server and records its key in PlayerSave so an offer is
/// only flagged as unseen once.
/// </summary>
public class PromotionCatapultConnection
{
	public NotifyNewPromotionDTO CommercialPromotion;
	
	
	public PromotionCatapultConnection()
	{
		_addPromotionalSignals();
	}


	public void Destroy()
	{
		_removePromotionalSignals();
		
		CommercialPromotion = null;
	}
	
	
	// 
	// Callbacks
	// 
	/**
	 * Add the callbacks functions to the approriate signals.
	 */
	private void _addPromotionalSignals()
	{
		ObvoVan.Gem.Catapult.AddCallback("com.obvovan.microgolfmulti.server.event.commercial.NotifyNewPromotion", _onNotifyNewPromotion, false);
		ObvoVan.Gem.Catapult.AddCallback("com.obvovan.microgolfmulti.server.event.commercial.NotifyNoPromotion", _onNotifyNoPromotion, false);
	}
	
	
	/**
	 * Remove the callbacks from the signals
	 */
	private void _removePromotionalSignals()
	{
		// Guarded because Destroy can run after the Gem singleton or its Catapult is gone.
		if (ObvoVan.Gem.HasInstance && ObvoVan.Gem.Catapult != null)
		{
			ObvoVan.Gem.Catapult.RemoveCallback("com.obvovan.microgolfmulti.server.event.commercial.NotifyNewPromotion");
			ObvoVan.Gem.Catapult.RemoveCallback("com.obvovan.microgolfmulti.server.event.commercial.NotifyNoPromotion");
		}
	}
	
	
	private void _onNotifyNewPromotion(ObvoVan.CEventDTO dto)
	{
		if (!dto.Validate<NotifyNewPromotionDTO>(true, true)) return;
		
		NotifyNewPromotionDTO notifyDTO = (NotifyNewPromotionDTO) dto.Attachment;
		
		// If we already have this new offer and it's a forced display, it was already displayed - no need to redisplay it...
		if (CommercialPromotion != null &&
			CommercialPromotion.Key == notifyDTO.Key &&
			CommercialPromotion.ForcedDisplay)
		{
			return;
		}
		
		PlayerSave playerSave = PlayerSave.Get();
		
		// Same key as the saved one means the player already knows this offer; HasSeenPromoOffer
		// is left untouched.
		if (playerSave.CurrentPromoOfferKey == notifyDTO.Key)
		{
			// If we've never retrieved the offer, or if we're forced to display it, display it again
			if (CommercialPromotion == null || CommercialPromotion.ForcedDisplay)
			{
				CommercialPromotion = (NotifyNewPromotionDTO) dto.Attachment;
				dto.Attachment = null;
			}
			
			// Else we're not doing anything - we still have the offer, and we don't want to display it again...
			return;
		}
		
		// We've got a new offer! Save the relevant data so we don't redisplay the offer next time...
		CommercialPromotion = (NotifyNewPromotionDTO) dto.Attachment;
		dto.Attachment = null;
		
		playerSave.CurrentPromoOfferKey = notifyDTO.Key;
		// A new key resets the seen flag so the offer shows once.
		playerSave.HasSeenPromoOffer = false;
		playerSave.Save();
		
		dto.Attachment = null;
	}
	
	
	private void _onNotifyNoPromotion(ObvoVan.CEventDTO dto)
	{
		CommercialPromotion = null;
		
		PlayerSave playerSave = PlayerSave.Get();
		// Clearing the saved key makes any later promotion, even one with the old key, count as
		// new.
		playerSave.CurrentPromoOfferKey = string.Empty;
		playerSave.Save();
	}
}
