using ObvoVan;
using UnityEngine;


/// <summary>
/// <para>The game starts for all the players, with a countdown, to say who's starting.</para>
/// 
/// <para>When that's finished, go to the "StartLevel" state.</para>
/// </summary>
public class StateCountdown : ObvoVan.State
{
    /** Default ctor. */
    public StateCountdown() : base("Countdown")
    {
    }

    public override void Destroy()
    {
        this.End();
    }

    public override void Begin(object arg)
    {
        // Get the current game
        Game currGame = Main.instance.Player.CurrGame;
        if (currGame == null)
        {
            FSM.ChangeState("Error", "[StateCountdown] The player doesn't have a current game");
            return;
        }

        // Subscribe to the event that a player left
        currGame.SignalOnPlayerLeft += this._onPlayerLeft;

        // This check runs right after subscribing and before the UI is set up; if it changes
        // state, the countdown never starts.
        if (_checkActivePlayers())
            return;

        // Set up the players' room UI and its Back button
        if (Main.instance.CurrUIController != null && Main.instance.CurrUIController is PlayersRoomUIController)
        {
            m_uiGameController = (PlayersRoomUIController)Main.instance.CurrUIController;
            m_uiGameController.BtnBack.onClick.AddListener(this._onClickBack);
            m_uiGameController.BtnBack.interactable = true;
        }

        // Does the current game want to use the GUI?
        if (GameTypeExtension.ShouldUseGUI(currGame.TypeAsGameType))
        {
            // Start the countdown
            if (m_uiGameController != null && m_uiGameController.CountdownDisplayer != null)
            {
                if (!Main.instance.IsPortrait && m_uiGameController.TextVersus != null)
                    m_uiGameController.TextVersus.gameObject.SetActive(false);

                m_uiGameController.CountdownDisplayer.SignalOnCountdownFinished += this._moveOn;
                m_uiGameController.CountdownDisplayer.gameObject.SetActive(true);
                // Countdown from 3; _moveOn runs through SignalOnCountdownFinished.
                m_uiGameController.CountdownDisplayer.StartCountdown(3);
            }
            else
            {
                this._moveOn();
            }
        }
        else
        {
            this._moveOn();
        }
    }

    public override void End()
    {
        if (Main.HasInstance && Main.instance.Player != null && Main.instance.Player.CurrGame != null)
        {
            Main.instance.Player.CurrGame.SignalOnPlayerLeft -= this._onPlayerLeft;
        }

        if (m_uiGameController != null)
        {
            if (m_uiGameController.CountdownDisplayer != null)
            {
                m_uiGameController.CountdownDisplayer.SignalOnCountdownFinished -= this._moveOn;
            }
            if (m_uiGameController.BtnBack != null)
            {
                // This removes every listener on the Back button, not only _onClickBack, and it is
                // paired with the AddListener call in Begin.
                m_uiGameController.BtnBack.onClick.RemoveAllListeners();
            }
        }

        // Stop all current sounds
        if (Gem.HasInstance && Gem.SoundManager != null)
            Gem.SoundManager.StopSFX();

        m_uiGameController = null;
    }

    public override void Update()
    {
        base.Update();

        // Check whether we clicked on the Back button
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            _onClickBack();
        }
    }


    //===========================================================
    // Private Methods
    //===========================================================
    private void _moveOn()
    {
        // The finished signal is unsubscribed here as well as in End, so the handler cannot run a
        // second time during the same countdown.
        if (m_uiGameController != null)
        {
            if (m_uiGameController.CountdownDisplayer != null)
            {
                m_uiGameController.CountdownDisplayer.Reset();
                m_uiGameController.CountdownDisplayer.SignalOnCountdownFinished -= this._moveOn;
            }
            m_uiGameController.Reset();
        }
        FSM.ChangeState("StartLevel");
    }

    /** Another player has left, skip their turn. */
    private void _onPlayerLeft(GamePlayer gamePlayer, int oldIndex)
    {
        this._checkActivePlayers();
    }
    /** Checks whether the game is over, because of the current number of active players. */
    private bool _checkActivePlayers()
    {
        // If a player is missing, go back to the pre-game.
        Game currGame = (Main.instance.Player != null) ? Main.instance.Player.CurrGame : null;
        if (currGame == null)
            return false;

        // The game is only sent back to PreGame when the number of active players falls below the
        // game type's player count.
        if (GameTypeExtension.NumPlayers(currGame.TypeAsGameType) == currGame.NumActivePlayers)
            return false;

        // While the game is being left, player-left signals are expected and ignored, so the
        // withdraw flow is not replaced by PreGame.
        if (currGame.CanLeaveGame)
        {
            Debug.LogWarning("[StateCountdown] Ignoring the onPlayerLeft signals, as we're leaving the game");
            return false;
        }

        if (currGame.StateType != (int)GameStateType.PRE_GAME)
        {
            Debug.LogError("[StateCountdown] A player left, but the current state isn't PRE_GAME - moving there anyway");
            // The state is forced to PRE_GAME so it matches the PreGame state entered below.
            currGame.StateType = (int)GameStateType.PRE_GAME;
        }

        if (m_uiGameController != null)
        {
            if (m_uiGameController.CountdownDisplayer != null)
            {
                m_uiGameController.CountdownDisplayer.Reset();
                m_uiGameController.CountdownDisplayer.SignalOnCountdownFinished -= this._moveOn;
            }
        }
        FSM.ChangeState("PreGame");
        return true;
    }

    private void _onClickBack()
    {
        // Play the click sound
        Gem.SoundManager.PlaySound(Main.instance.MainSounds.SOUND_CLICK);

        // Disable the Back button, to avoid leaving twice
        if (m_uiGameController != null && m_uiGameController.BtnBack != null)
            m_uiGameController.BtnBack.interactable = false;

        _leaveGame();
    }
    /** Leaves the game. */
    private void _leaveGame()
    {
        Main.instance.Player.QuitGame(EndGameReason.WITHDRAW);
    }


    //===========================================================
    // Private Fields
    //===========================================================
    /** The UI's controller. */
    private PlayersRoomUIController m_uiGameController;
}
