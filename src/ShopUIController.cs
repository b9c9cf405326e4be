using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using static ObvoVan.Gem;

/// <summary>
/// Screen of the shop ingame, it displays the specific UI elements; it gets the messages of the system and shows it to user, also it controls the list of the product displayers
/// </summary>
public class ShopUIController : UIControllerBase
{
	//============================================================================
	// constants
	//============================================================================

	/// <summary>
	/// Colour of the selected button store money
	/// </summary>
	private static Color BtnSelectedColour = new Color(68.0f / 255.0f, 229.0f / 255.0f, 135.0f / 255.0f);

	/// <summary>
	/// Colour of the unselected button store money
	/// </summary>
	private static Color BtnUnSelectedColour = new Color(44.0f / 255.0f, 152.0f / 255.0f, 90.0f / 255.0f);

	/// <summary>
	/// The duration of the gold's FX in a portrait view
	/// </summary>
	private static float[] PortraitGoldDurationFX = new float[]{1.0f,1.45f,1.6f,2.15f,2.2f,2.68f};

	/// <summary>
	/// The duration of the diamond's FX in a portrait view
	/// </summary>
	private static float[] PortraitDiamDurationFX = new float[]{1.3f,1.65f,1.85f,2.3f,2.35f,2.8f};

	/// <summary>
	/// The duration of the gold's FX in a landscape view
	/// </summary>
	private static float[] LandscapeGoldDurationFX = new float[]{1.9f,1.15f,1.3f,2.2f,1.8f,2.25f};

	/// <summary>
	/// The duration of the diamond's FX in a landscape view
	/// </summary>
	private static float[] LandscapeDiamDurationFX = new float[]{1.95f,1.45f,1.55f,2.15f,2.0f,2.3f};

	//============================================================================
	// public
	//============================================================================

	/// <summary>
	/// The back button
	/// </summary>
	public Button BtnBack;

	/// <summary>
	/// The money bar prefab
	/// </summary>
	public MoneyBarDisplayer MoneyBar;
		
	/// <summary>
	/// The ProductDisplayer prefab
	/// </summary>
	public GameObject ProductDisplayerPrefab;

	/// <summary>
	/// The primary store ScrollRect
	/// </summary>
	public ScrollRect PrimaryMoneyScrollRect;

	/// <summary>
	/// The secondary ScrollRect If ScrollRect of diamonds
	/// </summary>
	public ScrollRect SecondaryMoneyScrollRect;

	/// <summary>
	/// The button to store primary money button
	/// </summary>
	public Button BtnStoreMoneyPrimary;

	/// <summary>
	/// The button to store secondary money button
	/// </summary>
	public Button BtnStoreMoneySecondary;

	/// <summary>
	/// The gold FX.
	/// </summary>
	public ParticleSystem GoldFX;

	/// <summary>
	/// The diamond FX.
	/// </summary>
	public ParticleSystem DiamFX;

	/// <summary>
	/// The background image of the primary money (gold coins) button.
	/// </summary>
	private Image m_btnBgStoreMoneyPrimary;

	/// <summary>
	/// The background image of the secondary money (diamonds) button.
	/// </summary>
	private Image m_btnBgStoreMoneySecondary;

	/// <summary>
	/// The money to show in the first position
	/// </summary>
	private MoneyType m_moneyToShowInFirst;

	/// <summary>
	/// The product displayer clicked
	/// </summary>
	private ProductDisplayer m_productDisplayerClicked;

	/// <summary>
	/// List of all the reserved ProductDisplayers
	/// </summary>
	private List<ProductDisplayer> m_listProductDisplayers;

	//============================================================================
	// public methods
	//============================================================================

