/*
 * Holds the amount texts and images for two products. Start does nothing, and OnDestroy only
 * clears the references.
 */
using UnityEngine;
using UnityEngine.UI;

public class Container2ProductsDisplayer : MonoBehaviour {

    public Text TxtProduct1Amount;
    public Text TxtProduct2Amount;
    public Image ImgProduct1;
    public Image ImgProduct2;

    #region Life Cycle

    public void Start() {
    }

    public void OnDestroy() {
        TxtProduct1Amount = null;
        TxtProduct2Amount = null;
        ImgProduct1 = null;
        ImgProduct2 = null;
    }
    #endregion
}
