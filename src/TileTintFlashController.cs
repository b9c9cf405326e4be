using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class TileTintFlashController : MonoBehaviour
{
    #region Property Fields
    public float Speed = 6f;                                    // Speed of the colour cycle
    public Color Tint = Color.white;                            // The colour
    #endregion // Property Fields


    #region Unity Methods and Cleanup
    public void OnDestroy()
    {
        m_renderer = null;
    }
    
    /// <summary>
    /// Each enable restarts the cycle at radians 0, which is cos = 1, so the tile starts at full
    /// Tint.
    /// </summary>
    public void OnEnable()
    {
        m_currColourRadians = 0;
    }
    
    public void OnDisable()
    {
        // Disabling restores plain white so a tile does not stay frozen mid-flash.
        if (m_renderer != null)
        {
            _setTint(0f);
        }
    }

    public void Start()
    {
        m_renderer = gameObject.GetComponent<SpriteRenderer>();
        if (m_renderer == null)
        {
            Debug.Log("Can't get the SpriteRenderer on the Tile");
        }
    }
    
    public void Update()
    {
        if (m_renderer == null)
        {
            return;
        }
        
        m_currColourRadians += Time.deltaTime * Speed;
        // Subtracting instead of resetting to 0 keeps the leftover so the phase stays smooth. Only
        // one period is removed per frame.
        if (m_currColourRadians > TWO_PI)
        {
            m_currColourRadians -= TWO_PI;
        }

        // So the cos will give us a value between -1 and 1, which we need to change to a range of 0 - 1
        float cosAdjusted = (Mathf.Cos(m_currColourRadians) + 1f) * 0.5f;
        _setTint(cosAdjusted);
    }
    #endregion // Unity Methods and Cleanup


    #region Helper Methods
    /// <summary>
    /// This is 2π as a float.
    /// </summary>
    private const float TWO_PI = 6.2831855f;
    private SpriteRenderer m_renderer;
    private float m_currColourRadians;                          // The current cycle colour in radians (used for sin/cos)
    
    // Sets the tint to be between white and Tint, in the percentage passed
    private void _setTint(float pc)
    {
        // We want the tint percentage to go from white to the given color
        m_renderer.color = Color.Lerp(Color.white, Tint, pc);
    }
    #endregion // Helper Methods
}
