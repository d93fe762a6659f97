/*
 * Multi-binding converter that builds a label such as "Saturday: 10:00 : 11:45" from a day number,
 * optional start and end times, and the view model, whose program culture names the day and whose
 * settings give the time format.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace PublicSpeakerSharing
{
    public class WeekendDateRangeConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Values are cast directly, so the binding must supply four values in this order and
            // type; a mismatch throws rather than falling back.
            var dayType = (int)values[0];
            var startTime = (DateTime?)values[1];
            var endTime = (DateTime?)values[2];
            var viewModel = (CongregationDataViewModel)values[3];
            //Default for error checking
            if (dayType < 0 || dayType > 6) dayType = 0;

            // Numbers 0 to 6 map to Sunday to Saturday; out-of-range values were reset to 0, so 9
            // shows Sunday.
            var returnString = viewModel.ProgramLanguageCultureInfo.DateTimeFormat.GetDayName((DayOfWeek)dayType) + ": ";

            //If we have a valid start and end time, add them to the return string
            if (startTime is not null && endTime is not null)
            {
                returnString += $"{startTime.Value.ToString(viewModel.Settings.TimeFormat)} : {endTime.Value.ToString(viewModel.Settings.TimeFormat)}";
            }

            // If either time is missing, trimming removes the space after the colon, leaving for
            // example "Sunday:".
            return returnString.TrimEnd(' ').TrimEnd(',');
        }

        public Object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
