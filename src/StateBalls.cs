using UnityEngine;
using static ObvoVan.Gem;
using System.Collections.Generic;

/// <summary>
/// Ball shop screen. It offers power and precision upgrades, owned skins to choose from and unowned
/// skins to buy. Purchases and skin changes go through the Catapult bridges and report back by
/// signal.
/// </summary>
public class StateBalls : ObvoVan.State 
{
  // References
  private BallsUIController         m_ballsUIController;      //! shortcut reference to the ball UI controller
  private List<InGameProduct>       m_productsPower;          //! the power skins. They're sorted in their BallUpgradeValue, which is correlated with the key of a string. As this is also used for the PerformanceBallDisplayer, they're sorted in the order of the arrows
  private List<InGameProduct>       m_productsPrecision;      //! the precision skins. They're sorted in their BallUpgradeValue, which is correlated with the key of a string. As this is also used for the PerformanceBallDisplayer, they're sorted in the order of the arrows
  private List<InGameProduct>       m_productsOwned;          //! the products the player has
  private List<InGameProduct>       m_productsUnowned;        //! the products the players hasn't got yet
  private InGameProduct             m_currentProductSelected; //! either the ball we selected in the In-Game Store or the power ball we need to buy
  private InGameProduct             m_currentProductBought;   //! the ball product the player is trying to buy


  /********************
  * PUBLIC METHODS
  ********************/
  public StateBalls() : base("Balls") 
  {}
  
  //! States the entering to this scene
  public override void Begin(object arg = null) 
  {
    Main.instance.Tracking.TrackVisitInGameShop();
    
    // Get the player
    Player player = Main.instance.Player;
    
    // Play
    SoundManager.PlayMusic(Main.instance.MainSounds.MUSIC_HOME, 0.8f);
    
    // Init the UI
    m_ballsUIController = (BallsUIController) Main.instance.CurrUIController;
    
    // Listen to events 
    m_ballsUIController.PerformanceBallDisplayer.SignalOnBuyPrecisionPower += _onShowPopupBuyInGameProduct;
    m_ballsUIController.PlayerBallsDisplayer.SignalOnSelectSkin += _onSelectBallSkin;
    m_ballsUIController.StoreBallsDisplayer.SignalOnSelectToBuySkin += _onShowPopupBuyInGameProduct;
    m_ballsUIController.BtnBack.onClick.AddListener(_onClickBack);

    // Get all the in-store products
    List<InGameProduct> products = LocalDB.GetByLocation<InGameProduct>("InGameProduct.");
    // Rebuilt on every Begin, because End sets these lists to null.
    m_productsPower     = new List<InGameProduct>();
    m_productsPrecision = new List<InGameProduct>();
    m_productsOwned     = new List<InGameProduct>();
    m_productsUnowned   = new List<InGameProduct>();
    if (products != null)
    {
      foreach (InGameProduct product in products)
      {
        // Sort by type
        if (product.Type == (int) InGameProductType.BALL_POWER)
        {
          m_productsPower.Add(product);
        }
        else if (product.Type == (int) InGameProductType.BALL_PRECISION)
        {
          m_productsPrecision.Add(product);
        }
        else if (product.Type == (int) InGameProductType.BALL_SKIN)
        {
          // Only skins are split by ownership. Power and precision keep every product, and
          // _getFirst skips the owned ones.
          if (player.HasPurchasedInGameItem(product.Key))
          {
            m_productsOwned.Add(product);
          }
          else 
          {
            m_productsUnowned.Add(product);
          }
        }
        else 
        {
          Debug.LogWarning("[StateBalls] Couldn't sort the product "+ product +", as the type isn't supported");
          continue;
        }
      }
    }
    
    // Sort them
    m_productsPower.Sort(_sortByKey);
    m_productsPrecision.Sort(_sortByKey);
    m_productsOwned.Sort();
    m_productsUnowned.Sort();
    
    if (m_productsPower.Count == 0)
    {
      Debug.LogWarning("[StateBalls] Couldn't find any power InGameProducts");
    }

    if (m_productsPrecision.Count == 0)
    {
      Debug.LogWarning("[StateBalls] Couldn't find any precision InGameProducts");
    }
    
    // Update the UI
    _updatePowerPrecisionProducts();
    m_ballsUIController.PlayerBallsDisplayer.Skins = m_productsOwned;
    m_ballsUIController.StoreBallsDisplayer.Skins = m_productsUnowned;

    // Still set when End left for the shop, so coming back reopens the buy popup for the same
    // product.
    if (m_currentProductSelected != null)
    {
      _onShowPopupBuyInGameProduct(m_currentProductSelected);
    }
  }
  