	/// <summary>
	/// Inits the UI, the buttons, the particles and the currency bar.
	/// </summary>
	public void Awake()
	{
		// We store the reserved button as they are Unity objects reserved and accesed just one time per life cycle of this view.
		this.m_btnBgStoreMoneyPrimary = this.BtnStoreMoneyPrimary.GetComponent<Image>();
		// Both background images are cached once here, because the tab click handlers recolour
		// them on every switch.
		this.m_btnBgStoreMoneySecondary = this.BtnStoreMoneySecondary.GetComponent<Image>();

		// We hide the prefab
		this.PrimaryMoneyScrollRect.gameObject.SetActive(false);
		// Both lists start hidden so that the first tab click, which returns early when its list
		// is already active, still runs and sets the colours.
		this.SecondaryMoneyScrollRect.gameObject.SetActive(false);

		// We add the listener to the general subButtons of displyers
		this.BtnStoreMoneyPrimary.onClick.AddListener(this._onClickToStoreMoneyPrimary);
		// Tabs stay disabled until the product displayers exist; _initProductsDisplayer enables
		// them.
		this.BtnStoreMoneyPrimary.interactable = false;
		this.BtnStoreMoneySecondary.onClick.AddListener(this._onClickToStoreMoneySecondary);
		this.BtnStoreMoneySecondary.interactable = false;

		// The money bar waits two seconds without its animator, which leaves room for the coin
		// flight to reach it.
		this.MoneyBar.ShouldPlayAnimator = false;
		this.MoneyBar.DelayToStartAnimation = 2.0f;
	}

	/// <summary>
	/// Inits the UI
	/// </summary>
	public override void Start()
	{
		// This shows the primary list after Awake hid it, unless the secondary list is already
		// shown, and sets the tab colours through the primary tab click.
		base.Start();

		// We show the prefab
		if (!this.SecondaryMoneyScrollRect.gameObject.activeSelf)
		{
			this._onClickToStoreMoneyPrimary();
		}
	}

	/// <summary>
	/// Inits the shop interface with the money status, and init the displayers
	/// </summary>
	/// <param name="moneyTypeToShowInFirst">Money type to show in first</param>
	public void InitShop(MoneyType moneyTypeToShowInFirst)
	{
		// Without a purchase manager the shop stays empty and no loading message is shown.
		if (Main.instance.Purchase == null)
		{
			Debug.LogWarning("[ShopUIController] Can't init the displayers as the PurchaseManager is null");
			return;
		}

		// It initializes the first view
		this.m_moneyToShowInFirst = moneyTypeToShowInFirst;

		// Feeding the content scroll with displayers
		if (Main.instance.Purchase.IsInited)
		{
			// Products are already loaded, so the displayers are built at once and no subscription
			// is needed.
			this._initProductsDisplayer();
		}
		else
		{
			// Error message
			this._showMsg(Localise.Get(LocaliseConstants.PURCHASE_LOADING_PURCHASES));
			// Wait until the purchases have been loaded by the server; else, the error message.
			Main.instance.Purchase.SignalOnInit += new PurchaseManager.SignalOnInitHandler(this._initProductsDisplayer);
		}
	}

	/// <summary>
	/// Callback when this instance is destroyed
	/// </summary>
	public override void OnDestroy()
	{
		base.OnDestroy();

		if (Main.HasInstance)
		{
			if (Main.instance.Purchase != null)
			{
				// This unsubscribes the loading callback in case the purchase manager never
				// signalled while the screen was open.
				Main.instance.Purchase.SignalOnInit -= new PurchaseManager.SignalOnInitHandler(this._initProductsDisplayer);
			}
			// The message lives on the current screen controller and not on this overlay, so it
			// must be hidden here or it outlives the shop.
			this._hideMsg();
		}

		if (this.m_listProductDisplayers != null)
		{
			foreach (ProductDisplayer productDisplayer in this.m_listProductDisplayers)
			{
				// Each displayer's selection signal is released so it no longer points back at
				// this destroyed controller.
				productDisplayer.SignalOnSelectProductDisplayer -= new ProductDisplayer.SignalOnSelectProductDisplayerHandler(this._selectProductDisplayer);
			}
		}

		this.BtnBack = null;
		this.MoneyBar = null;
		this.ProductDisplayerPrefab = null;
		this.PrimaryMoneyScrollRect = null;
		this.SecondaryMoneyScrollRect = null;
		this.BtnStoreMoneyPrimary = null;
		this.BtnStoreMoneySecondary = null;
		this.GoldFX = null;
		this.DiamFX = null;
		this.m_btnBgStoreMoneyPrimary = null;
		this.m_btnBgStoreMoneySecondary = null;
		this.m_productDisplayerClicked = null;
		this.m_listProductDisplayers = null;
	}

