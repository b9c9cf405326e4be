/*
 * Holds the text and image references for one product and clears them on destroy; it has no
 * behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class Container1ProductDisplayer : MonoBehaviour {


    public Text TxtProductAmount;
    public Image ImgProduct;

    #region Life Cycle

    public void Start() {
    }

    public void OnDestroy() {
        TxtProductAmount = null;
        ImgProduct = null;
    }
    #endregion
}
