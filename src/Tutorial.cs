using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ObvoVan;

/// <summary>
/// Holds the state of the tutorial, 
/// </summary>
public class Tutorial
{
	private const int M_IDX_ARROW = 0;
	private const int M_IDX_HAND = 1;
	private const int M_IDX_MAIN_TITLE = 2;
	private const int M_IDX_INSTRUCTIONS = 3;
	private const int M_IDX_START_INSTRUCTIONS = 4;
	private const int M_IDX_TOTAL = 5;
    // Vars ////////////////////////////////////////////////////////////////////
	// General
	private GameUIController m_gameUI = null;
	private TutoUIController m_tutoUI = null;
	private Ball m_ball = null;
	// Tutorial step (updated in _nextState())
	private TutoState m_state;
	// Animations
	private List<TutoUIAnim> m_anims = null;
	private bool m_tweenHandAnimShouldLoop = false;
	private bool m_isPlayingShootAnim = false;
	private string m_tweenImgEase = "easeInOut";
	private string m_tweenTxtEase = "easeOutBack";
	private float m_tweenImgTime = 1f;
	private float m_tweenTxtTime = 0.6f;
	private float m_tweenDistArrow = 50f;
	// Misc
	private Vector2 m_onPassCenterLineTile = new Vector2(25, 11);
	private Vector2 m_watchForSandTile = new Vector2(18, 8);
	private Vector2 m_watchForWaterTile = new Vector2(18, 13);
	// These get set up in _onSceneLoaded()
	private Vector2 m_titleEndPos = Vector2.zero;
	private Vector2 m_bgInstructionsEndPos = Vector2.zero;
	private Vector2 m_bgInstructionsEndPosTop = Vector2.zero;
	private Vector2 m_bgStartInstructionsEndPos = Vector2.zero;
    // Properties //////////////////////////////////////////////////////////////
	public bool CanShowShootFromCenterMsg
	{
		// && binds tighter than ||, so this is true outside the two shoot states, or inside them
		// once the instructions panel is hidden.
		get { return m_state != TutoState.SHOOT_BALL_1_DEMO && m_state != TutoState.SHOOT_BALL_1 ||
					 (m_tutoUI != null && !m_tutoUI.AreInstructionsActive); }
	}
    // [Interface] /////////////////////////////////////////////////////////
	public void Destroy()
	{
		// Signals are removed while m_ball and m_tutoUI are still set, so their handlers can be
		// detached.
		_removeSignals();
		if (m_anims != null)
		{
			foreach (TutoUIAnim anim in m_anims)
			{
				anim.Destroy();
			}
			m_anims.Clear();
		}

		m_tutoUI = null;
		m_ball = null;
		m_anims = null;
	}

