/*
 * Asks Gem.Catapult to switch the player's ball skin and, when the reply arrives, applies the
 * returned graphics to the local player. ChangeBall rejects products whose Type is not 3 before
 * publishing. _onChangeBall looks up the returned key in Gem.LocalDB, then updates the player's
 * ball and score colour. SignalOnChangeBall gets null for a rejected product or an unresolved
 * reply, but no call at all if Main, its Player, Gem or Gem.LocalDB is missing.
 */
using System;
using ObvoVan;
using UnityEngine;

/*
 * Manages the communication regarding ball graphics with the catapult server
 */
public class BallCatapultConnection
{
    public delegate void SignalOnChangeBallHandler(InGameProduct graphics);
    public SignalOnChangeBallHandler SignalOnChangeBall;

    public BallCatapultConnection() {}

    public void Destroy()
    {
        this.SignalOnChangeBall = null;
    }

    public bool ChangeBall(InGameProduct newGraphics)
    {
        // Only Type 3 is accepted. Anything else signals null at once and returns false without
        // publishing.
        if (newGraphics.Type != 3) {
            Debug.LogError("[BallCatapultConnection] Can't change the ball graphics to " + newGraphics + ", as it's not a BALL_SKIN type");
            if (this.SignalOnChangeBall != null) {
                this.SignalOnChangeBall(null);
            }
            return false;
        }

        // Only the product's Key is sent. The handler expects the reply's attachment to be a
        // string key.
        bool success = Gem.Catapult.Publish("com.obvovan.microgolfmulti.server.event.ball.ChangeBall", newGraphics.Key,
                                                        new CCallback.OnCatapultEventHandler(this._onChangeBall));
        return success;
    }

    private void _onChangeBall(CEventDTO dto)
    {
        String ballGraphicsKey = null;
        if (dto.Validate<String>(true, true)) {
            ballGraphicsKey = (String)dto.Attachment;
        }

        // This early return also skips SignalOnChangeBall, so a subscriber waiting on it gets no
        // call in this case.
        if (!Main.HasInstance || Main.instance.Player == null || !Gem.HasInstance || Gem.LocalDB == null) {
            return;
        }

        // Get the graphics again and update the player's ball and scores colour
        InGameProduct graphics = (ballGraphicsKey != null ? Gem.LocalDB.Get<InGameProduct>(ballGraphicsKey) : null);
        if (graphics != null)
        {
            Main.instance.Player.PlayerBall.ChangeBallGraphics(graphics);
            // The score colour is rebuilt from the new graphics' SpriteColour so it matches the
            // ball.
            Main.instance.Player.CurrentPlayerColour = new PlayerScoresColoursCustom(graphics.SpriteColour);
        }
        else
        {
            // The two logs separate a reply that failed validation from a key that Gem.LocalDB
            // could not resolve.
            if (ballGraphicsKey == null)
            {
                Debug.LogError("[BallCatapultConnection] Couldn't change our ball graphics");
            }
            else
            {
                Debug.LogError("[BallCatapultConnection] Can't get the InGameProduct for the key " + ballGraphicsKey);
            }
        }

        if (this.SignalOnChangeBall != null) {
            this.SignalOnChangeBall(graphics);
        }
    }
}
