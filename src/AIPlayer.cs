using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ObvoVan;

public class AIPlayer : GamePlayer
{
    // Constants

    // How many tiles needs to travel the ball to make it move with power 100%
    private const float M_NUM_TILES_AT_100PC_FORCE = 44f;

    // Members

    private AIFakeCatapultConnection m_catapult;
    private Coroutine m_aiCoroutine;
    private Game m_game;

    /// <summary>
    /// One DTO instance is reused for every action sent, so each send overwrites the previous
    /// payload before it is handed to the catapult.
    /// </summary>
    private NotifyPlayerActionDTO m_notifyActionDTO;

    private Tween m_tweenForce;
    private Tween m_tweenDir;

    private bool m_isAiming;
    private float m_currAimTime;
    private float m_maxAimTime;

    private List<AITargetLevel> m_targetLevels;

    private bool m_chatHasSaidHello;
    private bool m_chatHasSaidGoodLuck;
    private bool m_chatHasSaidLucky;
    private bool m_chatHasSaidWellPlayed;
    private bool m_chatHasSaidThanks;
    private bool m_playerHasGivenCompliment;

    #region - Constructor

    public AIPlayer() : base()
    {
        m_catapult = new AIFakeCatapultConnection();

        m_notifyActionDTO = new NotifyPlayerActionDTO();
        // Flags every action from this player as simulated rather than coming from a real
        // connection.
        m_notifyActionDTO.IsForSimulation = true;

        m_tweenDir = new Tween();

        m_tweenForce = new Tween();
        // Finishing the force tween is what fires the shot, so the force tween's duration decides
        // when the AI shoots.
        m_tweenForce.SignalOnFinished += _onFinishedForceTween;

        // Init target levels
        m_targetLevels = new List<AITargetLevel>(2);
        AITargetLevel levelData = null;

        levelData = new AITargetLevel("Level1");
        // Arguments are top row, left column, bottom row, right column, then aim row, aim column
        // and force; a force of -1 leaves the force to be chosen later.
        levelData.AddArea(1, 1, 13, 28, 6, 29, -1);
        levelData.AddArea(1, 29, 8, 31, 8, 32, 0.2f);
        levelData.AddArea(6, 29, 8, 31, 7, 32, 0.1f);
        levelData.AddArea(1, 32, 8, 38, 16, 30, 0.5f);
        levelData.AddArea(14, 1, 24, 17, 24, 19);
        levelData.AddArea(14, 12, 19, 18, 24, 18, 0.4f);
        levelData.AddArea(14, 19, 15, 19, 15, 18, 0.2f);
        levelData.AddArea(20, 18, 20, 20, 24, 24, -1);
        // Forces are consumed by shot index: the first shot on this level uses 0.5 and the second
        // 0.2, as long as no area force was found first.
        levelData.AddForce(0.5f);
        levelData.AddForce(0.2f);
        m_targetLevels.Add(levelData);

        levelData = new AITargetLevel("Level2");
        // When the ball is inside several overlapping areas, GetAimTile keeps the last matching
        // one, so the order of these calls matters.
        levelData.AddArea(10, 24, 14, 26, 9, 38, 1f);
        levelData.AddArea(9, 27, 11, 33, 15, 38, 1f);
        levelData.AddArea(12, 27, 15, 33, 9, 38, 1f);
        levelData.AddArea(9, 34, 12, 38, 1, 27, 1f);
        levelData.AddArea(13, 34, 15, 38, 24, 27, 1f);
        levelData.AddArea(1, 10, 8, 38, 8, 9);
        levelData.AddArea(16, 10, 24, 38, 16, 9);
        levelData.AddArea(9, 16, 12, 17, 7, 16, 0.4f);
        levelData.AddArea(13, 16, 15, 17, 17, 16, 0.4f);
        levelData.AddArea(9, 18, 12, 22, 1, 12, 1f);
        levelData.AddArea(13, 18, 15, 22, 24, 12, 1f);
        levelData.AddArea(1, 6, 6, 9, 11, 1);
        levelData.AddArea(7, 8, 8, 9, 10, 8, 0.25f);
        levelData.AddArea(9, 9, 9, 9, 10, 9, 0.15f);
        levelData.AddArea(16, 6, 24, 9, 12, 1);
        levelData.AddArea(16, 1, 24, 5, 13, 10);
        m_targetLevels.Add(levelData);

        // Level names must match CurrLevel.Name exactly, or this data is never picked up.
        levelData = new AITargetLevel("Level175");
        levelData.AddArea(1, 1, 6, 21, 3, 22);
        levelData.AddArea(1, 22, 6, 22, 1, 23);
        levelData.AddArea(1, 23, 6, 23, 1, 24);
        levelData.AddArea(1, 24, 6, 24, 1, 25);
        levelData.AddArea(1, 25, 6, 28, 1, 29);
        levelData.AddArea(1, 29, 7, 31, 8, 30);
        levelData.AddArea(1, 32, 7, 38, 8, 30);
        levelData.AddArea(8, 19, 13, 38, 11, 18);
        levelData.AddArea(8, 16, 13, 18, 8, 15);        
        levelData.AddArea(8, 12, 13, 15, 8, 11);
        levelData.AddArea(8, 9, 14, 11, 15, 10);
        levelData.AddArea(8, 1, 14, 8, 15, 8);
        levelData.AddArea(15, 1, 19, 15, 22, 36);
        levelData.AddArea(20, 1, 24, 15, 20, 36);
        levelData.AddForce(0.92f);
        levelData.AddForce(0.55f);
        levelData.AddForce(0.6f);
        levelData.AddForce(0.6f);
        levelData.AddForce(0.8f);
        levelData.AddForce(0.5f);
        m_targetLevels.Add(levelData);

        SignalOnTimeoutStart += _onTimeoutStart;

        StateTakeShot stateTakeShot = Gem.FSM.GetState<StateTakeShot>();
        // Aim updates are sent every m_maxAimTime seconds; 0.25 is used when the shot state is
        // unavailable.
        m_maxAimTime = stateTakeShot != null ? stateTakeShot.AimUpdateEPS : 0.25f;
    }