	public void Update()
	{
		// Tutorial animations get updated here
		foreach (TutoUIAnim anim in m_anims)
		{
			if (anim.Tween != null && !anim.Tween.IsFinished)
			{
				anim.Tween.Update();
			}
		}
		// Hand anim has an async state that we have to take care of
		if (m_state == TutoState.SHOOT_BALL_1_DEMO || m_state == TutoState.SHOOT_BALL_1)
		{
			_handAnimUpdate();
			// Hide the other shoot msgs if mouse down
			if (m_state == TutoState.SHOOT_BALL_1_DEMO || m_state == TutoState.SHOOT_BALL_1)
			{
				// A real press during the demo cancels the fake shot and hides the demo UI. The
				// player's own input then drives the ball.
				if (Input.GetMouseButton(0) && m_isPlayingShootAnim)
				{
					_getPlayersBall();
					if (m_ball != null && m_ball.ShootController != null)
					{
						m_ball.ShootController.CancelShoot();
					}
					TutoUIAnim anim = m_anims != null ? m_anims[M_IDX_HAND] : null;
					if (anim != null)
					{
						anim.DestroyTween();
					}
					m_tutoUI.BGInstructions.gameObject.SetActive(false);
					m_tutoUI.TutoHand.gameObject.SetActive(false);
					if (m_gameUI != null)
					{
						m_gameUI.HideFeedbackText();
					}
					if (m_state == TutoState.SHOOT_BALL_1_DEMO)
					{
						// Only the demo state moves on here. SHOOT_BALL_1 stays and waits for the
						// ball to stop moving.
						m_state = TutoState.SHOOT_BALL_1;
					}
					m_isPlayingShootAnim = false;
				}
			}
		}
		// The ball needs to cross the start line, meaning we need to keep checking
		// for the ball position on the level
		if (m_state == TutoState.ON_PASS_CENTER_LINE_2)
		{
			if (m_ball != null &&
				Main.instance.Player != null &&
				Main.instance.Player.CurrGame != null &&
				Main.instance.Player.CurrGame.CurrLevel != null)
			{
				Vector2 pos = m_ball.BallRigidbody2D.position;
				Tile tile = Main.instance.Player.CurrGame.CurrLevel.GetTile(pos.x, pos.y);
				if (tile != null)
				{
					// Either a column at or past 25 or a row at or past 11 counts as having
					// crossed the line. Both bounds are not needed together.
					if (tile.Col >= m_onPassCenterLineTile.x || tile.Row >= m_onPassCenterLineTile.y)
					{
						// This is an exact zero test, so the state only advances once physics has
						// fully stopped the ball.
						if (m_ball.BallRigidbody2D.velocity.magnitude == 0)
						{
							_nextState();
						}
					}
				}
			}
		}
	}
    // [More] //////////////////////////////////////////////////////////////////
    private void _onSceneLoaded(string name)
	{
		// Other scene loads are ignored. The handler unsubscribes itself so setup runs only once.
		if (name != "Game") { return; }
		Gem.Scene.SignalOnSceneLoaded -= _onSceneLoaded;
		// Get the ui controller now
		m_gameUI = Main.instance.CurrUIController as GameUIController;
		// Setup stops here, which leaves m_anims holding nulls.
		if (m_gameUI == null)
		{
			Debug.LogError("[Tutorial] Can't get the GameUIController");
			return;
		}
		m_tutoUI = m_gameUI.TutoUIController;
		if (m_tutoUI == null)
		{
			Debug.LogError("[Tutorial] Can't get the TutoUIController on the GameUIController");
			return;
		}
		// These design-time positions become the tween targets. They must be read before any tween
		// moves the elements off screen.
		m_titleEndPos = m_tutoUI.TxtTitle.rectTransform.anchoredPosition;
		m_bgInstructionsEndPos = m_tutoUI.BGInstructions.anchoredPosition;
		m_bgStartInstructionsEndPos = m_tutoUI.BGStartInstructions.anchoredPosition;
		// Get the bg instructions end pos if we are in portrait
		RectTransform topRectTrans = m_gameUI.BgTop != null ?
									 (RectTransform)m_gameUI.BgTop.transform : null;
		// With no top bar the height is 0, so the panel sits 20 units below the top edge.
		float topAreaHeight = topRectTrans != null ?
							  topRectTrans.rect.height : 0;
		m_bgInstructionsEndPosTop = m_bgInstructionsEndPos;
		// The portrait panel is parked just below the top bar. For example, with a reference
		// height of 1920 and a 200 high top bar, y = 960 - 200 - 20 = 740.
		m_bgInstructionsEndPosTop.y = UIConstants.REFERENCE_SCREEN_H * 0.5f - topAreaHeight - 20f;
		// Now create the animations
		m_anims[M_IDX_ARROW] = new TutoUIAnim(m_tutoUI.ImgArrow);
		m_anims[M_IDX_HAND] = new TutoUIAnim(m_tutoUI.TutoHand.ImgHolder);
		m_anims[M_IDX_MAIN_TITLE] = new TutoUIAnim(m_tutoUI.TxtTitle);
		m_anims[M_IDX_INSTRUCTIONS] = new TutoUIAnim(m_tutoUI.BGInstructions.gameObject);
		m_anims[M_IDX_START_INSTRUCTIONS] = new TutoUIAnim(m_tutoUI.BGStartInstructions.gameObject);
		// Start
		_nextState();
	}

