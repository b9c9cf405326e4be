/*
 * Shop tile for one product, showing its sprite, price amount and one of two currency icons.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameProductDisplayer : MonoBehaviour {
	[SerializeField]
	public Image ProdutImage;
	[SerializeField]
	public GameObject PrimaryMoneyDisplayer;
	[SerializeField]
	public GameObject SecondaryMoneyDisplayer;
	[SerializeField]
	public Text TxtAmount;
	[SerializeField]
	public Button BtnToSelect;

	private InGameProduct m_currentInGameProduct;
	public InGameProduct InGameProduct {
		get {return m_currentInGameProduct;}
		set {
			m_currentInGameProduct = value;
			// PriceMoneyType 0 selects the primary currency icon; any other value shows the
			// secondary one.
			bool isPrimaryMoney = m_currentInGameProduct.PriceMoneyType == 0;
			PrimaryMoneyDisplayer.SetActive(isPrimaryMoney);
			SecondaryMoneyDisplayer.SetActive(!isPrimaryMoney);
			TxtAmount.text = m_currentInGameProduct.PriceAmount + string.Empty;
			ProdutImage.sprite = m_currentInGameProduct.Sprite;
			// The image is hidden when the product has no sprite.
			ProdutImage.gameObject.SetActive(ProdutImage.sprite != null);
		}
	}

	public void Awake() {
		// Image and both currency icons stay hidden until a product is assigned.
		ProdutImage.gameObject.SetActive(false);
		PrimaryMoneyDisplayer.SetActive(false);
		SecondaryMoneyDisplayer.SetActive(false);
	}

	public void OnDestroy() {
		BtnToSelect.onClick.RemoveAllListeners();

		ProdutImage = null;
		PrimaryMoneyDisplayer = null;
		SecondaryMoneyDisplayer = null;
		TxtAmount = null;
		BtnToSelect = null;
	}
}
