using System.Globalization;

namespace Zennelix.Language
{
    /// <summary>
    /// The culture the app runs in, chosen with the language. The texts themselves come from
    /// LOC_Localizations.
    /// </summary>
    public class AppResources
    {
        public static CultureInfo Culture { get; set; }
    }
}
