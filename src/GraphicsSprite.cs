using System.Collections.Generic;
using UnityEngine;
using ObvoVan;

// Class Notes: This class controls the scaling, fading and rotation of any Sprite
public class GraphicsSprite
{
    // Public fields /////////////
    public Transform GraphicsSpriteTransform { get { return m_transform; } }
    public Renderer GraphicsSpriteRenderer { get { return m_renderer; } }

    // These are never public because we want to make sure we're restricting public access to the sprites values
    private Renderer m_renderer;
    private Transform m_transform;
    private Vector3 m_localScale = Vector3.one;
    private Vector3 m_parentScale = Vector3.one;

    private float m_maxAlpha = 1f;

    /// <summary>
    /// The setter scales relative to the starting local scale adjusted for the parent scale; the
    /// getter returns the raw local x scale, so get and set are not inverses when the two scales
    /// differ.
    /// </summary>
    public float Scale
    {
        get
        {
            return m_transform.localScale.x;
        }

        set
        {
            bool isSpriteRenderer = m_renderer is SpriteRenderer;

            value *= m_localScale.x / m_parentScale.x;
            m_transform.localScale = new Vector3(value, value, value);

            // If we're a sprite renderer, we always want to use a z value of 1, otherwise it's renderred behind everything, otherwise we want to apply same value to Z axis
            m_transform.localScale = new Vector3(value, value, isSpriteRenderer ? m_localScale.z : value);
        }
    }

    public Vector3 DefaultScaleV3
    {
        get { return m_localScale; }
    }

    public Vector3 Rotation
    {
        get { return m_transform != null ? m_transform.rotation.eulerAngles : Vector3.zero; }
        set
        {
            if(m_transform != null)
            {
                m_transform.rotation = Quaternion.Euler(value);
            }
        }
    }

    public float HighestColourComponent
    {
        get
        {
            // Accessing .material creates a per-renderer material instance in Unity.
            Color col = m_renderer.material.color;
            return Mathf.Max(col.r, Mathf.Max(col.b, col.g));
        }
    }

    public GraphicsSprite(Renderer renderer)
    {
        m_renderer = renderer;
        m_transform = m_renderer.transform;
        m_localScale = m_transform.localScale;
        m_parentScale = m_localScale;

        // The starting alpha becomes the upper limit for all later fades and resets.
        m_maxAlpha = m_renderer.material.color.a;
    }

    public GraphicsSprite(Renderer renderer, Vector3 parentScale)
        : this(renderer)
    {
        m_parentScale = parentScale;
    }

    public void Destroy()
    {
        m_renderer = null;
        m_transform = null;
    }

    /// <summary>
    /// pc sets r, g and b together: 0 is black and 1 is the original tint. The alpha is scaled by
    /// the starting alpha.
    /// </summary>
    public void FadeToBlack(float pc, float alpha = 1f)
    {
        m_renderer.material.color = new Color(pc, pc, pc, alpha * m_maxAlpha);
    }

    public void Reset(bool resetScale, bool resetColour)
    {
        if(resetScale)
        {
            m_transform.localScale = m_localScale;
        }

        if(resetColour)
        {
            m_renderer.material.color = new Color(1, 1, 1, m_maxAlpha);
        }
    }

    // Three phase death anim: New Level -> (Start Timer, anim starting) X seconds -> Ball Dead (Stop timer) -> Pause a moment (done in other class) -> Reset Level -> Ball Idle
    public void StartDeathAnim(float time, List<Tween> outTweens)
    {
        // Scales up to 1.5 times the starting scale while fading to alpha 0 over the same time;
        // the tweens are handed to the caller to run or stop.
        Tween tween = new Tween(m_renderer.gameObject);
        tween.TweenScale(m_localScale * 1.5f, "easeOut", time, 0);
        outTweens.Add(tween);

        tween = new Tween(m_renderer.gameObject);
        tween.TweenAlpha( 0, "linear", time, 0 );
        outTweens.Add(tween);
    }

    public void FadeInFromDeathAnim(float time, float delay, List<Tween> outTweens)
    {
        Tween tween = new Tween(m_renderer.gameObject);
        // Restores the starting scale and full alpha. Alpha 1 here is not scaled by m_maxAlpha.
        tween.TweenScale( m_localScale, "linear", time, delay );
        outTweens.Add(tween);

        tween = new Tween(m_renderer.gameObject);
        tween.TweenAlpha( 1, "easeOut", time, delay );
        outTweens.Add(tween);
    }
}