	/// <summary>
	/// Plays an FX after the item is sold.
	/// </summary>
	/// <param name="numCoinsToAdd">Number of the coins to add.</param>
	/// <param name="type">Type of money of the product (Gold or Diamond).</param>
	public void PlayAnimationCoins(long numCoinsToAdd, MoneyType type)
	{
		// The effect needs a product picked earlier through _selectProductDisplayer; a purchase
		// with no recorded selection plays nothing.
		if (this.m_productDisplayerClicked == null || this.m_productDisplayerClicked.StoreProduct == null)
		{
			Debug.LogWarning("product not selected before");
			return;
		}

		if (this.m_productDisplayerClicked.StoreProduct.Type != (int)StoreProductType.PRIMARY_MONEY && this.m_productDisplayerClicked.StoreProduct.Type != (int)StoreProductType.SECONDARY_MONEY)
		{
			Debug.LogWarning("bad type");
			return;
		}
				
		// The amount must match the selected product exactly, so a reward from a different source
		// plays no effect.
		if (this.m_productDisplayerClicked.StoreProduct.Amount != numCoinsToAdd)
		{
			Debug.LogWarning("bad amount numCoinsToAdd:" + numCoinsToAdd +" this.m_productDisplayerClicked.StoreProduct.Amount:"+this.m_productDisplayerClicked.StoreProduct.Amount);
			return;
		}

		// Any type other than GOLD is treated as diamonds.
		ParticleSystem particlesFX = (type == MoneyType.PRIMARY) ? this.GoldFX : this.DiamFX;
		Vector3 endPos = (type == MoneyType.PRIMARY) ? this.MoneyBar.TxtPrimaryMoney.transform.position : this.MoneyBar.TxtSecondaryMoney.transform.position;

		float[] durationFX = null;
		// The six entries per table are indexed by IndexDisplayed, the product's position within
		// its own list, so a seventh pack in one currency would go out of range.
		if (Main.instance.IsPortrait)
		{
			if (type == MoneyType.PRIMARY)
			{
				durationFX = PortraitGoldDurationFX;
			}
			else
			{
				durationFX = PortraitDiamDurationFX;
			}
		}
		else
		{
			if (type == MoneyType.PRIMARY)
			{
				durationFX = LandscapeGoldDurationFX;
			}
			else
			{
				durationFX = LandscapeDiamDurationFX;
			}
		}

		// The emitter starts at the clicked product and is rotated toward the money counter; atan2
		// gives the angle from the x axis, and the extra 90 degrees aims the emitter along that
		// line.
		particlesFX.transform.position = this.m_productDisplayerClicked.transform.position;
		float x = endPos.x - particlesFX.transform.position.x;
		float y = endPos.y - particlesFX.transform.position.y;
		// An all-zero quaternion is assigned here, and Rotate then builds on it.
		particlesFX.transform.rotation = new Quaternion(0f, 0f, 0f, 0f);
		float angle = Mathf.Atan2(y, x) * Mathf.Rad2Deg;
		particlesFX.transform.Rotate(new Vector3(0f, 0f, angle + 90f));
		// It is stopped before the lifetime and count change so the new settings apply to a fresh
		// burst.
		particlesFX.Stop();
		particlesFX.startLifetime = durationFX[this.m_productDisplayerClicked.IndexDisplayed];
		particlesFX.gameObject.SetActive(true);
		// The count is 0.6 times the amount unless 0.2 times the amount is over 80, which means
		// the amount is above 400; then the cap is 80. Example: 100 gives 60 particles, 500 gives
		// 80, and 134 gives 80.4, which rounds to 80.
		particlesFX.maxParticles = Mathf.RoundToInt(numCoinsToAdd * 0.20f > 80 ? 80 : numCoinsToAdd *0.6f);
		// Half the particle count is emitted per second, so 60 particles leave at 30 per second.
		particlesFX.emissionRate = particlesFX.maxParticles * 0.5f;
		particlesFX.Play();

		// The selection is cleared so that a second reward cannot replay the same effect.
		this.m_productDisplayerClicked = null;
	}

