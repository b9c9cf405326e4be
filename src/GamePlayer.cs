using System;
using System.Collections.Generic;
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;

using ObvoVan;

/// <summary>
/// A player in one game: wraps the user with per-hole scores, a shot-limited ball and a turn
/// timeout that the main player can stretch by a grace period. CompareTo orders the highest
/// TotalScore first.
/// </summary>
public class GamePlayer : UserDTO, IComparable
{
    /** The ball this player has chosen */
    public PlayerBall PlayerBall;

    /** Abandoned, Dropped, Timeout, etc */
    [JsonIgnore]
    public EndGameReason PlayerHasLeftReason = EndGameReason.NONE;

    /** They aren't playing this game anymore (they quit, the background thread crashed, etc) */
    public bool PlayerHasLeft;

    /** If true, they've dropped connection to the server, but they might reconnect again later. In the mean time, a proxy player 
     *  will take their place for the purposes of scoring */
    public bool PlayerHasDroppedConnection;

    /**
     * Their score for each level
     */
    [JsonIgnore]
    public List<int> ScoresPerLevel;

    /**
     * A cache of our TotalScore. If it's -1, they've left the game (so we can calculate the scores of the other levels)
     */
    [JsonIgnore]
    public int TotalScore;

    /** Whether the player played their last shot. Cleared when a timeout happens while they weren't aiming */
    [JsonIgnore]
    public bool HasPlayedLastShot = true;

    /** True if, when sending the next level, we decide that this player is another player's proxy - and SHOULD NOT actually play this game */
    [JsonIgnore]
    public bool IsDroppedPlayersProxy;

    /** 
     * The players final position in the leaderboard -- not by the total score, 
     * but by the result of the tie breaker and the number of holes played
     */
    [JsonIgnore]
    public int FinalPosition = -1;

    /** Called when a timeout starts, with the number of seconds it runs for */
    public event SignalOnTimeoutStartHandler SignalOnTimeoutStart;

    /** Called when this player times out */
    public event SignalOnTimeoutHandler SignalOnTimeout;

    /** Called when this player's grace period runs out */
    public event SignalOnTimeoutHandler SignalOnTimeoutGracePeriod;

    /** Constructor */
    public GamePlayer()
    {
        // The server class name must match the server model for serialisation; TieBreakDistPC
        // starts at -1, meaning no tie-break finish yet.
        ServerClassName = "com.obvovan.microgolfmulti.server.model.game.GamePlayer";
        ScoresPerLevel = new List<int>();
        TieBreakDistPC = -1.0f;
    }

    /** True if our last timeout has run out */
    [JsonIgnore]
    public bool HasTimedOut { get; private set; }

    /** The ball in the level; setting it makes us its owner */
    [JsonIgnore]
    public Ball Ball
    {
        get { return m_ball; }
        set
        {
            // Setting the ball also claims it, so the ball can find its player; a null ball leaves
            // the old ball's Owner unchanged.
            m_ball = value;
            if (m_ball != null)
                m_ball.Owner = this;
        }
    }

    /** True if they haven't left and are still connected */
    [JsonIgnore]
    public bool IsPresent { get { return !PlayerHasLeft && !PlayerHasDroppedConnection; } }

    /** Our colour, made from our ball's colour if we don't have one yet */
    [JsonIgnore]
    public PlayerScoresColoursBase CurrentPlayerColour
    {
        get
        {
            // Built lazily on first read and then kept, so a later change of PlayerBall doesn't
            // change the colour until this is set to null.
            if (m_currentPlayerColour == null && PlayerBall != null)
                m_currentPlayerColour = new PlayerScoresColoursCustom(PlayerBall.GetBallGraphicsForMainPlayer().SpriteColour);
            return m_currentPlayerColour;
        }
        set { m_currentPlayerColour = value; }
    }

    /** How close to the tie break target we finished, or -1 if we haven't */
    [JsonIgnore]
    public float TieBreakDistPC { get; private set; }

    /** Our destroy method */
    public override void Destroy()
    {
        // Events are nulled and coroutines stopped before the ball is destroyed, so no pending
        // timeout can fire against a destroyed ball.
        base.Destroy();

        // Remove any listeners
        SignalOnTimeoutStart = null;
        SignalOnTimeout = null;
        SignalOnTimeoutGracePeriod = null;
        if (Ball != null && Ball.ShootController != null)
            Ball.ShootController.SignalOnStopTouching -= _onStopTouchingScreen;

        // Destroy our timeout
        if (Gem.HasInstance)
        {
            if (m_timeoutCallLater != null)
                Gem.instance.StopCoroutine(m_timeoutCallLater);
            if (m_timeoutGraceCallLater != null)
                Gem.instance.StopCoroutine(m_timeoutGraceCallLater);
        }

        // Get rid of objects
        if (Ball != null)
            GameObject.Destroy(Ball.gameObject);
        // The shared DEFAULT ball is never destroyed here, since other players may still point at
        // it.
        if (PlayerBall != null && PlayerBall != PlayerBall.DEFAULT)
            PlayerBall.Destroy();
        PlayerBall = null;
        Ball = null;
        m_timeoutCallLater = null;
        CurrentPlayerColour = null;
        m_timeoutGraceCallLater = null;
        m_currentPlayerColour = null;
    }

