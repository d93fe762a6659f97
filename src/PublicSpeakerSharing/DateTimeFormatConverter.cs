using System;
using System.Globalization;
using System.Windows.Data;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Combines a DateTime value and a CultureInfo object (which represents a language) to produce a string.
    /// </summary>
    public sealed class DateTimeFormatConverter : IMultiValueConverter
    {
        /// <summary>
        /// Converts combined values from a WPF Binding into a single output.
        /// </summary>
        /// <param name="values">An array of two values: the first must be a DateTime object, the second must be a CultureInfo object.</param>
        /// <param name="targetType">The target Type of the converted value (unused).</param>
        /// <param name="parameter">An optional parameter for conversion (unused).</param>
        /// <param name="culture">The <see cref="CultureInfo"/> provided by the binding (unused, as we use the one from the array).</param>
        /// <returns>
        /// A string representation of the date, based on the provided language culture. 
        /// Returns <see cref="string.Empty"/> if the input values are not in the expected format.
        /// </returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Expecting [0] = DateTime, [1] = CultureInfo
            if (values[0] is DateTime date && values[1] is CultureInfo cultureInfo)
            {
                // Using the culture from the 'values' array for string conversion.
                return date.ToString("d", cultureInfo);
            }

            // Reached when either slot holds the wrong type, including null or
            // DependencyProperty.UnsetValue while a binding is still resolving, so the view shows
            // a blank instead of throwing.
            return string.Empty;
        }

        /// <summary>
        /// This converter does not support two-way/back conversion.
        /// </summary>
        /// <exception cref="NotImplementedException">
        /// Thrown when back-conversion is attempted, as it is not logically supported.
        /// </exception>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Bindings using this converter must stay one-way; a two-way binding would hit this
            // throw as soon as the target changed.
            throw new NotImplementedException();
        }
    }
}
