/*
 * Tile for one owned ball skin, with the product sprite, a marker for the current selection, a
 * select button and an optional flash effect.
 */
using UnityEngine;
using UnityEngine.UI;

public class BallsOwnedDisplayer : MonoBehaviour {
    [SerializeField]
    public Image ProdutImage;
    [SerializeField]
    public Image ImgIsCurrent;
    [SerializeField]
    public Button BtnToSelect;
    [SerializeField]
    public GameObject FlashFx;


    private InGameProduct m_currentInGameProduct;
    public InGameProduct InGameProduct {
        get {return m_currentInGameProduct;}
        set {
            m_currentInGameProduct = value;
            // The image is hidden whenever the assigned product has no sprite.
            ProdutImage.sprite = m_currentInGameProduct.Sprite;
            ProdutImage.gameObject.SetActive(ProdutImage.sprite != null);
        }
    }

    public bool IsSelected {
        set{ImgIsCurrent.gameObject.SetActive(value);}
    }

    public void Awake() {
        // Hidden until a product is assigned through InGameProduct.
        ProdutImage.gameObject.SetActive(false);
    }

    public void OnDestroy() {
        // Click listeners are removed before the references are dropped.
        BtnToSelect.onClick.RemoveAllListeners();
        ProdutImage = null;
        ImgIsCurrent = null;
        BtnToSelect = null;
        FlashFx = null;
    }

    public void ActiveFX(bool isActive) {
        if(FlashFx != null){
            FlashFx.SetActive(isActive);
        }
    }
}
