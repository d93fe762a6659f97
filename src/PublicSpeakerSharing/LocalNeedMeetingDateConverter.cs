/*
 * A multi-binding converter that shows the midweek meeting date for a local need. It asks the view
 * model for the schedule that holds the need and passes that schedule's date to a helper that
 * turns it into the congregation's meeting date and time.
 */
#pragma warning disable CS1591
#pragma warning disable CS0108
#pragma warning disable CS0649

namespace PublicSpeakerSharing
{
    public sealed class LocalNeedMeetingDateConverter : global::System.Windows.Data.IMultiValueConverter
    {

        public LocalNeedMeetingDateConverter()
        {
        }

        public object Convert(object[] values, global::System.Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
        {
            // Expects the need at index 0 and the view model at index 1; any other pair, including
            // nulls, yields an empty string. Fewer than two values throws
            // IndexOutOfRangeException.
            if (values[0] is global::NWS_Desktop.Models.LocalNeed && values[1] is global::CongregationDataViewModel)
            {
                global::NWS_Desktop.Models.LocalNeed need;
                need = (global::NWS_Desktop.Models.LocalNeed)values[0];
                global::CongregationDataViewModel viewModel;
                viewModel = (global::CongregationDataViewModel)values[1];
                global::NWS_Desktop.Models.CLMSchedule schedule;
                // Only the schedule part of the returned tuple is used.
                schedule = viewModel.FindSchedulePartForNeed(need).Item1;
                if (schedule != null)
                {
                    return NWS_Desktop.Helpers.HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(schedule.Date, viewModel, null, 0);
                }
            }
            // Also reached when no schedule contains the need.
            return global::System.String.Empty;
        }

        public object[] ConvertBack(object value, global::System.Type[] targetTypes, object parameter, global::System.Globalization.CultureInfo culture)
        {
            // One-way only: converting back always throws.
            throw new global::System.NotImplementedException();
        }
    }
}
