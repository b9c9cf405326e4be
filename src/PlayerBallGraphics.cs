using System.Collections.Generic;
using ObvoVan;
using static ObvoVan.Gem;
using UnityEngine;

/// <summary>
/// Utility class of <see cref="IBallGraphics"/> that holds <see cref="Game"/>/<see cref="Agent"/>-agnostic graphics for <see cref="IBall"/> related game objects.
/// </summary>
/// <remarks>Handles animations that relate to the <see cref="IBall"/>'s physics.</remarks>
[RequireComponent(typeof(SpriteRenderer))]
[DisallowMultipleComponent]
public class PlayerBallGraphics : MonoBehaviour {

  //! Constants.
  private const int M_MAIN_SPRITE = 0;

  //! Editor.
  /// <summary>
  /// Generic curve that takes into consideration all non-linear materials (eg. friction).
  /// </summary>
  /// <remarks>Defines the friction factor as a percentage of the linear friction.</remarks>
  public AnimationCurve FrictionCurve;

  //! Properties.
  /// <summary>
  /// Caches <see cref="TileFloorProps"/> of tile the <see cref="IBall"/> is currently touching in order to
  /// calculate a suitable rotation of the sprites.
  /// </summary>
  [HideInInspector] public TileFloorProps      CurrTileFloorProps = null;
  /// <summary>
  /// Set by other code; while true, FixedUpdate skips the rolling rotation.
  /// </summary>
  [HideInInspector] public bool                IsDead             = false;
  // Light sprite so don't have to recompute size.
  public SpriteRenderer BallLight;

  //! Members.
  // Parent rigidbody used to calculate velocity for rotational speed of the sprites.
  private Rigidbody2D m_parentRigidBody = null;
  // Cache previous position of the ball transform so that we can convert to velocity easily.
  private Vector3     m_prevPos         = Vector3.zero;
  /// <summary>
  /// Rotation on top of what is ingame.
  /// </summary>
  private Vec3Int m_inGameRotation;
  /// <summary>
  /// [0] : main Ball;
  /// [1] : light ball;
  /// </summary>
  private List<GraphicsSprite> m_sprites;

  //! Getters/Setters.
  public Vector3 DefaultScale {
    // Falls back to unit scale or zero values when Awake found no renderer, so callers never see a
    // null sprite.
    get { return (m_mainSprite != null) ? m_mainSprite.DefaultScaleV3 : Vector3.one; }
  }
  public float Scale {
    get { return (m_mainSprite != null) ? m_mainSprite.Scale : 0 ; }
    set {
      if (m_sprites != null) {
        foreach(GraphicsSprite sprite in m_sprites) {
          sprite.Scale = value;
        }
      }
    }
  }
  public Vector3 Rotation {
    get { return (m_mainSprite != null) ? m_mainSprite.Rotation : Vector3.zero; }
    set {
      if (m_mainSprite != null) {
        m_mainSprite.Rotation = value;
      }
    }
  }
  public float HighestColourComponent {
    get { return (m_mainSprite != null) ? m_mainSprite.HighestColourComponent : 0; }
  }

  private GraphicsSprite m_mainSprite {
    get { return (m_sprites != null && m_sprites.Count > 0) ? m_sprites[M_MAIN_SPRITE] : null; }
  }

  //! Unity.
  /// <summary>
  /// Fetches Unity references.
  /// </summary>
  public void Awake() {
    // Searches this object first, then its parents, so the rigidbody may sit on this object or any
    // ancestor.
    m_parentRigidBody = GetComponentInParent<Rigidbody2D>();
    m_sprites = new List<GraphicsSprite>();
    Renderer r = GetComponent<Renderer>();
    if (r != null) {
      // The main sprite must be added first: m_mainSprite always reads index M_MAIN_SPRITE, which
      // is 0.
      m_sprites.Add(new GraphicsSprite(r));
    }
    // The light sprite takes the main sprite's default scale, so both scale together through
    // Scale.
    Vector3 defaultScale = (m_sprites.Count > 0) ? m_sprites[0].DefaultScaleV3 : Vector3.one;
    if (BallLight != null) {
      GraphicsSprite bl = new GraphicsSprite(BallLight, defaultScale);
      m_sprites.Add(bl);
      // In landscape the light is turned 90 degrees; ResetRotation applies the matching 90 degree
      // turn to the main sprite only in portrait.
      if (!Main.instance.IsPortrait) {
        bl.Rotation = new Vector3(0,0,90);
      }
    }
  }