	private void _nextState()
	{
		// Go to the next state
		m_state = m_state + 1;

		Debug.Log("[Tutorial] Starting TutoState " + m_state);

		// Null check
		if (m_tutoUI == null)
		{
			Debug.LogWarning("[Tutorial] In _nextState, but m_tutoUI is null, meaning we were destroyed");
			return;
		}

		// Remove all signals
		_removeSignals();

		// Kill all tweens, since we are going to do new things including retweening
		foreach (TutoUIAnim anim in m_anims)
		{
			anim.DestroyTween();
		}

		// Start the tutorial game
		if (m_state == TutoState.START_1)
		{
			m_tutoUI.gameObject.SetActive(true);
			// Setup the texts
			m_tutoUI.TxtTitle.text = Gem.Localise.Get(LocaliseConstants.TUTO_TITLE_START);
			TutoUIAnim anim = m_anims[M_IDX_MAIN_TITLE];
			_tweenText(m_titleEndPos, anim, TutoAnimDir.LEFT, 0.1f);
			// Start game instructions
			m_tutoUI.BGStartInstructions.gameObject.SetActive(true);
			m_tutoUI.TxtStartInstructions.text = Gem.Localise.Get(LocaliseConstants.TUTO_INSTRUCTIONS_START);
			m_tutoUI.TxtBtnStartTuto.text = Gem.Localise.Get(LocaliseConstants.TUTO_INSTRUCTIONS_START_BTN);
			// Tween them
			anim = m_anims[M_IDX_START_INSTRUCTIONS];
			_tweenText(m_bgStartInstructionsEndPos, anim, TutoAnimDir.DOWN, 0.4f);
			// No starting pos just yet
			StateChooseStartingPoint state = Gem.FSM.GetState<StateChooseStartingPoint>();
			// Placing is blocked until the player presses start. PLACE_BALL_1 re-enables it after
			// a short wait.
			if (state != null) { state.CanChooseStartingPos = false; }
			// Hide the first hole just yet
			StateLoadLevel stateLL = Gem.FSM.GetState<StateLoadLevel>();
			if (stateLL != null && stateLL.FirstHole != null)
			{
				stateLL.FirstHole.gameObject.SetActive(false);
			}
			// Wait for the user to push the start button
			m_tutoUI.SignalOnStart += _nextState;
		}
		// Tell the user to position the starting ball
		else if (m_state == TutoState.PLACE_BALL_1)
		{
			m_tutoUI.BGStartInstructions.gameObject.SetActive(false);
			// Gameplay instructions
			m_tutoUI.BGInstructions.gameObject.SetActive(true);
			m_tutoUI.ImgArrow.gameObject.SetActive(true);
			m_tutoUI.TxtInstructions.text = Gem.Localise.Get(LocaliseConstants.TUTO_INSTRUCTIONS_PLACE_BALL);
			TutoUIAnim anim;
			anim = m_anims[M_IDX_INSTRUCTIONS];
			_tweenText(m_bgInstructionsEndPos, anim, TutoAnimDir.DOWN);
			// Pointing the arrow at the starting ball
			StateLoadLevel stateLL = Gem.FSM.GetState<StateLoadLevel>();
			Vector3 startingPos = stateLL != null ? stateLL.DefaultStartingPos : Vector3.zero;
			_pointArrowAt(startingPos, m_anims[M_IDX_ARROW]);
			Gem.FSM.SignalOnStateChanged += _onStateChanged;
			// The 0.1 second delay keeps the start-button press from also being taken as a
			// starting-point choice.
			Gem.instance.StartCoroutine(_waitBeforeChoosingStartPos(0.1f));
		}
		// Show the shoot ball msg and animation (and demonstrate in a bit)
		else if (m_state == TutoState.SHOOT_BALL_1_DEMO)
		{
			m_tutoUI.ImgArrow.gameObject.SetActive(false);
			m_tutoUI.TutoHand.gameObject.SetActive(true);
			m_tutoUI.TxtInstructions.text = Gem.Localise.Get(LocaliseConstants.TUTO_INSTRUCTIONS_SHOOT_BALL);
			// Tween the hand circle thing
			_showHandAnim(false);
			// Instructions bg
			Vector3 endPos = m_bgInstructionsEndPos;
			if (Main.instance.IsPortrait)
			{
				// The panel's text was just changed, so the layout is forced to refresh before its
				// rect height is read.
				Canvas.ForceUpdateCanvases();
				endPos = m_bgInstructionsEndPosTop;
				// And take into account the height of the text
				endPos.y -= m_tutoUI.BGInstructions.rect.height * 0.5f;
			}
			TutoUIAnim anim = m_anims[M_IDX_INSTRUCTIONS];
			TutoAnimDir dir = Main.instance.IsPortrait ? TutoAnimDir.RIGHT : TutoAnimDir.DOWN;
			_tweenText(endPos, anim, dir);
			// Wait for state to change, meaning the player has let go of the put button
			Gem.FSM.SignalOnStateChanged += _onStateChanged;
			m_isPlayingShootAnim = true;
		}
		// Wait until the player shoots for real the ball
		else if (m_state == TutoState.SHOOT_BALL_1)
		{
			m_tutoUI.BGInstructions.gameObject.SetActive(false);
			// Show feedback text for the shoot
			if (m_gameUI != null)
			{
				float duration = 0.5f;
				float offsetPixelX = 0;
				float offsetPixelY = 0;
				bool useExplosion = false;
				m_gameUI.ShowFeedbackText(Gem.Localise.Get(LocaliseConstants.TUTO_INSTRUCTIONS_SHOOT_BALL_YOU_TRY),
										  duration,
										  offsetPixelX, useExplosion, offsetPixelY);
			}
			// Continue the hand anim so that it doesn't stop after the user lets go
			_showHandAnim(true);
			// Wait for state to change, meaning the player has let go of the put button
			Gem.FSM.SignalOnStateChanged += _onStateChanged;
		}
		else if (m_state == TutoState.PUTT_BALL_1)
		{
			// Show the arrow pointing at the hole
			m_tutoUI.ImgArrow.gameObject.SetActive(true);
			m_tutoUI.TutoHand.gameObject.SetActive(false);
			// Tell the user to put
			m_tutoUI.BGInstructions.gameObject.SetActive(true);
			m_tutoUI.TxtInstructions.text = Gem.Localise.Get(LocaliseConstants.TUTO_INSTRUCTIONS_PUTT_BALL);
			// Get the first hole and its position
			StateLoadLevel stateLL = Gem.FSM.GetState<StateLoadLevel>();
			HoleController hole = stateLL != null ? stateLL.FirstHole : null;
			Vector3 endPos = stateLL != null ? stateLL.FirstHolePos : Vector3.zero;
			TutoUIAnim anim = m_anims[M_IDX_INSTRUCTIONS];
			_tweenText(m_bgInstructionsEndPos, anim, TutoAnimDir.DOWN);
			_getPlayersBall();
			if (m_ball != null)
			{
				float ballRadius = m_ball.BallCollider != null ? m_ball.BallCollider.radius : 0;
				float holeRadius = hole != null ? hole.BallAttractRadius : 0;
				Vector2 dir = m_ball.BallTransform.position - endPos;
				float dist = dir.magnitude;
				// Move the hole a tile away if the ball is already within its reach
				if (dist < holeRadius + ballRadius)
				{
					if (m_ball.BallTransform.position.y < endPos.y)
					{
						// If the tile size can't be read it is 0, and the hole stays put.
						endPos.y += _getTileSize();
					}
					else
					{
						endPos.y -= _getTileSize();
					}
					hole.HoleTransform.position = endPos;
				}
				// Wait for aim, so we can hide the arrow and the instructions
				m_ball.SignalOnAim += _onAim;
			}
			if (hole != null)
			{
				hole.gameObject.SetActive(true);
			}
			_pointArrowAt(endPos, m_anims[M_IDX_ARROW]);
			Gem.FSM.SignalOnStateChanged += _onStateChanged;
		}
		else if (m_state == TutoState.PLACE_BALL_2)
		{
			// Second level: tell the player to place the ball
			m_tutoUI.BGInstructions.gameObject.SetActive(true);
			m_tutoUI.TxtTitle.text = Gem.Localise.Get(LocaliseConstants.TUTO_TITLE_LEVEL_2);
			m_tutoUI.TxtInstructions.text = Gem.Localise.Get(LocaliseConstants.TUTO_INSTRUCTIONS_PLACE_BALL_LVL2);
			TutoUIAnim anim = m_anims[M_IDX_INSTRUCTIONS];
			_tweenText(m_bgInstructionsEndPos, anim, TutoAnimDir.DOWN);
			// Wait for the ball to be placed
			_getPlayersBall();
			if (m_ball != null)
			{
				// Placing the ball advances to WATCH_FOR_SAND_2.
				m_ball.SignalOnPlace += _nextState;
			}
			// But also wait for the player to let go of the ball
			Gem.FSM.SignalOnStateChanged += _onStateChanged;
		}
		else if (m_state == TutoState.WATCH_FOR_SAND_2)
		{
			// Point the arrow at the sand
			m_tutoUI.ImgArrow.gameObject.SetActive(true);
			m_tutoUI.TxtInstructions.text = Gem.Localise.Get(LocaliseConstants.TUTO_INSTRUCTIONS_WATCH_FOR_SAND);
			TutoUIAnim anim = m_anims[M_IDX_INSTRUCTIONS];
			_tweenText(m_bgInstructionsEndPos, anim, TutoAnimDir.DOWN);
			// Point arrow at the heads of sand to watch out for
			Vector2 pos = _getTilePos((int)m_watchForSandTile.y, (int)m_watchForSandTile.x);
			_pointArrowAt(pos, m_anims[M_IDX_ARROW]);
			// Wait for shooting states
			_getPlayersBall();
			if (m_ball != null)
			{
				m_ball.SignalOnAim += _onAim;
			}
		}
		else if (m_state == TutoState.ON_PASS_CENTER_LINE_2)
		{
			// This state is completed for us in Update()
			m_tutoUI.BGInstructions.gameObject.SetActive(false);
			m_tutoUI.ImgArrow.gameObject.SetActive(false);
			_getPlayersBall();
			Gem.FSM.SignalOnStateChanged += _onStateChanged;
		}
		else if (m_state == TutoState.WATCH_FOR_WATER_2)
		{
			// Point the arrow at the water
			m_tutoUI.BGInstructions.gameObject.SetActive(true);
			m_tutoUI.ImgArrow.gameObject.SetActive(true);
			m_tutoUI.TxtInstructions.text = Gem.Localise.Get(LocaliseConstants.TUTO_INSTRUCTIONS_WATCH_FOR_WATER);
			TutoUIAnim anim = m_anims[M_IDX_INSTRUCTIONS];
			_tweenText(m_bgInstructionsEndPos, anim, TutoAnimDir.DOWN);
			// Point arrow at the heads of water to watch out for
			Vector2 pos = _getTilePos((int)m_watchForWaterTile.y, (int)m_watchForWaterTile.x);
			_pointArrowAt(pos, m_anims[M_IDX_ARROW]);
			// Wait for shooting states
			_getPlayersBall();
			if (m_ball != null)
			{
				m_ball.SignalOnAim += _onAim;
			}
		}
		else if (m_state == TutoState.PUTT_BALL_2)
		{
			// Hide the arrow and the text
			m_tutoUI.BGInstructions.gameObject.SetActive(false);
			m_tutoUI.ImgArrow.gameObject.SetActive(false);
			// We wait until the ball stops and the putt animation is complete, thus marking a
			// finished tutorial, so listen for the state change
			Gem.FSM.SignalOnStateChanged += _onStateChanged;
		}
		else if (m_state == TutoState.FINISHED)
		{
			// Show the start instructions again
			m_tutoUI.TutoHand.gameObject.SetActive(false);
			m_tutoUI.BGStartInstructions.gameObject.SetActive(true);
			m_tutoUI.TxtTitle.text = Gem.Localise.Get(LocaliseConstants.TUTO_TITLE_FINISHED);
			m_tutoUI.TxtStartInstructions.text = Gem.Localise.Get(LocaliseConstants.TUTO_INSTRUCTIONS_FINISHED);
			m_tutoUI.TxtBtnStartTuto.text = Gem.Localise.Get(LocaliseConstants.TUTO_INSTRUCTIONS_FINISHED_BTN);
			// Tween them
			TutoUIAnim anim = m_anims[M_IDX_MAIN_TITLE];
			_tweenText(m_titleEndPos, anim, TutoAnimDir.LEFT, 0);
			anim = m_anims[M_IDX_START_INSTRUCTIONS];
			_tweenText(m_bgStartInstructionsEndPos, anim, TutoAnimDir.DOWN, 0);
			// Wait for the player to dimiss the message
			m_tutoUI.SignalOnStart += _nextState;
		}
		else if (m_state == TutoState.CLEAN_UP)
		{
			m_tutoUI.gameObject.SetActive(false);
			// The tutorial UI is hidden before the game is handed to the clean-up state.
			Gem.FSM.ChangeState("CleanUpGame", null);
		}
	}

