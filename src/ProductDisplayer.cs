/*
 * Fills one store tile from strings passed in by the caller, and switches its parts on or off by
 * currency type (PRIMARY_MONEY or SECONDARY_MONEY) and offer type. Awake hides the promotional
 * background, the badge and both coin containers, so the tile stays blank until Init runs. Init
 * picks the currency icon sprite by name, sets the texts, shows a badge for BEST or POPULAR
 * offers, chooses between the plain and the bonus amount layout, and colours the backgrounds. A
 * click plays a sound, starts a purchase of ProductID through Main.instance.Purchase, and raises
 * SignalOnSelectProductDisplayer with this tile.
 */
using UnityEngine;
using UnityEngine.UI;
using static ObvoVan.Gem;
using ObvoVan;

public class ProductDisplayer : MonoBehaviour {

	public delegate void SignalOnSelectProductDisplayerHandler(ProductDisplayer productDisplayer);
	public event SignalOnSelectProductDisplayerHandler SignalOnSelectProductDisplayer;

	public string ProductID;
	
	public Text TxtProductName;
	public Text TxtPrice;
	
	public Image IcnCoins;
	public Sprite[] AllPiecesSprites;
	public Sprite[] AllDiamsSprites;
	public Image BackgroundTop;
	public Image BackgroundPromotional;
	public GameObject ContainerBadge;
	public GameObject IcnBadgeGold;
	public GameObject IcnBadgeDiam;
	public Text TxtOffer;

	public GameObject ContainerCoinsDefault;
	public GameObject ContainerCoinsSpecial;	
	
	public Text TxtCoinsDefault;
	public Image IcnGoldDefault;
	public Image IcnDiamDefault;
	
	public Text TxtCoinsSpecial;
	public Text TxtCoinsSpecialPlus;
	public Image IcnGoldSpecial;
	public Image IcnDiamSpecial;

	public GameObject BgPrimaryMoney;
	public GameObject BgSecondaryMoney;

	public Button BtnProduct;

	/// <summary>
	/// Colour channels are converted from the 0–255 range to the 0–1 range that Color uses.
	/// </summary>
	private static Color BlueBorderColor = new Color(58f/255f, 150f/255f, 238f/255f);
	private static Color BlueBgColor = new Color(54f/255f, 166f/255f, 212f/255f);
	private static Color RedColor = new Color(239f/255f, 79f/255f, 79f/255f);
	private static Color GreenColor = new Color(54f/255f, 185f/255f, 109f/255f);

	private StoreProduct m_storeProduct;
	/// <summary>
	/// Starts at -1 and is only stored here for callers to read and set.
	/// </summary>
	private int m_indexDisplayed = -1;
	
	public StoreProduct StoreProduct {
		get { return m_storeProduct; }
		set { m_storeProduct = value; }
	}
	public int IndexDisplayed {
		get { return m_indexDisplayed; }
		set { m_indexDisplayed = value; }
	}
	
	public void Awake() {
		BackgroundPromotional.gameObject.SetActive(false);
		ContainerBadge.SetActive(false);
		ContainerCoinsDefault.SetActive(false);
		ContainerCoinsSpecial.SetActive(false);
	}
	
	public void Start() {
		if (BtnProduct!=null) {
			// Added in Start and removed in OnDestroy, so each click runs _onClick once.
			BtnProduct.onClick.AddListener(_onClick);
		}
	}
	
	public void OnDestroy() {
		if (BtnProduct != null) {
			BtnProduct.onClick.RemoveListener(_onClick);
		}
		
		SignalOnSelectProductDisplayer = null;

		ProductID = null;
		TxtProductName = null;
		TxtPrice = null;
		IcnCoins = null;
		AllPiecesSprites = null;
		AllDiamsSprites = null;
		BackgroundTop = null;
		BackgroundPromotional = null;
		ContainerBadge = null;
		IcnBadgeGold = null;
		IcnBadgeDiam = null;
		TxtOffer = null;
		ContainerCoinsDefault = null;
		ContainerCoinsSpecial = null;
		TxtCoinsDefault = null;
		IcnGoldDefault = null;
		IcnDiamDefault = null;
		TxtCoinsSpecial = null;
		TxtCoinsSpecialPlus = null;
		IcnGoldSpecial = null;
		IcnDiamSpecial = null;
		BgPrimaryMoney = null;
		BgSecondaryMoney = null;
		BtnProduct = null;
		m_storeProduct = null;
	}
	