  public void OnDestroy() {
    if (m_sprites != null) {
      foreach(GraphicsSprite sprite in m_sprites) {
        sprite.Destroy();
      }
    }
    FrictionCurve = null;
    CurrTileFloorProps = null;
    m_parentRigidBody = null;
    m_sprites = null;
  }

  /// <summary>
  /// Converts the given <see cref="GameData"/>/<see cref="AgentData"/> from <see cref="InGameProduct"/> to <see cref="IBallGraphics"/> and
  /// initial values of the <see cref="IBall"/> (eg. initial colour, skin).
  ///
  /// Utility function used by <see cref="GameBall"/> and <see cref="AgentBall"/> to fetch ball skin for <see cref="PlayerPresenter"/>.
  /// </summary>
  /// <param name="gamePlayersBall">
  /// <see cref="PlayerBall"/> for the current <see cref="Player"/> in the current <see cref="Game"/>.
  /// Used for non-main <see cref="Player"/> in non-challenge <see cref="Game"/>.
  /// </param>
  /// <param name="mainPlayersBall">
  /// <see cref="PlayerBall"/> for the main <see cref="Player"/>.
  /// Used for main <see cref="Player"/> in all <see cref="Game"/> and for any <see cref="Player"/> in challenge
  /// <see cref="Game"/> or main <see cref="Player"/> in non-challenge <see cref="GameType"/>.
  /// </param>
  public void SetInitialBallGraphics(PlayerBall gamePlayersBall,  PlayerBall mainPlayersBall, bool isMainPlayer) {

    // Null balls fall back to PlayerBall.DEFAULT, so the graphics lookups below always get an
    // object.
    if (gamePlayersBall == null) {
      gamePlayersBall = PlayerBall.DEFAULT;
    }

    if (mainPlayersBall == null) {
      mainPlayersBall = PlayerBall.DEFAULT;
    }

    // Fetch main player ball.
    InGameProduct mainPlayersBallGraphics = mainPlayersBall.GetBallGraphicsForMainPlayer();

    // Fetch ball graphics of the game/agent.
    InGameProduct ballGraphics = mainPlayersBallGraphics;
    // Opponents get graphics chosen against the main player's graphics, not their own skin alone.
    if (!isMainPlayer) {
      ballGraphics = gamePlayersBall.GetBallGraphicsForOpponent(mainPlayersBallGraphics);
    }

    if (ballGraphics.InGameRotation != null) {
      m_inGameRotation = new Vector3(ballGraphics.InGameRotation.X, ballGraphics.InGameRotation.Y, ballGraphics.InGameRotation.Z);
    } else {
      m_inGameRotation = Vector3.zero;
    }

    // Set the initial colour of the ball.
    Texture2D tex = ballGraphics.Texture;
    // Rotation is only reset when a texture is applied; with no texture the sprite keeps its
    // current orientation.
    if (tex != null && m_mainSprite != null) {
      m_mainSprite.GraphicsSpriteRenderer.material.mainTexture = tex;
      ResetRotation();
    }
  }

  //! Public Methods.
  /// <summary>
  /// Fades the ball to black - used when the ball dies.
  /// </summary>
  /// <param name="pc">What Percentage to fade to target (0 - 1)</param>
  public void FadeToBlack(float pc, float alpha = 1.0f) {
    if (m_sprites != null) {
      foreach(GraphicsSprite sprite in m_sprites) {
          sprite.FadeToBlack(pc, alpha);
      }
    }
  }

  /// <summary>
  /// Applies to every sprite, including the light.
  /// </summary>
  public void Reset(bool resetScale, bool resetColour) {
    if (m_sprites != null) {
      foreach(GraphicsSprite sprite in m_sprites) {
        sprite.Reset(resetScale, resetColour);
      }
    }
  }

