using UnityEngine;

/// <summary>
/// Utility class for opponent's ball fading on and off.
/// </summary>
public class PlayerFadeController : MonoBehaviour {

  //! Editor.
  public float Speed = 12.0f;
  /// <summary>
  /// Alpha swings between this and 1.
  /// </summary>
  [Range(0.0f, 1.0f)] public float MinAlpha = 0.5f;

  //! Properties.
  [HideInInspector] public bool ResetAlphaOnDisabled = true;

  //! Members.
  private Renderer    m_renderer;
  /// <summary>
  /// Phase restarts at 0 on every enable, so the fade begins fully visible.
  /// </summary>
  private float   m_currAlphaRadians;

  //! Unity methods.
  public void Start () {
    // Fetch unity components.
    m_renderer = this.GetComponent<Renderer>();
	}

  public void OnDestroy() {
    m_renderer = null;
  }

  /// <summary>
  /// Reset animation properties.
  /// </summary>
  public void OnEnable() {
    m_currAlphaRadians = 0;
  }

  /// <summary>
  /// Resets the alpha to be fully visible.
  /// </summary>
  public void OnDisable() {
    // Leaves the ball opaque once disabled unless told otherwise.
    if (ResetAlphaOnDisabled && m_renderer != null) {
      _setAlpha(1.0f);
    }
  }

  public void Update () {
    // cos varies between [-1, 1] and we want to vary between [MinAlpha, 1]
    m_currAlphaRadians += Time.deltaTime * Speed;
    // Wraps the phase to keep the float from growing without limit.
    if (m_currAlphaRadians > 2 * Mathf.PI) {
      m_currAlphaRadians -= 2 * Mathf.PI;
    }

    float alphaPC = (Mathf.Cos(m_currAlphaRadians) + 1) * 0.5f;
    // With MinAlpha 0.5, cos = -1 gives 0.5 and cos = 1 gives 1.
    float alpha = MinAlpha + alphaPC * (1 - MinAlpha);
    _setAlpha(alpha);
  }

  //! Private methods.
  private void _setAlpha(float alpha) {
    // Reading material creates a per-renderer material instance, so only this ball fades.
    Color prevColour = m_renderer.material.color;
    m_renderer.material.color = new Color(prevColour.r, prevColour.g, prevColour.b, alpha);
  }
}
