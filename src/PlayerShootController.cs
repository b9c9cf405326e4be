using UnityEngine;
using UnityEngine.EventSystems;
using static ObvoVan.Gem;

/// <summary>
/// Utility class to fetch ball shooting controls (including AI when playing against an agent).
/// </summary>
public class PlayerShootController : MonoBehaviour {

  //! Editor.
  /// <summary>
  /// The amount of <see cref="Vector2"/> force applied to a <see cref="Rigidbody2D"/> at 100% <see cref="Vector2.magnitude"/>.
  /// </summary>
  /// <remarks>
  /// Used by <see cref="PlayerInputState.Shoot"/>, <see cref="AgentInputState.PlayShoot"/>.
  /// </remarks>
  public float ForceAt100PC = 18000.0f;

  /// <summary>
  /// <see cref="Vector2.magnitude"/> at which <see cref="Vector2"/> force (<see cref="m_forcePC"/>) applied to a <see cref="Rigidbody2D"/> 1.0.
  /// </summary>
  public int MaxDist = 360;
  /// <summary>
  /// Pixel distance between <see cref="MaxDist"/> and the beginning of <see cref="MaxDeviationDist"/> in which the amount of deviation is be 0.
  /// </summary>
  public int FreezeDist = 60;
  /// <summary>
  /// Pixel distance from <see cref="MaxDist"/> + <see cref="FreezeDist"/> that defines <see cref="m_maxForcePC"/> is 1.0.
  /// </summary>
  public int MaxDeviationDist = 50;

  /// <summary>
  /// Percentage of screen size defining the draggable zone to determine the initial angle of the shot (<see cref="m_hasFiredWrongStartSignal"/> and <see cref="m_shootDir"/>).
  /// </summary>
  public float StartCenterPC = 0.6f;

  /// <summary>
  /// Curve transforming the power (<see cref="m_forcePC"/>) to a factor between 0.0 and 1.0 that then is converted to force with <see cref="ForceAt100PC"/>.
  /// </summary>
  /// <seealso cref="PlayerBall.CalculateForce(int)"/>
  public AnimationCurve ForceCurve             = new AnimationCurve();

  /// <summary>
  /// Shoot will not occur unless the force (<see cref="m_forcePC"/> or <see cref="m_maxForcePC"/>) is greater than this value.
  /// </summary>
  [Range(0.0f, 1.0f)] public float ForceMinPC  = 0.01f;

  /// <summary>
  /// Amount of maximum deviation angle.
  /// </summary>
  /// <seealso cref="MaxDist"/>
  [Range(0.0f, 180.0f)] public float MaxDeviationAngle = 10.0f;

  //! Events.
  public delegate void SignalOnWrongStartPosHandler(Vector3 pos, float radius);
  /// <summary>
  /// Directions are sent as Vec3Int and forces as ints for the server.
  /// </summary>
  public delegate void SignalOnStartShootHandler(Vector3 startPos);
  public delegate void SignalOnAimHandler(Vec3Int dir, int forcePC);
  public delegate void SignalOnShootHandler(Vec3Int dir, int force);
  public delegate void SignalOnStopTouchingHandler(bool didShoot);
  public event SignalOnWrongStartPosHandler   SignalOnWrongStartPos;
  public event SignalOnStartShootHandler      SignalOnStartShoot;
  public event SignalOnAimHandler             SignalOnAim;
  public event SignalOnShootHandler           SignalOnShoot;
  public event SignalOnStopTouchingHandler    SignalOnStopTouching;

  //! Public members.
  [HideInInspector]
  public PlayerBall PlayerBall;

  //! Members.
  private Transform   m_transform;
  // Starting screen position of the drag by the user.
  private Vector3     m_startPos                = Vector3.zero;
  // Direction that the ball will be shot in.
  private Vector3     m_shootDir                = Vector3.zero;

  // Force percentage that will be sent with the shot.
  private float       m_forcePC                 = 0.0f;
  // Max force percentage that the deviation is from.
  private float       m_maxForcePC              = 0.0f;

  /// <summary>
  /// World position of the start center.
  /// </summary>
  private Vector3     m_startCenterWorld        = Vector3.zero;
  /// <summary>
  /// World radius of the start center.
  /// </summary>
  private float       m_startCenterRadiusWorld  = 0.0f;
  /// <summary>
  /// m_startCenterRadiusWorld fraction to use when a start pos has already been given.
  /// Used to give users more space of error and ease of use while given them a proper sense of rotation.
  /// Useful for touch screens.
  /// </summary>
  private float       m_startCenterFromBallRadiusWorldPC  = 0.5f;