    /**
     * Return the score for the given level index
     */ 
    public int GetScoreForLevel(int levelIndex)
    {
        // Out-of-range indexes, including negative ones, read as 0 rather than throwing.
        return (levelIndex < 0 || levelIndex >= ScoresPerLevel.Count) ? 0 : ScoresPerLevel[levelIndex];
    }

    /**
     * Sets the score of this player for the given level index (used from server resync)
     */
    public void SetScoreForLevel(int score, int levelIndex)
    {
        // Make sure our scores per level has enough entries
        for (int i = ScoresPerLevel.Count; i <= levelIndex; i++)
            ScoresPerLevel.Add(0);   // Add in scores of 0

        // Add this level to our score
        ScoresPerLevel[levelIndex] = score;
        // The total is added to and never recalculated, so writing the same level twice counts it
        // twice; callers reset TotalScore before a full resync.
        TotalScore += score;

        // Make sure our total score isn't less than zero (would be the case if all of our proxy player's scores were -1)
        if (TotalScore < -1)
            TotalScore = -1;
    }

    /**
     * Sets us as having left the game
     * 
     * @param reason = The reason we've left
     */
    public void SetAsLeftGame(EndGameReason reason)
    {
        // We've left
        PlayerHasLeft = true;
        PlayerHasLeftReason = reason;
        PlayerHasDroppedConnection = false;
        // A total of -1 marks a player who left; CompareTo then ranks them below anyone with a
        // score of 0 or more.
        TotalScore = -1;

        // We have no shots
        if (Ball != null)
            Ball.CurrNumShots = 10;

        // Stop our timeout
        StopTimeoutCountdown();
    }

    /**
     * Sets us as having dropped connection to the game
     */
    public void SetAsDroppedConnection()
    {
        // We've lost connection
        PlayerHasDroppedConnection = true;
        // Dropped and left exclude each other: each setter clears the other flag.
        PlayerHasLeft = false;
    }

    /**
     * Resets us for the start of the game
     */
    public void ResetForStartGame()
    {
        PlayerHasLeft = false;
        PlayerHasLeftReason = EndGameReason.NONE;
        PlayerHasDroppedConnection = false;
        HasPlayedLastShot = true;
        // Shots are set back to 0 so StartTurn and StartTimeoutCountdown treat the next stroke as
        // the first.
        TotalScore = 0;

        // Reset tie breaker dist
        TieBreakDistPC = -1;

        // Reset shots
        if (Ball != null)
            Ball.CurrNumShots = 0;

        // Clear out our score
        if (ScoresPerLevel == null)
            ScoresPerLevel = new List<int>();
        else
            ScoresPerLevel.Clear();

        // Stop timeout
        StopTimeoutCountdown();
    }

    /**
     * Sets up our Ball
     */
    public void StartTurn()
    {
        // Start our turn
        if (Ball != null)
        {
            // Any stale stop-touching listener is removed below, so a late release from an earlier
            // turn can't time out this one.
            Ball.StartTurn();

            // If this is our first shot, make sure our tiebreaker distance is = -1
            if (Ball.CurrNumShots == 0)
                TieBreakDistPC = -1;

            // Remove any outstanding listeners to stop touching the screen, and try and shoot last shot
            if (Ball.ShootController != null)
                Ball.ShootController.SignalOnStopTouching -= _onStopTouchingScreen;
        }
    }

    /**
     * Starts our timeout to tell us when we've taken too long to make our shot
     */
    public void StartTimeoutCountdown(SignalOnTimeoutHandler onTimeout = null, SignalOnTimeoutHandler onTimeoutGracePeriod = null)
    {
        // Start our timeout
        m_timeoutSecs = 5.0f;

        // Check if we have done our last shot
        if (HasPlayedLastShot)
        {
            // We played our last shot, so we get a longer timeout (longest on our first stroke)
            m_timeoutSecs = (Ball.CurrNumShots == 0) ? 20.0f : 15.0f;
        }

        // Start our countdown
        _startTimeout(m_timeoutSecs, onTimeout, onTimeoutGracePeriod);
    }