  //! States the exiting this scene
  public override void End() 
  {
    if (m_ballsUIController != null)
    {
      m_ballsUIController.BtnBack.onClick.RemoveAllListeners();
      
      // Stop listening to events in the UI
      m_ballsUIController.PerformanceBallDisplayer.SignalOnBuyPrecisionPower -= _onShowPopupBuyInGameProduct;
      m_ballsUIController.PlayerBallsDisplayer.SignalOnSelectSkin            -= _onSelectBallSkin;
      m_ballsUIController.StoreBallsDisplayer.SignalOnSelectToBuySkin        -= _onShowPopupBuyInGameProduct;
      m_ballsUIController.PopupBuyInGameProduct.SignalOnBuyInGameProduct     -= _onTryBuyInGameProduct;
      m_ballsUIController.PopupBuyInGameProduct.SignalOnHide                 -= _onPopupBuyProductHidden;
      
      // Close the popup so it does not stay over the next scene.
      if (m_ballsUIController.PopupBuyInGameProduct.IsShowing)
      {
        m_ballsUIController.PopupBuyInGameProduct.Hide(true, false);
      }
    }
    
    // Stop listening to API events
    if (Main.HasInstance)
    {
      // Enable this, as we're disabling it during some requests
      Main.instance.ManageRaycasts(true);
      
      if (Main.instance.CatapultPurchase != null)
      {
        Main.instance.CatapultPurchase.SignalOnPurchaseInGameItem -= _onCatapultPurchaseInGameProduct;  
      }

      if (Main.instance.CatapultBall != null)
      {
        Main.instance.CatapultBall.SignalOnChangeBall -= _onCatapultChangeBall;
      }
      
      // No-longer needed
      if (Main.instance.Player != null)
      {
        Main.instance.Player.SignalOnVerifiedStorePurchase -= _onVerifiedStorePurchase;
      }
    }
    
    // Only clear the selected product if it wasn't us opening the shop
    if (FSM.NextState == null || FSM.NextState.Name != "Shop") 
    {
      // Keep the selection when heading to the shop, so Begin can reopen the popup afterwards.
      m_currentProductSelected = null;
    }
    
    // Clear the references
    m_ballsUIController = null;
    m_productsPower     = null;
    m_productsPrecision = null;
    m_productsOwned     = null;
    m_productsUnowned   = null;
    m_currentProductBought = null;
  }
  
  //! Routine 
  public override void Update() 
  {
    base.Update();
    
    // Go back with the back button
    if (Input.GetKeyDown(KeyCode.Escape)) 
    {
      _onClickBack();
    }
  }

