/*
 * Shows the ball sprite for one GamePlayer. Assigning Player picks either the main player's own
 * ball graphics or, for an opponent, graphics chosen against the main player's ball, and reveals
 * the icon only when a sprite is found. Clear hides it again.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerBallDisplayer : MonoBehaviour
{
    public Image IcnBall;

    /// <summary>
    /// Set once a sprite is shown, so an Awake that runs after the Player assignment does not hide
    /// the icon.
    /// </summary>
    public bool m_ballHasBeenSetted = false;

    public void Awake()
    {
        if (!m_ballHasBeenSetted)
        {
            IcnBall.gameObject.SetActive(false);
        }
    }

    public GamePlayer Player
    {
        set
        {
            if (value == null)
            {
                return;
            }

            InGameProduct product = null;

            if (value.IsMainPlayer)
            {
                product = value.PlayerBall.GetBallGraphicsForMainPlayer();
            }
            else if (Main.HasInstance && (Main.instance.Player != null) && (Main.instance.Player.PlayerBall != null))
            {
                // Opponent graphics depend on the main player's ball, so without a main player and
                // ball no product is chosen.
                product = value.PlayerBall.GetBallGraphicsForOpponent(Main.instance.Player.PlayerBall.GetBallGraphicsForMainPlayer());
            }

            // With no product or no sprite, the icon keeps its previous state.
            if (product == null)
            {
                return;
            }

            Sprite ballSprite = product.Sprite;

            if (ballSprite != null)
            {
                m_ballHasBeenSetted = true;
                IcnBall.sprite = ballSprite;
                IcnBall.gameObject.SetActive(true);
            }
        }
    }

    public void Clear()
    {
        if (IcnBall != null)
        {
            IcnBall.gameObject.SetActive(false);
        }
    }

    public void OnDestroy()
    {
        IcnBall = null;
    }
}