    #endregion - Constructor

    #region - Public

    /// <summary>
    /// Creates a new AIPlayer
    /// </summary>
    /// <returns></returns>
    public static AIPlayer Create()
    {
        // We're not using the Player Pool, as the AI will be pushed to the main of the Session, so we don't need to worry about resetting
        // data when the Session is dead, only when the AI joins a new Session (which doesn't happen often)
        AIPlayer ai = new AIPlayer();
        ai.Key = "Player.AIPlayer";
        ai.IsConnected = true;
        ai.IsAvailabeForMatch = true;
        ai.GolfUID = -1;
        ai.ImageURL = "Avatars/avatar_ai";
        ai.CurrXP = 10;
        ai.GolfNickname = Gem.Localise.Get(LocaliseConstants.AI_PLAYER_NAME);

        ai.PlayerBall = PlayerBall.DEFAULT;

        // Falls back to a fixed name when localisation returns nothing.
        if (string.IsNullOrEmpty(ai.GolfNickname))
        {
            ai.GolfNickname = "Bert";
        }

        return ai;
    }

    public override void Destroy()
    {
        base.Destroy();

        // The coroutine runs on Gem's instance rather than on this object, so it has to be stopped
        // there explicitly or it keeps running after Destroy.
        if (Gem.HasInstance && m_aiCoroutine != null)
        {
            Gem.instance.StopCoroutine(m_aiCoroutine);
        }

        if (m_game != null)
        {
            // Unsubscribes so the game no longer holds a reference to this AI through its chat
            // signal.
            m_game.SignalOnAddChatMsg -= _onChatMsgInGame;
        }

        if (m_tweenDir != null)
        {
            m_tweenDir.Destroy();
        }

        if (m_tweenForce != null)
        {
            m_tweenForce.Destroy();
        }

        m_catapult = null;
        m_aiCoroutine = null;
        m_game = null;
        m_notifyActionDTO = null;
    }

    public void JoinGame(Game game)
    {
        m_game = game;

        if (m_catapult != null)
        {
            m_catapult.JoinGame(this, m_game);
        }

        // Subscribes after the catapult has joined. Calling JoinGame twice without Destroy in
        // between adds the handler twice.
        m_game.SignalOnAddChatMsg += _onChatMsgInGame;
    }

