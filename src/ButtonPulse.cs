/*
 * Applies the inherited TintFlashImage flashing to this object's Button image, and skips the
 * per-frame update when no Button is present.
 */
using UnityEngine;
using UnityEngine.UI;
using ObvoVan;
using static ObvoVan.Gem;

public class ButtonPulse : TintFlashImage
{
	Button m_button = null;

	public void Start()
	{
		m_button = gameObject.GetComponent<Button>();
		TintImage = m_button != null ? m_button.image : null;
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		m_button = null;
	}
	
	public override void Update()
	{
		if (m_button != null)
			base.Update();
	}
}
