/*
 * Turns a binding's converter parameter into localized text through LOC_Localizations.getLabel.
 * The bound value itself is never read. A null or non-string parameter gives an empty string, and
 * converting back throws.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

namespace Zennelix.Converter
{
    public class LanguageConverter : IValueConverter
    {
                            

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter == null)
            {
                return string.Empty;
            }
            
            if (parameter is string stringParameter)
            {
                    return Models.LOC_Localizations.getLabel(stringParameter);
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
