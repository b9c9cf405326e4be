/*
 * Builds the current game's level through MapBuilder and, once the builder signals the level
 * change, frames the camera, places each player's ball and moves on to "PreGame" or "StartLevel".
 * Begin detaches the balls before the build; End unsubscribes from the builder. Any failure logs,
 * stops level loading and quits the game with a client error. The properties pass on the builder's
 * start position and first hole, giving zero or null when there is no builder.
 */
using UnityEngine;
using ObvoVan;

public class StateLoadLevel : State
{
	private MapBuilder m_mapBuilder = null;
	private Game m_game = null;
	
	public Vector3 DefaultStartingPos
	{
		get
		{
			return m_mapBuilder == null ? Vector3.zero : m_mapBuilder.DefaultStartingPos;
		}
	}
	
	public Vector3 FirstHolePos
	{
		get
		{
			return m_mapBuilder == null ? Vector3.zero : m_mapBuilder.FirstHolePos;
		}
	}
	
	public HoleController FirstHole
	{
		get
		{
			return m_mapBuilder == null ? null : m_mapBuilder.FirstHole;
		}
	}
	
	public StateLoadLevel() : base("LoadLevel")
	{
		m_mapBuilder = new MapBuilder();
	}
	
	public override void Destroy()
	{
		base.Destroy();
		
		End();
		
		if (m_mapBuilder != null)
		{
			m_mapBuilder.Destroy();
		}
		m_mapBuilder = null;
	}
	
	public override void Begin(object arg)
	{
		m_game = Main.instance.Player.CurrGame;
		Level level = m_game != null ? m_game.CurrLevel : null;
		
		if (m_game == null || level == null)
		{
			_failAndReset("[StateLoadLevel] Can't get the player's current level - resetting");
			return;
		}

		// Clear out the ball's parents, so that the map can be freshly destoryed and recreated
		if (m_game.Players != null)
		{
			foreach (GamePlayer gamePlayer in m_game.Players)
			{
				if (gamePlayer != null && gamePlayer.Ball != null)
				{
					// The balls are detached so the old map can be destroyed without taking them
					// with it.
					gamePlayer.Ball.ClearParent(true);
				}
			}
		}
		
		// Subscribing before BuildLevel means the signal is heard even if it is raised during the
		// build.
		m_mapBuilder.SignalOnCurrLevelChanged += _onCurrLevelLoaded;
		if (m_mapBuilder.BuildLevel(level) == false)
		{
			_failAndReset("[StateLoadLevel] Couldn't build the level " + level + " - resetting");
			return;
		}
	}

	public override void End()
	{
		if (m_mapBuilder != null)
		{
			m_mapBuilder.SignalOnCurrLevelChanged -= _onCurrLevelLoaded;
		}
		m_game = null;
	}
	
	public void AddBallToMap(Ball ball)
	{
		if (m_mapBuilder != null && m_mapBuilder.MapHolder != null)
		{
			// The main player's ball goes at depth 4 and the others at 3, all parked at (-100,
			// -100).
			float zPos = (ball.Owner != null && ball.Owner.IsMainPlayer) ? 4.0f : 3.0f;
			ball.SetParent(m_mapBuilder.MapHolder.transform, new Vector3(-100.0f, -100.0f, zPos));
		}
		// The ball is marked dead even when there is no map holder to attach it to.
		ball.IsDead = true;
	}
	
	public void InitHoles()
	{
		m_mapBuilder.InitHoles();
	}
	
	private void _failAndReset(string msg)
	{
		Debug.LogError(msg);

		Main.instance.Levels.StopLoading();
		Main.instance.Player.QuitGame(EndGameReason.CLIENT_ERROR);
	}
	
	private void _onCurrLevelLoaded(Level currLevel)
	{
		if (Main.instance.PlayGameObjs.MainCamera != null)
		{
			Main.instance.PlayGameObjs.MainCamera.FrameMap(currLevel, m_mapBuilder.MapHolder);
		}
		
		// A Tutorial is created only if it has never been played and none exists yet.
		if (!PlayerSave.Get().HasPlayedTuto && Main.instance.Tuto == null)
		{
			Main.instance.Tuto = new Tutorial();
		}
		
		Game game = Main.instance.Player.CurrGame;

		foreach (GamePlayer gamePlayer in game.Players)
		{
			if (gamePlayer != null && gamePlayer.Ball != null)
			{
				AddBallToMap(gamePlayer.Ball);
			}
		}

		// PreGame is used only for a new game still in PRE_GAME; a rejoin or any later state goes
		// to StartLevel.
		if (Main.instance.Player.CurrGame.StateType == (int)GameStateType.PRE_GAME && !game.IsRejoiningGame)
		{
			FSM.ChangeState("PreGame");
		}
		else
		{
			FSM.ChangeState("StartLevel");
		}
	}
}
