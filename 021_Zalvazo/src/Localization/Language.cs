using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Threading;

namespace Zalvazo.Localization
{
    /// <summary>
    /// A UI language that the strings (Pr0fileEditorForms.Localize) are available in.
    /// </summary>
    public class LanguageInfo : CultureInfo
    {
        public LanguageInfo(string name) : base(name)
        {
        }

        /// <summary>True when this is the language the UI shows now.</summary>
        public bool IsCurrentCulure
        {
            get { CultureInfo ui = Thread.CurrentThread.CurrentUICulture; return ui.Name == Name || ui.Parent.Name == Name; }
        }
    }

    public static class Language
    {
        /// <summary>
        /// English, the strings' own language, then one language per satellite folder that
        /// holds a translation of the strings.
        /// </summary>
        public static ReadOnlyCollection<LanguageInfo> SupportedLanguages()
        {
            List<LanguageInfo> languages = new List<LanguageInfo>();
            languages.Add(new LanguageInfo("en"));

            string assembly = typeof(Pr0fileEditorForms.Localize).Assembly.Location;
            string resources = Path.GetFileNameWithoutExtension(assembly) + ".resources.dll";
            foreach (string folder in Directory.GetDirectories(Path.GetDirectoryName(assembly)))
            {
                if (!System.IO.File.Exists(Path.Combine(folder, resources))) continue;
                try
                {
                    languages.Add(new LanguageInfo(Path.GetFileName(folder)));
                }
                catch (ArgumentException)
                {
                    // not a culture folder
                }
            }

            return languages.AsReadOnly();
        }

        /// <summary>Switches the UI language of the current thread.</summary>
        public static void SetCulture(CultureInfo culture)
        {
            Thread.CurrentThread.CurrentUICulture = culture;
        }
    }
}
