/*
 * Describes one ball: which graphics product it uses and its maximum power and precision, stored
 * as server integers and read back as client floats. Default graphics for the main player and for
 * opponents are built lazily into static fields. Each is looked up in Gem.LocalDB first, then
 * built in code and added there if absent. Clear drops the cached graphics so the next access
 * repeats the lookup. Graphics turns the key into a product, and the two GetBallGraphics methods
 * pick skins so that an opponent with no key, or with the main player's key, is shown with the
 * other default.
 */
using System;
using ObvoVan;

public class PlayerBall : CDTOBase {
    private static InGameProduct m_defaultBallGraphics;
    private static InGameProduct m_defaultBallGraphicsOpp;
    private static PlayerBall m_defaultBall = null;
    /// <summary>
    /// Built once and never reset by Clear, so its key is whatever DEFAULT_GRAPHICS.Key was at
    /// first access.
    /// </summary>
    public static PlayerBall DEFAULT {
        get {
            if (m_defaultBall == null) {
                m_defaultBall = new PlayerBall();
                m_defaultBall.CurrBallGraphicsKey = DEFAULT_GRAPHICS.Key;
                // Fractions are converted with ToServerInt; MaxPowerPC and MaxPowerPrecisionPC
                // convert them back with ToClientFloat.
                m_defaultBall.MaxPowerPCI = FloatExtensions.ToServerInt(1f);
                m_defaultBall.MaxPowerPrecisionPCI = FloatExtensions.ToServerInt(0.8f);
            }
            return m_defaultBall;
        }
    }
    public static InGameProduct DEFAULT_GRAPHICS {
        get {
            if (m_defaultBallGraphics == null) {

                // LocalDB is consulted only when Gem exists; otherwise the fallback below is
                // always built.
                m_defaultBallGraphics = Gem.HasInstance && Gem.LocalDB != null ? Gem.LocalDB.Get<InGameProduct>(BallConstants.DEFAULT_BALL_GRAPHICS_KEY) : null;

                // The fallback is built in code with the default key, sprite and spritesheet so a
                // ball always has graphics.
                if (m_defaultBallGraphics == null) {
                    UnityEngine.Debug.LogWarning("[PlayerBall] Can't find the default ball graphics in the LocalDB, adding them");
                    m_defaultBallGraphics = new InGameProduct();
                    m_defaultBallGraphics.Key = BallConstants.DEFAULT_BALL_GRAPHICS_KEY;
                    m_defaultBallGraphics.SpriteColourRaw = 3374066;
                    m_defaultBallGraphics.SpriteName = BallConstants.DEFAULT_PLAYER_BALL;
                    m_defaultBallGraphics.SpritesheetName = BallConstants.DEFAULT_BALL_SPRITESHEET;

                    // Adding it to LocalDB lets later Get calls find it after Clear empties the
                    // static cache.
                    if (Gem.HasInstance && Gem.LocalDB != null) {
                        Gem.LocalDB.Add(m_defaultBallGraphics);
                    }
                }
            }
            return m_defaultBallGraphics; 
        }
    }

    public static InGameProduct DEFAULT_GRAPHICS_OPPONENT {
        get {
            if (m_defaultBallGraphicsOpp == null) {

                // Same lookup-then-build pattern as DEFAULT_GRAPHICS, keyed by the opponent
                // default key.
                m_defaultBallGraphicsOpp = Gem.HasInstance && Gem.LocalDB != null ? Gem.LocalDB.Get<InGameProduct>(BallConstants.DEFAULT_BALL_GRAPHICS_OPP_KEY) : null;
                if (m_defaultBallGraphicsOpp == null) {
                    UnityEngine.Debug.LogWarning("[PlayerBall] Can't find the default ball opponent graphics in the LocalDB, adding them");
                    m_defaultBallGraphicsOpp = new InGameProduct();
                    m_defaultBallGraphicsOpp.Key = BallConstants.DEFAULT_BALL_GRAPHICS_OPP_KEY;
                    m_defaultBallGraphicsOpp.SpriteColourRaw = 15760508;
                    m_defaultBallGraphicsOpp.SpriteName = BallConstants.DEFAULT_OPPONENT_BALL;
                    m_defaultBallGraphicsOpp.SpritesheetName = BallConstants.DEFAULT_BALL_SPRITESHEET;

                    if (Gem.HasInstance && Gem.LocalDB != null) {
                        Gem.LocalDB.Add(m_defaultBallGraphicsOpp);
                    }
                }
            }
            return m_defaultBallGraphicsOpp;
        }
    }

