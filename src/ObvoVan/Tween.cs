namespace ObvoVan
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Moves, scales or fades its game object, tweens a plain value, or waits, over the frames in
    /// which its owner calls Update() (each call advances it by Time.deltaTime). One tween runs at a
    /// time: starting another replaces it. The start value is read when the tween starts, after its
    /// delay. SignalOnFinished fires when it ends; a handler may start the next tween on it.
    /// Eases by name: linear, easeIn, easeOut, easeInOut, easeOutBack, easeInBack, easeInOutBack,
    /// easeOutElastic.
    /// </summary>
    public class Tween
    {
        public delegate void SignalOnFinishedHandler(Tween tween);
        public event SignalOnFinishedHandler SignalOnFinished;

        private enum Kind { NONE, POS, SCALE, ANCHORS, ALPHA, IMAGE_ALPHA, FLOAT, VECTOR3, WAIT }

        private GameObject m_gameObject;
        private Kind m_kind = Kind.NONE;
        private Func<float, float> m_ease;
        private Image m_image;
        private Vector3 m_from;
        private Vector3 m_to;
        private float m_fromF;
        private float m_toF;
        private float m_time;
        private float m_delay;
        private float m_elapsed;
        private bool m_hasStarted;

        public Tween()
        {
            IsFinished = true;
        }

        public Tween(GameObject gameObject) : this()
        {
            m_gameObject = gameObject;
        }

        public Tween(Component component) : this(component != null ? component.gameObject : null)
        {
        }

        public GameObject gameObject { get { return m_gameObject; } }

        /// <summary>
        /// True when nothing runs: before the first tween, after one ends, after Destroy().
        /// </summary>
        public bool IsFinished { get; private set; }

        /// <summary>
        /// The current position, scale, anchored position or Vector3 value.
        /// </summary>
        public Vector3 CurrVal { get; private set; }

        /// <summary>
        /// The current alpha or float value.
        /// </summary>
        public float CurrValF { get; private set; }

        /// <summary>
        /// Moves the object's local position to pos. Every caller passes local positions; the
        /// last flag is taken for the callers' call shape and changes nothing.
        /// </summary>
        public void TweenPos(Vector3 pos, string ease, float time, float delay = 0f, bool flag = true)
        {
            _begin(Kind.POS, ease, time, delay);
            m_to = pos;
        }

        /// <summary>
        /// Scales the object's local scale to scale (last flag as in TweenPos).
        /// </summary>
        public void TweenScale(Vector3 scale, string ease, float time, float delay = 0f, bool flag = true)
        {
            _begin(Kind.SCALE, ease, time, delay);
            m_to = scale;
        }

        /// <summary>
        /// Moves the object's RectTransform anchored position to pos (x, y).
        /// </summary>
        public void TweenAnchors(Vector3 pos, string ease, float time, float delay = 0f)
        {
            _begin(Kind.ANCHORS, ease, time, delay);
            m_to = pos;
        }

        /// <summary>
        /// Fades the object's Image, or else its Renderer's material colour, to alpha.
        /// </summary>
        public void TweenAlpha(float alpha, string ease, float time, float delay = 0f)
        {
            _begin(Kind.ALPHA, ease, time, delay);
            m_toF = alpha;
        }

        /// <summary>
        /// Fades the given image's colour to alpha.
        /// </summary>
        public void TweenImageAlpha(Image image, float alpha, string ease, float time, float delay = 0f)
        {
            _begin(Kind.IMAGE_ALPHA, ease, time, delay);
            m_image = image;
            m_toF = alpha;
        }

        /// <summary>
        /// Tweens CurrValF from from to to: it starts after delay and takes time.
        /// </summary>
        public void TweenFloat(float from, float to, string ease, float delay, float time)
        {
            _begin(Kind.FLOAT, ease, time, delay);
            m_fromF = from;
            m_toF = to;
            CurrValF = from;
        }

        /// <summary>
        /// Tweens CurrVal from from to to: it starts after delay and takes time.
        /// </summary>
        public void TweenVector3(Vector3 from, Vector3 to, string ease, float delay, float time)
        {
            _begin(Kind.VECTOR3, ease, time, delay);
            m_from = from;
            m_to = to;
            CurrVal = from;
        }

        /// <summary>
        /// Does nothing for time seconds, then finishes.
        /// </summary>
        public void TweenWait(float time)
        {
            _begin(Kind.WAIT, "linear", time, 0f);
        }

        /// <summary>
        /// Advances the running tween by this frame's time.
        /// </summary>
        public void Update()
        {
            if (IsFinished)
            {
                return;
            }
            float dt = Time.deltaTime;
            if (m_delay > 0f)
            {
                m_delay -= dt;
                if (m_delay > 0f)
                {
                    return;
                }
                // what is left of this frame after the delay
                dt = -m_delay;
                m_delay = 0f;
            }
            if (!m_hasStarted)
            {
                _start();
            }
            m_elapsed += dt;
            float t = m_time > 0f ? Mathf.Clamp01(m_elapsed / m_time) : 1f;
            _apply(t);
            if (t >= 1f)
            {
                _finish();
            }
        }

        /// <summary>
        /// Jumps the running tween to its end value and finishes it (SignalOnFinished fires).
        /// </summary>
        public void AdvanceToFinish()
        {
            if (IsFinished)
            {
                return;
            }
            m_delay = 0f;
            if (!m_hasStarted)
            {
                _start();
            }
            _apply(1f);
            _finish();
        }

        /// <summary>
        /// Stops the tween without finishing it and drops its listeners and objects.
        /// </summary>
        public void Destroy()
        {
            IsFinished = true;
            m_kind = Kind.NONE;
            SignalOnFinished = null;
            m_gameObject = null;
            m_image = null;
            m_ease = null;
        }

        private void _begin(Kind kind, string ease, float time, float delay)
        {
            m_kind = kind;
            m_ease = _getEase(ease);
            m_time = time;
            m_delay = delay;
            m_elapsed = 0f;
            m_hasStarted = false;
            m_image = null;
            IsFinished = false;
        }

        /// <summary>
        /// Reads the start value from the object.
        /// </summary>
        private void _start()
        {
            m_hasStarted = true;
            Transform transform = m_gameObject != null ? m_gameObject.transform : null;
            switch (m_kind)
            {
            case Kind.POS:
                m_from = transform != null ? transform.localPosition : m_to;
                break;
            case Kind.SCALE:
                m_from = transform != null ? transform.localScale : m_to;
                break;
            case Kind.ANCHORS:
                RectTransform rectTransform = transform as RectTransform;
                m_from = rectTransform != null ? (Vector3)rectTransform.anchoredPosition : m_to;
                break;
            case Kind.ALPHA:
                m_fromF = _getAlpha(m_toF);
                break;
            case Kind.IMAGE_ALPHA:
                m_fromF = m_image != null ? m_image.color.a : m_toF;
                break;
            }
        }

        private void _apply(float t)
        {
            float e = m_ease(t);
            Transform transform = m_gameObject != null ? m_gameObject.transform : null;
            switch (m_kind)
            {
            case Kind.POS:
                CurrVal = m_from + (m_to - m_from) * e;
                if (transform != null)
                {
                    transform.localPosition = CurrVal;
                }
                break;
            case Kind.SCALE:
                CurrVal = m_from + (m_to - m_from) * e;
                if (transform != null)
                {
                    transform.localScale = CurrVal;
                }
                break;
            case Kind.ANCHORS:
                CurrVal = m_from + (m_to - m_from) * e;
                RectTransform rectTransform = transform as RectTransform;
                if (rectTransform != null)
                {
                    rectTransform.anchoredPosition = new Vector2(CurrVal.x, CurrVal.y);
                }
                break;
            case Kind.VECTOR3:
                CurrVal = m_from + (m_to - m_from) * e;
                break;
            case Kind.ALPHA:
                CurrValF = m_fromF + (m_toF - m_fromF) * e;
                _setAlpha(CurrValF);
                break;
            case Kind.IMAGE_ALPHA:
                CurrValF = m_fromF + (m_toF - m_fromF) * e;
                if (m_image != null)
                {
                    Color colour = m_image.color;
                    m_image.color = new Color(colour.r, colour.g, colour.b, CurrValF);
                }
                break;
            case Kind.FLOAT:
                CurrValF = m_fromF + (m_toF - m_fromF) * e;
                break;
            }
        }

        /// <summary>
        /// Marks the tween finished before telling the listeners, so that one of them can start
        /// the next tween.
        /// </summary>
        private void _finish()
        {
            IsFinished = true;
            if (SignalOnFinished != null)
            {
                SignalOnFinished(this);
            }
        }

        private float _getAlpha(float fallback)
        {
            if (m_gameObject == null)
            {
                return fallback;
            }
            Image image = m_gameObject.GetComponent<Image>();
            if (image != null)
            {
                return image.color.a;
            }
            Renderer renderer = m_gameObject.GetComponent<Renderer>();
            if (renderer != null)
            {
                return renderer.material.color.a;
            }
            return fallback;
        }

        private void _setAlpha(float alpha)
        {
            if (m_gameObject == null)
            {
                return;
            }
            Image image = m_gameObject.GetComponent<Image>();
            if (image != null)
            {
                Color colour = image.color;
                image.color = new Color(colour.r, colour.g, colour.b, alpha);
                return;
            }
            Renderer renderer = m_gameObject.GetComponent<Renderer>();
            if (renderer != null)
            {
                Color colour = renderer.material.color;
                renderer.material.color = new Color(colour.r, colour.g, colour.b, alpha);
            }
        }

        // Eases map the time fraction t (0 to 1) to the value fraction; the Back ones overshoot
        // and easeOutElastic springs around the end.
        private const float BACK = 1.70158f;
        private const float BACK_IN_OUT = BACK * 1.525f;

        private static Func<float, float> _getEase(string ease)
        {
            switch (ease)
            {
            case "linear":
                return t => t;
            case "easeIn":
                return t => t * t;
            case "easeOut":
                return t => 1f - (1f - t) * (1f - t);
            case "easeInOut":
                return t => t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            case "easeInBack":
                return t => t * t * ((BACK + 1f) * t - BACK);
            case "easeOutBack":
                return t =>
                {
                    float u = t - 1f;
                    return 1f + u * u * ((BACK + 1f) * u + BACK);
                };
            case "easeInOutBack":
                return t =>
                {
                    if (t < 0.5f)
                    {
                        float u = 2f * t;
                        return 0.5f * u * u * ((BACK_IN_OUT + 1f) * u - BACK_IN_OUT);
                    }
                    float v = 2f * t - 2f;
                    return 0.5f * (v * v * ((BACK_IN_OUT + 1f) * v + BACK_IN_OUT) + 2f);
                };
            case "easeOutElastic":
                return t =>
                {
                    if (t <= 0f || t >= 1f)
                    {
                        return t <= 0f ? 0f : 1f;
                    }
                    return (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
                };
            }
            Debug.LogWarning("[Tween] Unknown ease '" + ease + "', using linear");
            return t => t;
        }
    }
}