    /**
     * This gamePlayer has dropped connection, and we're speeding up their timeout so they can move on to the next one
     * 
     * This only should be done to OTHER players
     */
    public void SpeedUpTimeoutFromDroppedConnection(SignalOnTimeoutHandler onTimeout = null, SignalOnTimeoutHandler onTimeoutGracePeriod = null)
    {
        // Only speed up the timeout if it's been called
        if (m_timeoutCallLater == null)
            return;

        // Get our time remaining
        float timeRemaining = m_timeoutSecs - (float)((DateTime.Now - m_timeoutStartTS).TotalSeconds);

        // Only speed up the time out if we have more time left than the speed up time
        if (timeRemaining > 5.0f)
        {
            Debug.Log("[GamePlayer] Player " + this + " is speeding up their timeout, as they've dropped connection");

            // First, stop our timeout
            StopTimeoutCountdown();

            // Then start it again with our new, smaller amount of time
            m_timeoutSecs = 5.0f;
            // StopTimeoutCountdown cleared the old handlers, so only the handlers passed here stay
            // attached.
            _startTimeout(m_timeoutSecs, onTimeout, onTimeoutGracePeriod);
        }
    }

    /**
     * Stops our current timeout countdown
     */
    public void StopTimeoutCountdown()
    {
        // Listeners are removed even when no countdown is running; the fields below are cleared
        // even without a Gem instance.
        if (Gem.HasInstance)
        {
            // Stop our timeout calls
            if (m_timeoutCallLater != null)
                Gem.instance.StopCoroutine(m_timeoutCallLater);
            if (m_timeoutGraceCallLater != null)
                Gem.instance.StopCoroutine(m_timeoutGraceCallLater);

            // Also stop our listener, in case another callback is hanging around
            if (Ball != null && Ball.ShootController != null)
                Ball.ShootController.SignalOnStopTouching -= _onStopTouchingScreen;
        }

        // Remove any callbacks
        SignalOnTimeout = null;
        SignalOnTimeoutGracePeriod = null;
        m_timeoutCallLater = null;
        m_timeoutGraceCallLater = null;
    }

    /**
     * The player has timed out. This is called immediately for a timeout for the main player, but is closer, when the grace timeout ends, to
     * when someone else has timed out
     * 
     * @param shouldUpdateNumShots = TRUE if we should update how many shots we've played
     * @param shouldStopGraceTimeout = TRUE if we should stop our grace timeout countdown. (This should ONLY be false when we're calling
     *                                 it from our proper grace timeout end callback)
     * @param wasAiming = TRUE if our player was aiming when we exited this game. This isn't normally the case for a timeout.
     */
    public void Timeout(bool shouldUpdateNumShots = true, bool shouldStopGraceTimeout = true, bool wasAiming = false)
    {
        // Update our shots
        if (Ball != null && shouldUpdateNumShots)
        {
            // Each timeout costs a stroke; 9 jumps straight to the cap of 10, so a ninth stroke
            // taken by timeout ends the hole.
            Ball.CurrNumShots++;
            // If we've reached 9 shots, set our shots to the max to stop us being able to play further
            if (Ball.CurrNumShots == 9)
                Ball.CurrNumShots = 10;
            Ball.Reset(true);
        }

        // Also, mark us as last shot timed out
        HasPlayedLastShot = wasAiming;

        // The grace timer has ended. Don't inform us again if we've dropped connection in the meantime
        if (shouldStopGraceTimeout)
        {
            // The grace coroutine already stopped itself when it called this with
            // shouldStopGraceTimeout false.
            if (Gem.HasInstance && m_timeoutGraceCallLater != null)
                Gem.instance.StopCoroutine(m_timeoutGraceCallLater);
            SignalOnTimeoutGracePeriod = null;
            m_timeoutGraceCallLater = null;
        }

        // Notify our listeners
        HasTimedOut = true;
        // Handlers are called once and then dropped, so a second Timeout call notifies no one.
        if (SignalOnTimeout != null)
            SignalOnTimeout(this);

        // Stop our callbacks
        SignalOnTimeout = null;
        m_timeoutCallLater = null;
    }

