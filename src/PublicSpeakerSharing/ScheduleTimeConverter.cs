/*
 * Multi-binding converter that turns a collection of witnessing slots into one summary line, with
 * day names from the view model's culture and times in its configured format. It needs the slot
 * collection as the first bound value and the congregation view model as the second; any other
 * pair yields an empty string. Slots are listed by weekday number, so Sunday (0) comes first, then
 * by start time. Converting back is not supported.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Newtonsoft.Json;
using NWS_Desktop.UI_Objects;

namespace PublicSpeakerSharing
{
    // Custom converter to return days of week and events...
    public sealed class ScheduleTimeConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Setup returns and sanity checks
            if (values[0] is ObservableCollection<WitnessingSlot> && values[1] is CongregationDataViewModel)
            {
                ObservableCollection<WitnessingSlot> slots = (ObservableCollection<WitnessingSlot>)values[0];
                CongregationDataViewModel mainViewModel = (CongregationDataViewModel)values[1];

                string result = string.Empty;

                // -1 is no weekday, so the first usable slot always gets its day prefix.
                int lastDayOfWeek = -1;

                // Get the events that are not empty and return them order by weekday then event time
                foreach (WitnessingSlot slot in slots.OrderBy(id=>id.DayOfWeek).ThenBy(id=>id.StartTime))
                {
                    // A slot missing either time is skipped entirely: it prints nothing and does
                    // not change lastDayOfWeek.
                    if (slot.StartTime != null && slot.EndTime != null)
                    {
                        // Only show one day of the week in the string...
                        if (slot.DayOfWeek != lastDayOfWeek && slot.DayOfWeek >= (int)DayOfWeek.Sunday && slot.DayOfWeek <= (int)DayOfWeek.Saturday)
                        {
                            // A day prefix is written only when the weekday changes and lies in
                            // the DayOfWeek range 0-6; later slots on the same day, and slots with
                            // an out-of-range day, take the else branch and print times only.
                            lastDayOfWeek = slot.DayOfWeek;

                            // Example with an English culture and format "H:mm": Monday
                            // 9:00-11:00, Monday 13:00-15:00 and Tuesday 10:00-12:00 build "Mon -
                            // 9:00-11:00, 13:00-15:00, Tue - 10:00-12:00, ".
                            result += mainViewModel.ProgramLanguageCultureInfo.DateTimeFormat.GetAbbreviatedDayName((DayOfWeek)slot.DayOfWeek) + " - "
                                + slot.StartTime.Value.ToString(mainViewModel.Settings.TimeFormat) + "-"
                                + slot.EndTime.Value.ToString(mainViewModel.Settings.TimeFormat) + ", ";
                        }
                        else
                        {
                            result += slot.StartTime.Value.ToString(mainViewModel.Settings.TimeFormat) + "-"
                                + slot.EndTime.Value.ToString(mainViewModel.Settings.TimeFormat) + ", ";
                        }
                    }
                }

                // Every entry ends in ", ", so trimming spaces and then commas removes only the
                // final separator; if there are no usable slots the result stays empty.
                return result.TrimEnd(' ').TrimEnd(',');
            }
            else
            {
                return string.Empty;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // The summary text cannot be parsed back into slots, so two-way bindings are refused.
            throw new NotSupportedException();
        }
    }
}
