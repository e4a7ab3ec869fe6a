/*
 * Negates a bool in both directions, so a binding can follow the opposite of a flag; a null value
 * throws at the cast.
 */
using System;
using Xamarin.Forms;

namespace Zennelix.Converter
{
    public class InverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
                return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
                return !(bool)value;
        }
    }
}