	private void _onStateChanged(State prev, State curr)
	{
		// This applies to the inital setup, which we don't care about
		if (prev == null) { return; }
		// Check for PLACE_BALL_1 state
		if (m_state == TutoState.PLACE_BALL_1 && prev.Name == "ChooseStartingPoint")
		{
			_nextState();
		}
		// Check for SHOOT_BALL_1 state
		else if ((m_state == TutoState.SHOOT_BALL_1_DEMO ||
				  m_state == TutoState.SHOOT_BALL_1) && prev.Name == "BallMoving")
		{
			// If the ball was already putted, skip the putt step
			_getPlayersBall();
			if (m_ball != null && m_ball.IsFullyPutted)
			{
				// Setting PUTT_BALL_1 here means the _nextState() below lands on the state after
				// it. A ball that dropped on the demo shot therefore skips the putt step.
				m_state = TutoState.PUTT_BALL_1;
			}
			_nextState();
		}
		// Check for PUTT_BALL_1 state
		else if ((m_state == TutoState.PUTT_BALL_1 || m_state == TutoState.PUTT_BALL_2)
					&& prev.Name == "BallMoving")
		{
			// Wait for the ball to put before moving on
			_getPlayersBall();
			// A ball that stopped without dropping keeps the tutorial in the putt state, so the
			// player can try again.
			if (m_ball != null && m_ball.IsFullyPutted)
			{
				_nextState();
			}
		}
		else if (m_state == TutoState.PLACE_BALL_2 && prev.Name == "LoadLevel")
		{
			// Handle a wrong shot in the place ball state
			m_tutoUI.ImgArrow.gameObject.SetActive(true);
			StateLoadLevel stateLL = Gem.FSM.GetState<StateLoadLevel>();
			Vector3 startingPos = stateLL != null ? stateLL.DefaultStartingPos : Vector3.zero;
			_pointArrowAt(startingPos, m_anims[M_IDX_ARROW]);
		}
		// Did we reposition the ball?
		if (m_state > TutoState.PUTT_BALL_1 && curr.Name == "ChooseStartingPoint")
		{
			_canChooseStartingPos();
		}
	}

