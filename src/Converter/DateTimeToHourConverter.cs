/*
 * Binding converter that shows a DateTime as time of day with milliseconds, e.g. "14:05:09.123".
 * Converting back throws.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

namespace Zennelix.Converter
{
    public class DateTimeToHourConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }

            // The culture comes from the app's language setting, not the binding's culture
            // argument. A value that is not a DateTime throws at the cast.
            return ((DateTime)value).ToString("HH:mm:ss.fff", new System.Globalization.CultureInfo(DataFile.Instance.settings.Language));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