    /// <summary>
    /// Must be called every frame by the owner; this class is not a MonoBehaviour.
    /// </summary>
    public void Update()
    {
        // We don't control the player when AI - we just control the flow of things

        if (m_isAiming)
        {
            // Update tweens
            if (m_tweenForce != null && !m_tweenForce.IsFinished)
            {
                m_tweenForce.Update();
            }

            if (m_tweenDir != null && !m_tweenDir.IsFinished)
            {
                m_tweenDir.Update();
            }

            // Check if we need to update the aim
            m_currAimTime += Time.deltaTime;

            // Subtracts rather than resetting to zero so leftover time carries over; a 0.3s frame
            // with a 0.25s interval leaves 0.05s toward the next send.
            if (m_currAimTime >= m_maxAimTime)
            {
                m_currAimTime -= m_maxAimTime;
                _sendAimBallMsg();
            }
        }
        else
        {
            // Thanks are only sent while not aiming, and only when hello was said; the flag is set
            // either way so this branch runs once.
            if (m_playerHasGivenCompliment && !m_chatHasSaidThanks)
            {
                if (m_chatHasSaidHello)
                {
                    Gem.instance.StartCoroutine(_sendChatMsg(ChatMsgType.THANK_YOU, 1f));
                }
                m_chatHasSaidThanks = true;
            }
        }
    }

    #endregion - Public

    #region - Private

    // Start playing if we haven't done so yet
    private void _onTimeoutStart(GamePlayer gamePlayer, float secs)
    {
        // The timeout handler is added each turn and removed inside _onTimeout, so it fires at
        // most once per subscription.
        SignalOnTimeout += _onTimeout;

        m_aiCoroutine = Gem.instance.StartCoroutine(_startMyTurn(secs));
    }

    // Emulates the actual decision making time and the delay of the real player's actions 
    private IEnumerator _startMyTurn(float secs)
    {
        bool shouldPlaceBall = Ball.IsDead;

        // The think time is 0.25 to 0.75s, raised to 0.375 to 1.125s when the ball must be placed
        // first.
        float thinkTime = 0.25f + Random.Range(0f, 0.5f);
        if (shouldPlaceBall)
        {
            thinkTime = thinkTime * 1.5f;
        }

        yield return new WaitForSeconds(thinkTime);

        StateLoadLevel stateLoadLevel = Gem.FSM.GetState<StateLoadLevel>();
        Vector3 defaultStartPos = stateLoadLevel.DefaultStartingPos;
        Vector3 holePos = stateLoadLevel.FirstHolePos;

        if (shouldPlaceBall)
        {
            bool success = _chooseStartingPoint(defaultStartPos);

            if (!success)
            {
                // After we've tried to place the ball somewhere it's pretty useless to continue playing; we here should be fairly sure that we can't place
                // the ball anymore - so we'll just simply quit the rest of the round
                yield break;
            }
        }

        // Aiming stops if placement left the ball dead or the ball is already in the hole; Update
        // then does nothing until the next turn.
        m_isAiming = !Ball.IsDead && !Ball.IsFullyPutted;
        m_currAimTime = 0;

        if (m_isAiming)
        {
            _chooseAim(holePos, secs);
        }
    }

    private bool _chooseStartingPoint(Vector3 defaultStartPos)
    {
        // Fetch all other player balls so we don't overlap with other players
        List<Ball> otherPlayerBalls = new List<Ball>();
        foreach (GamePlayer player in m_game.Players)
        {
            if (player != this)
            {
                otherPlayerBalls.Add(player.Ball);
            }
        }

        Transform parentToLocalize = Ball.BallTransform.parent;
        Vector3 testStartPos = parentToLocalize.TransformPoint(defaultStartPos);
        // Z = 3 matches the depth used for every other test and placement position in this method.
        testStartPos.z = 3f;

        bool res = false;

        // 1. Try to put the ball on the default start position
        if (Ball.CanPlaceBall(testStartPos, otherPlayerBalls))
        {
            _sendPlaceBallMsg();
            res = true;
        }
        // 2. We couldn't place it there -> pick an alternative place around another player's ball
        else
        {
            Debug.LogWarning("[AIPlayer] Can't choose the default start position, as there already a player there, searching for a better place");

            int numTries = 0;
            // Assumes at least one other player exists; with no other balls this indexes an empty
            // list.
            Vector3 otherBallPos = otherPlayerBalls[0].BallTransform.localPosition;  // Just take the first player's position, no biggie

            // At most 10 random points on a 5-unit circle around that ball are tried, each snapped
            // to the closest start-area tile.
            while (numTries < 10)
            {
                float angle = Random.Range(0, 2f * Mathf.PI);
                float length = 5f;      // Eh, that should be the distance from the ball in tiles to ensure that no player will overlap
                Vector2 testPos = new Vector2(otherBallPos.x + Mathf.Cos(angle) * length, otherBallPos.y + Mathf.Sin(angle) * length);

                Tile startTile = m_game.CurrLevel.GetTile(testPos.x, testPos.y);
                Tile closestTile = m_game.CurrLevel.GetClosestStartAreaTile(startTile, ref testPos);

                if (closestTile != null)
                {
                    testStartPos = parentToLocalize.TransformPoint(new Vector3(testPos.x, testPos.y, 3f));

                    if (Ball.CanPlaceBall(testStartPos, otherPlayerBalls))
                    {
                        _sendPlaceBallMsg();
                        res = true;
                        break;
                    }
                }

                numTries++;
            }
        }

        // 3. Err - we couldn't place the ball anywhere :( -> move it out of the level and time out
        if (!res)
        {
            // The ball is moved far off the level so it cannot collide with the others while the
            // turn times out.
            Ball.BallTransform.position = new Vector3(-10f, -10f, 3f);
            Debug.LogWarning("[AIPlayer] Can't find a start place; timing out");
        }

        return res;
    }

