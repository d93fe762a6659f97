/*
 * Formats the weekend meeting date for a week from a multi-binding of a Saturday date,
 * congregation data, an optional language group and an optional speaker congregation.
 * SaturdayDateToCongregationWeekendMeetingDateTime receives these, and its result is formatted
 * with the congregation's short date format. Without a DateTime and congregation data in the first
 * two slots, the result is an empty string.
 */
namespace PublicSpeakerSharing {
    using System;
    using System.Linq;
    
    
    public sealed class WeekendMeetingDateConverter : System.Windows.Data.IMultiValueConverter {
        
        public WeekendMeetingDateConverter() {
        }
        
        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // ElementAtOrDefault lets a binding supply only two, three or four values, because a
            // missing slot reads as null.
            if (((values.ElementAtOrDefault(0) is System.DateTime) 
                        && (values.ElementAtOrDefault(1) is CongregationDataViewModel))) {
                System.DateTime saturday = ((System.DateTime)(values[0]));
                CongregationDataViewModel congregationData = ((CongregationDataViewModel)(values[1]));
                // Stays null unless the third value is a language group.
                NWS_Desktop.Models.OtherGroup languageGroup = null;
                if (((values.ElementAtOrDefault(2) != null) 
                            && (values.ElementAtOrDefault(2) is NWS_Desktop.Models.OtherGroup))) {
                    languageGroup = ((NWS_Desktop.Models.OtherGroup)(values[2]));
                }
                // A speaker congregation in the fourth slot is passed on to the helper; without
                // one, null is passed.
                NWS_Desktop.Models.PublicSpeakerCongregation sourceCongregation = values.ElementAtOrDefault(3) as NWS_Desktop.Models.PublicSpeakerCongregation;
                NWS_Desktop.Models.PublicSpeakerCongregation speakerCongregation = null;
                if ((sourceCongregation != null)) {
                    speakerCongregation = (new NWS_Desktop.Models.PublicSpeakerCongregation() {
                            WeekendMeetingDay = sourceCongregation.WeekendMeetingDay,
                            WeekendMeetingTime = sourceCongregation.WeekendMeetingTime,
                            WeekendMeetingDayNextYear = sourceCongregation.WeekendMeetingDayNextYear,
                            WeekendMeetingTimeNextYear = sourceCongregation.WeekendMeetingTimeNextYear,
                            NextYear = sourceCongregation.NextYear,
                        });
                }
                if (((values.ElementAtOrDefault(3) != null) 
                            && (values.ElementAtOrDefault(3) is NWS_Desktop.Models.PublicSpeakerCongregation))) {
                    speakerCongregation = ((NWS_Desktop.Models.PublicSpeakerCongregation)(values[3]));
                }
                return NWS_Desktop.Helpers.HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(saturday, congregationData, languageGroup, speakerCongregation, 0, true).ToString(congregationData.Settings.ShortDateFormat);
            }
            return string.Empty;
        }
        
        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
            throw new System.NotSupportedException();
        }
    }
}
