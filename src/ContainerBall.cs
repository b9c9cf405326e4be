/*
 * Holds the ball offer text, the ball image and its rotating effect, and clears those references
 * when destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContainerBall : MonoBehaviour {

    public Text TxtBallOffer;
    public Image ImgBall;
    public ImgBallEffect ImgBallEffect;

    #region Life Cycle

    public void Start() {
    }

    public void OnDestroy() {
        TxtBallOffer = null;
        ImgBall = null;
        ImgBallEffect = null;
    }
    #endregion
}