	private void _onAim(Vec3Int dir, int forceI)
	{
		// Aim signals can arrive after Destroy() has cleared m_tutoUI.
		if (m_tutoUI == null) { return; }
		// Check for PUTT_BALL_1 state
		if (m_state == TutoState.PUTT_BALL_1)
		{
			m_tutoUI.ImgArrow.gameObject.SetActive(false);
			m_tutoUI.BGInstructions.gameObject.SetActive(false);
		}
		// Check akward shots
		else if (m_state == TutoState.WATCH_FOR_SAND_2 ||
				 m_state == TutoState.WATCH_FOR_WATER_2)
		{
			// The first aim in either warning state moves the tutorial on.
			_nextState();
		}
	}

	private void _removeSignals()
	{
		// Unsubscribing is skipped when Gem is gone, which can happen while the app shuts down.
		if (Gem.HasInstance)
		{
			if (Gem.Scene != null)
			{
				Gem.Scene.SignalOnSceneLoaded -= _onSceneLoaded;
			}
			if (Gem.FSM != null)
			{
				Gem.FSM.SignalOnStateChanged -= _onStateChanged;
			}
		}
		if (m_tutoUI != null)
		{
			m_tutoUI.SignalOnStart -= _nextState;
		}
		if (m_ball != null)
		{
			m_ball.SignalOnPlace -= _nextState;
			m_ball.SignalOnAim -= _onAim;
		}
	}

