/*
 * Shows the portrait or landscape skull to match the screen orientation when the effect is
 * created.
 */
using UnityEngine;

public class SFXBlackHole : MonoBehaviour {

	public GameObject SkullPortrait;
	public GameObject SkullLandscape;

    private void Awake() {
        SkullPortrait.SetActive(Main.instance.IsPortrait);
        SkullLandscape.SetActive(!Main.instance.IsPortrait);
    }
}