    /**
     * @returns true if this player is finished on the given level,
     * which is when they've either putt out, or reached the limit, or left
     * the level
     */
    public bool IsFinished(Level currLevel)
    {
        // If we don't have a ball, we can't be finished
        if (Ball == null)
            return false;

        // See if we've gotten the ball in the hole and done our last shot
        bool hasFinishedTheRound = Ball.IsFullyPutted;

        // See if we've taken the limit number of shots (there's no limit in a tie breaker)
        bool hasReachedLimit = !currLevel.IsTieBreaker && Ball.CurrNumShots >= 10;

        // See if they've left the game
        bool hasLeft = PlayerHasLeft;

        // Leaving counts as finished even without a ball-in-hole, but a player with no Ball is
        // never finished.
        return hasFinishedTheRound || hasReachedLimit || hasLeft;
    }

    /**
     * This player has successfully putted in. Set the information we need about who's closest to the target when 
     * they've finished.
     */
    public void SetInTieBreakTarget(TieBreakController target, float distPC)
    {
        // Rounded to 3 decimal places to match the precision the server stores, so both sides
        // compare the same value. Example: 0.12345 becomes 123 and then 0.123.
        TieBreakDistPC = distPC.ToServerInt().ToClientFloat();
        if (Ball != null)
            Ball.SetIsFullyPutted(true, target);
    }

    /**
     * @returns a special object we can send to our server when someone else is resyncing the game
     */
    public GamePlayerResync ToGamePlayerResync()
    {
        // The scores travel in the server list format that GamePlayerResync.AddScoreForLevel
        // builds.
        GamePlayerResync resync = new GamePlayerResync();

        resync.PlayerHasLeft = PlayerHasLeft;
        resync.PlayerHasLeftReason = (int)PlayerHasLeftReason;
        resync.PlayerHasDroppedConnection = PlayerHasDroppedConnection;
        resync.HasPlayedLastShot = HasPlayedLastShot;
        resync.TotalScore = TotalScore;
        resync.TieBreakDistPC = TieBreakDistPC;

        // Add all their scores
        if (ScoresPerLevel != null)
        {
            foreach (int score in ScoresPerLevel)
                resync.AddScoreForLevel(score);
        }

        // Serialise our Ball
        if (Ball != null)
            resync.Ball = Ball.ToBallResync();

        return resync;
    }

    /**
     * Resyncs us with our "resync" object (from a proper, full game)
     */
    public bool FromGamePlayerResync(GamePlayerResync resync, Game game)
    {
        // Check that it's valid
        if (resync == null)
        {
            Debug.LogError("[GamePlayer] We couldn't resync GamePlayer " + this + ", as null was passed");
            return false;
        }

        // Update the things that don't require validation
        PlayerHasLeft = resync.PlayerHasLeft;
        // Fields are copied before any check, so a failed resync below leaves this player partly
        // updated.
        PlayerHasLeftReason = (EndGameReason)resync.PlayerHasLeftReason;
        PlayerHasDroppedConnection = resync.PlayerHasDroppedConnection;
        HasPlayedLastShot = resync.HasPlayedLastShot;
        TotalScore = resync.TotalScore;
        TieBreakDistPC = resync.TieBreakDistPC;

        // Check that our scores per level array is valid
        if (ScoresPerLevel == null || (resync.ScoresPerLevel == null && ScoresPerLevel.Count > 0))
        {
            Debug.LogError("[GamePlayer] When resyncing " + this + ", we couldn't get a List<int> from our scores array (" + resync.ScoresPerLevel + ") or our List is null (" + (ScoresPerLevel == null) + ")");
            return false;
        }

        // Clear out our score
        if (ScoresPerLevel == null)
            ScoresPerLevel = new List<int>();
        else
            ScoresPerLevel.Clear();
        // Entries arrive as untyped objects after deserialisation, so each is converted to int.
        if (resync.ScoresPerLevel != null)
        {
            foreach (object score in resync.ScoresPerLevel)
                ScoresPerLevel.Add(System.Convert.ToInt32(score));
        }

        // Resync our ball
        if (Ball == null || resync.Ball == null)
        {
            Debug.LogError("[GamePlayer] When resyncing " + this + ", either our Ball (" + (Ball == null) + ") or the resync Ball (" + (resync.Ball == null) + ") is null");
            return false;
        }
        else if (!Ball.FromBallResync(resync.Ball, game))
        {
            Debug.LogError("[GamePlayer] When resyncing " + this + ", we couldn't resync our ball");
            return false;
        }

        // Success!
        return true;
    }

    /** Comparable interface */
    public int CompareTo(object obj)
    {
        // Check the same type
        GamePlayer other = obj as GamePlayer;
        // Anything that isn't a GamePlayer sorts after this one.
        if (other == null)
            return -1;

        // Check the score
        if (TotalScore == other.TotalScore)
        {
            // Compare if they're present
            if (!other.IsPresent && IsPresent)
                return -1;
            if (other.IsPresent && !IsPresent)
                return 1;
            return 0;
        }

        // Return whether we're less than or greater than to the other GamePlayer
        return (TotalScore > other.TotalScore) ? -1 : 1;
    }