	//============================================================================
	// private methods
	//============================================================================

	/// <summary>
	/// Init the product displayers in the scroll related with the objects from the store service.
	/// </summary>
	private void _initProductsDisplayer()
	{
		// Hide msg
		this._hideMsg();

		// We check if we have the purchases
		if (!Main.instance.Purchase.HasPurchases)
		{
			// This runs both directly and as the SignalOnInit callback, so the empty-product case
			// is handled here as well.
			Debug.LogWarning("[ShopUIController] Can't init the displayers as we don't have any products to sell");
			this._showMsg(Localise.Get(LocaliseConstants.PURCHASE_NO_PURCHASES));
			return;
		}

		// We create the displayer and we drop them in the correct store screen.
		// Because we have the specific product from each plataform (AppStore or Google), we use the listProducts from that purchase manager
		this.m_listProductDisplayers = new List<ProductDisplayer>();


		string nameProduct;
		ProductDisplayer productDisplayer = null;
		// Price and title come from the Android billing inventory; a product without details there
		// is skipped.
		GoogleProductTemplate productTemplate = null;
		// Format to clean the currency string
		System.Globalization.NumberFormatInfo format = new System.Globalization.NumberFormatInfo();
		// This format prints amounts with no decimals and no symbol, grouped in threes with
		// spaces; for example 12500 becomes "12 500".
		format.CurrencyDecimalDigits = 0;
		format.CurrencyGroupSeparator = " ";
		format.CurrencyGroupSizes = new int[] { 3 };
		format.CurrencySymbol = string.Empty;
		int indexPrimaryMoney = 0;
		int indexSecondaryMoney = 0;
		foreach (StoreProduct sp in Main.instance.Purchase.AllProducts)
		{
			productTemplate = SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.GetProductDetails(sp.ProductID);
			if (productTemplate == null)
			{
				Debug.Log("[ShopUIController] Can't find the product template for ID: " + sp.ProductID + "; ignoring it");
				continue;
			}

			// Each product gets a new instance; calling this method twice would add duplicate
			// rows.
			GameObject itemDisplayedStore = (GameObject)Instantiate(this.ProductDisplayerPrefab, Vector3.zero, Quaternion.identity);
			productDisplayer = itemDisplayedStore.GetComponent<ProductDisplayer>();

			// Name string
			nameProduct = this._findProductName(sp.ProductID); 

			// Price string in iOS it's the own formatPrice:@"%@ %@", localeCurrencySymbol, decimalPrice in android it's by default
			string priceString = string.Empty;
			priceString = productTemplate.price;

			StoreProductType storeProductType = (StoreProductType)sp.Type;
			productDisplayer.StoreProduct = sp;
			// The main amount shown excludes the bonus; for example an amount of 1200 with a bonus
			// of 200 shows "1 000" and "+ 200". A null name from _findProductName falls back to
			// the store title.
			productDisplayer.Init(storeProductType, sp.ProductID, sp.ImageURL, nameProduct == null ? productTemplate.title : nameProduct, priceString, (sp.Amount - sp.BonusAmount).ToString("C", format), sp.BonusAmount > 0 ? "+ " + sp.BonusAmount.ToString("C", format) : null, (StoreProductOfferType)sp.OfferType);

			// Each currency keeps its own index counter, and that index picks the effect duration
			// in PlayAnimationCoins.
			if (storeProductType == StoreProductType.PRIMARY_MONEY)
			{
				productDisplayer.IndexDisplayed = indexPrimaryMoney;
				indexPrimaryMoney++;
				itemDisplayedStore.transform.SetParent(this.PrimaryMoneyScrollRect.content, false);
			}
			else if (storeProductType == StoreProductType.SECONDARY_MONEY)
			{
				productDisplayer.IndexDisplayed = indexSecondaryMoney;
				indexSecondaryMoney++;
				itemDisplayedStore.transform.SetParent(this.SecondaryMoneyScrollRect.content, false);
			}

			// Other product types are listed but not parented to either scroll view.
			productDisplayer.SignalOnSelectProductDisplayer += new ProductDisplayer.SignalOnSelectProductDisplayerHandler(this._selectProductDisplayer);
			this.m_listProductDisplayers.Add(productDisplayer);

			// Scale is reset after parenting so the canvas scale does not distort the new row.
			itemDisplayedStore.transform.localScale = Vector3.one;
		}

		// Reset the sliders
		this.PrimaryMoneyScrollRect.horizontalNormalizedPosition = 0f;
		// Both lists are scrolled back to the top left.
		this.PrimaryMoneyScrollRect.verticalNormalizedPosition = 1f;
		this.SecondaryMoneyScrollRect.horizontalNormalizedPosition = 0f;
		this.SecondaryMoneyScrollRect.verticalNormalizedPosition = 1f;
		if (this.BtnStoreMoneyPrimary != null)
		{
			this.BtnStoreMoneyPrimary.interactable =true;
		}
		if (this.BtnStoreMoneySecondary != null)
		{
			this.BtnStoreMoneySecondary.interactable =true;
		}

		// Force to show the first time the screen that we need
		if (this.m_moneyToShowInFirst == MoneyType.SECONDARY)
		{
			// When the shop opens on diamonds the secondary tab is forced active; any other type
			// opens on gold.
			this._onClickToStoreMoneySecondary();
		}
		else
		{
			this._onClickToStoreMoneyPrimary();
		}
	}



