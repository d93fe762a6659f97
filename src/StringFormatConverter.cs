/*
 * A WPF value converter that formats the bound string and the converter parameter into one
 * resolved format string; ConvertBack returns UnsetValue, so no value is written back.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

public sealed class StringFormatConverter : IValueConverter
{
	public StringFormatConverter()
	{
	}

	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		return string.Format(StringResolver.GetString(-280820849), (string)value, (string)parameter);
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		return DependencyProperty.UnsetValue;
	}
}
