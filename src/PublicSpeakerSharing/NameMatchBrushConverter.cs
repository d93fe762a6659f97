/*
 * Multi-binding converter that compares two strings by their first three characters. With the
 * "ForegroundColor" parameter it returns a brush: dark green for identical strings, orange for a
 * matching prefix with different text, and red otherwise. With any other parameter it returns the
 * prefix match as a bool.
 */
using System;

using System.Globalization;

namespace PublicSpeakerSharing
{
    using System;

    using System.Globalization;

    using System.Windows;

    using System.Windows.Data;

    using System.Windows.Media;

    public sealed class NameMatchBrushConverter : System.Windows.Data.IMultiValueConverter
    {
        public NameMatchBrushConverter()
        {
        }

        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values[0] is string && values[1] is string)
            {
                string first = (string)values[0];
                string second = (string)values[1];
                // A value that is not a string, or a string shorter than three characters, skips
                // the comparison and falls through to the no-match result at the end.
                if (first.Length >= 3 && second.Length >= 3)
                {
                    // The comparison is ordinal and case-sensitive, so "ann" and "Ann" do not
                    // match.
                    bool prefixMatches = first.Substring(0, 3).Equals(second.Substring(0, 3));
                    if (parameter as string == "ForegroundColor")
                    {
                        if (prefixMatches)
                        {
                            // Example: "Ann" and "Anna" share the prefix "Ann" but differ, giving
                            // orange. "Anna" and "Anna" give dark green.
                            if (!(first == second))
                            {
                                return System.Windows.Media.Brushes.Orange;
                            }

                            return System.Windows.Media.Brushes.DarkGreen;
                        }

                        return System.Windows.Media.Brushes.Red;
                    }

                    // Any parameter other than "ForegroundColor", including null, gets the bool.
                    return prefixMatches;
                }
            }

            // The no-match result follows the same parameter rule: false for plain use and a red
            // brush for the colour binding.
            if (!(parameter as string == "ForegroundColor"))
            {
                return false;
            }

            return System.Windows.Media.Brushes.Red;
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
