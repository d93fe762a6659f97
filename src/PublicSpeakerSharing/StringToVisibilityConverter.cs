/*
 * Hides empty strings; null, non-string and non-empty values stay Visible.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PublicSpeakerSharing;

public sealed class StringToVisibilityConverter : IValueConverter
{
	public object Convert(object a, Type d, object e, CultureInfo i)
	{
		if (a is string { Length: 0 })
		{
			return System.Windows.Visibility.Collapsed;
		}
		return System.Windows.Visibility.Visible;
	}

	public object ConvertBack(object a, Type d, object e, CultureInfo i)
	{
		// When converting back, returns the converter parameter only if the value is true;
		// otherwise the source is left unchanged.
		if (!a.Equals(true))
		{
			return Binding.DoNothing;
		}
		return e;
	}
}
