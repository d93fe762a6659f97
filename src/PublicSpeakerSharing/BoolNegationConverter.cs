/*
 * Converter for WPF bindings that flips a bool in both directions, so a control can show the
 * opposite of a flag and write the opposite back; null and any non-bool value pass through as they
 * are.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Newtonsoft.Json;
using NWS_Desktop.UI_Objects;

namespace PublicSpeakerSharing
{
    // Negates bool values; other values pass through unchanged.
    public class BoolNegationConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool lik_value;

            if (value is bool)
            {
                lik_value = (bool)value;
            }
            else
            {
                // Without this early return a non-bool would be cast and throw, so foreign values
                // reach the target untouched.
                return value;
            }

            return !lik_value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool lik_value;

            if (value is bool)
            {
                lik_value = (bool)value;
            }
            else
            {
                return value;
            }

            // ConvertBack mirrors Convert, so a two-way binding round-trips: a source true is
            // shown as false, and writing false back stores true.
            return !lik_value;
        }
    }
}
