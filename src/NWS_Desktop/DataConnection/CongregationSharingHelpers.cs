using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NWS_Desktop.DataConnection
{
    /// <summary>
    /// Checks shared by the sharing connectors and screens: whether a failure was a lost
    /// connection, whether a deleted record's expiry has passed, and whether the signed-in user may
    /// edit or see a kind of shared data. The access rules are those of AccessRules.CanEditDataType
    /// and CanViewDataType, read from the NWSDataObject's UserAccess.
    /// </summary>
    public static class CongregationSharingHelpers
    {
        private static readonly string[] InternetErrorTexts =
        {
            "No such host is known", "Name or service not known", "No connection could be made", "Unavailable",
            "network is unreachable", "SocketException", "HttpRequestException", "Error connecting to subchannel", "timed out"
        };

        /// <summary>
        /// Every kind of shared data, in the order of ProgramUI.SharedDataTypes.
        /// </summary>
        public static List<SharedDataTypes> SharedDataTypesCombo => Enum.GetValues(typeof(SharedDataTypes)).Cast<SharedDataTypes>().ToList();

        public static bool IsInternetError(string error)
        {
            return !string.IsNullOrEmpty(error) && InternetErrorTexts.Any(x => error.Contains(x, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// A deleted record carries the day it may be dropped; one without a date never expires.
        /// </summary>
        public static bool HasDataExpired(DateTime? expiryDate)
        {
            return expiryDate.HasValue && expiryDate.Value < DateTime.Today;
        }

        public static bool HasPublisherReportsEditAccess(NWSDataObject nwsDataObject, int fieldServiceGroupID)
        {
            return AccessRules.CanEditPublisherGroup(nwsDataObject.UserAccess, fieldServiceGroupID);
        }

        public static bool HasEditUserAccessToThisSharedData(NWSDataObject nwsDataObject, SharedDataTypes sharedDataType)
        {
            UserAccess access = nwsDataObject.UserAccess;
            switch (sharedDataType)
            {
                case SharedDataTypes.PublisherReport:
                    return AccessRules.CanEditPublisherGroup(access, -1);
                case SharedDataTypes.Person:
                    return access.PersonInformationAccess == ViewAccessTypes.Edit || access.PersonAssignAccess == ViewAccessTypes.Edit
                        || access.PersonSpiritualAccess == ViewAccessTypes.Edit;
                case SharedDataTypes.CongregationSchedule:
                    return ScheduleAccesses(access).Any(x => x == ViewAccessTypes.Edit);
                case SharedDataTypes.EmailTemplate:
                    return true;
                default:
                    return AccessFor(access, sharedDataType) == ViewAccessTypes.Edit;
            }
        }

        public static bool HasEditOrViewUserAccessToThisSharedData(NWSDataObject nwsDataObject, SharedDataTypes sharedDataType)
        {
            UserAccess access = nwsDataObject.UserAccess;
            return HasEditUserAccessToThisSharedData(nwsDataObject, sharedDataType)
                || (sharedDataType == SharedDataTypes.CongregationSchedule ? ScheduleAccesses(access).Any(x => x == ViewAccessTypes.View) : AccessFor(access, sharedDataType) == ViewAccessTypes.View);
        }

        private static IEnumerable<ViewAccessTypes> ScheduleAccesses(UserAccess access)
        {
            return new[] { access.ScheduleCleaningAccess, access.ScheduleLifeAndMinistryMeetingAccess, access.SchedulePublicTalksAccess, access.ScheduleDutiesAccess,
                access.ScheduleFieldServiceAccess, access.ScheduleMaintenanceAccess, access.CongregationEventsAccess, access.ScheduleCustomSchedulesAccess };
        }

        /// <summary>
        /// The access area that governs a kind of shared data; kinds no area governs get None.
        /// </summary>
        private static ViewAccessTypes AccessFor(UserAccess access, SharedDataTypes sharedDataType)
        {
            switch (sharedDataType)
            {
                case SharedDataTypes.Congregation:
                case SharedDataTypes.CongregationApp: return access.CongregationAdministration;
                case SharedDataTypes.CongregationAnnouncement:
                case SharedDataTypes.CongregationDocument: return access.InformationBoardAccess;
                case SharedDataTypes.CongregationEvent:
                case SharedDataTypes.COVisitActivity: return access.CongregationEventsAccess;
                case SharedDataTypes.CongregationFieldServiceReport: return access.CongregationFieldServiceReportAccess;
                case SharedDataTypes.FieldServiceGroup:
                case SharedDataTypes.Family:
                case SharedDataTypes.Person:
                case SharedDataTypes.AwayPeriod:
                case SharedDataTypes.EmergencyContact: return access.PersonInformationAccess;
                case SharedDataTypes.OtherGroup: return access.CongregationOtherGroupsAccess;
                case SharedDataTypes.Circuit:
                case SharedDataTypes.PublicSpeakerCongregation:
                case SharedDataTypes.PublicSpeaker:
                case SharedDataTypes.PublicSpeakerRequest:
                case SharedDataTypes.WeekendMeetingSchedule:
                case SharedDataTypes.AssignmentPublicTalk:
                case SharedDataTypes.AssignmentWeekend: return access.SchedulePublicTalksAccess;
                case SharedDataTypes.MeetingAttendanceRecord: return access.CongregationMeetingAttendanceAccess;
                case SharedDataTypes.LiteratureRequest:
                case SharedDataTypes.LiteratureItem: return access.LiteratureAccess;
                case SharedDataTypes.PublisherReport: return access.PersonPublisherRecordsAccess;
                case SharedDataTypes.CLMSchedule:
                case SharedDataTypes.CLMAssignment: return access.ScheduleLifeAndMinistryMeetingAccess;
                case SharedDataTypes.LocalNeed: return access.ScheduleLocalNeedsAccess;
                case SharedDataTypes.AssignmentFieldService:
                case SharedDataTypes.FieldServiceLocation:
                case SharedDataTypes.FieldServiceMeeting:
                case SharedDataTypes.FieldServiceTemplate:
                case SharedDataTypes.PublicWitnessingLocation:
                case SharedDataTypes.PublicWitnessingReservation:
                case SharedDataTypes.PublicWitnessingTemplate: return access.ScheduleFieldServiceAccess;
                case SharedDataTypes.Duty: return access.ScheduleDutiesAccess;
                case SharedDataTypes.MaintenanceTaskCategory:
                case SharedDataTypes.MaintenanceTask: return access.ScheduleMaintenanceAccess;
                case SharedDataTypes.Schedule:
                case SharedDataTypes.Role: return access.ScheduleCustomSchedulesAccess;
                case SharedDataTypes.UserTask: return access.TasksAccess;
                case SharedDataTypes.CongregationTerritory:
                case SharedDataTypes.Territory:
                case SharedDataTypes.TerritoryAddress:
                case SharedDataTypes.TerritoryAddressApartment:
                case SharedDataTypes.Territory1:
                case SharedDataTypes.Territory2:
                case SharedDataTypes.Territory3:
                case SharedDataTypes.TerritoryAddress1:
                case SharedDataTypes.TerritoryAddress2:
                case SharedDataTypes.TerritoryAddress3:
                case SharedDataTypes.TerritoryAddressApartment1:
                case SharedDataTypes.TerritoryAddressApartment2:
                case SharedDataTypes.TerritoryAddressApartment3:
                case SharedDataTypes.TerritoryAssignment:
                case SharedDataTypes.TerritoryCampaign:
                case SharedDataTypes.TerritoryCategory:
                case SharedDataTypes.TerritoryArea:
                case SharedDataTypes.TerritoryLabel: return access.TerritoriesAccess;
                default: return ViewAccessTypes.None;
            }
        }
    }
}
