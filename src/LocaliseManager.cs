/*
 * Wraps the SmartLocalization LanguageManager singleton. Construction switches to the device
 * language when it is supported and caches the supported language list. Get reads translated text
 * for a key, and ChangeLang switches language by code, with fallbacks. Destroy only drops the
 * references.
 */
using System.Collections.Generic;
using UnityEngine;
using SmartLocalization;

public class LocaliseManager  
{
	/// <summary>
	/// Filled only when at least one language exists; otherwise it stays null.
	/// </summary>
	List<SmartCultureInfo> m_availableLanguages;
	LanguageManager m_languageManager;

	public LocaliseManager()
	{
		m_languageManager = LanguageManager.Instance;

		SmartCultureInfo systemLanguage = m_languageManager.GetSupportedSystemLanguage();
		if (systemLanguage != null)
		{
			m_languageManager.ChangeLanguage(systemLanguage);
		}
		
		if(m_languageManager.NumberOfSupportedLanguages > 0)
		{
			m_availableLanguages = m_languageManager.GetSupportedLanguages();
		}
		else
		{
			Debug.LogError("No languages are created!, Open the Smart Localization plugin at Window->Smart Localization and create your language!");
		}
	}

	public void Destroy()
	{
		m_availableLanguages = null;
		m_languageManager = null;
	}

	public string Get (string tag)
	{
		return m_languageManager.GetTextValue(tag);
	}

	public void ChangeLang (string langCode)
	{
		SmartCultureInfo cultureInfo = _findLang(langCode);

		// _findLang already returns the supported system language for an unknown code, so this
		// branch runs only when that is null as well; the default language code then goes through
		// the same lookup.
		if(cultureInfo == null)
		{
			cultureInfo = _findLang(m_languageManager.defaultLanguage);
		}

		Debug.Log("We changed the language to:"+cultureInfo.languageCode);

		m_languageManager.ChangeLanguage(cultureInfo);
	}

	SmartCultureInfo _findLang(string langCode)
	{
		foreach(SmartCultureInfo cultureInfo in m_availableLanguages)
		{
			// Codes match by exact, case-sensitive string equality.
			if(langCode == cultureInfo.languageCode)
			{
				return cultureInfo;
			}
		}

		// Unknown language code, so fall back to the supported system language
		Debug.LogWarning("We didn't find the language with code:"+langCode+" so we return the default language:"+m_languageManager.GetSupportedSystemLanguageCode());
		return m_languageManager.GetSupportedSystemLanguage();
	}
}
