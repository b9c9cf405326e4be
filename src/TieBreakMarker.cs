/*
 * Shows a coloured flag and a line that grows from a player's ball towards a target. Show attaches
 * the marker to a parent and activates it, ShowFlag and ShowLine colour it from the player, and
 * Update eases the line's end toward the target each frame. Hide detaches and deactivates it and
 * stops the line animation.
 */
using UnityEngine;

public class TieBreakMarker : MonoBehaviour
{
    #region Properties / Getters
    public Transform MarkerTransform { get; private set; }
    #endregion // Properties / Getters


    #region Property Fields
    public SpriteRenderer FlagImage;
    public LineRenderer Line;
    #endregion // Property Fields


    #region Unity Methods and Cleanup
    public void Awake()
    {
        if (FlagImage == null)
        {
            Debug.LogError("[TieBreakMarker] We need a FlagImage sprite");
        }

        if (Line == null)
        {
            Debug.LogError("[TieBreakMarker] We need a line renderer");
        }
        
        MarkerTransform = transform;
    }

    public void OnDestroy()
    {
        FlagImage = null;
        Line = null;
        MarkerTransform = null;
    }
    #endregion // Unity Methods and Cleanup


    #region Public Methods
    public void Show(Transform parent)
    {
        // The marker is reparented before it is activated.
        MarkerTransform.SetParent(parent);
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        MarkerTransform.SetParent(null);
        gameObject.SetActive(false);
        // Clearing the flag means a later Show does not resume the old line until ShowLine is
        // called again.
        m_isShowingLine = false;
    }

    public void ShowFlag(GamePlayer gamePlayer)
    {
        if (gamePlayer == null || gamePlayer.Ball == null)
        {
            Debug.LogError("[TieBreakMarker] Can't init the marker, as either the player or the player's ball is null");
        }
        else
        {
            if (FlagImage != null)
            {
                // The player's ball is only checked for null here; only the player's colour is
                // used.
                FlagImage.color = gamePlayer.CurrentPlayerColour.COLOR_BASE;
            }
        }
    }

    public void ShowLine(GamePlayer gamePlayer, Vector2 targetPos)
    {
        if (gamePlayer == null || gamePlayer.Ball == null)
        {
            Debug.LogError("[TieBreakMarker] Can't show the line, as either the player or the player's ball is null");
        }
        else
        {
            if (Line != null)
            {
                m_isShowingLine = true;
                
                Vector3 startPos = gamePlayer.Ball.BallTransform.localPosition;
                startPos.z = 1f;
                // Both ends start at the ball, so the line grows from zero length.
                m_lineCurrPos = startPos;
                m_lineEndPos = new Vector3(targetPos.x, targetPos.y, 0.75f);
                
                Line.SetPosition(0, startPos);
                Line.SetPosition(1, m_lineCurrPos);

                Line.SetColors(gamePlayer.CurrentPlayerColour.COLOR_BASE, gamePlayer.CurrentPlayerColour.COLOR_BASE);
            }
        }
    }
    
    public void Update()
    {
        if (m_isShowingLine)
        {
            // Stops once the squared gap is 0.1 or less, about 0.32 units. Lerp covers deltaTime *
            // 5 of the remaining gap each frame, about 8% at 60 fps, so the end eases in and never
            // lands exactly on the target.
            if ((m_lineCurrPos - m_lineEndPos).sqrMagnitude > 0.1f)
            {
                m_lineCurrPos = Vector3.Lerp(m_lineCurrPos, m_lineEndPos, Time.deltaTime * 5f);
                Line.SetPosition(1, m_lineCurrPos);
            }
        }
    }
    #endregion // Public Methods


    #region Helper Methods
    private bool m_isShowingLine;
    private Vector3 m_lineCurrPos = Vector3.zero;
    private Vector3 m_lineEndPos = Vector3.zero;
    #endregion // Helper Methods
}
