/*
 * When an object tagged "Ball" hits it, plays the wall sound scaled by impact speed, shows the
 * break effect if the game UI is current, then deactivates itself.
 */
using UnityEngine;

public class TileBreakableWall : MonoBehaviour
{
    public void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.tag.Equals("Ball"))
        {
            PlayerColliderController.PlayCollideSound(Main.instance.MainSounds.SOUND_TOUCH_WALL, collision.relativeVelocity.magnitude);

            if (Main.instance.CurrUIController != null &&
                Main.instance.CurrUIController is GameUIController)
            {
                ((GameUIController) Main.instance.CurrUIController).PlayWallBrokenFX(gameObject.transform.position);
            }

            gameObject.SetActive(false);
        }
    }
}
