/*
 * Tells a multi-binding whether the first value's text begins with the second value's string,
 * ignoring case.
 */
using System;
using System.Globalization;
using System.Windows.Data;

public sealed class StartsWithConverter : IMultiValueConverter
{
    public StartsWithConverter()
    {
    }
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        string text = values[0] == null ? string.Empty : values[0].ToString();
        string prefix = values[1] as string;
        // A missing or empty prefix or text gives false, so an empty prefix matches nothing.
        if (!string.IsNullOrEmpty(prefix) && !string.IsNullOrEmpty(text))
        {
            return text.ToLower().StartsWith(prefix.ToLower());
        }
        return false;
    }
    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        return null;
    }
}
