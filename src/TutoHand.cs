/*
 * Shows a tutorial hand image that switches between a finger-up and a finger-down sprite on
 * Release and Press. NextAnimState steps it through a cycle of animation states. Awake starts it
 * released in state NONE and caches the RectTransform that PosPixel reads.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutoHand : MonoBehaviour
{
    // Image finger animation
    public Sprite SpriteFingerUp;
    public Sprite SpriteFingerDown;
    public Image ImgHolder;

    // Current anim state
    public TutoHandAnimState CurrAnimState { get; private set; }     // Like directions right left up down
    private RectTransform m_rectTransform;

    #region - API

    public float Alpha
    {
        // Reads 0 when no image is assigned.
        get { return ImgHolder != null ? ImgHolder.color.a : 0f; }
    }

    // Pixel pos
    public Vector3 PosPixel
    {
        get
        {
            // Zero before Awake has cached the transform and after OnDestroy has cleared it.
            return m_rectTransform == null ? Vector3.zero : m_rectTransform.position;
        }
    }
    #endregion

    #region Unity + START / Destroy
    public void Awake()
    {
        Release();

        CurrAnimState = TutoHandAnimState.NONE;

        // Explicit cast: the object must have a RectTransform, or Awake throws.
        m_rectTransform = (RectTransform)transform;
    }

    public void OnDestroy()
    {
        SpriteFingerUp = null;
        SpriteFingerDown = null;
        ImgHolder = null;
        m_rectTransform = null;
    }
    #endregion

    #region Start and destroy

    public void Press()
    {
        if (ImgHolder != null && SpriteFingerDown != null)
        {
            ImgHolder.sprite = SpriteFingerDown;
        }
    }

    public void Release()
    {
        if (ImgHolder != null && SpriteFingerUp != null)
        {
            ImgHolder.sprite = SpriteFingerUp;
        }
    }

    public void NextAnimState()
    {
        CurrAnimState = CurrAnimState + 1;

        // Uses enum arithmetic and treats LEFT_RIGHT as the last state, so stepping past it wraps
        // back to NONE.
        if (CurrAnimState > TutoHandAnimState.LEFT_RIGHT)
        {
            CurrAnimState = TutoHandAnimState.NONE;
        }

        // Skip first
        if (CurrAnimState == TutoHandAnimState.ANDROID_BACK)
        {
            // A step that lands on ANDROID_BACK advances once more, so this method never leaves
            // the hand in that state.
            CurrAnimState = CurrAnimState + 1;
        }
          
    }

    #endregion
}
