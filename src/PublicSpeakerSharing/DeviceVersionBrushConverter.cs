/*
 * Colours a shared device's version by comparing it with the online versions on the view model.
 * The device's IsMobile flag picks the mobile or desktop values. Black means no comparison was
 * possible, either because the binding values are wrong or an expected version is blank. Red marks
 * a major-version mismatch, orange a minor-only mismatch, and dark green a full match.
 */
namespace PublicSpeakerSharing
{
    public sealed class DeviceVersionBrushConverter : System.Windows.Data.IMultiValueConverter
    {
        public DeviceVersionBrushConverter()
        {
        }

        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            NWS_Desktop.Models.SharedPersonDevice device = values[0] as NWS_Desktop.Models.SharedPersonDevice;
            if (device == null || !(values[1] is CongregationDataViewModel app))
                return System.Windows.Media.Brushes.Black;

            string expectedMajor = device.IsMobile ? app.OnlineNWSMobileMajorVersion : app.OnlineNWSDesktopMajorVersion;
            string expectedMinor = device.IsMobile ? app.OnlineNWSMobileMinorVersion : app.OnlineNWSDesktopMinorVersion;
            // Leading '#' characters are stripped only from the expected value, so "#5" matches a
            // device minor version "5" but not "#5".
            expectedMinor = expectedMinor?.TrimStart('#');

            if (string.IsNullOrWhiteSpace(expectedMajor) || string.IsNullOrWhiteSpace(expectedMinor))
                return System.Windows.Media.Brushes.Black;

            // Case is ignored, and a null device version never equals a non-blank expected one, so
            // it shows red or orange.
            if (!string.Equals(device.MajorVersion, expectedMajor, System.StringComparison.OrdinalIgnoreCase))
                return System.Windows.Media.Brushes.Red;

            if (!string.Equals(device.MinorVersion, expectedMinor, System.StringComparison.OrdinalIgnoreCase))
                return System.Windows.Media.Brushes.Orange;

            return System.Windows.Media.Brushes.DarkGreen;
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