  //! EVENT CALLBACK: when back button is pressed
  private void _onClickBack() 
  {
    // Raycasts are off while a request is pending, so back is ignored to avoid changing scene
    // mid-request.
    if (Main.HasInstance && !Main.instance.AreRaycastsActive) 
    {
      return;
    }

    SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK, 1f);
    _moveOn();
  }

  //! Move on to game
  private void _moveOn() 
  {
    if (!Scene.IsChangingScene) 
    {
      if (FSM != null && FSM.PrevState!=null && FSM.PrevState.Name == "CoursesChoose") 
      {
        Scene.ChangeScene("CoursesChoose", false);
      } 
      else 
      {
        Scene.ChangeScene("Home", false);
      }
    }
  }

  //! Shows the popup to buy an InGameProduct
  private void _onShowPopupBuyInGameProduct(InGameProduct product)
  {
    if (m_ballsUIController == null || product == null)
    {
      return;
    }

    // Listen to events 
    m_ballsUIController.PopupBuyInGameProduct.SignalOnBuyInGameProduct += _onTryBuyInGameProduct;
    m_ballsUIController.PopupBuyInGameProduct.SignalOnHide             += _onPopupBuyProductHidden;

    // Show the product information
    m_ballsUIController.PopupBuyInGameProduct.InGameProduct = product;
    m_ballsUIController.PopupBuyInGameProduct.Show();
  }

  //! EVENT CALLBACK: when we try to buy in game product
  private void _onTryBuyInGameProduct(InGameProduct product) 
  {
    // Check if we can afford it
    if (!Main.instance.Player.CanAffordInGameItem(product))
    {
      Debug.Log("[StateBalls] The player is trying to buy "+ product +" but they can't afford it");
      // Remembered so that returning from the shop reopens this product's popup.
      m_currentProductSelected = product;
      
      // Go to the shop
      StateShop shop = (StateShop) FSM.GetState("Shop");
      if (shop != null)
      {
        shop.MoneyTypeNeed = (MoneyType)product.PriceMoneyType;
        // The whole price in the product's own currency: the shop compares it with the balance.
        shop.MoneyNeed = product.PriceAmount;
      }
      Scene.ChangeScene("Shop", false);
      return;
    }
    
    if (m_ballsUIController != null)
    {
      m_ballsUIController.EnableUI(false);
      
      // Hide the popup
      if (m_ballsUIController.PopupBuyInGameProduct.IsShowing)
      {
        m_ballsUIController.PopupBuyInGameProduct.Hide(true, true);
      }
      
      // If it's a skin, go to the top so we can see it easier
      if (product != null && product.Type == (int) InGameProductType.BALL_SKIN)
      {
        // Scroll near the top, where the owned skins are shown.
        m_ballsUIController.ScrollRect.verticalNormalizedPosition = 0.9f;
      }
    }


    // Purchase the product
    if (m_ballsUIController != null && product.Type == (int) InGameProductType.BALL_SKIN)
    {
      // Find it
      InGameProduct targetProduct = product;
      // The skin moves to owned before the server answers. If the purchase fails,
      // _onCatapultPurchaseInGameProduct moves it back using m_currentProductBought.
      for (int i = 0, count = m_productsUnowned.Count; i < count; i++)
      {
        if (m_productsUnowned[i].Key == product.Key)
        {
          targetProduct = m_productsUnowned[i];
          m_productsUnowned.RemoveAt(i);
          break;
        }
      }
      
      // Add and sort it
      if (targetProduct != null)
      {
        m_productsOwned.Add(targetProduct);
        m_productsOwned.Sort();
      }

      // Move it from one display to another
      if (m_ballsUIController.PlayerBallsDisplayer != null)
      {
        m_ballsUIController.PlayerBallsDisplayer.HasBought(product.Key);
        m_ballsUIController.PlayerBallsDisplayer.Refresh(product);
      }
      if (m_ballsUIController.StoreBallsDisplayer != null)
      {
        m_ballsUIController.StoreBallsDisplayer.Refresh(product);
      }
    }
    
    // Set it, so we know what it was
    m_currentProductBought = product;

    // Ask the bridge to purchase it
    Main.instance.CatapultPurchase.SignalOnPurchaseInGameItem += _onCatapultPurchaseInGameProduct;
    Main.instance.CatapultPurchase.PurchaseInGameItem(product, product.Type == (int) InGameProductType.BALL_SKIN);
  }

  //! EVENT CALLBACK: when the popup to buy a product disappears
  private void _onPopupBuyProductHidden()
  {
    if (m_ballsUIController != null)
    {
      m_ballsUIController.PopupBuyInGameProduct.SignalOnBuyInGameProduct -= _onTryBuyInGameProduct;
      m_ballsUIController.PopupBuyInGameProduct.SignalOnHide             -= _onPopupBuyProductHidden;
    }
    
    m_currentProductSelected = null;
  }

  //! EVENT CALLBACK: when the bridge purchases an in game product
  private void _onCatapultPurchaseInGameProduct(InGameProduct product) 
  {
    // Stop listening to the event
    if (Main.HasInstance && Main.instance.CatapultPurchase != null)
    {
      Main.instance.CatapultPurchase.SignalOnPurchaseInGameItem -= _onCatapultPurchaseInGameProduct;
    }
    if (m_ballsUIController != null)
    {
      // The UI is re-enabled on both success and failure.
      m_ballsUIController.EnableUI(true);
    }
    
    // Check if we worked or not
    if (product == null)
    {
      // A null product is how the bridge reports a failed purchase.
      Debug.LogError("[StateBalls] The purchase of an InGameProduct didn't work");
      
      // Reset the graphics, if we can
      if (m_currentProductBought != null && m_currentProductBought.Type == (int) InGameProductType.BALL_SKIN)
      {
        // Find it
        InGameProduct targetProduct = m_currentProductBought;
        for (int i = 0, count = m_productsOwned.Count; i < count; i++)
        {
          if (m_productsOwned[i].Key == m_currentProductBought.Key)
          {
            targetProduct = m_productsOwned[i];
            m_productsOwned.RemoveAt(i);
            break;
          }
        }
        
        // Add and sort it
        if (targetProduct != null)
        {
          m_productsUnowned.Add(targetProduct);
          m_productsUnowned.Sort();
        }
        
        // Move it from one display to another
        if (m_ballsUIController != null)
        {
          if (m_ballsUIController.PlayerBallsDisplayer != null)
          {
            m_ballsUIController.PlayerBallsDisplayer.StopAnimeBallBought();
            m_ballsUIController.PlayerBallsDisplayer.Refresh(null);
          }
          if (m_ballsUIController.StoreBallsDisplayer != null)
          {
            m_ballsUIController.StoreBallsDisplayer.Refresh(null);
          }
        }
      }
    }
    else if (product.Type == (int) InGameProductType.BALL_POWER || product.Type == (int) InGameProductType.BALL_PRECISION)
    {
      // Only upgrades need the performance display recomputed. A skin was already moved when the
      // buy was sent.
      _updatePowerPrecisionProducts(product);
    }
    
    // We've taken care of it
    m_currentProductBought = null;
  }

  //! EVENT CALLBACK: when we select a ball skin
  private void _onSelectBallSkin(InGameProduct product) 
  {
    // Check if we've got the skin
    if (product == null || product.Type != (int) InGameProductType.BALL_SKIN)    
    {
      return;
    }
    
    // Don't do anything if we've already got the skin selected
    if (Main.instance.Player.PlayerBall.CurrBallGraphicsKey == product.Key)
    {
      Debug.LogWarning("[StateBalls] Not doing anything as the player already has "+ product +" as their current ball skin");
      return;
    }

    // Don't do anything if it's not purchased
    if (!Main.instance.Player.HasPurchasedInGameItem(product.Key))
    {
      Debug.LogWarning("[StateBalls] Not doing anything as the player hasn't purchased the skin "+ product);
      return;
    }
    
    // Disable the UI
    if (m_ballsUIController != null)
    {
      m_ballsUIController.EnableUI(false);
    }
    
    // Change it on the UI first, then change it on the ball
    if (m_ballsUIController != null && m_ballsUIController.PlayerBallsDisplayer != null)
    {
      // The UI changes before the request. _onCatapultChangeBall refreshes it back if the change
      // failed or another ball ended up selected.
      m_ballsUIController.PlayerBallsDisplayer.Refresh(product);
    }

    // Listen to the event
    Main.instance.CatapultBall.SignalOnChangeBall += _onCatapultChangeBall;
    Main.instance.CatapultBall.ChangeBall(product);
  }

  //! EVENT CALLBACK: when the bridge changes the ball InGameProduct 
  private void _onCatapultChangeBall(InGameProduct product) 
  {
    // Stop listening to the event
    if (Main.HasInstance && Main.instance.CatapultBall != null)
    {
      Main.instance.CatapultBall.SignalOnChangeBall -= _onCatapultChangeBall;
    }
    if (m_ballsUIController != null)
    {
      m_ballsUIController.EnableUI(true);
    }
    
    // Check if we worked or not
    if (product == null)
    {
      Debug.LogError("[StateBalls] The purchase of an InGameProduct didn't work");
    }

    // Check if we've changed the skin
    if (m_ballsUIController != null && m_ballsUIController.PlayerBallsDisplayer != null)
    {
      if (product == null || m_ballsUIController.PlayerBallsDisplayer.CurrentBallSelected != product)
      {
        Debug.LogWarning("refresh cause of trouble before");
        m_ballsUIController.PlayerBallsDisplayer.Refresh(null);
      }
    }
  }

  //! Get type (BALL_POWER/BALL_PRECISION) from the InGameProducts for the performance UI
  private void _updatePowerPrecisionProducts(InGameProduct product=null)
  {
    // Get the products we want to show
    InGameProduct inGameProductPower     = _getFirst(m_productsPower, InGameProductType.BALL_POWER);
    InGameProduct inGameProductPrecision = _getFirst(m_productsPrecision, InGameProductType.BALL_PRECISION);

    // Update the UI
    if (m_ballsUIController != null && m_ballsUIController.PerformanceBallDisplayer != null)
    {
      // Check if we have bought it
      if (product != null)
      {
        m_ballsUIController.PerformanceBallDisplayer.HasBought(product.Type);
      }
      
      m_ballsUIController.PerformanceBallDisplayer.SetProducts(inGameProductPower, inGameProductPrecision);
    }
  }
  
  //! Returns a suitable InGameProduct from the products. As the products are sorted, it will go to find the first one the player doesn't have in the Player's PlayerBall
  private InGameProduct _getFirst(List<InGameProduct> products, InGameProductType type)
  {
    // Get the multipliers from the PlayerBall
    int playerBallCorrectionSpeed = 0;
    if (Main.instance.Player != null && Main.instance.Player.PlayerBall != null)
    {
      // Power uses MaxPowerPCI and precision uses MaxPowerPrecisionPCI.
      playerBallCorrectionSpeed = (type == InGameProductType.BALL_POWER) ? 
                                  Main.instance.Player.PlayerBall.MaxPowerPCI : 
                                  Main.instance.Player.PlayerBall.MaxPowerPrecisionPCI;
    }
    
    // Convert it to the BallUpgradeValue, as that's how we're sorting it
    playerBallCorrectionSpeed /= 10;

    // Iterate! As the products are sorted, we want to find the first product we don't have
    if (products != null && products.Count > 0)
    {
      // PCI is divided by 10 with integer division to match BallUpgradeValue. Example: 35 becomes
      // 3, so the first unowned product with value 4 or more is returned.
      foreach (InGameProduct product in products)
      {
        if (!Main.instance.Player.HasPurchasedInGameItem(product.Key) && product.BallUpgradeValue > playerBallCorrectionSpeed)
        {
          return product;
        }        
      }
    }
    
    // Null when every step is owned or at or below the ball's level. SetProducts receives the null
    // as is.
    return null;
  }
  
  //! Used when sorting
  private int _sortByKey(InGameProduct a, InGameProduct b)
  {
    // We're using the BallUpgradeValue if it's there, rather than the string's sorting
    int aKeyValue = a.BallUpgradeValue;
    int bKeyValue = b.BallUpgradeValue;
    
    // 0 means no upgrade value (BallUpgradeValue's answer). If either side lacks one, both fall
    // back to a case-insensitive key comparison.
    if (aKeyValue != 0 && bKeyValue != 0)
    {
      return (aKeyValue < bKeyValue) ? -1 : ((aKeyValue > bKeyValue) ? 1 : 0);
    }
    
    // Otherwise compare the strings
    int comparison = System.String.Compare(a.Key, b.Key, System.StringComparison.OrdinalIgnoreCase);
    // Normalised to -1, 0 or 1.
    return (comparison < 0) ? -1 : ((comparison > 0) ? 1 : 0);
  }



  /********************
  * CALLBACKS
  ********************/
  //! EVENT CALLBACK: when a store purchase is verified
  private void _onVerifiedStorePurchase(StoreProduct product)
  {
    Main.instance.HidePreloader();
  }
}
