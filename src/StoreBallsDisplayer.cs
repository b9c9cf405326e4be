/*
 * Store list of ball skins built on BaseBallsDisplayer. _initProductsDisplayer creates one product
 * displayer per skin in m_skins, and selecting one raises SignalOnSelectToBuySkin with its
 * product. Refresh removes displayers whose product has left m_skins, plus the just-bought ball,
 * so m_products follows the skin list. m_products is created only in _initProductsDisplayer, so
 * Refresh and the key lookup depend on it having run.
 */
using UnityEngine;
using System.Collections.Generic;
using static ObvoVan.Gem;

public class StoreBallsDisplayer : BaseBallsDisplayer 
{
	#region Delegate
	public delegate void					SignalOnSelectToBuySkinHandler(InGameProduct skin);
	#endregion

	#region Attributes
	/// <summary>
	/// A public delegate field rather than an event, so other code can assign or invoke it
	/// directly.
	/// </summary>
	public SignalOnSelectToBuySkinHandler	SignalOnSelectToBuySkin;

	private List<InGameProductDisplayer>	m_products;
	#endregion

	#region MonoBehaviour method
	public override void Awake()
	{
		base.Awake();
		TxtTile.text	= Localise.Get(LocaliseConstants.BALLS_STORE_BALLS_TITLE);
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		SignalOnSelectToBuySkin	= null;
		m_products				= null;
	}
	#endregion

	#region Implementation
	public void Refresh(InGameProduct ballBought = null)
	{
		// An empty skin list hides the store and flags a size update; the count comparison below
		// still runs.
		if(m_skins.Count == 0)
		{
			gameObject.SetActive(false);
			m_needUpdateSize	= true;
		}

		// Displayers are pruned only when the counts differ; e.g. 5 displayers against 4 skins
		// removes the bought ball and any displayer whose product is missing from m_skins.
		if(m_products.Count != m_skins.Count)
		{
			List<InGameProduct> productsToDelete = new List<InGameProduct>();
			if(ballBought != null)
				productsToDelete.Add(ballBought);
			for(int i = 0, imax = m_products.Count; i < imax; i++)
			{
				if(m_skins.IndexOf(m_products[i].InGameProduct) == -1)
					productsToDelete.Add(m_products[i].InGameProduct);
			}
			foreach(InGameProduct product in productsToDelete)
			{
				_removeProductDisplayer(product);
			}
		}
	}

	protected override void _initProductsDisplayer()
	{
		m_products	= new List<InGameProductDisplayer>();
		foreach(InGameProduct product in m_skins)
		{
			_createProductDisplayer(product);
		}
		m_needUpdateSize	= true;
	}

	protected override void _createProductDisplayer(InGameProduct product)
	{
		GameObject temp 						= (GameObject)Object.Instantiate(InGameProductDisplayer, Vector3.zero, Quaternion.identity);
		InGameProductDisplayer productDisplayer = temp.GetComponent<InGameProductDisplayer>();
		productDisplayer.InGameProduct			= product;
		// The lambda captures this displayer's own product, so each button reports its own skin.
		productDisplayer.BtnToSelect.onClick.AddListener(() => {_onSelectSkinToBuy(product); });
		// Passing false keeps local position and scale relative to the container instead of
		// preserving world values.
		temp.transform.SetParent(ProductsContainer.transform, false);
		temp.transform.localScale				= Vector3.one;
		m_products.Add(productDisplayer);
	}

	protected void _removeProductDisplayer(InGameProduct product)
	{
		// Matches by Key rather than by reference; when no displayer has the key, nothing is
		// removed.
		InGameProductDisplayer productDisplayerToRemove	= _findDisplayerByKey(product.Key);
		if (productDisplayerToRemove != null)
		{
			m_products.Remove(productDisplayerToRemove);
			Destroy(productDisplayerToRemove.gameObject);
		}
	}

	protected void	_onSelectSkinToBuy(InGameProduct product)
	{
		SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK);
		if(SignalOnSelectToBuySkin != null && product != null)
			SignalOnSelectToBuySkin(product);
	}

	protected InGameProductDisplayer _findDisplayerByKey(string productKey)
	{
		foreach(InGameProductDisplayer productDisplayer in m_products)
		{
			if(productDisplayer.InGameProduct.Key == productKey)
				return productDisplayer;
		}
		return null;
	}
	#endregion
}