	private void _pointArrowAt(Vector3 worldPos, TutoUIAnim anim)
	{
		if (anim == null || anim.RectTransform == null) { return; }
		// Where is the end pos in screen space?
		worldPos = Main.instance.PlayGameObjs.MainCamera.camera.WorldToScreenPoint(worldPos);
		// These are the reference UI sizes per orientation, used to convert the arrow's UI-unit
		// size into screen pixels.
		float uiW = Main.instance.IsPortrait ? 1080 : 2048;
		float uiH = Main.instance.IsPortrait ? 1920 : 1538;
		// For example, a 2160 pixel wide portrait screen gives 2160 / 1080 = 2 pixels per UI unit.
		float screenRatioW = Screen.width / uiW;
		float screenRatioH = Screen.height / uiH;
		// Mirror the direction: is it left or right of the middle of the screen?
		float sign = worldPos.x <= Screen.width * 0.5f ? 1 : -1;
		// Place the arrow based on the position of the ball
		bool onTop = worldPos.y <= Screen.height * 0.4f;
		float signY = onTop ? -1 : 1;
		// If we are at the watch for sand, and is portait, the sign has to be switched again cause large gui lol
		if (m_state == TutoState.WATCH_FOR_SAND_2 && Main.instance.IsPortrait)
		{
			signY = -signY;
		}
		// The same applies if we are at the watch for water state
		else if (m_state == TutoState.WATCH_FOR_WATER_2 && Main.instance.IsPortrait)
		{
			sign = -sign;
			signY = -signY;
		}
		Vector3 scale = new Vector3(sign, signY, 1);
		anim.RectTransform.localScale = scale;
		// Offset it by half the arrow size on the x and y, in screen pixels
		float offsetX = anim.RectTransform.rect.width * 0.5f * screenRatioW * scale.x;
		// Minus, so that with scale y = 1 the arrow sits below and beside the target, offset by
		// half its own size.
		float offsetY = -anim.RectTransform.rect.height * 0.5f * screenRatioH * scale.y;
		// Set the anchored pos by hand
		RectTransform arrowRectTrans = anim.RectTransform;
		arrowRectTrans.position = new Vector3(worldPos.x + offsetX, worldPos.y + offsetY, 0f);
		// Tween in the direction we are pointing
		float dist = m_tweenDistArrow;
		Vector3 startPos = arrowRectTrans.localPosition;
		// The bob moves away from the target along the pointing direction, by m_tweenDistArrow
		// (50) units on each axis.
		Vector3 endPos = new Vector3(startPos.x + sign * dist, startPos.y - signY * dist, 0);
		Tween tween = anim.CreateTween(startPos, endPos);
		tween.TweenPos(anim.EndPos, m_tweenImgEase, m_tweenImgTime, 0f, true);
		// _onArrowTweenFinished keeps reversing this tween, so the arrow bobs until its tween is
		// destroyed.
		tween.SignalOnFinished += _onArrowTweenFinished;
	}

