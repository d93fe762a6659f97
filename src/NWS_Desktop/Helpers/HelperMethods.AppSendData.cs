using NWS_Desktop.UI_Objects.Enums;
using System.Linq;

namespace NWS_Desktop.Helpers
{
    public static partial class HelperMethods
    {
        /// <summary>
        /// The rows of the program's send summary (AppDataToSend.Type, a DataTypes kind) that hold
        /// what each kind of the other version's send screen (AppSendDataViewModel) counted.
        /// </summary>
        public static DataTypes[] GetAppDataToSendRowTypes(AppDataToSendTypes kind) => kind switch
        {
            AppDataToSendTypes.Congregation => [DataTypes.Congregation, DataTypes.CongregationApp, DataTypes.CongregationSchedule, DataTypes.CongregationTerritory],
            AppDataToSendTypes.InformationBoard => [DataTypes.CongregationAnnouncement, DataTypes.CongregationDocument],
            AppDataToSendTypes.CongregationEvent => [DataTypes.CongregationEvent],
            AppDataToSendTypes.Person or AppDataToSendTypes.PersonAuthentication or AppDataToSendTypes.Publishers => [DataTypes.Person],
            AppDataToSendTypes.CLMAssignment => [DataTypes.CLMAssignment],
            AppDataToSendTypes.Assignment => [DataTypes.AssignmentWeekend, DataTypes.AssignmentFieldService],
            AppDataToSendTypes.MidweekMeetingScheduleAssignments => [DataTypes.CLMSchedule],
            AppDataToSendTypes.WeekendMeetingScheduleAssignments => [DataTypes.WeekendMeetingSchedule],
            AppDataToSendTypes.MidweekMeetingScheduleDuties or AppDataToSendTypes.WeekendMeetingScheduleDuties
                or AppDataToSendTypes.Duty or AppDataToSendTypes.CongregationDuty => [DataTypes.Duty],
            AppDataToSendTypes.FieldServiceSchedule => [DataTypes.FieldServiceMeeting],
            AppDataToSendTypes.PublicWitnessingSchedule => [DataTypes.PublicWitnessingLocation],
            AppDataToSendTypes.PublicWitnessingReservation => [DataTypes.PublicWitnessingReservation],
            AppDataToSendTypes.Territory => [DataTypes.Territory],
            AppDataToSendTypes.TerritoryAddress => [DataTypes.TerritoryAddress, DataTypes.TerritoryAddressApartment],
            _ => []
        };

        public static bool IsAppDataToSendType(DataTypes rowType, AppDataToSendTypes kind)
        {
            return GetAppDataToSendRowTypes(kind).Contains(rowType);
        }

        /// <summary>True for a row of the kinds the congregation object carries.</summary>
        public static bool IsCongregationObjectAppDataType(DataTypes rowType)
        {
            return new[] { AppDataToSendTypes.Congregation, AppDataToSendTypes.InformationBoard, AppDataToSendTypes.CongregationEvent,
                AppDataToSendTypes.MidweekMeetingScheduleAssignments, AppDataToSendTypes.MidweekMeetingScheduleDuties,
                AppDataToSendTypes.WeekendMeetingScheduleAssignments, AppDataToSendTypes.WeekendMeetingScheduleDuties,
                AppDataToSendTypes.FieldServiceSchedule, AppDataToSendTypes.PublicWitnessingSchedule, AppDataToSendTypes.CongregationDuty }
                .Any(kind => IsAppDataToSendType(rowType, kind));
        }

        /// <summary>
        /// The major and minor components of a version, e.g. "2.4" for "2.4.1", which is what the
        /// app version checks compare with the configured latest version.
        /// </summary>
        public static string MajorMinorVersion(string version) => string.Join(".", version.Split('.').Take(2));
    }
}
