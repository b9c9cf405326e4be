/*
 * Adds name, level, ball and pre-game fade widgets to the avatar display for a matchmaking slot.
 * SetRandomPlayer puts the slot into a searching state: it resets the fade, hides the name and
 * StarContener, shows a localised searching message, and clears the XP bar and the ball display.
 * The SetPlayer overloads undo this through _setNameAndXP. The GamePlayer overload also hands the
 * player to the ball display and wraps the whole change in a fade. Every widget is optional and
 * null-checked.
 */
#region
using static ObvoVan.Gem;
using UnityEngine;
using UnityEngine.UI;
using ObvoVan;
#endregion

public class PlayerImageNameDisplayer : PlayerImageDisplayer
{
    public Text PlayerName;
    public XPBarDisplayer XPBarDisplayer;

    public PlayerEndLevelDisplayer PlayerEndLevelDisplayer;

    public PlayerBallDisplayer PlayerBallDisplayer;

    public Text TextSearchOpponent;
    public OpponentPreGameDisplayer OpponentPreGameDisplayer;
    
    public void Awake()
    {
        
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        PlayerName = null;
        XPBarDisplayer = null;
        PlayerEndLevelDisplayer = null;
        PlayerBallDisplayer = null;
        TextSearchOpponent = null;
        OpponentPreGameDisplayer = null;
    }

    public override void SetRandomPlayer()
    {
        base.SetRandomPlayer();
        if (OpponentPreGameDisplayer != null) {
            OpponentPreGameDisplayer.ResetFading();
        }

        if (PlayerName != null) {
            PlayerName.gameObject.SetActive(false);
        }

        if (TextSearchOpponent != null) {
            TextSearchOpponent.text = Localise.Get(LocaliseConstants.GAME_MSG_SEARCHING_OPPONENT);
            TextSearchOpponent.gameObject.SetActive(true);
        }

        if (XPBarDisplayer != null && XPBarDisplayer.StarContener != null) {
            XPBarDisplayer.StarContener.gameObject.SetActive(false);
        }
        if (XPBarDisplayer != null) {
            XPBarDisplayer.Clear();
        }

        if (PlayerBallDisplayer != null) {
            PlayerBallDisplayer.Clear();
        }
    }

    public void Update()
    {
        if (!m_isRandom) {
            return;
        }

    }

    public override void SetPlayer(UserDTO player)
    {
        if (player != null) {
            base.SetPlayer(player);
            _setNameAndXP(player);
        }
    }

    public override void SetPlayer(GamePlayer player)
    {
        if (player != null) {
            // base.SetPlayer dispatches to this class's UserDTO override, so _setNameAndXP runs
            // once from there and once more below.
            base.SetPlayer(player);
            if (OpponentPreGameDisplayer != null) {
                // Alpha is set to zero first so the slot stays hidden while the name and ball are
                // filled in, and StartFading runs only after they are set.
                OpponentPreGameDisplayer.InitFading();
            }

            _setNameAndXP(player);

            if (PlayerBallDisplayer != null) {
                PlayerBallDisplayer.Player = player;
            }

            if (OpponentPreGameDisplayer != null) {
                OpponentPreGameDisplayer.StartFading();
            }
        }
    }
    public void _setNameAndXP(UserDTO player)
    {
        if (TextSearchOpponent != null) {
            TextSearchOpponent.gameObject.SetActive(false);
        }

        if (PlayerName != null) {
            PlayerName.text = PlayerNicknameUtil.GetNicknameForDisplay(player);
            PlayerName.gameObject.SetActive(true);
        }

        if (XPBarDisplayer != null && XPBarDisplayer.TxtLevel != null && XPBarDisplayer.StarContener != null) {
            // Reads the level from m_player and not from the argument. After the base SetPlayer
            // call, both refer to the same player.
            XPBarDisplayer.TxtLevel.text = m_player.CurrLevel + string.Empty;
            XPBarDisplayer.StarContener.gameObject.SetActive(true);
        }
    }
}
