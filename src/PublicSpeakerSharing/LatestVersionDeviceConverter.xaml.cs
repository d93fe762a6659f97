using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using NWS_Desktop.Models;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Returns true when the person has a device whose version shares its major and minor components
    /// with the configured latest version, e.g. "2.4.1" matches latest "2.4.7".
    /// </summary>
    public class LatestVersionDeviceConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // If any of our values is null, there's no reason to continue
            if (values[0] is Person person && values[1] is CongregationDataViewModel viewModel)
            {
                // Delegated persons are always treated as up to date
                if (person.DelegateID > 0)
                    return true;

                // Without any devices, none of them can run the latest version
                if (viewModel.Devices == null || !viewModel.Devices.Any())
                    return false;

                //  Collect the app version we want from the settings
                string versionWithoutBuildNumber = viewModel.Settings.LatestAppVersion;

                // If the app version is invalid, we cannot return true for ANY user
                if (string.IsNullOrWhiteSpace(versionWithoutBuildNumber)
                    || versionWithoutBuildNumber.Length < 3)
                    return false;

                //  Take the major and minor components of the version
                string versionPrefix = NWS_Desktop.Helpers.HelperMethods.MajorMinorVersion(versionWithoutBuildNumber);

                //  Check whether the person has any device version that matches the prefix from the latest settings
                bool hasLatestVersion = viewModel.Devices.Any(device =>
                    person.MatchesPersonIDOrID(device.PersonID)
                    && !string.IsNullOrWhiteSpace(device.Version)
                    && device.Version.Length >= 3
                    && NWS_Desktop.Helpers.HelperMethods.MajorMinorVersion(device.Version) == versionPrefix);

                // A person with no matching devices, or only devices with short or blank versions,
                // yields false.
                return hasLatestVersion;
            }
            // Missing or wrongly typed bindings show as not up to date rather than throwing.
            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes,
          object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
