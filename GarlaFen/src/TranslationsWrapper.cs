/*
 * Looks up a localized label by name from the Translations resources embedded in this assembly,
 * using the current UI culture.
 */
using System.Text;
using System.Resources;
using System.Reflection;
using System.Globalization;

namespace GarlaFen.Localization
{
    //this class was created to provide some wrapper functionality for the Translations resource file
    internal class TranslationsWrapper
    {
        /// <summary>
        /// static method for getting localized string values
        /// </summary>
        public static string GetLabel( string labelName )
        {
            string returnVal = string.Empty;
            // A new ResourceManager is built on every call, so each lookup constructs one and no
            // manager is shared between lookups.
            ResourceManager rm = new ResourceManager( "GarlaFen.Localization.Translations", Assembly.GetExecutingAssembly() );
            try {
                returnVal = rm.GetString( labelName, CultureInfo.CurrentUICulture );
            } catch {
                // Returns null when the lookup throws. An unknown label name also yields
                // ResourceManager's null result without an exception.
                return null;
            }
            return returnVal;
        }

    }
}
