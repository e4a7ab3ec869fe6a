/*
 * Binding converter that shows a DateTime in the general short date and time pattern, "g".
 * Converting back throws.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

namespace Zennelix.Converter
{
    public class DatetimeToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }

            // The culture named by the app's language setting is used instead of the culture
            // argument, so the date layout follows that setting.
            return ((DateTime)value).ToString("g",new System.Globalization.CultureInfo(DataFile.Instance.settings.Language));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
