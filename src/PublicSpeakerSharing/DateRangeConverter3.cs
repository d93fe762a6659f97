using System;
using System.Globalization;
using System.Windows.Data;
using NWS_Desktop.Helpers;

namespace PublicSpeakerSharing
{
/// <summary>
    /// A converter used to determine a schedule week display header.
    /// </summary>
    /// <seealso cref="IMultiValueConverter" />
    public sealed class DateRangeConverter3 : IMultiValueConverter
    {
        /// <summary>
        /// Constructs a string of a week date based upon usage in an item control. Takes in a
        /// <see cref="DateTime"/> and the program data, then converts
        /// it to a string using the date range format and culture of the program. If the input
        /// does not match, an empty <see langword="string"/> is returned instead.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Both values must have the expected types; any other input gives an empty header.
            if (values[0] is DateTime time && values[1] is CongregationDataViewModel ui)
            {
                // The range covers seven days including the start, so a week starting on the 1st
                // ends on the 7th. Formatting follows the program's language culture rather than
                // the binding culture.
                return HelperMethods.GetDateRangeString(time, time.AddDays(6), ui.Settings.DateRangeFormat, ui.ProgramLanguageCultureInfo, false, false);
            }
            return string.Empty;
        }

        /// <summary>
        /// This method is called when converting a value back. Converting back is not supported.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // The header is display only, so it cannot be converted back.
            throw new NotSupportedException();
        }
    }
}