  /// <summary>
  /// Has fired a signal to cancel last shoot.
  /// </summary>
  private bool        m_hasFiredWrongStartSignal        = false;
  /// <summary>
  /// True while the drag is in progress; IsAiming exposes it.
  /// </summary>
  private bool        m_hasGottenStartPos               = false;
  /// <summary>
  /// Set after a release so Update does not shoot twice for one drag.
  /// </summary>
  private bool        m_hasFiredBall                    = false;

  private bool        m_isPortrait                      = false;
  /// <summary>
  /// Set once a second finger appears; input is ignored until every finger lifts.
  /// </summary>
  private bool        m_hasToMuchFinger                 = false;

  /// <summary>
  /// While true, releasing does not call Shoot; the AI triggers it.
  /// </summary>
  private bool        m_isControlledByAI                = false;

  // Bounds
  private float       m_boundScreenX;
  private float       m_boundScreenY;

  //! Getters.
  public bool IsAiming {
    get { return m_hasGottenStartPos; }
  }

  //! Unity methods.
  public void Start() {

    m_transform = this.transform;
    // Starts disabled; other code enables it when the player may shoot.
    this.enabled = false;

    m_isPortrait = Main.instance.IsPortrait;
    if (m_isPortrait) {
      // Portrait overrides the inspector value, so shots reach full power with a shorter drag.
      MaxDist = 300;
    }

    m_boundScreenX = 20;
    m_boundScreenY = 20;

    // The inspector values must match the fixed angle and force constants in the checks below.
    if (this.MaxDeviationAngle != 10.0f) {
      Debug.LogError("[PlayerShootController] The constants MAX_DEVIATION_ANGLE (" + 10.0f + ") doesn't match our MaxDeviationAngle (" + this.MaxDeviationAngle + ")");
    }

    if (this.ForceAt100PC != 18000.0f) {
      Debug.LogError("[PlayerShootController] The constants MAX_DEVIATION_ANGLE (" + 18000.0f + ") doesn't match our MaxDeviationAngle (" + this.ForceAt100PC + ")");
    }
  }

  public void OnEnable() {
    CameraController mainCamControl = Main.instance.PlayGameObjs.MainCamera;
    float menuBarHeight = mainCamControl.MenuBarHeightPixels;

    // Recalculate center.
    Vector3 posPixel = new Vector3(Screen.width / 2, (Screen.height - menuBarHeight) / 2);
    // The start zone is centred on the screen area below the menu bar.
    m_startCenterWorld = mainCamControl.camera.ScreenToWorldPoint(posPixel);

    // Must adjust z as screen to world point calculation uses near clip plane, which varies according to aspect ratio.
    m_startCenterWorld.z = 2.9f;

    Level playableArea = (Main.instance.Player.CurrGame != null) ? Main.instance.Player.CurrGame.CurrLevel : null;
    if (playableArea != null) {
      // The zone radius is half of StartCenterPC of the level height; height 10 gives 3.
      m_startCenterRadiusWorld = playableArea.Height * this.StartCenterPC * 0.5f;
    }

    // A new enable clears any earlier wrong-start warning.
    m_hasFiredWrongStartSignal = false;
  }

  /// <summary>
  /// Disabling drops any drag in progress without firing signals.
  /// </summary>
  public void OnDisable() {
    m_hasFiredBall = false;
    m_hasGottenStartPos = false;
    m_forcePC = 0.0f;
    m_maxForcePC = 0.0f;
  }

  public void OnDestroy() {
    SignalOnWrongStartPos = null;
    SignalOnStartShoot = null;
    SignalOnAim = null;
    SignalOnShoot = null;
    SignalOnStopTouching = null;
    ForceCurve = null;
    this.PlayerBall = null;
    m_transform = null;
  }

