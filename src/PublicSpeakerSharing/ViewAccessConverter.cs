using System;
using System.Globalization;
using System.Windows.Data;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Resolves how much of a person's publisher record the current user may see or change,
    /// checking from broadest right to narrowest.
    /// </summary>
    public class ViewAccessConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // If any of our values is null, there's no reason to continue
            if (values[0] is Person person && values[1] is UserAccess currentUserAccess)
            {

                // If user may edit the person's group, they have view AND modify Access to group member publisher records
                if (AccessRules.CanEditPublisherGroup(currentUserAccess, person.FieldServiceGroupID))
                {
                    // Group edit rights come first and grant Edit whatever the user's own records
                    // level is.
                    return ViewAccessTypes.Edit;
                }

                // If user's publisher records access is not tied to a group, use their specific view level for this
                if (currentUserAccess.PublisherRecordsGroupID == -1)
                {
                    // -1 means the records access is not limited to one group, so the user's level
                    // applies to everyone.
                    return currentUserAccess.PersonPublisherRecordsAccess;
                }

                // If user's publisher records access is tied to the person's group, use their specific view level for this
                if (currentUserAccess.PublisherRecordsGroupID == person.FieldServiceGroupID)
                {
                    return currentUserAccess.PersonPublisherRecordsAccess;
                }

                // Users without group rights cannot modify others' publisher records, even if they would otherwise
                if (currentUserAccess.PersonPublisherRecordsAccess == ViewAccessTypes.Edit)
                {
                    // A user with Edit whose records group differs from the person's group is
                    // reduced to View; lower levels fall through to None.
                    return ViewAccessTypes.View;
                }
            }

            // If we get here, user has no Access to view others' group member details
            return ViewAccessTypes.None;
        }

        public object[] ConvertBack(object value, Type[] targetTypes,
          object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