    private void _chooseAim(Vector3 holePos, float secs)
    {
        float deltaBeforeBall = 0f;

        // If we're the first player we'll say hello as well
        if (Ball.CurrNumShots == 0 && !m_chatHasSaidHello)
        {
            Gem.instance.StartCoroutine(_sendChatMsg(ChatMsgType.HELLO, 1.5f));
            m_chatHasSaidHello = true;
            // These deltas lengthen the aim tween so the chat bubble shows before the shot; hello
            // adds 3s.
            deltaBeforeBall = 3f;
        }
        // GL message doesn't have to be synced
        else if (!Main.instance.Player.Ball.IsFullyPutted && !m_chatHasSaidGoodLuck && m_game.CurrLevelIndex == 0)
        {
            Gem.instance.StartCoroutine(_sendChatMsg(ChatMsgType.GOOD_LUCK, 0.5f));
            m_chatHasSaidGoodLuck = true;
            deltaBeforeBall = 1.5f;
        }
        // But the reactions has to be synced
        else if (Main.instance.Player.Ball.IsFullyPutted)
        {
            // Each reaction is said at most once per game: a hole-in-one gets "lucky", more shots
            // get "nice game".
            if (!m_chatHasSaidWellPlayed || !m_chatHasSaidLucky)
            {
                // Congratulate the player for a lucky shot
                if (Main.instance.Player.Ball.CurrNumShots == 1 && !m_chatHasSaidLucky)
                {
                    Gem.instance.StartCoroutine(_sendChatMsg(ChatMsgType.LUCKY_SHOT, 0.5f));
                    m_chatHasSaidLucky = true;
                    deltaBeforeBall = 1.5f;
                }
                // Congratulate the player for a nice shot
                else if (Main.instance.Player.Ball.CurrNumShots > 1 && !m_chatHasSaidWellPlayed)
                {
                    Gem.instance.StartCoroutine(_sendChatMsg(ChatMsgType.NICE_GAME, 0.5f));
                    m_chatHasSaidWellPlayed = true;
                    deltaBeforeBall = 1.5f;
                }
            }
        }

        Vector3 startPos = Ball.BallTransform.localPosition;

        // Let's see if we know where should the ball aim towards
        AITargetLevel targetLevel = null;
        foreach (AITargetLevel level in m_targetLevels)
        {
            if (level.LevelName == m_game.CurrLevel.Name)
            {
                targetLevel = level;
                break;
            }
        }

        Tile currTile = null;
        Tile aimTile = null;
        float forcePC = -1f;
        bool findRandomTarget = true;

        // If we've found target data for this level try to see if we're inside a rectangle (target area)
        if (targetLevel != null)
        {
            currTile = m_game.CurrLevel.GetTile(startPos.x, startPos.y);
            if (currTile != null)
            {
                // Level 1 - first shot after the player has finished gets a fixed target
                if (m_game.CurrLevel.Name == "Level1" && Main.instance.Player.Ball.IsFullyPutted && Ball.CurrNumShots == 0)
                {
                    aimTile = m_game.CurrLevel.GetTile(24, 20);
                    forcePC = 0.85f + Random.Range(0f, 0.15f);
                    findRandomTarget = false;
                }
                else
                {
                    // Else try to find the area determined of the target level
                    aimTile = targetLevel.GetAimTile(m_game.CurrLevel, currTile, out forcePC);
                }
            }

            // If we didn't find a target tile - use the default one, but perhaps we'll have to force the ball
            if (findRandomTarget)
            {
                // When no area force applied, the scripted per-shot force list decides. A forcePC
                // from an area is overwritten here whenever a scripted force exists for this shot.
                float nextForce = targetLevel.GetForce(Ball.CurrNumShots);

                if (nextForce > 0)
                {
                    // forcePC will be set at a later stage then
                    forcePC = nextForce;
                    findRandomTarget = false;
                }
            }
        }

        Vector3 targetPos = holePos;

        if (aimTile != null)
        {
            float tileSize = m_game.CurrLevel.TileSizeUnity;
            // Aims at the tile centre, e.g. column 3 with tile size 2 gives x = 3*2 + 1 = 7.
            targetPos.x = aimTile.Col * tileSize + tileSize * 0.5f;
            targetPos.y = aimTile.Row * tileSize + tileSize * 0.5f;
        }

        // Determine the direction we have to send the ball towards
        Vector3 dir = targetPos - startPos;
        dir.z = 0f;
        dir.Normalize();

        // The random offset is ±10 degrees, but its unit vector is added to dir, so the tween
        // starts from a skewed, unnormalised direction and eases back to dir.
        float angleRad = (-10f + Random.Range(0, 20f)) * Mathf.Deg2Rad;          // Allow some variations in the end result though
        Vector3 startDir = new Vector3(dir.x + Mathf.Cos(angleRad), dir.y + Mathf.Sin(angleRad));

        // Determine PC force to use: if we've a okay force already stored let's use that instead
        if (findRandomTarget && forcePC <= 0)
        {
            // Scores use level index 0 whatever the current level is.
            int playerPoints = Main.instance.Player.GetScoreForLevel(0);
            int compPoints = GetScoreForLevel(0);

            // Level 2 is a bit "weird" - we need to figure out how hard to kick the ball without relying on level-specific data
            bool isSpecialCase = m_game.CurrLevelIndex == 1 && playerPoints == 1 && compPoints == 0;
            if (isSpecialCase)
            {
                // Simple way for now - we just measure the distance directly to the target and calculate a standard percentual force - opposed to bouncing it off the walls
                float dist = Vector2.Distance(targetPos, Ball.BallTransform.localPosition);
                float numTiles = dist / m_game.CurrLevel.TileSizeUnity;
                // Maps distance to force linearly; 22 tiles gives 22/44 = 0.5, then ×1.4 = 0.7.
                forcePC = numTiles / M_NUM_TILES_AT_100PC_FORCE;
                forcePC *= 1.4f;        // A bit of force to get it across the lava

                // If we're running on a sand block that we've specified as the target we need to modify the force, or the ball will land on the sand instead of traveling across it
                if (currTile != null && currTile.Type == TileType.SAND)
                {
                    forcePC *= 3f;
                }

                // Clamped to 0.1..1, so a very short or very long distance still sends a usable
                // force.
                forcePC = (forcePC < 0.1f) ? 0.1f : ((forcePC > 1f) ? 1f : forcePC);
            }
            else
            {
                forcePC = 0.5f + Random.Range(0f, 0.5f);
            }
        }

        // Tween it and notify the player ball has been placed
        float minTiming = secs * 0.1f;
        // The start delay is 10–20% of the turn time; the force tween starts 1.4× later, so the
        // direction settles before the force finishes and triggers the shot.
        float timeStart = minTiming + Random.Range(0f, minTiming);
        float timeTransition = 0.5f + Random.Range(0f, 0.5f) + deltaBeforeBall;
        m_tweenDir.TweenVector3(startDir, dir, "easeOutBack", timeStart, timeTransition);
        m_tweenForce.TweenFloat(0, forcePC, "easeOutElastic", timeStart * 1.4f, timeTransition);
    }

