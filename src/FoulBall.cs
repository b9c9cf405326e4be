using UnityEngine;

/// <summary>
/// Class to track fouled balls
/// </summary>
public class FoulBall
{
    #region Public Properties
    public PlayerBallGraphics BallGraphics;
    public Ball Ball
    {
        get { return m_ball; }
        // Setting the ball also caches its graphics. Setting it to null keeps the old
        // BallGraphics.
        set
        {
            m_ball = value;
            
            if (m_ball != null) 
            {
                BallGraphics = m_ball.GraphicsController;
            }
        }
    }
    
    public Vector3 ReturnPos = Vector3.zero;
    public TileType TileType; 
    #endregion // Public Properties


    #region Constructor
    /// <summary>
    /// Initializes a new instance of the <see cref="FoulBall"/> class.
    /// </summary>
    /// <param name="ball">Fouled Ball.</param>
    /// <param name="type">Type of tile that the Ball is landing onto.</param>
    /// <param name="returnPos">Position to where the ball needs to be returned.</param>
    public FoulBall(Ball ball, TileType type, Vector3 returnPos)
    {
        Ball = ball;
        TileType = type;
        ReturnPos = returnPos;
    }
    #endregion //Constructor 


    #region Destroy
    public void Destroy()
    {
        BallGraphics = null;
        m_ball = null;
    }
    #endregion // Destroy
    

    #region Internal Fields
    private Ball m_ball;
    #endregion // Internal Fields
}
