/*
 * Starts play of a level. It starts the game music and makes sure a game UI controller exists and
 * is initialised. For games with more than one player, it rebuilds the player and ball displays
 * when balls were just created or the UI isn't set up for a start. It then initialises holes
 * through the LoadLevel state and marks the game as PLAYING with the starting player as current.
 * Finally it records start tracking and moves on to DetermineNextState.
 */
using System;
using UnityEngine;

using static ObvoVan.Gem;

public class StateStartLevel : ObvoVan.State {
	public DateTime GameStartTime;

	public StateStartLevel() : base("StartLevel") {
	}
	public override void Begin(object arg) {
        ObvoVan.Gem.SoundManager.PlayMusic(Main.instance.MainSounds.MUSIC_GAME, 0.3f);

		GameUIController gameUIController = Main.instance.CurrUIController as GameUIController;
		// When the current controller isn't an initialised GameUIController, the play scene
		// objects are looked up again and the new controller is initialised before use.
		if (gameUIController == null || !gameUIController.IsInited) {
			Main.instance.FindPlayGameObjects(false);
			gameUIController = (GameUIController)Main.instance.CurrUIController;
			gameUIController.Init();
		}

		Game game = Main.instance.Player.CurrGame;
		bool canLoadLevel = game.CreateBallsIfNeeded();
		if (gameUIController != null && (canLoadLevel || !gameUIController.IsSetUpForStart) && game.TypeAsGameType.NumPlayers() > 1) {
			gameUIController.ResetForStartGame();
			for (int i = 0, size = game.Players.Count; i < size; ++i) {	// Refresh UI
				gameUIController.PlayerJoined(game.Players[i], i);
			}
			gameUIController.BallsInited();		// Show balls
            gameUIController.ActivePlayerDisplayers();
		}

		// Init holes
		StateLoadLevel loadLevelState = FSM.GetState<StateLoadLevel>();
		loadLevelState.InitHoles();

		// Update game state
		game.StateType = (int)GameStateType.PLAYING;
		game.CurrPlayerIndex = game.StartingPlayerIndex;

		// Start tracking
		bool hasNotPlayedPreGame = FSM.PrevState.Name == "Countdown";
		if (hasNotPlayedPreGame && game.TypeAsGameType.ShouldUseTracking()) {
			GameStartTime = DateTime.Now;
			if (game.TypeAsGameType.IsTuto()) {
				Main.instance.Tracking.TrackTutoStarted();
			} else if (game.TypeAsGameType.IsAI()) {
				Main.instance.Tracking.TrackAIStarted();
			} else if (!game.IsRejoiningGame) {
				int timeToStartInSeconds = (int)(GameStartTime - FSM.GetState<StatePreGame>().StartTime).TotalSeconds;
				Main.instance.Tracking.TrackCourseStarted(game.CourseKey, timeToStartInSeconds, game.IsInvitationGame);
			}
		}

		FSM.ChangeState("DetermineNextState");
	}
}
