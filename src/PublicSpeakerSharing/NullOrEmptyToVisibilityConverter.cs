/*
 * Shows the bound element when the value is a non-empty string and collapses it, giving up its
 * layout space, for null, an empty string or any non-string value; it cannot convert back.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PublicSpeakerSharing
{
	public sealed class NullOrEmptyToVisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return (string.IsNullOrEmpty(value as string)) ? Visibility.Collapsed : Visibility.Visible;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new InvalidOperationException();
		}
	}
}
