/*
 * Converter that shows an element only when the bound nullable boolean is explicitly false, and
 * converts one way only.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace PublicSpeakerSharing
{
    public sealed class FalseToVisibilityConverter : IValueConverter
    {
        public FalseToVisibilityConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var flag = (bool?)value;

            // False gives Visible, while true and null both give Collapsed; a value that is not a
            // boolean fails the cast.
            return flag.HasValue && !flag.Value ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