  /// <summary>
  /// Resets the rotation to be just the InGame rotation.
  /// </summary>
  public void ResetRotation() {
    // Portrait adds a 90 degree Z turn ahead of the skin rotation and the camera rotation.
    Vector3 portraitDampner = Main.instance.IsPortrait ? new Vector3(0,0,90) : Vector3.zero;
    if (m_mainSprite != null) {
      m_mainSprite.GraphicsSpriteTransform.rotation = Quaternion.Euler(portraitDampner) * Quaternion.Euler(m_inGameRotation + Constants.CAMERA_ROTATION);
    }
    // Resyncing the previous position stops the next FixedUpdate from reading the reset as a large
    // jump and spinning the sprite.
    m_prevPos = m_parentRigidBody.position;
  }

  /// <summary>
  /// Starts the death animation of the <see cref="IBall"/>.
  /// </summary>
  /// <param name="time">Sec.</param>
  /// <param name="outTweens">The list to fill with the created <see cref="Tween"/>.</param>
  public void StartDeathAnim(float time, List<Tween> outTweens, Tween.SignalOnFinishedHandler onFinished = null) {
    // Tracks whether onFinished was attached to a tween, so it is invoked exactly once.
    bool hasSetOnFinished = false;
    if (m_sprites != null) {
      foreach(GraphicsSprite sprite in m_sprites) {
        sprite.StartDeathAnim(time, outTweens);
        // Assumes GraphicsSprite.StartDeathAnim appended at least one tween; the main sprite's
        // last tween carries the finish callback.
        if (onFinished != null && sprite == m_mainSprite) {
          // Apply anim to the outtween for now so only called once..
          outTweens[outTweens.Count - 1].SignalOnFinished += onFinished;
          hasSetOnFinished = true;
        }
      }
    }

    // With no sprites, the callback fires at once with a null tween so callers are not left
    // waiting.
    if (onFinished != null && !hasSetOnFinished) {
      onFinished.Invoke(null);
    }
  }

  /// <summary>
  /// Mirrors StartDeathAnim: the callback rides on the main sprite's last tween, or fires at once
  /// with null.
  /// </summary>
  public void FadeInFromDeathAnim(float time, float delay, List<Tween> outTweens, Tween.SignalOnFinishedHandler onFinished = null) {
    bool hasSetOnFinished = false;
    if (m_sprites != null) {
      foreach(GraphicsSprite sprite in m_sprites) {
        sprite.FadeInFromDeathAnim(time, delay, outTweens);
        if (onFinished != null && sprite == m_mainSprite) {
          // Apply anim to the outtween for now so only called once..
          outTweens[outTweens.Count - 1].SignalOnFinished += onFinished;
          hasSetOnFinished = true;
        }
      }
    }

    if (onFinished != null && !hasSetOnFinished) {
      onFinished.Invoke(null);
    }
  }

  //! Unity.
  public void FixedUpdate() {
    Vector3 currPos  = m_parentRigidBody.position;
    // Position change per fixed step scaled by 150; a move of 0.02 units gives a speed of 3.
    Vector2 speed    = (currPos - m_prevPos) * 150.0f;
    m_prevPos = currPos;

    // No floor props, no movement or a dead ball means no rolling.
    if (speed.magnitude == 0 || CurrTileFloorProps == null || IsDead) {
      return;
    }

    //! Friction.
    float linearFriction = CurrTileFloorProps.LinearDrag;
    // Drag is divided by 25 before the curve; a drag of 25 reads the curve at 1.0.
    float curveFriction  = FrictionCurve.Evaluate(linearFriction / 25);

    float rotationalSpeed = 0.25f;

    // The rotation axis is perpendicular to motion, so the sprite appears to roll along its path.
    Vector2 axis      = new Vector2(-speed.y, speed.x).normalized;

    Transform spriteTrans = (m_mainSprite != null) ? m_mainSprite.GraphicsSpriteTransform : null;

    if (spriteTrans != null) {
      // Degrees per step = speed * curve factor * 0.25; speed 3 with factor 1 gives 0.75 degrees.
      spriteTrans.RotateAround(spriteTrans.position, axis, speed.magnitude * curveFriction * rotationalSpeed);
    }
  }
}