	/// <summary>
	/// Shows the scroll rect
	/// </summary>
	/// <param name="storeProductType">Type for store product (Gold or Diamond).</param>
	private void _showScrollRect(StoreProductType storeProductType)
	{
		// Show one or the other
		this.PrimaryMoneyScrollRect.gameObject.SetActive(storeProductType == StoreProductType.PRIMARY_MONEY);
		this.SecondaryMoneyScrollRect.gameObject.SetActive(storeProductType == StoreProductType.SECONDARY_MONEY);
	}

	/// <summary>
	/// Show msg UI that we have dropped in the main (as this screen is only an overlay)
	/// </summary>
	/// <param name="msg">The message to show</param>
	private void _showMsg(string msg)
	{
		// An overlay has no message UI of its own, so it uses the current screen's; when there is
		// none the message is silently dropped.
		UIMessageDisplayer info = (Main.instance.CurrUIController != null) ? Main.instance.CurrUIController.UIMessageInfo : null;
		
		if (info != null)
		{
			// A duration of -1 is passed; the message is closed only through _hideMsg.
			info.Show(msg, -1f, false);
		}
	}

	/// <summary>
	/// Hides the message UI that we have dropped as a child of the main (as this screen is only an overlay)
	/// </summary>
	private void _hideMsg()
	{
		UIMessageDisplayer info = (Main.instance.CurrUIController != null) ? Main.instance.CurrUIController.UIMessageInfo : null;
		
		// Hide is called only when the message is active, so repeated calls do nothing.
		if (info != null && info.gameObject.activeSelf)
		{
			info.Hide(true, true);
		}
	}

