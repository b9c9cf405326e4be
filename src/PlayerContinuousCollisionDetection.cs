using UnityEngine;
using static ObvoVan.Gem;

/// <summary>
/// Utility behaviour to implement Continuous Collision Detection (CCD) between the bounding circle of its agent ball collidier
/// and the world's colliders.
///
/// Code got inspired by how CCD is implemented in Unity.
/// https://unity3d.com/learn/tutorials/modules/beginner/physics/continuous-collision-detection
/// </summary>
public class PlayerContinuousCollisionDetection : MonoBehaviour {

  //! Properties.
  // Bounds of the outer collider - by how many pixels should be inscribed.
  // Only required when partial CCD is enabled.
  public float skinWidth = 0.1f;
  // Layers which raycasting should collide with.
  public LayerMask layerMask;
  // Hack property for water and lava.
  public LayerMask wallLayerMask;
  // The collider of the ball.
  public Collider2D extentsProxyOuter;

  /// <summary>
  /// Picks the z depth the ball is put back at after a CCD correction: 4 for the main player, 3
  /// otherwise.
  /// </summary>
  [HideInInspector] public bool IsForMainPlayer;

  //! Members.
  // Reference to the components.
  private Rigidbody2D m_myRigidBody;
  private Collider2D m_myCollider;
  // Cached radius, partial extent and square minimum extent
  private float m_radius;
  private float m_partialExtentOuter;
  /// <summary>
  /// Never assigned, so it stays 0 and any nonzero move passes the length check.
  /// </summary>
  private float m_sqrMinimumExtent;
  // Cached previous position of the ball
  private Vector2 m_previousPosition;

  //! Unity overrides.
  private void Awake() {
    // Reference to components.
    m_myRigidBody = GetComponent<Rigidbody2D>();
    m_myCollider = GetComponent<Collider2D>();
    // Seeds the previous position so the first ray starts where the ball is.
    m_previousPosition = m_myRigidBody.position;

    Collider2D proxyOuter = (extentsProxyOuter != null) ? extentsProxyOuter : m_myCollider;

    // Determine minimum extent so will only do CCD collision:
    // - Outer collider: minimum = width / height.
    float minimumExtentOuter  = Mathf.Min(proxyOuter.bounds.extents.x, proxyOuter.bounds.extents.y);
    // Pull-back distance after a hit; with extent 0.5 and skinWidth 0.1 this gives 0.45.
    m_partialExtentOuter  = minimumExtentOuter * (1.0f - skinWidth);

    // Determine the radius of the Ball.
    m_radius = (extentsProxyOuter != null) ? ((CircleCollider2D)extentsProxyOuter.gameObject.GetComponent<Collider2D>()).radius : minimumExtentOuter * 0.5f;

    // Cleared after the sizes are cached; it is not read again outside Awake.
    extentsProxyOuter = null;
  }

  public void OnDestroy() {
    extentsProxyOuter = null;
    m_myRigidBody = null;
    m_myCollider = null;
  }
  /// <summary>
  /// Perform CCD, if necessary.
  ///
  /// During the <see cref="MonoBehaviour.FixedUpdate()"/> method.
  /// </summary>
  private void FixedUpdate() {
    // CCD runs only in the "BallMoving" state, with the collider on and after the first second;
    // otherwise just track the position.
    if (Time.timeSinceLevelLoad <= 1.0f || FSM.CurrState == null || FSM.CurrState.Name != "BallMoving" || m_myCollider.enabled == false) {
      m_previousPosition = m_myRigidBody.position;
      return;
    }

    _checkForCollisions(m_myRigidBody.position);
    m_previousPosition = m_myRigidBody.position;
  }

  /// <summary>
  /// Checks the path up to the contact point and moves the previous position back off the contact.
  /// </summary>
  public void OnCollisionEnter2D(Collision2D collision) {
    _checkForCollisions(collision.contacts[0].point);
    // The next sweep starts off the contact along its normal, so it does not hit the same surface
    // again.
    m_previousPosition = collision.contacts[0].point + collision.contacts[0].normal * m_partialExtentOuter;
  }

  /// <summary>
  /// Detects when there is a possible collision at the next frame.
  ///
  /// </summary>
  /// <param name="endPos"></param>
  private void _checkForCollisions(Vector2 endPos) {

    // z to restore after a correction; the raycast depth limit keeps hits at or below z 3.
    float myZ = (IsForMainPlayer) ? 4.0f : 3.0f;
    float otherZ = 3.0f;

    Vector2 posDiff = endPos - m_previousPosition;

    Vector2 dir     = posDiff.normalized;       // Normalize gives length 1
    float magSqr  = posDiff.sqrMagnitude;     // Much faster than magnitude

    // Short moves skip the raycast.
    if (magSqr > m_sqrMinimumExtent) {
      float magnitude = Mathf.Sqrt(magSqr);

      // Raycast to see if we hit something.
      RaycastHit2D hit = Physics2D.Raycast(m_previousPosition, dir, magnitude, layerMask.value, 0.0f, otherZ - 0.001f);

      if (hit.collider != null) {
        if (hit.collider.isTrigger) {
          if (hit.collider.gameObject.tag == "Water" || hit.collider.gameObject.tag == "Lava") {
            // Check if other player has hit the wall shape collider
            RaycastHit2D hit02 = Physics2D.Raycast(hit.point, dir, m_radius, wallLayerMask.value, 0.0f, otherZ - 0.001f);
            // Valid collision overwrite the previous !
            if (hit02.collider != null && !hit02.collider.isTrigger) {
              // A solid wall behind the water or lava within one radius takes priority, so the
              // wall correction below runs.
              hit = hit02;
            }
            else {
              // Exclude some collision with water and lava.
              m_myRigidBody.position = hit.point - hit.normal * 0.1f;
              // Rigidbody position only holds x and y, so the transform is set too to restore the
              // ball's z.
              m_myRigidBody.gameObject.transform.localPosition = new Vector3(m_myRigidBody.position.x, m_myRigidBody.position.y, myZ);
            }
          }
        }

        if (!hit.collider.isTrigger) {
          // Steps back along the motion direction by the partial extent so the ball stops just
          // short of the hit.
          m_myRigidBody.position = hit.point - posDiff / magnitude * m_partialExtentOuter;
          m_myRigidBody.gameObject.transform.localPosition = new Vector3(m_myRigidBody.position.x, m_myRigidBody.position.y, myZ);
        }
      }
    }
  }
}
