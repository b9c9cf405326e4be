// Stand-in for SmartLocalization (LanguageManager, SmartCultureInfo): a working replacement that reads
// its languages through the engine's Resources.
//
// Resources "AvailableCultures" (e.g. Resources/AvailableCultures.txt): the supported languages, one
// culture code per line ("en", "fr", "zh-CN", ...); blank lines are skipped, the first line is the
// default language. Nothing else on the line.
// Resources "Language.<code>" (e.g. Resources/Language.en.txt): .resx XML, one text per key:
//     <root><data name="KEY" xml:space="preserve"><value>Text</value></data>...</root>
// The default language is loaded first; ChangeLanguage loads another. An unknown key gives null.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using UnityEngine;

namespace SmartLocalization
{
	public class SmartCultureInfo
	{
		public SmartCultureInfo(string languageCode)
		{
			this.languageCode = languageCode;
		}

		public string languageCode { get; private set; }
	}

	public class LanguageManager
	{
		private static LanguageManager s_instance;

		private readonly List<SmartCultureInfo> m_supported = new List<SmartCultureInfo>();
		private Dictionary<string, string> m_texts = new Dictionary<string, string>();

		public static LanguageManager Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = new LanguageManager();
				}
				return s_instance;
			}
		}

		private LanguageManager()
		{
			TextAsset cultures = Resources.Load("AvailableCultures") as TextAsset;
			if (cultures == null)
			{
				Debug.LogError("[SmartLocalization] No AvailableCultures resource: no languages");
				return;
			}

			foreach (string line in cultures.text.Split('\n'))
			{
				string code = line.Trim();
				if (code.Length > 0)
				{
					m_supported.Add(new SmartCultureInfo(code));
				}
			}

			if (m_supported.Count > 0)
			{
				ChangeLanguage(m_supported[0]);
			}
		}

		/// <summary>The first language of AvailableCultures (null when there is none).</summary>
		public string defaultLanguage
		{
			get { return m_supported.Count > 0 ? m_supported[0].languageCode : null; }
		}

		public int NumberOfSupportedLanguages
		{
			get { return m_supported.Count; }
		}

		public List<SmartCultureInfo> GetSupportedLanguages()
		{
			return new List<SmartCultureInfo>(m_supported);
		}

		/// <summary>
		/// The supported language of this machine's current culture: its full name (e.g. "zh-CN") or
		/// else its language (e.g. "en" for "en-GB"); null when it isn't supported.
		/// </summary>
		public SmartCultureInfo GetSupportedSystemLanguage()
		{
			CultureInfo culture = CultureInfo.CurrentCulture;
			if (culture.Name.Length == 0)
			{
				return null;
			}

			SmartCultureInfo found = m_supported.Find(c => string.Equals(c.languageCode, culture.Name, StringComparison.OrdinalIgnoreCase));
			if (found == null)
			{
				found = m_supported.Find(c => string.Equals(c.languageCode, culture.TwoLetterISOLanguageName, StringComparison.OrdinalIgnoreCase));
			}
			return found;
		}

		/// <summary>The code of GetSupportedSystemLanguage() (null when it isn't supported).</summary>
		public string GetSupportedSystemLanguageCode()
		{
			SmartCultureInfo culture = GetSupportedSystemLanguage();
			return culture != null ? culture.languageCode : null;
		}

		/// <summary>Loads the texts of Resources "Language.&lt;code&gt;".</summary>
		public void ChangeLanguage(SmartCultureInfo cultureInfo)
		{
			Dictionary<string, string> texts = new Dictionary<string, string>();
			TextAsset resx = Resources.Load("Language." + cultureInfo.languageCode) as TextAsset;
			if (resx == null)
			{
				Debug.LogError("[SmartLocalization] No Language." + cultureInfo.languageCode + " resource: no texts");
			}
			else
			{
				foreach (XElement data in XDocument.Parse(resx.text).Root.Elements("data"))
				{
					XAttribute name = data.Attribute("name");
					XElement value = data.Element("value");
					if (name != null)
					{
						texts[name.Value] = value != null ? value.Value : string.Empty;
					}
				}
			}
			m_texts = texts;
		}

		/// <summary>The text of key in the loaded language; null for an unknown key.</summary>
		public string GetTextValue(string key)
		{
			string text;
			return key != null && m_texts.TryGetValue(key, out text) ? text : null;
		}
	}
}