	public void Init(StoreProductType storeProductType, string productID, string iconPiecesName, string productName, string price, string goldAmount, string bonusAmount, StoreProductOfferType offerType) {
		
		// The icon is set first; if no sprite matches the name, IcnCoins is hidden.
		_updateIcnCoins(iconPiecesName, storeProductType);
		
		ProductID = productID;
		TxtProductName.text = productName;
		TxtPrice.text = price;

		// Set offer string if applicable.
		string offerString = null;
		// Any other offer type leaves offerString null, so the badge and promotional background
		// stay hidden as Awake left them.
		if (offerType == StoreProductOfferType.BEST) {
			offerString = Localise.Get(LocaliseConstants.PRODUCT_BEST_OFFER);
		}
		else if (offerType == StoreProductOfferType.POPULAR) {
			offerString = Localise.Get(LocaliseConstants.PRODUCT_TOP);
		}

		if (offerString != null) {
			TxtOffer.text = offerString;
			ContainerBadge.SetActive(true);
			// The badge icon follows the currency; for a currency that is neither type, both icons
			// are hidden.
			IcnBadgeGold.SetActive(storeProductType == StoreProductType.PRIMARY_MONEY);
			IcnBadgeDiam.SetActive(storeProductType == StoreProductType.SECONDARY_MONEY);
		}

		// Set coin amounts and bonus if applicable.
		if (bonusAmount != null) {
			TxtCoinsSpecial.text = goldAmount;
			TxtCoinsSpecialPlus.text = bonusAmount;
			ContainerCoinsDefault.SetActive(false);
			ContainerCoinsSpecial.SetActive(true);
		}
		else {
			TxtCoinsDefault.text = goldAmount;
			ContainerCoinsDefault.SetActive(true);
			ContainerCoinsSpecial.SetActive(false);
		}

		// Set currency colours.
		Color bgTopColour = GreenColor;
		Color bgPromoColour = RedColor;

		if (storeProductType == StoreProductType.PRIMARY_MONEY) {
			// The top is red for a primary-money product only when it has an offer, and green
			// otherwise.
			bgTopColour = (offerString != null ? RedColor : GreenColor);
			bgPromoColour = RedColor;

			// The icons follow whichever coin container the amount step above switched on, so this
			// must run after it.
			IcnGoldDefault.gameObject.SetActive (ContainerCoinsDefault.activeSelf);
			IcnGoldSpecial.gameObject.SetActive (ContainerCoinsSpecial.activeSelf);
			IcnDiamDefault.gameObject.SetActive (false);
			IcnDiamSpecial.gameObject.SetActive (false);
			BgPrimaryMoney.SetActive (true);
			BgSecondaryMoney.SetActive (false);
		}
		else if (storeProductType == StoreProductType.SECONDARY_MONEY) {
			// The top is blue for a secondary-money product only when it has an offer, and green
			// otherwise.
			bgTopColour = (offerString != null ? BlueBgColor : GreenColor);
			bgPromoColour = BlueBorderColor;

			IcnDiamDefault.gameObject.SetActive (ContainerCoinsDefault.activeSelf);
			IcnDiamSpecial.gameObject.SetActive (ContainerCoinsSpecial.activeSelf);
			IcnGoldDefault.gameObject.SetActive (false);
			IcnGoldSpecial.gameObject.SetActive (false);
			BgPrimaryMoney.SetActive (false);
			BgSecondaryMoney.SetActive (true);
		}

		BackgroundTop.color = bgTopColour;
		BackgroundPromotional.color = bgPromoColour;
		
		// The promotional background is shown only for BEST or POPULAR offers.
		BackgroundPromotional.gameObject.SetActive(offerString != null);
	}
	
	private void _onClick() {
		Gem.SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK);
		Main.instance.Purchase.BuyItem(ProductID);
		SignalOnSelectProductDisplayer(this);
	}
	
	private void _updateIcnCoins(string iconCoinsName, StoreProductType storeProductType) {
		// Get the list of sprites to search
		Sprite[] searchList = null;
		if (storeProductType == StoreProductType.PRIMARY_MONEY) {
			searchList = AllPiecesSprites;
		}
		else if (storeProductType == StoreProductType.SECONDARY_MONEY) {
			searchList = AllDiamsSprites;
		}

		// For an unknown currency, the icon is neither changed nor hidden.
		if (searchList == null) {
			return;
		}
		
		// Find and select the correct sprite.
		foreach(Sprite sprite in searchList) {
			// Empty slots in the sprite array are logged and skipped.
			if(sprite == null) {
				Debug.LogError ("ProductDisplayer._updateIcnCoins: can't get coins sprite:"+iconCoinsName + " type:" + storeProductType);
				continue;
			}

			// The sprite name must match exactly, and the first match is used; SetNativeSize
			// resizes the image to that sprite.
			if(sprite.name == iconCoinsName) {
				IcnCoins.sprite = sprite;
				IcnCoins.SetNativeSize();
				return;
			}
		}
		
		// Reached only when no sprite matched the name.
		IcnCoins.gameObject.SetActive(false);
	}
	
}
