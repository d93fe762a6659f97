using System;
using System.Globalization;
using System.Windows.Data;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Returns true only when the bound person matches the group's CaptainID.
    /// </summary>
    public class GroupCaptainConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // If any of our values is null, there's no reason to continue
            if (values[0] is Person person && values[1] is OtherGroup group)
            {
                // Check if this person is the captain of the current group
                return person.MatchesPersonIDOrID(group.CaptainID);
            }
            // Falls back to false when either binding is missing or of another type.
            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes,
          object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
