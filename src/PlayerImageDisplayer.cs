/*
 * Shows a player's avatar and colour backgrounds, and switches between a randomizing placeholder
 * and a real player. SetRandomPlayer marks the slot random and enables the
 * RandomizeAvatarDisplayer. SetPlayer clears that flag, disables the randomizer and passes
 * _onProfileImageLoaded to the player's image load as its callback, and that callback builds the
 * avatar sprite. The GamePlayer overload also applies the player's colour set when it has one.
 * Subclasses override these virtual members to drive their own widgets.
 */
#region
using static ObvoVan.Gem;
using UnityEngine;
using UnityEngine.UI;
#endregion

public class PlayerImageDisplayer : MonoBehaviour
{
    public Image PlayerAvatar;
    public Image BackgroundColourPlayer;
    public Image Background;
    public RandomizeAvatarDisplayer RandomizeAvatarDisplayer;

    protected bool m_isRandom;
    protected UserDTO m_player;

    public bool IsRandom { get { return m_isRandom; } }
    public virtual UserDTO Player { get { return m_player; } }

    public virtual void Start()
    {
    }

    public virtual void OnDestroy()
    {
        PlayerAvatar = null;
        BackgroundColourPlayer = null;
        Background = null;
        RandomizeAvatarDisplayer = null;
        m_player = null;
    }

    public virtual void SetRandomPlayer()
    {
        m_isRandom = true;
        RandomizeAvatarDisplayer.enabled = true;
    }

    public virtual void PlayerColour(PlayerScoresColoursBase colour)
    {
        if (BackgroundColourPlayer != null)
            BackgroundColourPlayer.color = colour.COLOR_BASE;

        if (Background != null)
            Background.color = colour.COLOR_BACKGROUND_GAME;
    }

    public virtual void SetPlayer(UserDTO player)
    {
        // Setting the same player again while it is shown does nothing, which avoids reloading the image.
        if (player == null || (m_player == player && !m_isRandom)) {
            return;
        }
        m_player = player;
        m_isRandom = false;
        if (RandomizeAvatarDisplayer != null) {
            RandomizeAvatarDisplayer.SetAvatarTemp();
            RandomizeAvatarDisplayer.enabled = false;
        }
        m_player.LoadImageTexture2D(_onProfileImageLoaded);
    }

    public virtual void SetPlayer(GamePlayer gamePlayer)
    {
        // The call is virtual, so a subclass override of the UserDTO overload runs here. If the
        // same player is already shown, that overload returns early, but the colour below is still
        // applied.
        SetPlayer((UserDTO)gamePlayer);

        if (gamePlayer.CurrentPlayerColour != null)
            PlayerColour(gamePlayer.CurrentPlayerColour);
    }

    protected virtual void _onProfileImageLoaded(Texture2D texture)
    {
        if (texture == null) {
            Debug.LogError("Couldn't load the player's profile image");
            return;
        }

        if (PlayerAvatar == null) {
            return;
        }

        // Crop the profile image to a square shape
        float shorterSide = (texture.width < texture.height) ? texture.width : texture.height;
        PlayerAvatar.sprite = Sprite.Create(texture, new Rect(0, 0, shorterSide, shorterSide), new Vector2(0.5f, 0.5f));
    }
}