    private void _onTimeout(GamePlayer gamePlayer)
    {
        SignalOnTimeout -= _onTimeout;

        Debug.LogWarning("[AIPlayer] We've timed out - shouldn't happen normally");
        m_notifyActionDTO.Timeout(m_game.Key, false);
        m_catapult.NotifyAction(m_notifyActionDTO, Key);
    }

    private void _onFinishedForceTween(Tween tween)
    {
        if (m_isAiming)
        {
            m_isAiming = false;
            _sendShootBallMsg();
        }
    }

    private void _sendPlaceBallMsg()
    {
        if (m_notifyActionDTO == null || m_catapult == null)
        {
            return;
        }

        Vec3Int vec = Ball.BallTransform.localPosition;

        m_notifyActionDTO.PlaceBall(m_game.Key, vec);
        m_catapult.NotifyAction(m_notifyActionDTO, Key);
    }

    private void _sendAimBallMsg()
    {
        if (m_notifyActionDTO == null || m_catapult == null)
        {
            return;
        }

        Vec3Int aimDir = m_tweenDir.CurrVal.normalized;

        float forcePC = m_tweenForce.CurrValF;
        // Clamped because easeOutElastic overshoots both below 0 and above 1.
        forcePC = (forcePC < 0f ? 0f : (forcePC > 1f ? 1f : forcePC));
        int forcePCServerInt = FloatExtensions.ToServerInt(forcePC);

        m_notifyActionDTO.AimBall(m_game.Key, aimDir, forcePCServerInt);
        m_catapult.NotifyAction(m_notifyActionDTO, Key);
    }

