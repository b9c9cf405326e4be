/*
 * Holds a player animation object and a coins animation object and starts either one by activating
 * its GameObject.
 */
using UnityEngine;

public class AnimationsContener : MonoBehaviour {

    public GameObject AnimationPlayer;
    public GameObject AnimationsCoins;

    public void OnDestroy() {
        AnimationPlayer = null;
        AnimationsCoins = null;
    }
    
    public void Update() {
    }

    public void PlayPlayerAnimation() {
        AnimationPlayer.SetActive(true);
    }

    public void PlayCoinsAnimation() {
        AnimationsCoins.SetActive(true);
    }
}
