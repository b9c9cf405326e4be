/*
 * Marks a circular tie-break target area and tells how far inside it a ball sits. Awake caches the
 * transform and Rigidbody2D, and Start reads the collider radius. IsBallInside uses both, so it
 * needs those two calls to have run first.
 */
using UnityEngine;

[RequireComponent(typeof(CircleCollider2D))]
public class TieBreakController : MonoBehaviour
{
    #region Properties / Getters
    private Transform m_transform;
    private Rigidbody2D m_rigidbody;
    private float m_radius;
    public Vector2 Pos
    {
        // Pixel-perfect positions are 1 pixel off, so let's friggin round this
        get
        {
            // Without a Rigidbody2D the area is treated as sitting at the origin.
            return m_rigidbody == null ? Vector2.zero : (Vector2)(Vector3)(Vec3Int)(Vector3)m_rigidbody.position;
        }
    }
    #endregion // Properties / Getters


    #region Unity Methods and Cleanup
    public void Awake()
    {
        m_transform = transform;
        m_rigidbody = GetComponent<Rigidbody2D>();
    }

    public void OnDestroy()
    {
        m_rigidbody = null;
        m_transform = null;
    }

    public void Start()
    {
        CircleCollider2D circleCollider = GetComponent<CircleCollider2D>();
        m_radius = circleCollider != null ? circleCollider.radius : 1.0f;
        if (circleCollider == null)
        {
            Debug.LogWarning("[TieBreakController] We don't have a CircleCollider, so setting the radius to 1.0f");
        }
    }
    #endregion // Unity Methods and Cleanup 
    
    
    #region Public Methods
    public bool IsBallInside(Ball ball, out float distPC)
    {
        Vector2 ballPos = (Vector2)(Vector3)(Vec3Int)ball.BallTransform.localPosition;
        Vector2 diff = ballPos - Pos;
        float dist = diff.magnitude;
        float collRadius = m_radius * m_transform.localScale.x;
        // Only the x scale is used, e.g. radius 0.5 and x scale 4 give 2; a ball 1 unit away gives
        // 0.5, and one 3 units away gives -1.
        distPC = dist <= collRadius ? dist / collRadius : -1f;
        return distPC >= 0f;
    }
    #endregion // Public Methods
}
