/*
 * WPF multi-binding converter that yields true when the bound person belongs to the view model's
 * congregation and has an away public talk assignment on the same calendar day as the bound
 * weekend column. Any other combination of inputs gives false. The binding must supply at least
 * three values, since all three are indexed. ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;

namespace PublicSpeakerSharing
{
    public class AwayTalkAssignmentConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values[0] is Person person
                && values[1] is DisplayWeekendSchedule weColumnData
                && values[2] is CongregationDataViewModel scheduleViewModel)
            {
                if (person is not null
                    && weColumnData is not null
                    && scheduleViewModel is not null
                    && person.CongregationID == scheduleViewModel.Congregation.ID)
                {
                    // Comparing the Date parts ignores time of day, so an assignment at 10:00
                    // matches a column dated midnight of that day.
                    return scheduleViewModel.AssignmentsList.Any(a => person.MatchesPersonIDOrID(a.UserID)
                                                                                                && a.Date.Date == weColumnData.Date.Date
                                                                                                && a.Type == AssignmentTypes.AwayPublicTalk);
                }
            }

            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes,
          object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
