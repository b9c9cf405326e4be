/*
 * Inspector-held references for one upgrade track: title, percentage labels, price, buy button,
 * and per-step images and effects. OnDestroy releases them.
 */
using UnityEngine;
using UnityEngine.UI;

public class PerformanceBallItemDisplayer : MonoBehaviour
{
    public Text TxtTitle;
    /// <summary>
    /// PopupBuyInGameProduct indexes ImgPercents, ImgPercentsSelected, UpgradeObjects and
    /// ImgBallEffects with TxtPercents' index range, so each must be at least as long.
    /// </summary>
    public Text[] TxtPercents;
    public Text TxtDiamAmount;
    public GameObject GameObjectBtnBuy;
    public Button BtnBuy;

    public Image[] ImgPercents;
    public Image[] ImgPercentsSelected;

    public GameObject[] ContainerFXPercents;

    public GameObject[] UpgradeObjects;

    public GameObject[] ImgBallEffects;

    public void OnDestroy()
    {
        TxtTitle = null;
        TxtPercents = null;
        TxtDiamAmount = null;
        GameObjectBtnBuy = null;
        BtnBuy = null;
        ImgPercents = null;
        ImgPercentsSelected = null;
        ContainerFXPercents = null;
        UpgradeObjects = null;
        ImgBallEffects = null;
    }
}