  public void Update() {
    if (!Main.instance.AreRaycastsActive) {
      return;
    }

    // HAX: quite ugly, but seems to be app behaviour, touch count decreases probably during the end of the frame
    if (m_hasToMuchFinger && Input.touchCount > 0) {
      return;
    }

    m_hasToMuchFinger = false;

    bool isMouseDown = Input.GetMouseButton(0);

    if (!isMouseDown) {
      m_hasFiredWrongStartSignal = false;
    }
    if (m_hasGottenStartPos) {
      if (Input.touchCount > 1) {
        m_hasToMuchFinger = true;
      }
      {
		
	      // A second finger or a drag within 20 pixels of the screen edge cancels the shot.
	      if (m_hasToMuchFinger || (isMouseDown && (Input.mousePosition.x <= m_boundScreenX || Input.mousePosition.x >= Screen.width - m_boundScreenX || Input.mousePosition.y <= m_boundScreenY || Input.mousePosition.y >= Screen.height - m_boundScreenY))) {
	        CancelShoot();
	        return;
	      }		
		
		}
    }

	// If the mouse has been pressed while we have not gotten the starting position
    if (isMouseDown && !m_hasGottenStartPos) {

      CameraController mainCamControl = Main.instance.PlayGameObjs.MainCamera;

      GameType gameType = (Main.instance.Player != null && Main.instance.Player.CurrGame != null) ? Main.instance.Player.CurrGame.TypeAsGameType : GameType.UNKNOWN;
      if (!gameType.IsTuto() && !gameType.IsTraining()) {
        // Outside tutorials and training, presses on the menu bar or on UI do not start a shot.
        if (Input.mousePosition.y > Screen.height - mainCamControl.MenuBarHeightPixels ||
            EventSystem.current.IsPointerOverGameObject(Input.touchCount > 0 ? Input.GetTouch(0).fingerId : -1)) {
          return;
        }
      }

      Vector3 pixelPos = Input.mousePosition;
      pixelPos.z = mainCamControl.camera.nearClipPlane;
      Vector3 worldPos = mainCamControl.camera.ScreenToWorldPoint(pixelPos);
      worldPos.z = m_startCenterWorld.z;
      float distFromCenter = (worldPos - m_transform.localPosition).magnitude;
      // Presses near the ball, within half the start radius, must also lie inside the start zone.
      float startCenterRadiusWorldMax = m_startCenterRadiusWorld * m_startCenterFromBallRadiusWorldPC;

	  float f_ratio = 1.0f;
      if (Main.instance.Player != null && Main.instance.Player.CurrGame != null) {
        if (Main.instance.Player.CurrGame.TypeAsGameType.IsTuto()) {
            // Tutorials widen the near-ball area by 1.8.
            f_ratio = 1.8f;
        }
      }
      
      startCenterRadiusWorldMax *= f_ratio;
      
      if (distFromCenter <= startCenterRadiusWorldMax) {
        // A press near the ball but outside the centre zone fires the warning once per press and
        // starts no shot.
        if ((worldPos - m_startCenterWorld).magnitude > m_startCenterRadiusWorld) {
          if (!m_hasFiredWrongStartSignal && SignalOnWrongStartPos != null) {
            SignalOnWrongStartPos(m_startCenterWorld, m_startCenterRadiusWorld);
          }

          m_hasFiredWrongStartSignal = true;
          return;
        }
      }
      // Stays blocked until release, even if the drag moves into the zone.
      if (m_hasFiredWrongStartSignal) {
        return;
      }

      ChooseStartShootPos(Input.mousePosition);
    }
    else if (isMouseDown && m_hasGottenStartPos) {
      Aim(Input.mousePosition);
    }

    // Releasing after a drag fires the shot; an AI drag waits for its own Shoot call.
    if (!isMouseDown && m_hasGottenStartPos && !m_hasFiredBall && !m_isControlledByAI) {
      Shoot();
    }
  }

  /// <summary>
  /// Invoked from Update on the frame when the users or the AI clicks down to decide the center of gravity (CoG).
  /// Save the starting position, fires the SignalOnStartShoot if subscribed.
  /// </summary>
  /// <param name="mousePositionPixel"></param>
  public void ChooseStartShootPos(Vector3 mousePositionPixel, bool isFromAI = false) {

    // Kept in pixels; Aim measures the drag against it.
    m_startPos = mousePositionPixel;
    m_hasFiredBall = false;
    m_hasGottenStartPos = true;
    m_isControlledByAI = isFromAI;

    if (SignalOnStartShoot != null) {
      CameraController mainCamControl = Main.instance.PlayGameObjs.MainCamera;
      mousePositionPixel.z = mainCamControl.camera.nearClipPlane;
      Vector3 mousePositionWorld = mainCamControl.camera.ScreenToWorldPoint(mousePositionPixel);
      mousePositionWorld.z = m_startCenterWorld.z;

      SignalOnStartShoot(mousePositionWorld);
    }
  }

