/*
 * Looks up a localized string by name in the GarlaFen.Localization.Translations resources of the
 * executing assembly, using the current UI culture.
 */
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace GarlaFen
{
    internal class TranslationsWrapper

    {
        
        public static string GetLabel(string labelName)
        {
            string returnString = string.Empty;
            // A new ResourceManager is built on every call.
            ResourceManager _ResourceManager = new ResourceManager ("GarlaFen.Localization.Translations", Assembly.GetExecutingAssembly());

            try
            {
                // GetString returns null for an unknown name, and any exception also yields null.
                returnString = _ResourceManager.GetString(labelName, CultureInfo.CurrentUICulture);
            }
            catch
            {
                return null;
            }


            return returnString;
        }


       


    }
}