	/// <summary>
	/// Finds the name of the product.
	/// </summary>
	/// <returns>The name of the product.</returns>
	/// <param name="productID">Identifier of the product that we want to find .</param>
	private string _findProductName(string productID)
	{
		string result = null;

		// The comparison ignores case; the IDs are matched exactly as they are written, and an
		// unknown ID returns null.
		switch (productID.ToLower())
		{
			case "microgolfchalenge_pack_small_gold":
				result = Localise.Get(LocaliseConstants.PRODUCT_NAME_PACK_SMALL_GOLD);
				break;
			case "microgolfchalenge_pack_medium_gold":
				result = Localise.Get(LocaliseConstants.PRODUCT_NAME_PACK_MEDIUM_GOLD);
				break;
			case "microgolfchalenge_pack_large_gold":
				result = Localise.Get(LocaliseConstants.PRODUCT_NAME_PACK_LARGE_GOLD);
				break;
			case "microgolfchalenge_pack_x_large_gold":
				result = Localise.Get(LocaliseConstants.PRODUCT_NAME_PACK_XLARGE_GOLD);
				break;
			case "microgolfchalenge_pack_xx_large_gold":
				result = Localise.Get(LocaliseConstants.PRODUCT_NAME_PACK_XXLARGE_GOLD);
				break;
			case "microgolfchalenge_pack_xxx_large_gold":
				result = Localise.Get(LocaliseConstants.PRODUCT_NAME_PACK_XXXLARGE_GOLD);
				break;
			case "microgolfchalenge_pack_small_diam":
				result = Localise.Get(LocaliseConstants.PRODUCT_NAME_PACK_SMALL_DIAMONDS);
				break;
			case "microgolfchalenge_pack_medium_diam":
				result = Localise.Get(LocaliseConstants.PRODUCT_NAME_PACK_MEDIUM_DIAMONDS);
				break;
			case "microgolfchalenge_pack_large_diam":
				result = Localise.Get(LocaliseConstants.PRODUCT_NAME_PACK_LARGE_DIAMONDS);
				break;
			case "microgolfchalenge_pack_x_large_diam":
				result = Localise.Get(LocaliseConstants.PRODUCT_NAME_PACK_XLARGE_DIAMONDS);
				break;
			case "microgolfchalenge_pack_xx_large_diam":
				result = Localise.Get(LocaliseConstants.PRODUCT_NAME_PACK_XXLARGE_DIAMONDS);
				break;
			case "microgolfchalenge_pack_xxx_large_diam":
				result = Localise.Get(LocaliseConstants.PRODUCT_NAME_PACK_XXXLARGE_DIAMONDS);
				break;
			default:
				break;
		}
		
		return result;
	}

	/// <summary>
	/// Callback of the button to go to the primary money (gold coins) screen.
	/// </summary>
	private void _onClickToStoreMoneyPrimary()
	{		
		// If it's visible, do nothing
		if (this.PrimaryMoneyScrollRect.gameObject.activeSelf)
		{
			// Skipping here avoids recolouring and reactivating when the tab is already showing.
			return;
		}

		this.m_btnBgStoreMoneyPrimary.color = ShopUIController.BtnSelectedColour;
		this.m_btnBgStoreMoneySecondary.color = ShopUIController.BtnUnSelectedColour;

		// Change the view
		this._showScrollRect(StoreProductType.PRIMARY_MONEY);
	}

	/// <summary>
	/// Callback of the button to go to the secondary money (diamonds) screen.
	/// </summary>
	private void _onClickToStoreMoneySecondary()
	{
		// If it's visible, do nothing
		if (this.SecondaryMoneyScrollRect.gameObject.activeSelf)
		{
			return;
		}

		this.m_btnBgStoreMoneySecondary.color = ShopUIController.BtnSelectedColour;
		this.m_btnBgStoreMoneyPrimary.color = ShopUIController.BtnUnSelectedColour;

		// Change the view
		this._showScrollRect(StoreProductType.SECONDARY_MONEY);
	}

	/// <summary>
	/// Callbank when one of the products is selected to buy
	/// </summary>
	/// <param name="productDisplayer">ProductDisplayer.</param>
	private void _selectProductDisplayer(ProductDisplayer productDisplayer)
	{
		// Only the last selection is kept; PlayAnimationCoins uses it and then clears it.
		this.m_productDisplayerClicked = productDisplayer;
	}
}
