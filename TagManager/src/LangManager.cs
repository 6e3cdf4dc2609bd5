/*
 * Maps language names and codes to the app's four supported UI cultures, saves the chosen code in
 * the Application_Lang_Short setting, and reads localized labels from the Resource_Labels
 * resources. SetLang and SetShortLang write the setting and refresh the shared culture that
 * GetLabel uses, while GetDefaultLabel always reads English. GetLang and NativeLang only translate
 * names and change no state. GetSeparator takes a list separator from the Jet text-engine registry
 * value and falls back to the current culture's separator.
 */
using System;
using System.Threading;
using System.Globalization;
using System.Windows.Forms;
using System.Resources;
using Microsoft.Win32;

namespace TagManager
{
    internal class LangManager
    {
        /// <summary>
        /// Looks up resources with the base name TagManager.Resource_Labels in this assembly; both
        /// label getters share it and differ only in the culture they pass.
        /// </summary>
        private static ResourceManager s_oResMan = new ResourceManager("TagManager.Resource_Labels", typeof(LangManager).Assembly);

        /// <summary>
        /// Culture used by GetLabel; it is read from the saved setting when the class is first used
        /// and replaced on each SetLang call.
        /// </summary>
        private static CultureInfo s_oCultureInfo = new CultureInfo(Properties.Settings.Default.Application_Lang_Short); // устанавливаем культуру
        /// <summary>
        /// Fixed English culture used by GetDefaultLabel.
        /// </summary>
        private static CultureInfo s_global_oCultureInfo = new CultureInfo("EN"); // устанавливаем культуру

        /// <summary>
        /// Accepts a two-letter code or an English name in any case, so "spanish" becomes "ES"; any
        /// other input, such as "DE", falls back to "EN". A null argument throws at ToUpper.
        /// </summary>
        public static void SetLang(string langName)
        {
            switch (langName.ToUpper())
            {
                case "FR":
                case "FRENCH":
                    Properties.Settings.Default.Application_Lang_Short = "FR";
                    break;
                case "ES":
                case "SPANISH":
                    Properties.Settings.Default.Application_Lang_Short = "ES";
                    break;
                case "PT":
                case "PORTUGUESE":
                    Properties.Settings.Default.Application_Lang_Short = "PT";
                    break;
                default:
                    Properties.Settings.Default.Application_Lang_Short = "EN";
                    break;
            }

            // The label culture and the current thread's UI culture are updated together, so
            // GetLabel and resource lookups on this thread switch at once; other threads keep
            // their own culture.
            s_oCultureInfo = new CultureInfo(Properties.Settings.Default.Application_Lang_Short); // устанавливаем культуру
            Thread.CurrentThread.CurrentUICulture = s_oCultureInfo;
        }

        /// <summary>
        /// Returns the label in the current culture, and ResourceManager falls back to the neutral
        /// resources when that culture lacks it; an unknown name gives null, and any exception
        /// gives an empty string.
        /// </summary>
        public static string GetLabel(string labelName)
        {
            string s = string.Empty;
            try
            {
                s = s_oResMan.GetString(labelName, s_oCultureInfo);
            }
            catch
            {
                // Nothing
            }
            return s;
        }

        /// <summary>
        /// Same lookup as GetLabel but always in English, whatever SetLang last chose.
        /// </summary>
        public static string GetDefaultLabel(string labelName)
        {
            string s = string.Empty;
            try
            {
                s = s_oResMan.GetString(labelName, s_global_oCultureInfo);
            }
            catch
            {
                // Nothing
            }
            return s;
        }

        /// <summary>
        /// Same mapping as SetLang but returns a lowercase code and touches no settings or
        /// cultures; unknown input gives "en".
        /// </summary>
        public static string GetLang(string langName)
        {
            string s = string.Empty;
            switch (langName.ToUpper())
            {
                case "FR":
                case "FRENCH":
                    s = "fr";
                    break;
                case "ES":
                case "SPANISH":
                    s = "es";
                    break;
                case "PT":
                case "PORTUGUESE":
                    s = "pt";
                    break;
                default:
                    s = "en";
                    break;
            }

            return s;
        }

        /// <summary>
        /// Matches exact, case-sensitive language names written in Portuguese, French or English.
        /// Unlike SetLang, an unmatched name leaves the stored code as it was, and the final
        /// SetLang call reapplies that code.
        /// </summary>
        public static void SetShortLang(string LongLanguage)
        {
            switch (LongLanguage)
            {
                case "Inglês":
                case "Ingles":
                case "Anglais":
                case "English":
                    Properties.Settings.Default.Application_Lang_Short = "EN";
                    break;
                case "Francês":
                case "Frances":
                case "Français":
                case "French":
                    Properties.Settings.Default.Application_Lang_Short = "FR";
                    break;
                case "Espanhol":
                case "Espagnol":
                case "Español":
                case "Spanish":
                    Properties.Settings.Default.Application_Lang_Short = "ES";
                    break;
                case "Português":
                case "Portugues":
                case "Portugais":
                case "Portuguese":
                    Properties.Settings.Default.Application_Lang_Short = "PT";
                    break;
            }
            SetLang(Properties.Settings.Default.Application_Lang_Short);
        }

        /// <summary>
        /// Returns the language's own name for display; two-letter codes are accepted here only in
        /// upper case, and anything unmatched yields "English".
        /// </summary>
        public static string NativeLang(string Locallanguage)
        {
            switch (Locallanguage)
            {
                case "Inglês":
                case "Ingles":
                case "Anglais":
                case "English":
                case "EN":
                    return "English";
                case "Francês":
                case "Frances":
                case "Français":
                case "FR":
                case "French":
                    return "Français";
                case "Espanhol":
                case "Español":
                case "Espagnol":
                case "ES":
                case "Spanish":
                    return "Español";
                case "Português":
                case "Portugues":
                case "Portugais":
                case "PT":
                case "Portuguese":
                    return "Português";
                default:
                    return "English";
            }
        }

        /// <summary>
        /// Keeps the text between the first '(' and the first ')' of the Jet Format value; for
        /// "Delimited(;)" the start 9 becomes 10 and the length is 11 - 10 = 1, giving ";".
        /// </summary>
        public static string GetSeparator()
        {
            string szSeparator = "";

            try
            {
                // GetValue returns null when the key is absent, so IndexOf throws, the catch
                // swallows it, and the null value falls through to the culture's list separator.
                szSeparator = (string)Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Jet\\4.0\\Engines\\Text","Format", "");

                int iPosStart = szSeparator.IndexOf('(');
                int iPosEnd = szSeparator.IndexOf(')');
                if (iPosStart == -1 || iPosEnd == -1)
                    szSeparator = "";
                else
                    szSeparator = szSeparator.Substring(++iPosStart, iPosEnd - iPosStart);
            }
            catch
            {
            }

            // Default value
            if(szSeparator == null || szSeparator == "")
                szSeparator = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;

            return szSeparator;
        }
    }
}