    public static void Clear() {
        // m_defaultBall is not cleared here.
        m_defaultBallGraphics = null;
        m_defaultBallGraphicsOpp = null;
    }

    public string CurrBallGraphicsKey;
    public int MaxPowerPCI;
    public int MaxPowerPrecisionPCI;
    private InGameProduct m_graphics;
    public InGameProduct Graphics {
        get {
            // A null key or the default key resolves to the main default; the opponent default key
            // resolves to the opponent default. Both are checked before the per-ball cache.
            if (CurrBallGraphicsKey == null || CurrBallGraphicsKey == DEFAULT_GRAPHICS.Key) {
                return DEFAULT_GRAPHICS;
            }
            else if (CurrBallGraphicsKey == DEFAULT_GRAPHICS_OPPONENT.Key) {
                return DEFAULT_GRAPHICS_OPPONENT;
            }
            else if (m_graphics == null) { 
                // Loaded once from LocalDB and cached. When the product is missing, the default is
                // returned and nothing is cached, so each later access looks it up again.
                m_graphics = Gem.LocalDB.Get<InGameProduct>(CurrBallGraphicsKey);
                if (m_graphics == null) {
                    UnityEngine.Debug.LogError("[PlayerBall] Can't find the InGameProduct " + CurrBallGraphicsKey + " for our ball graphics");
                    return DEFAULT_GRAPHICS;
                }
            }
            return m_graphics;
        }
    }
    public float MaxPowerPC {
        get {
            return IntExtensions.ToClientFloat(MaxPowerPCI);
        }
    }
    public float MaxPowerPrecisionPC {
        get {
            return IntExtensions.ToClientFloat(MaxPowerPrecisionPCI);
        }
    }

    public bool IsAtMaxPower {
        get { 
            // Compares the raw server integer exactly with the constant, with no float tolerance.
            return MaxPowerPCI == BallConstants.MAX_POWER;
        }
    }

    public bool IsAtMaxPrecision {
        get { 
            return MaxPowerPrecisionPCI == BallConstants.MAX_PRECISION;
        }
    }

    public PlayerBall() {
			ServerClassName = "com.obvovan.microgolfmulti.server.model.user.PlayerBall";
    }



    public override void Destroy() {
        base.Destroy();
        // Drops the cached product; the key is kept, so Graphics can reload it.
        m_graphics = null;
    }


    public void ChangeBallGraphics(InGameProduct product) {
        // Only BALL_SKIN products are accepted; anything else is logged and ignored.
        if (product == null || product.Type != (int)InGameProductType.BALL_SKIN) {
            UnityEngine.Debug.LogError("[PlayerBall] Can't change our ball graphics to " + (product != null ? product.ToString() : "null") + 
            " as it's either null, or it's not a BALL_SKIN type");
            return;
        }

        // An unchanged key keeps the current cache.
        if (CurrBallGraphicsKey == product.Key) {
            return;
        }

        CurrBallGraphicsKey = product.Key;
        // The given product is cached directly, so Graphics does not need a LocalDB lookup for it.
        m_graphics = product;
    }


    public InGameProduct GetBallGraphicsForMainPlayer() {

        if (CurrBallGraphicsKey == null || CurrBallGraphicsKey == DEFAULT_GRAPHICS.Key) {
            return DEFAULT_GRAPHICS;
        }
        else if (CurrBallGraphicsKey == DEFAULT_GRAPHICS_OPPONENT.Key) {
            return DEFAULT_GRAPHICS_OPPONENT;
        }
        else {
            return Graphics;
        }
    }

    public InGameProduct GetBallGraphicsForOpponent(InGameProduct mainPlayersBallGraphics) {

        // Example: if the main player shows DEFAULT_GRAPHICS and this ball's key is null, the
        // opponent gets DEFAULT_GRAPHICS_OPPONENT. If both share custom skin X, the opponent gets
        // DEFAULT_GRAPHICS. The check compares against the cached DEFAULT_GRAPHICS object.
        if (CurrBallGraphicsKey == null || CurrBallGraphicsKey == mainPlayersBallGraphics.Key) {
            return mainPlayersBallGraphics == DEFAULT_GRAPHICS ? DEFAULT_GRAPHICS_OPPONENT : DEFAULT_GRAPHICS;
        }
        else {
            // A skin different from the main player's is shown as is.
            return Graphics;
        }
    }

	public override string ToString() {
		return string.Format("[PlayerBall: CurrBall: {0}, MaxPowerPC: {1}, MaxPrecisionPC: {2}]", CurrBallGraphicsKey, MaxPowerPC, MaxPowerPrecisionPC);
	}
}
