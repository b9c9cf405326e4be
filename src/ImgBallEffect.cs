/*
 * Spins the image around its z axis at RotationPerMinute turns per minute.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImgBallEffect : MonoBehaviour {

    public Image Image;

    public float RotationPerMinute = 5;

    #region Life Cycle
    public void OnDestroy() {
        Image = null;
    }

    public void Update() {
        // 360 / 60 gives 6 degrees per second for each turn per minute, so the default of 5 gives
        // 30 degrees a second, or one full turn every 12 seconds.
        Image.transform.Rotate(0, 0, ((360 / 60) * RotationPerMinute) * Time.deltaTime);
    }
    #endregion
}