    /** Converts this object to a string */
    public override string ToString()
    {
        return String.Format("[GamePlayer key: {0}, nickname: {1}]", Key, PlayerNicknameUtil.GetNicknameForDisplay(this));
    }


    //////////////////////
    // Private methods

    /** Starts our timeout timer
     */
    private void _startTimeout(float secs, SignalOnTimeoutHandler onTimeout, SignalOnTimeoutHandler onTimeoutGrace)
    {
        // Cleared at every start, including a restart from SpeedUpTimeoutFromDroppedConnection.
        HasTimedOut = false;

        // Add any callbacks we may have
        if (onTimeout != null)
            SignalOnTimeout += onTimeout;
        if (onTimeoutGrace != null)
            SignalOnTimeoutGracePeriod += onTimeoutGrace;

        // Start our timeout if we don't already have one
        if (m_timeoutCallLater == null)
        {
            if (SignalOnTimeoutStart != null)
                SignalOnTimeoutStart(this, secs); // Means we have called the regular timeout time

            // Note when we've started ans call our functions later
            m_timeoutStartTS = DateTime.Now;
            // Needs Gem.instance; unlike the stop paths, there is no HasInstance check here.
            m_timeoutCallLater = Gem.instance.StartCoroutine(_waitForTimeout(secs));

            // On the main player, we want to possibly expand our timeout with our grace period, if we're not swinging or similar
            if (IsMainPlayer)
                m_timeoutGraceCallLater = Gem.instance.StartCoroutine(_waitForGraceTimeout(secs + 5.0f));
        }
    }

    /** Called when our timeout occurs */
    private IEnumerator _waitForTimeout(float secs)
    {
        // Wait
        yield return new WaitForSeconds(secs);

        // If we have a null ball, return - the game might end
        if (Ball == null)
            yield break;

        // Check if we're trying to line up the shot - if so, wait for us to finish, if not, just timeout immediately
        if (IsMainPlayer && Ball.ShootController != null && Ball.ShootController.IsAiming)
            Ball.ShootController.SignalOnStopTouching += _onStopTouchingScreen;
        else
            Timeout(IsMainPlayer);
    }

    /** Called when our grace period has run out */
    private IEnumerator _waitForGraceTimeout(float secs)
    {
        // Wait
        yield return new WaitForSeconds(secs);

        // Update our shots
        if (Ball != null)
        {
            // This runs even if Timeout already counted a stroke, so a single turn can cost two
            // strokes.
            Ball.CurrNumShots++;
            // If we've reached 9 shots, set our shots to the max to stop us being able to play further
            if (Ball.CurrNumShots == 9)
                Ball.CurrNumShots = 10;
        }

        // Also, mark us as last shot timed out
        HasPlayedLastShot = true;

        // Inform that we've sent our shot
        if (SignalOnTimeoutGracePeriod != null)
            SignalOnTimeoutGracePeriod.Invoke(this);

        // Stop our callbacks
        SignalOnTimeout = null;
        // The run has ended, so the handles are cleared and the next StartTimeoutCountdown starts
        // a fresh countdown.
        m_timeoutCallLater = null;
        SignalOnTimeoutGracePeriod = null;
        m_timeoutGraceCallLater = null;
    }

    /** Called when we stop our shot - either by just stopping touching the screen, or going over our timeout time, because we're using grace time */
    private void _onStopTouchingScreen(bool didShoot)
    {
        // Remove the listener
        if (Ball.ShootController != null)
            Ball.ShootController.SignalOnStopTouching -= _onStopTouchingScreen;

        // Timeout if we didn't get our shot off
        if (!didShoot)
        {
            Debug.Log("[GamePlayer] " + this + " didn't shoot after going over their timeout time; setting them as having timed out");
            // Called with wasAiming true, so the next countdown keeps the long timeout.
            Timeout(IsMainPlayer, true, true);
        }
    }


    // ----------------------------- //
    // Delegates

    public delegate void SignalOnTimeoutHandler(GamePlayer gamePlayer);
    public delegate void SignalOnTimeoutStartHandler(GamePlayer gamePlayer, float secs);


    // ----------------------------- //
    // Protected & private vars

    protected Coroutine m_timeoutCallLater;
    protected Coroutine m_timeoutGraceCallLater;
    protected float m_timeoutSecs;
    protected Ball m_ball;
    protected PlayerScoresColoursBase m_currentPlayerColour;
    protected DateTime m_timeoutStartTS = DateTime.Now;
}
