/*
 * Queues player actions (place, aim, shoot, timeout) in arrival order and reuses the action
 * objects through one pool per concrete type. Callers enqueue through PlaceBall, AimBall,
 * ShootBall or Timeout. Each of these checks an object out of its pool, fills it, appends it and
 * raises SignalOnAction. A consumer drains the list with GetNext and passes each handled action to
 * ReturnAction, so the action is reset and reused. Destroy leaves the list and all four pools
 * null, so no other method works after it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Specifies an aiming control to an player
/// </summary>
public class AimBallAction : QueueAction
{
    public int Force;
    public Vec3Int Dir = new Vec3Int();

    // CTORs

    public AimBallAction()
    {
        // Each constructor sets ActionType, so the kind of action can be read without a type
        // check.
        ActionType = PlayerActionType.AIM_BALL;
    }

    // Public

    public override void Reset()
    {
        base.Reset();

        Force = 0;
        // Clears the direction in place on the object the field currently holds.
        Dir.SetTo(0, 0, 0);
    }
}

/// <summary>
/// Specifies a balls placement in an level
/// </summary>
public class PlaceBallAction : QueueAction
{
    public Vec3Int BallPos = new Vec3Int();

    // CTORs

    public PlaceBallAction()
    {
        ActionType = PlayerActionType.PLACE_BALL;
    }

    // Public

    public override void Reset()
    {
        base.Reset();

        BallPos.SetTo(0, 0, 0);
    }
}

/// <summary>
/// Specifies action that a player is asked to take
/// </summary>
public class QueueAction
{
    // Member

    public PlayerActionType ActionType;
    /// <summary>
    /// Owner of the action; ClearForPlayer matches on it by string equality, and Reset sets it back
    /// to null.
    /// </summary>
    public string GamePlayerKey;

    #region - CTORs

    public QueueAction()
    {
        // Nothing
    }

    #endregion - CTORs

    #region - Public

    public virtual void Destroy()
    {
        // Destroy only resets the fields; the object itself is not released and stays usable.
        Reset();
    }

    public virtual void Reset()
    {
        GamePlayerKey = null;
    }

    #endregion - Public
}

/// <summary>
/// Specifies an QueueAction to return in an GameActionQueue
/// </summary>
/// <typeparam name="T">QueueAction</typeparam>
public class QueueActionPool<T> where T : QueueAction, new()
{
    private List<T> m_pool;

    public QueueActionPool(int initialCount = 0)
    {
        m_pool = new List<T>();
        // Pre-creates initialCount objects so the first checkouts need no allocation; zero or a
        // negative count leaves the pool empty.
        if (initialCount > 0)
        {
            for (int i = 0; i < initialCount; i++)
            {
                m_pool.Add(new T());
            }
        }
    }

    public void Destroy()
    {
        foreach (T el in m_pool)
        {
            el.Destroy();
        }
        m_pool = null;
    }

    public T CheckOut()
    {
        int size = m_pool.Count;

        // An empty pool never fails: it allocates a new object.
        if (size == 0)
        {
            return new T();
        }

        // Takes the most recently checked-in object (last in, first out).
        T el = m_pool[size - 1];
        m_pool.RemoveAt(size - 1);

        return el;
    }

    public void CheckIn(T action)
    {
        // Reset before storing, so a later CheckOut never sees the previous owner's key,
        // direction, force or ball states.
        action.Reset();
        m_pool.Add(action);
    }
}

/// <summary>
/// Specifies an shooting ball control to an player
/// </summary>
public class ShootBallAction : AimBallAction
{
    /// <summary>
    /// Stored as the list reference the caller passed in; Reset drops that reference.
    /// </summary>
    public List<object> BallStates;

    // CTORs

    public ShootBallAction()
    {
        // Runs after the AimBallAction constructor, so it overrides AIM_BALL and the final type is
        // SHOOT_BALL.
        ActionType = PlayerActionType.SHOOT_BALL;
    }

    // Public

    public override void Reset()
    {
        base.Reset();

        BallStates = null;
    }
}

/// <summary>
/// Specifies an timeout to an player
/// </summary>
public class TimeoutAction : QueueAction
{
    public bool WasAiming;

    // CTORs

    public TimeoutAction()
    {
        ActionType = PlayerActionType.TIMEOUT;
    }

    // Public

    public override void Reset()
    {
        base.Reset();

        WasAiming = false;
    }
}

/// <summary>
/// Specifies a class that will rotate queues with actions
/// </summary>
public class GameActionQueue
{
    // Delegates

    public delegate void SignalOnActionHandler();

    private QueueActionPool<PlaceBallAction> m_placeBallPool;
    private QueueActionPool<AimBallAction> m_aimBallPool;
    private QueueActionPool<ShootBallAction> m_shootBallPool;
    private QueueActionPool<TimeoutAction> m_timeoutPool;

    /// <summary>
    /// Pending actions in arrival order; index 0 is the oldest and the next one GetNext returns.
    /// </summary>
    private List<QueueAction> m_list;

    #region - CTORs

    public GameActionQueue()
    {
        // Two ready objects per type; further checkouts allocate on demand.
        m_placeBallPool = new QueueActionPool<PlaceBallAction>(2);
        m_aimBallPool = new QueueActionPool<AimBallAction>(2);
        m_shootBallPool = new QueueActionPool<ShootBallAction>(2);
        m_timeoutPool = new QueueActionPool<TimeoutAction>(2);

        m_list = new List<QueueAction>();
    }

    // Signals

    public event SignalOnActionHandler SignalOnAction;

    // Properties

    public bool HasAction
    {
        get { return m_list.Count > 0; }
    }

    #endregion - CTORs

    #region - Public

    public void Destroy()
    {
        SignalOnAction = null;

        if (m_placeBallPool != null)
        {
            m_placeBallPool.Destroy();
        }

        if (m_aimBallPool != null)
        {
            m_aimBallPool.Destroy();
        }

        if (m_shootBallPool != null)
        {
            m_shootBallPool.Destroy();
        }

        if (m_timeoutPool != null)
        {
            m_timeoutPool.Destroy();
        }

        if (m_list != null)
        {
            // Queued actions are destroyed, not checked back in, because the pools are discarded
            // as well.
            foreach (QueueAction el in m_list)
            {
                el.Destroy();
            }
            m_list.Clear();
        }

        SignalOnAction = null;

        m_placeBallPool = null;
        m_aimBallPool = null;
        m_shootBallPool = null;
        m_timeoutPool = null;

        m_list = null;
    }

    public QueueAction GetNext()
    {
        if (m_list.Count == 0)
        {
            return null;
        }

        // Removes from the front, so actions leave in the order they were added; an empty queue
        // returns null instead.
        QueueAction res = m_list[0];
        m_list.RemoveAt(0);

        return res;
    }

    // PlayerAction.NONE: all actions for that player will be cleared
    public void ClearForPlayer(string gamePlayerKey, PlayerActionType type = PlayerActionType.NONE, bool stopAtPreviousShot = false)
    {
        if (m_list == null)
        {
            return;
        }

        // Walks backwards so RemoveAt(i) only shifts entries already visited. With
        // stopAtPreviousShot, the scan stops at this player's most recent SHOOT_BALL or TIMEOUT.
        // Example: queue [shoot A, aim A, aim A] clears both aims and keeps the shoot.
        for (int i = m_list.Count - 1; i >= 0; --i)
        {
            QueueAction action = m_list[i];
            if (action.GamePlayerKey == gamePlayerKey)
            {
                if (stopAtPreviousShot && (action.ActionType == PlayerActionType.SHOOT_BALL || action.ActionType == PlayerActionType.TIMEOUT))
                {
                    break;
                }

                // NONE matches every type; otherwise only matching actions go back to their pool
                // and leave the queue.
                if (type == PlayerActionType.NONE || type == action.ActionType)
                {
                    ReturnAction(action);
                    m_list.RemoveAt(i);
                }
            }
        }
    }

    public void ClearAll()
    {
        if (m_list == null)
        {
            return;
        }

        // Every action goes back to its pool before the list is emptied, so the objects are kept
        // for reuse.
        foreach (QueueAction el in m_list)
        {
            ReturnAction(el);
        }

        m_list.Clear();
    }

    public void ReturnAction(QueueAction action)
    {
        // ShootBallAction is tested before AimBallAction because it derives from it; in the other
        // order, shoot actions would land in the aim pool. Any other type is only logged and is
        // not pooled.
        if (action is PlaceBallAction)
        {
            m_placeBallPool.CheckIn((PlaceBallAction)action);
        }
        else if (action is ShootBallAction)
        {
            m_shootBallPool.CheckIn((ShootBallAction)action);
        }
        else if (action is AimBallAction)
        {
            m_aimBallPool.CheckIn((AimBallAction)action);
        }
        else if (action is TimeoutAction)
        {
            m_timeoutPool.CheckIn((TimeoutAction)action);
        }
        else
        {
            Debug.LogError("[GameActionQueue] Unknown action type returned: " + action.ActionType + ": " + action.GetType());
        }
    }

    public void PlaceBall(string gamePlayerKey, Vec3Int ballPos)
    {
        // Placing a ball first drops this player's actions queued since their last shot or
        // timeout, so stale aims are not replayed after the placement.
        ClearForPlayer(gamePlayerKey, PlayerActionType.NONE, true);

        PlaceBallAction action = m_placeBallPool.CheckOut();
        action.GamePlayerKey = gamePlayerKey;
        action.BallPos = ballPos;

        _addAction(action);
    }

    public void AimBall(string gamePlayerKey, Vec3Int aimDir, int forcePC)
    {
        AimBallAction action = m_aimBallPool.CheckOut();
        action.GamePlayerKey = gamePlayerKey;
        action.Dir = aimDir;
        action.Force = forcePC;
        
        _addAction(action);
    }

    public void ShootBall(string gamePlayerKey, Vec3Int shootDir, int force, List<object> ballStates)
    {        
        ShootBallAction action = m_shootBallPool.CheckOut();
        action.GamePlayerKey = gamePlayerKey;
        action.Dir = shootDir;
        action.Force = force;
        action.BallStates = ballStates;

        _addAction(action);
    }

    public void Timeout(string gamePlayerKey, bool wasAiming)
    {
        TimeoutAction action = m_timeoutPool.CheckOut();
        action.GamePlayerKey = gamePlayerKey;
        action.WasAiming = wasAiming;
        
        _addAction(action);
    }

    private void _addAction(QueueAction action)
    {
        // The signal fires after the append, so a handler that checks HasAction or calls GetNext
        // already sees the new action.
        m_list.Add(action);

        if (SignalOnAction != null)
        {
            SignalOnAction();
        }
    }

    #endregion - Public
}
