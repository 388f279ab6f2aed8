using System;
using System.Globalization;
using System.Windows.Controls;
using Zalvazo.Localization;

namespace Zalvazo.Branding
{
	/// <summary>
	/// A language button of FlagGrid and of the Eclipse keyboard page. The flag pictures are
	/// missing art, so it shows the language's short name, with its native name as tool tip. The
	/// flag of the current language is disabled, since choosing it again changes nothing.
	/// </summary>
	public class Flag : Button
	{
		private LanguageInfo m_languageInformation;

		public LanguageInfo LanguageInformation
		{
			get { return m_languageInformation; }
			set
			{
				m_languageInformation = value;
				Update();
			}
		}

		/// <summary>
		/// Shows the language again, e.g. after the current culture changed.
		/// </summary>
		public void Update()
		{
			if (m_languageInformation == null)
				return;

			CultureInfo culture = m_languageInformation;
			Content = culture.TwoLetterISOLanguageName.ToUpper();
			ToolTip = culture.NativeName;
			IsEnabled = !m_languageInformation.IsCurrentCulure;
		}
	}
}