  /// <summary>
  /// Aim the shoot, that is sending the graphics that shows where the player's ball will be shoot
  /// </summary>
  /// <param name="mousePositionPixel"></param>
  public void Aim(Vector3 mousePositionPixel) {

    // Calculate the direction and power required for the shot.
    m_shootDir      = m_startPos - mousePositionPixel;
    // The direction runs from the pointer back to the start, opposite the drag, with Y flipped.
    m_shootDir.y  *= -1;        // need to flip the Y.

    if (m_isPortrait) {
        // Portrait turns the direction by 90 degrees to match the rotated view.
        m_shootDir = MathUtil.Rotate(m_shootDir, Mathf.PI / 2);
    }

    // The farther the user drags from the ball, the stronger the force
    m_forcePC   = m_shootDir.magnitude / MaxDist;
    // Force is drag / MaxDist in [0, 1], then shaped by ForceCurve; 180 of 360 pixels reads the
    // curve at 0.5.
    m_forcePC   = (m_forcePC < 0) ? 0 : ((m_forcePC > 1) ? 1 : m_forcePC);
    m_forcePC   = ForceCurve.Evaluate(m_forcePC);

    // Percentage below which the shot doesn't occur.
    if (m_forcePC < ForceMinPC) {
      // Weak shots become 0, and Shoot then does nothing.
      m_forcePC = 0;
    }

    // We always want to go as fast as permitted by precision, if you want to gain deviation, then you need to go above
    //the precision limit
    if (m_forcePC > 0 && m_shootDir.magnitude > (MaxDist + FreezeDist)) {
      // Deviation starts past MaxDist + FreezeDist; at 360 + 60 + 25 pixels it is 0.5, and full at
      // 50 pixels more.
      m_maxForcePC = (m_shootDir.magnitude - MaxDist - FreezeDist) / MaxDeviationDist;
      m_maxForcePC = (m_maxForcePC < 0) ? 0 : ((m_maxForcePC > 1) ? 1 : m_maxForcePC);
    } else {
      m_maxForcePC = 0;
    }

    if (m_forcePC > 0) {
      // Only the direction is kept; power lives in m_forcePC.
      m_shootDir.Normalize();
    } else {
      m_shootDir.Set(0, 0, 0);
    }

    // Animation stuff.
    if (SignalOnAim != null) {
      // Cap the force according to the precision value of the ball.
      // Process: up to maxPowerPrecision we go at max speed, above, we are increasing deviation
      int forcePC = FloatExtensions.ToServerInt(m_forcePC * this.PlayerBall.MaxPowerPrecisionPC + m_maxForcePC * (this.PlayerBall.MaxPowerPC - this.PlayerBall.MaxPowerPrecisionPC));
      // Precision covers power up to MaxPowerPrecisionPC, and the deviation share fills the rest
      // up to MaxPowerPC.
      SignalOnAim(m_shootDir, forcePC);
    }
  }

  /// <summary>
  /// Calibrates the shoot with the deviation then fires the SignalOnShoot if subscribed.
  /// </summary>
  public void Shoot() {
    bool hasShot = false;
    if (m_forcePC >= ForceMinPC) {
      {
        // Deviation only applies when the ball's precision limit is below its maximum power.
        if (m_maxForcePC > 0 && this.PlayerBall.MaxPowerPrecisionPCI < this.PlayerBall.MaxPowerPCI) {

          float deviationAngle = MaxDeviationAngle * m_maxForcePC;
          // A random angle is picked evenly in [-d/2, d/2]; d = 10 * 0.5 gives plus or minus 2.5
          // degrees.
          float angle = (-deviationAngle * 0.5f + UnityEngine.Random.value * deviationAngle)  * Mathf.Deg2Rad;

          float sin = Mathf.Sin(angle);
          float cos = Mathf.Cos(angle);

          // Standard 2D rotation of the direction by the angle.
          float tx = m_shootDir.x * cos - m_shootDir.y * sin;
          float ty = m_shootDir.x * sin + m_shootDir.y * cos;
          m_shootDir.x = tx;
          m_shootDir.y = ty;
        }
      }

      if (SignalOnShoot != null) {
        float clampedForcePC  = (m_forcePC * this.PlayerBall.MaxPowerPrecisionPC + m_maxForcePC * (this.PlayerBall.MaxPowerPC - this.PlayerBall.MaxPowerPrecisionPC));
        // Precision 0.8, force 1, deviation 0.5 and maximum 1 give 0.9, so 16200 before the server
        // int conversion.
        int forceInt        = FloatExtensions.ToServerInt(ForceAt100PC * clampedForcePC);
        SignalOnShoot(m_shootDir, forceInt);
      }

      hasShot = true;
    }

    // Reset/cleanup/caches.
    m_hasFiredBall = true;
    m_hasGottenStartPos = false;
    m_hasFiredWrongStartSignal = false;

    if (SignalOnStopTouching != null) {
      SignalOnStopTouching(hasShot);
    }
  }

  /// <summary>
  /// Cancel all modifications due to the aiming
  /// </summary>
  public void CancelShoot() {
    // Reset/cleanup/caches.
    m_hasFiredBall = false;
    m_hasGottenStartPos = false;
    m_forcePC = 0.0f;
    m_maxForcePC = 0.0f;
    m_shootDir = Vector3.zero;
    m_hasFiredWrongStartSignal = false;
    // Animation stuff.
    if (SignalOnAim != null) {
      // Sends a zero aim so the aim display clears.
      SignalOnAim(m_shootDir, 0);
    }
    if (SignalOnStopTouching != null) {
      SignalOnStopTouching(false);
    }
  }
}
