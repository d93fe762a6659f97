using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MicroMvvm;
using NWS_Desktop.UI_Objects.Enums;
using Newtonsoft.Json;

namespace NWS_Desktop.Models
{
    /// <summary>
    /// What a shared person may see or edit in each part of the program (None, View or Edit), and whether the person is a congregation administrator.
    /// </summary>
    public class UserAccess : ObservableObject
    {
        /// <summary>
        /// True when every part is open for editing.
        /// </summary>
        [JsonIgnore]
        public bool IsAllUnlocked => AccessProperties().All(x => (ViewAccessTypes)x.GetValue(this) == ViewAccessTypes.Edit);

        /// <summary>
        /// Opens every part for editing, as for a congregation that does not share its data.
        /// </summary>
        public void UnlockAll()
        {
            foreach (PropertyInfo property in AccessProperties())
            {
                property.SetValue(this, ViewAccessTypes.Edit);
            }
        }

        /// <summary>
        /// Sets the access that suits the role: editing of the parts the role looks after, viewing
        /// of the rest of the schedules, and nothing else.
        /// </summary>
        public void LoadRecommendedUserAccess(Roles role)
        {
            foreach (PropertyInfo property in AccessProperties())
            {
                property.SetValue(this, ViewAccessTypes.None);
            }
            ScheduleLifeAndMinistryMeetingAccess = SchedulePublicTalksAccess = ScheduleFieldServiceAccess = ScheduleDutiesAccess = ScheduleCleaningAccess = ScheduleMaintenanceAccess = ScheduleCustomSchedulesAccess = ViewAccessTypes.View;
            InformationBoardAccess = CongregationEventsAccess = ViewAccessTypes.View;
            switch (role)
            {
                case Roles.COBE:
                case Roles.Secretary:
                    UnlockAll();
                    break;
                case Roles.ServiceOverseer:
                    ScheduleFieldServiceAccess = TerritoriesAccess = PersonPublisherRecordsAccess = CongregationFieldServiceReportAccess = ViewAccessTypes.Edit;
                    break;
                case Roles.CLMO:
                    ScheduleLifeAndMinistryMeetingAccess = ScheduleLocalNeedsAccess = PersonAssignAccess = ViewAccessTypes.Edit;
                    break;
                case Roles.PTC:
                    SchedulePublicTalksAccess = PublicSpeakerSharingAccess = ViewAccessTypes.Edit;
                    break;
                case Roles.GO:
                    PersonPublisherRecordsAccess = ViewAccessTypes.Edit;
                    break;
                case Roles.AttendantsServant:
                case Roles.AVServant:
                    ScheduleDutiesAccess = CongregationMeetingAttendanceAccess = ViewAccessTypes.Edit;
                    break;
                case Roles.TerritoryServant:
                    TerritoriesAccess = ViewAccessTypes.Edit;
                    break;
                case Roles.LiteratureServant:
                    LiteratureAccess = ViewAccessTypes.Edit;
                    break;
                case Roles.KHServant:
                    ScheduleCleaningAccess = ScheduleMaintenanceAccess = ViewAccessTypes.Edit;
                    break;
            }
        }

        private IEnumerable<PropertyInfo> AccessProperties()
        {
            return GetType().GetProperties().Where(x => x.PropertyType == typeof(ViewAccessTypes) && x.CanWrite);
        }

        public bool CanAppReceiveAppDataPublisherReports { get; set; }
        public bool CanReceiveAppData { get; set; }
        public ViewAccessTypes CongregationAdministration { get; set; }
        public ViewAccessTypes CongregationEventsAccess { get; set; }
        public ViewAccessTypes CongregationFieldServiceReportAccess { get; set; }
        public ViewAccessTypes CongregationMeetingAttendanceAccess { get; set; }
        public ViewAccessTypes CongregationOtherGroupsAccess { get; set; }
        public ViewAccessTypes CongregationSharingAccess { get; set; }
        public ViewAccessTypes InformationBoardAccess { get; set; }
        public bool IsCongregationAdministrator { get; set; }
        public ViewAccessTypes LiteratureAccess { get; set; }
        public ViewAccessTypes PersonAssignAccess { get; set; }
        public ViewAccessTypes PersonInformationAccess { get; set; }
        public ViewAccessTypes PersonPublisherRecordsAccess { get; set; }
        public ViewAccessTypes PersonSpiritualAccess { get; set; }
        public ViewAccessTypes PublicSpeakerSharingAccess { get; set; }
        public int PublisherRecordsGroupID { get; set; }
        public ViewAccessTypes ScheduleCleaningAccess { get; set; }
        public ViewAccessTypes ScheduleCustomSchedulesAccess { get; set; }
        public ViewAccessTypes ScheduleDutiesAccess { get; set; }
        public ViewAccessTypes ScheduleFieldServiceAccess { get; set; }
        public ViewAccessTypes ScheduleLifeAndMinistryMeetingAccess { get; set; }
        public ViewAccessTypes ScheduleLocalNeedsAccess { get; set; }
        public ViewAccessTypes ScheduleMaintenanceAccess { get; set; }
        public ViewAccessTypes SchedulePublicTalksAccess { get; set; }
        public ViewAccessTypes TasksAccess { get; set; }
        public ViewAccessTypes TerritoriesAccess { get; set; }
    }
}