	/// <summary>
    /// Shows the animation of the hand swiping up and releasing
    /// </summary>
    private void _showHandAnim(bool shouldLoop)
	{
		TutoUIAnim anim = m_anims[M_IDX_HAND];
		if (anim == null || anim.RectTransform == null) { return; }
		// Should we repeat or not?
		m_tweenHandAnimShouldLoop = shouldLoop;
        // We need to offset the tution hand gfx, so that the circle image is with the fingertip
        if (Main.instance.IsPortrait)
		{
			// Each position is set in screen pixels and then read back as localPosition, so the
			// hand path scales with the screen. The final position set here is left in place until
			// FADE_IN resets it to StartPos.
			anim.RectTransform.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.35f, 0f);
		}
		else
		{
			anim.RectTransform.position = new Vector3(Screen.width * 0.35f, Screen.height * 0.55f, 0f);
		}
		Vector3 endPos = anim.RectTransform.localPosition;
        // Second middle pos for the tution hand
        if (Main.instance.IsPortrait)
		{
			anim.RectTransform.position = new Vector3(Screen.width * 0.9f, Screen.height * 0.35f, 0f);
		}
		else
		{
			anim.RectTransform.position = new Vector3(Screen.width * 0.35f, Screen.height * 0.3f, 0f);
		}
        Vector3 middlePos2 = anim.RectTransform.localPosition;
        if (Main.instance.IsPortrait)
		{
			anim.RectTransform.position = new Vector3(Screen.width * 0.7f, Screen.height * 0.35f, 0f);
		}
		else
		{
			anim.RectTransform.position = new Vector3(Screen.width * 0.35f, Screen.height * 0.4f, 0f);
		}
        Vector3 middlePos1 = anim.RectTransform.localPosition;
		if (Main.instance.IsPortrait)
		{
			anim.RectTransform.position = new Vector3(Screen.width * 0.7f, Screen.height * 0.65f, 0f);
		}
		else
		{
			anim.RectTransform.position = new Vector3(Screen.width * 0.65f, Screen.height * 0.4f, 0f);
		}
        Vector3 startPos = anim.RectTransform.localPosition;
		// Move the tutorial hand
		Tween tween = anim.CreateTween(startPos, endPos, middlePos1, middlePos2);
		tween.SignalOnFinished += _onHandTweenFinished;
		// This starts the hand sequence now; each following step is driven by
		// _onHandTweenFinished.
		_nextHandAnimState(anim);
    }

	/// <summary>
	/// Tweens the text to the init pos,
	/// </summary>
	private void _tweenText(Vector2 endPos, TutoUIAnim anim, TutoAnimDir fromDir, float delay = 0)
	{
		// Any running tween on this element is dropped so two tweens never fight over its
		// position.
		anim.DestroyTween();
		// Where is it coming from?
		Vector2 startPos = endPos;
		if (fromDir == TutoAnimDir.UP)
		{
			startPos.y = UIConstants.REFERENCE_SCREEN_H;
		}
		else if (fromDir == TutoAnimDir.DOWN)
		{
			startPos.y = -UIConstants.REFERENCE_SCREEN_H;
		}
		else if (fromDir == TutoAnimDir.LEFT)
		{
			startPos.x = -UIConstants.REFERENCE_SCREEN_W;
		}
		else if (fromDir == TutoAnimDir.RIGHT)
		{
			startPos.x = UIConstants.REFERENCE_SCREEN_W;
		}
		anim.RectTransform.anchoredPosition = startPos;
		// Move it from the start pos to the end pos
		Tween tween = anim.CreateTween(startPos, endPos);
		tween.TweenAnchors(anim.EndPos, m_tweenTxtEase, m_tweenTxtTime, delay);
	}

	private TutoUIAnim _getAnim(Tween tween)
	{
		if (m_anims == null) { return null; }
		foreach (TutoUIAnim anim in m_anims)
		{
			// Matching by tween instance lets one callback serve any anim. A destroyed tween
			// matches nothing and the callback bails out.
			if (anim.Tween == tween)
			{
				return anim;
			}
		}
		return null;
	}

	private void _onArrowTweenFinished(Tween tween)
	{
		TutoUIAnim anim = _getAnim(tween);
		if (anim == null)
		{
			Debug.LogWarning("[Tutorial] In _onArrowTweenFinished, but we've been deleted");
			return;
		}
		float distToStart = Vector3.Distance(anim.RectTransform.localPosition, anim.StartPos);
		float distToEnd = Vector3.Distance(anim.RectTransform.localPosition, anim.EndPos);
		// Whichever end the arrow is nearer to, it heads to the other one, giving an endless
		// ping-pong.
		Vector3 pos = distToStart < distToEnd ? anim.EndPos : anim.StartPos;
		tween.TweenPos(pos, m_tweenImgEase, m_tweenImgTime, 0f, true);
	}

	private void _onHandTweenFinished(Tween tween)
	{
		// Finishing the hand tween only steps the hand sequence; the tween instance itself is not
		// checked.
		TutoUIAnim anim = m_anims != null ? m_anims[M_IDX_HAND] : null;
		if (anim == null)
		{
			Debug.LogWarning("[Tutorial] In _onHandTweenFinished, but we've been deleted in the meantime");
			return;
		}
		_nextHandAnimState(anim);
	}

	private void _nextHandAnimState(TutoUIAnim anim)
	{
		// Next state
		m_tutoUI.TutoHand.NextAnimState();
		TutoHandAnimState animState = m_tutoUI.TutoHand.CurrAnimState;
		if (animState == TutoHandAnimState.FADE_IN)
		{
			m_tutoUI.TutoHand.Release();
			anim.RectTransform.localPosition = anim.StartPos;
			anim.Tween.TweenImageAlpha(m_tutoUI.TutoHand.ImgHolder, 1f, "linear", m_tweenImgTime * 0.5f);
		}
		else if (animState == TutoHandAnimState.WAIT_1)
		{
			anim.Tween.TweenWait(m_tweenImgTime * 0.25f);
		}
		else if (animState == TutoHandAnimState.PRESS)
		{
			m_tutoUI.TutoHand.Press();
			_getPlayersBall();
			if (m_ball != null && m_ball.ShootController != null)
			{
				// The demo presses with the hand's pixel position, so the real aim preview follows
				// the hand.
				m_ball.ShootController.ChooseStartShootPos(m_tutoUI.TutoHand.PosPixel, true);
			}
			// PRESS has no tween to wait on, so it advances straight away. Without this the
			// sequence would stall here.
			_nextHandAnimState(anim);
		}
		else if (animState == TutoHandAnimState.WAIT_2)
		{
			anim.Tween.TweenWait(m_tweenImgTime * 0.25f);
		}
		else if (animState == TutoHandAnimState.MOVE_POWER)
		{
			anim.Tween.TweenPos(anim.MiddlePos1, m_tweenImgEase, m_tweenImgTime * 2, 0f, true);
		}
		else if (animState == TutoHandAnimState.MOVE_AIM_1)
		{
			anim.Tween.TweenPos(anim.MiddlePos2, m_tweenImgEase, m_tweenImgTime * 2, 0f, true);
		}
		else if (animState == TutoHandAnimState.MOVE_AIM_2)
		{
			anim.Tween.TweenPos(anim.EndPos, m_tweenImgEase, m_tweenImgTime * 2, 0f, true);
		}
		else if (animState == TutoHandAnimState.WAIT_3)
		{
			anim.Tween.TweenWait(m_tweenImgTime * 0.25f);
		}
		else if (animState == TutoHandAnimState.RELEASE)
		{
			m_tutoUI.TutoHand.Release();
			_getPlayersBall();
			if (m_ball != null && m_ball.ShootController != null)
			{
				m_ball.ShootController.CancelShoot();
			}
			// RELEASE likewise has no tween and advances immediately.
			_nextHandAnimState(anim);
		}
		else if (animState == TutoHandAnimState.WAIT_4)
		{
			anim.Tween.TweenWait(m_tweenImgTime * 0.25f);
		}
		else if (animState == TutoHandAnimState.FADE_OUT)
		{
			anim.Tween.TweenImageAlpha(m_tutoUI.TutoHand.ImgHolder, 0, "linear", m_tweenImgTime * 0.5f);
		}
		else if (animState == TutoHandAnimState.TOTAL)
		{
			// At TOTAL the sequence either carries on (the looping SHOOT_BALL_1 case) or ends the
			// demo, which advances the tutorial state.
			if (m_tweenHandAnimShouldLoop)
			{
				_nextHandAnimState(anim);
			}
			else
			{
				_onHandAllTweensFinished();
			}
		}
	}

	/// <summary>
	/// Updates the proper async positions of the hand anim state
	/// </summary>
	private void _handAnimUpdate()
	{
		TutoHandAnimState animState = m_tutoUI.TutoHand.CurrAnimState;
		// The ball is only aimed while the hand is visible and in one of the three move steps.
		// Other steps keep whatever aim is already set.
		if (!m_tutoUI.TutoHand.gameObject.activeSelf ||
			(animState != TutoHandAnimState.MOVE_POWER &&
			 animState != TutoHandAnimState.MOVE_AIM_1 &&
			 animState != TutoHandAnimState.MOVE_AIM_2))
		{
			return;
		}
		_getPlayersBall();
		if (m_ball != null && m_ball.ShootController != null)
		{
			m_ball.ShootController.Aim(m_tutoUI.TutoHand.PosPixel);
		}
	}

	private void _onHandAllTweensFinished()
	{
		_nextState();
	}

	private IEnumerator _waitBeforeChoosingStartPos(float waitTime)
	{
		if (waitTime > 0)
		{
			yield return new WaitForSeconds(waitTime);
		}
		_canChooseStartingPos();
	}

	private void _canChooseStartingPos()
	{
		StateChooseStartingPoint state = Gem.FSM.GetState<StateChooseStartingPoint>();
		if (state != null) { state.CanChooseStartingPos = true; }
	}
	/// <summary>
	/// Queries the current level for its gameplay tile size
	/// </summary>
	private float _getTileSize()
	{
		if (Main.instance.Player != null && Main.instance.Player.CurrGame != null &&
			Main.instance.Player.CurrGame.CurrLevel != null)
		{
			return Main.instance.Player.CurrGame.CurrLevel.TileSizeUnity;
		}
		// A tile size of 0 means no level is loaded.
		return 0;
	}

	private Vector2 _getTilePos(int row, int col)
	{
		if (Main.instance.Player != null && Main.instance.Player.CurrGame != null &&
			Main.instance.Player.CurrGame.CurrLevel != null)
		{
			Tile tile = Main.instance.Player.CurrGame.CurrLevel.GetTile(row, col);
			return tile != null ? tile.TilePos : Vector2.zero;
		}
		// Vector2.zero is returned when there is no level or tile, which points the arrow at the
		// world origin.
		return Vector2.zero;
	}

	/// <summary>
	/// Gets the player's ball and sets m_ball
	/// </summary>
	private void _getPlayersBall()
	{
		// The ball is looked up once and cached. Destroy() clears the cache.
		if (m_ball == null)
		{
			m_ball = Main.instance.Player.Ball;
		}
	}
	// [Init] //////////////////////////////////////////////////////////////////
	public Tutorial()
	{
		// Init struct
		m_anims = new List<TutoUIAnim>(M_IDX_TOTAL);
		// Every slot is filled with null first so _onSceneLoaded can assign by index. Update() and
		// _nextState() expect M_IDX_TOTAL entries.
		for (int i = 0; i < M_IDX_TOTAL; ++i)
		{
			m_anims.Add(null);
		}
		// First get the game ui
		if (Gem.Scene.CurrSceneName != "Game")
		{
			Gem.Scene.SignalOnSceneLoaded += _onSceneLoaded;
		}
		else
		{
			_onSceneLoaded(Gem.Scene.CurrSceneName);
		}
	}
}