    private void _sendShootBallMsg()
    {
        if (m_notifyActionDTO == null || m_catapult == null)
        {
            return;
        }

        Vector3 vec = m_tweenDir.CurrVal.normalized;

        // PC Force
        float forcePC = m_tweenForce.CurrValF;
        forcePC = (forcePC < 0f ? 0f : (forcePC > 1f ? 1f : forcePC));

        // Diff force
        float diffForce = 0f;

        // Power Control feature! Calculate the diff force and how much we should aim down towards our target
        if (forcePC > PlayerBall.MaxPowerPrecisionPC)
        {
            // Force above the precision threshold maps 0..1 onto the remaining range toward max
            // power and adds up to 10 degrees of random spread, e.g. diffForce 0.5 gives ±2.5
            // degrees.
            diffForce = (forcePC - PlayerBall.MaxPowerPrecisionPC) / (PlayerBall.MaxPowerPC - PlayerBall.MaxPowerPrecisionPC);
            diffForce = (diffForce < 0 ? 0 : (diffForce > 1 ? 1 : diffForce));

            // Calculate the max width of the diff and get a random value in that width - then we can spread the angle towards our target in both
            // directions
            float angleWidthDeg = 10f;
            float angle = angleWidthDeg * diffForce;
            float rndAngle = (-angle * 0.5f + Random.value * angle) * Mathf.Deg2Rad;

            // Rotate the aiming dir by the random angle
            float angleSin = Mathf.Sin(rndAngle);
            float angleCos = Mathf.Cos(rndAngle);

            // Apply the rotation to the vector - which will be pushed to the aim dir
            float newX = vec.x * angleCos - vec.y * angleSin;
            float newY = vec.x * angleSin + vec.y * angleCos;

            // Voila!
            vec.x = newX;
            vec.y = newY;
        }

        // Combined force
        float combinedPowerPC = forcePC * PlayerBall.MaxPowerPrecisionPC + diffForce * (PlayerBall.MaxPowerPC - PlayerBall.MaxPowerPrecisionPC);
        int serverForce = FloatExtensions.ToServerInt(18000f * combinedPowerPC);         // want int in the end anyway ;)

        m_notifyActionDTO.ShootBall(m_game.Key, vec, serverForce, m_game.FixBallStates());
        m_catapult.NotifyAction(m_notifyActionDTO, Key);
    }

    private IEnumerator _sendChatMsg(ChatMsgType type, float delay)
    {
        yield return new WaitForSeconds(delay);

        // Destroy may have run during the delay; the null catapult marks that.
        if (m_catapult == null)
        {
            yield break;
        }

        m_catapult.Chat(m_game, GolfUID, type);
    }

    // Keep track of the chat messages to know when the player has given a compliment
    private void _onChatMsgInGame(ChatMsgType chat, long senderUID)
    {
        bool isPlayersMsg = senderUID == Main.instance.Player.GolfUID;
        // Only the local human player's messages count, and only the first compliment is recorded.
        if (!isPlayersMsg || m_playerHasGivenCompliment)
        {
            return;
        }

        if (chat == ChatMsgType.GOOD_GAME || chat == ChatMsgType.NICE_TRIED || chat == ChatMsgType.NICE_GAME)
        {
            m_playerHasGivenCompliment = true;
        }
    }

    #endregion - Private
}
