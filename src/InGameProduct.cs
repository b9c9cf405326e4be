using System;

using Newtonsoft.Json;
using UnityEngine;

using ObvoVan;

public class InGameProduct : CEntity, IComparable
{
    public string SpriteName;
    public string SpritesheetName;
    public long SpriteColourRaw;
    public int Type;
    public int PriceMoneyType;
    public int PriceAmount;
    public Vec3Int InGameRotation;

    /** Constructor */
    public InGameProduct()
    {
        ServerClassName = "com.obvovan.microgolfmulti.server.model.purchase.InGameProduct";
    }

    /** Retrieve our colour as a unity color */
    public Color SpriteColour { get { return ColourUtil.FromFlashRGB(SpriteColourRaw); } }

    /** The URL to get the png to retrieve the sprite from the spritesheet */
    public string ResourcesURL { get { return BallConstants.BALL_SPRITESHEET_PATH + SpritesheetName + "/" + SpriteName; } }

    /** @returns the texture we load and cache on the phone */
    public Texture2D Texture { get { return Texture2DUtil.Load(ResourcesURL, null); } }

    /** @returns the sprite from the spritesheet */
    public Sprite Sprite
    {
        get
        {
            Sprite sprite = SpriteUtil.LoadSprite(BallConstants.BALL_SPRITESHEET_PATH + SpritesheetName, SpriteName);

            // Sanity check
            if (sprite == null)
                Debug.LogWarning("[InGameProduct] Can't get the Sprite for " + this + ", spritesheet: '" + BallConstants.BALL_SPRITESHEET_PATH + SpritesheetName + "', sprite: '" + SpriteName + "'");

            // Return the sprite so we can access it. May be null if we can't access it.
            return sprite;
        }
    }

    /** @returns the value we get out of our Key for our in game product - or 0 if we aren't a power or accuracy booster */
    public int BallUpgradeValue
    {
        // Cached after the first read; Key and Type changes after that aren't seen.
        get
        {
            // Check if we can retrieve it
            if (m_ballValue == -1)
            {
                // If we aren't in power or accuracy, we don't have one
                if (Type != (int)InGameProductType.BALL_POWER && Type != (int)InGameProductType.BALL_PRECISION)
                {
                    m_ballValue = 0;
                    return m_ballValue;
                }

                // Get our type first
                string key = (Type == (int)InGameProductType.BALL_POWER) ? M_PREFIX_KEY_POWER : M_PREFIX_KEY_PRECISION;

                // Find the stub
                int indexPower = Key.IndexOf(key);
                // A missing prefix falls back to parsing from the start of the key, which normally
                // fails and leaves 0.
                if (indexPower == -1)
                {
                    Debug.LogError("[InGameProduct] Can't find the stub '" + key + "' in the key " + Key + ", when calculating the BallUpgradeValue");
                    indexPower = 0;
                }

                // Chop out the remainder
                string cutOutName = Key.Substring(indexPower + key.Length);

                // Now get the int from the string remaining
                if (!Int32.TryParse(cutOutName, out m_ballValue))
                    Debug.LogError("[InGameProduct] Couldn't get the ball upgrade value from " + this);
            }

            // Return our ball upgrade value
            return m_ballValue;
        }
    }

    /** Compares this object with another object */
    public int CompareTo(object obj)
    {
        // Make sure we're the same type (can't compare with this object otherwise)
        InGameProduct other = obj as InGameProduct;
        // Anything that isn't an InGameProduct sorts after this one.
        if (other == null)
            return -1;

        // Check the type
        if (Type != other.Type)
            return (Type < other.Type) ? -1 : 1;

        // Check the price money type
        if (PriceMoneyType != other.PriceMoneyType)
            return (PriceMoneyType < other.PriceMoneyType) ? -1 : 1;

        // Check the price amount
        if (PriceAmount != other.PriceAmount)
            return (PriceAmount < other.PriceAmount) ? -1 : 1;

        // We're equal, sort by key
        return String.Compare(Key, other.Key, true); // True == ignoreCase
    }

    /** Converts this object to a string */
    public override string ToString()
    {
        // Sort order is Type, then money type, then price, then key ignoring case.
        return String.Format("[InGameProduct key: {0}, type: {1}, price: {2} {3}]", Key, (InGameProductType)Type, PriceAmount, (MoneyType)PriceMoneyType);
    }


    // ----------------------------- //
    // Constants
    private const string M_PREFIX_KEY_POWER = "UpgradePower";
    private const string M_PREFIX_KEY_PRECISION = "UpgradePrecision";


    // ----------------------------- //
    // Protected & private vars

    /// For our power/accuracy boosters - this will be -1 if we haven't tried to calculate it yet, and 0 if we don't have one
    private int m_ballValue = -1;
}
