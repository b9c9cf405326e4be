/*
 * Base for a titled section that lays out skins in a grid and resizes its own RectTransform to the
 * grid's preferred height. Assigning Skins hides the section for an empty list, or shows it and
 * calls the _initProductsDisplayer hook that subclasses fill. Once m_needUpdateSize is set, Update
 * compares the grid's preferred height with the last height applied, resizes, and raises
 * SignalOnContainerSizeUpdate so listeners can react.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BaseBallsDisplayer : MonoBehaviour {
    public delegate void SignalOnContainerSizeUpdateHandler();

    /// <summary>
    /// Raised after each height change of this section.
    /// </summary>
    public SignalOnContainerSizeUpdateHandler SignalOnContainerSizeUpdate;

    [SerializeField]
    public Text TxtTile;
    [SerializeField]
    public GridLayoutGroup ProductsContainer;
    [SerializeField]
	public GameObject InGameProductDisplayer;

    protected List<InGameProduct> m_skins;
    public List<InGameProduct> Skins {
        get {return m_skins;}
        set {
            m_skins = value;
            if(m_skins.Count == 0) {
                gameObject.SetActive(false);
                // Flags a size check so Update can adjust this section's height once the grid
                // reports a new preferred height.
                m_needUpdateSize = true;
            } else {
                gameObject.SetActive(true);
                _initProductsDisplayer();
            }
        }
    }
    protected RectTransform m_currentRectTransform;
    public RectTransform CurrentRectTransforms { get{return m_currentRectTransform;} }

    /// <summary>
    /// Last height applied; it starts at 0, so the first check with any nonzero preferred height
    /// resizes.
    /// </summary>
    protected float m_gridSize;
    protected bool m_needUpdateSize;

    public virtual void Awake() {
        m_currentRectTransform = gameObject.GetComponent<RectTransform>();
    }

    public virtual void OnDestroy() {
        SignalOnContainerSizeUpdate = null;

        TxtTile = null;
        ProductsContainer = null;
        InGameProductDisplayer = null;

        m_skins = null;
        m_currentRectTransform = null;
    }

    public virtual void Update() {
        if(!m_needUpdateSize) {
            return;
        }

        // Resizes only when the grid's preferred height has changed since the last resize, for
        // example when a row is added.
        if(ProductsContainer.preferredHeight != m_gridSize) {
            _updateSizeContainer();
        }
    }

    public virtual void Refresh() {
        // Base version only logs and requests a size check; subclasses override it.
        Debug.LogWarning("The Refresh() for BaseBallsDisplayer hasn't been implemented yet");
        m_needUpdateSize = true;
    }

    private void _updateSizeContainer() {
        RectTransformUtil.SetHeight(m_currentRectTransform, ProductsContainer.preferredHeight);
        m_gridSize = ProductsContainer.preferredHeight;

        if(SignalOnContainerSizeUpdate != null) {
            SignalOnContainerSizeUpdate();
        }
    }

    /// <summary>
    /// Empty hooks; a subclass supplies the tile creation used when Skins is set.
    /// </summary>
    protected virtual void _initProductsDisplayer() {
    }

    protected virtual void _createProductDisplayer(InGameProduct product) {
    }
}
