/*
 * Builds, for a sharing-permissions view, one text per access area listing the shared persons who
 * hold that right, plus two warning flags. RefreshPersonLists, called directly or through the
 * command, filters the congregation's shared persons and builds one id query per area. It stores
 * each query in a field and turns it into a joined name string with JoinPersonLabels, published
 * through change-notifying properties. It then calls UpdateFlags, which counts those same stored
 * queries, so the flags are only valid after a refresh. Before the first refresh every text is
 * null and both flags are false.
 */
using MicroMvvm;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using static StringResolver;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Holds no state of its own besides the congregation data reference; everything below is
    /// rebuilt on each refresh.
    /// </summary>
    internal sealed class SharingPermissionsViewModel : ObservableObject
    {
        /// <summary>
        /// Source of both SharedPersons and the person labels; assigned once in the constructor and
        /// never replaced.
        /// </summary>
        private readonly CongregationDataViewModel congregationData;

        /// <summary>
        /// The context is stored without a null check, so a null context only fails later, when
        /// RefreshPersonLists reads SharedPersons.
        /// </summary>
        public SharingPermissionsViewModel(CongregationDataViewModel context) { congregationData = context; }

        /// <summary>
        /// Every read of this property creates a new RelayCommand; executing it just runs
        /// RefreshPersonLists, with no can-execute condition supplied.
        /// </summary>
        public ICommand RefreshUserAccessEditPersons { get { return new RelayCommand(() => { RefreshPersonLists(); }); } }

        public void RefreshPersonLists()
        {
            // Deferred LINQ: nothing is filtered here, and each later enumeration re-reads
            // SharedPersons. Persons with RemotelyDeleteData set to true are left out of every
            // list and every count.
            var activePersons = congregationData.SharedPersons.Where(person => person.RemotelyDeleteData == false);
            // Each id field holds a query, not a materialized list. JoinPersonLabels enumerates it
            // once now, and UpdateFlags enumerates it again with Count(), re-running the filter
            // against SharedPersons as it is at that moment.
            administratorIds = activePersons.Where(person => person.UserAccess.IsCongregationAdministrator).Select(person => person.ID);
            CongregationAdministrators = JoinPersonLabels(administratorIds);
            informationBoardIds = activePersons.Where(person => person.UserAccess.InformationBoardAccess == ViewAccessTypes.Edit).Select(person => person.ID);
            PersonsEditInformationBoard = JoinPersonLabels(informationBoardIds);
            congregationEventsIds = activePersons.Where(person => person.UserAccess.CongregationEventsAccess == ViewAccessTypes.Edit).Select(person => person.ID);
            PersonsEditCongregationEvents = JoinPersonLabels(congregationEventsIds);
            fieldServiceReportIds = activePersons.Where(person => person.UserAccess.CongregationFieldServiceReportAccess == ViewAccessTypes.Edit).Select(person => person.ID);
            PersonsEditCongregationFieldServiceReportS1 = JoinPersonLabels(fieldServiceReportIds);
            otherGroupsIds = activePersons.Where(person => person.UserAccess.CongregationOtherGroupsAccess == ViewAccessTypes.Edit).Select(person => person.ID);
            PersonsEditOtherGroups = JoinPersonLabels(otherGroupsIds);
            meetingAttendanceIds = activePersons.Where(person => person.UserAccess.CongregationMeetingAttendanceAccess == ViewAccessTypes.Edit).Select(person => person.ID);
            PersonsEditMeetingAttendance = JoinPersonLabels(meetingAttendanceIds);
            literatureIds = activePersons.Where(person => person.UserAccess.LiteratureAccess == ViewAccessTypes.Edit).Select(person => person.ID);
            PersonsEditLiterature = JoinPersonLabels(literatureIds);
            personInformationIds = activePersons.Where(person => person.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit).Select(person => person.ID);
            PersonsEditPersonInformation = JoinPersonLabels(personInformationIds);
            personSpiritualIds = activePersons.Where(person => person.UserAccess.PersonSpiritualAccess == ViewAccessTypes.Edit).Select(person => person.ID);
            PersonsEditPersonSpiritual = JoinPersonLabels(personSpiritualIds);
            personAssignIds = activePersons.Where(person => person.UserAccess.PersonAssignAccess == ViewAccessTypes.Edit).Select(person => person.ID);
            PersonsEditPersonAssign = JoinPersonLabels(personAssignIds);
            // Besides Edit access, only persons whose PublisherRecordsGroupID equals -1 are kept.
            // A person with Edit access and any other group id is absent from both this text and
            // its count.
            publisherReportsIds = activePersons.Where(person => person.UserAccess.PersonPublisherRecordsAccess == ViewAccessTypes.Edit && person.UserAccess.PublisherRecordsGroupID == -1).Select(person => person.ID);
            PersonsEditPublisherReports = JoinPersonLabels(publisherReportsIds);
            lifeAndMinistryIds = activePersons.Where(person => person.UserAccess.ScheduleLifeAndMinistryMeetingAccess == ViewAccessTypes.Edit).Select(person => person.ID);
            PersonsEditLifeAndMinistryMeeting = JoinPersonLabels(lifeAndMinistryIds);
            localNeedsIds = activePersons.Where(person => person.UserAccess.ScheduleLocalNeedsAccess == ViewAccessTypes.Edit).Select(person => person.ID);
            PersonsEditLocalNeeds = JoinPersonLabels(localNeedsIds);
            publicTalksIds = activePersons.Where(person => person.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit).Select(person => person.ID);
            PersonsEditPublicTalks = JoinPersonLabels(publicTalksIds);
            fieldServiceIds = activePersons.Where(person => person.UserAccess.ScheduleFieldServiceAccess == ViewAccessTypes.Edit).Select(person => person.ID);
            PersonsEditFieldService = JoinPersonLabels(fieldServiceIds);
            dutiesIds = activePersons.Where(person => person.UserAccess.ScheduleDutiesAccess == ViewAccessTypes.Edit).Select(person => person.ID);
            PersonsEditDuties = JoinPersonLabels(dutiesIds);
            maintenanceIds = activePersons.Where(person => person.UserAccess.ScheduleMaintenanceAccess == ViewAccessTypes.Edit).Select(person => person.ID);
            PersonsEditMaintenance = JoinPersonLabels(maintenanceIds);
            cleaningIds = activePersons.Where(person => person.UserAccess.ScheduleCleaningAccess == ViewAccessTypes.Edit).Select(person => person.ID);
            PersonsEditCleaningAndGardenCare = JoinPersonLabels(cleaningIds);
            territoriesIds = activePersons.Where(person => person.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit).Select(person => person.ID);
            PersonsEditTerritories = JoinPersonLabels(territoriesIds);
            // Unlike the other areas, this is not a ViewAccessTypes check. Only persons whose
            // CanAppReceiveAppDataPublisherReports compares equal to true are taken.
            receivePublisherReportsIds = activePersons.Where(person => person.UserAccess.CanAppReceiveAppDataPublisherReports == true).Select(person => person.ID);
            PersonsReceivePublisherReports = JoinPersonLabels(receivePublisherReportsIds);
            tasksIds = activePersons.Where(person => person.UserAccess.TasksAccess == ViewAccessTypes.Edit).Select(person => person.ID);
            PersonsEditTasks = JoinPersonLabels(tasksIds);
            // Must run after every id field has been assigned, because UpdateFlags counts each of
            // them. On a first run any field still null would throw.
            UpdateFlags();
        }

        /// <summary>
        /// Returns the labels of the given ids in enumeration order, each followed by the string
        /// resolved by GetString, with the tail trimmed. An empty sequence yields an empty string,
        /// so an area with nobody shows empty text rather than null.
        /// </summary>
        private string JoinPersonLabels(IEnumerable<int> personIds)
        {
            var labels = string.Empty;
            // Each label uses the FirstNameLastName format. The separator is appended after every
            // label, including the last, and the trim below removes that trailing part. Example:
            // ids 5 and 9 produce label(5) + sep + label(9) + sep before trimming.
            foreach (var personId in personIds) { labels += congregationData.GetPersonLabel(personId, NameFormat.FirstNameLastName, false) + GetString(-280914452); }
            // Removes trailing spaces first and then trailing commas, in that order. A tail of a
            // comma followed by spaces is fully stripped, while spaces left before a trailing
            // comma remain.
            return labels.TrimEnd(' ').TrimEnd(',');
        }

        private void UpdateFlags()
        {
            // True only for exactly one administrator. Zero or two or more administrators both
            // give false.
            HasOneSharingAdministrator = administratorIds.Count() == 1;
            // Checks the twenty area queries, excluding administrators, and is true as soon as any
            // one has four or more persons. The || chain stops at the first area over the limit,
            // so later queries are not enumerated then.
            HasMoreThanThreePersonsEdit = informationBoardIds.Count() > 3 ||
                congregationEventsIds.Count() > 3 ||
                fieldServiceReportIds.Count() > 3 ||
                otherGroupsIds.Count() > 3 ||
                meetingAttendanceIds.Count() > 3 ||
                literatureIds.Count() > 3 ||
                personInformationIds.Count() > 3 ||
                personSpiritualIds.Count() > 3 ||
                personAssignIds.Count() > 3 ||
                publisherReportsIds.Count() > 3 ||
                lifeAndMinistryIds.Count() > 3 ||
                localNeedsIds.Count() > 3 ||
                publicTalksIds.Count() > 3 ||
                fieldServiceIds.Count() > 3 ||
                dutiesIds.Count() > 3 ||
                maintenanceIds.Count() > 3 ||
                cleaningIds.Count() > 3 ||
                territoriesIds.Count() > 3 ||
                receivePublisherReportsIds.Count() > 3 ||
                tasksIds.Count() > 3;
        }

        /// <summary>
        /// Like every property below, the setter raises PropertyChanged only when the value
        /// actually differs. For strings, != compares by content, so reassigning identical text
        /// causes no notification. The property name passed is resolved through GetString rather
        /// than written literally.
        /// </summary>
        public string CongregationAdministrators
        {
            get => CongregationAdministratorsText;
            set
            {
                if (CongregationAdministratorsText != value)
                {
                    CongregationAdministratorsText = value;
                    RaisePropertyChanged(GetString(-280641336));
                }
            }
        }

        /// <summary>
        /// Holds the names of persons with Edit access to the information board, as produced by
        /// JoinPersonLabels.
        /// </summary>
        public string PersonsEditInformationBoard
        {
            get => InformationBoardText;
            set
            {
                if (InformationBoardText != value)
                {
                    InformationBoardText = value;
                    RaisePropertyChanged(GetString(-280641493));
                }
            }
        }

        public string PersonsEditCongregationEvents
        {
            get => CongregationEventsText;
            set
            {
                if (CongregationEventsText != value)
                {
                    CongregationEventsText = value;
                    RaisePropertyChanged(GetString(-280641515));
                }
            }
        }

        /// <summary>
        /// Fed from the CongregationFieldServiceReportAccess query, which holds persons with Edit
        /// access only.
        /// </summary>
        public string PersonsEditCongregationFieldServiceReportS1
        {
            get => FieldServiceReportText;
            set
            {
                if (FieldServiceReportText != value)
                {
                    FieldServiceReportText = value;
                    RaisePropertyChanged(GetString(-280641423));
                }
            }
        }

        /// <summary>
        /// Uses the same no-op-on-equal setter; assigning null after text, or text after null, does
        /// count as a change.
        /// </summary>
        public string PersonsEditOtherGroups
        {
            get => OtherGroupsText;
            set
            {
                if (OtherGroupsText != value)
                {
                    OtherGroupsText = value;
                    RaisePropertyChanged(GetString(-280640605));
                }
            }
        }

        public string PersonsEditMeetingAttendance
        {
            get => MeetingAttendanceText;
            set
            {
                if (MeetingAttendanceText != value)
                {
                    MeetingAttendanceText = value;
                    RaisePropertyChanged(GetString(-280640634));
                }
            }
        }

        public string PersonsEditLiterature
        {
            get => LiteratureText;
            set
            {
                if (LiteratureText != value)
                {
                    LiteratureText = value;
                    RaisePropertyChanged(GetString(-280640541));
                }
            }
        }

        public string PersonsEditPersonInformation
        {
            get => PersonInformationText;
            set
            {
                if (PersonInformationText != value)
                {
                    PersonInformationText = value;
                    RaisePropertyChanged(GetString(-280640569));
                }
            }
        }

        /// <summary>
        /// Lists persons whose PersonSpiritualAccess is Edit; other access levels are not shown.
        /// </summary>
        public string PersonsEditPersonSpiritual
        {
            get => PersonSpiritualText;
            set
            {
                if (PersonSpiritualText != value)
                {
                    PersonSpiritualText = value;
                    RaisePropertyChanged(GetString(-280640736));
                }
            }
        }

        public string PersonsEditPersonAssign
        {
            get => PersonAssignText;
            set
            {
                if (PersonAssignText != value)
                {
                    PersonAssignText = value;
                    RaisePropertyChanged(GetString(-280640765));
                }
            }
        }

        /// <summary>
        /// Reflects the narrower publisher-records filter, so it can be shorter than the set of
        /// persons with Edit access there.
        /// </summary>
        public string PersonsEditPublisherReports
        {
            get => PublisherReportsText;
            set
            {
                if (PublisherReportsText != value)
                {
                    PublisherReportsText = value;
                    RaisePropertyChanged(GetString(-280640671));
                }
            }
        }

        public string PersonsEditLifeAndMinistryMeeting
        {
            get => LifeAndMinistryText;
            set
            {
                if (LifeAndMinistryText != value)
                {
                    LifeAndMinistryText = value;
                    RaisePropertyChanged(GetString(-280640701));
                }
            }
        }

        public string PersonsEditLocalNeeds
        {
            get => LocalNeedsText;
            set
            {
                if (LocalNeedsText != value)
                {
                    LocalNeedsText = value;
                    RaisePropertyChanged(GetString(-280640853));
                }
            }
        }

        public string PersonsEditPublicTalks
        {
            get => PublicTalksText;
            set
            {
                if (PublicTalksText != value)
                {
                    PublicTalksText = value;
                    RaisePropertyChanged(GetString(-280640881));
                }
            }
        }

        /// <summary>
        /// Fed from ScheduleFieldServiceAccess, which is separate from the field service report
        /// list held in PersonsEditCongregationFieldServiceReportS1.
        /// </summary>
        public string PersonsEditFieldService
        {
            get => FieldServiceText;
            set
            {
                if (FieldServiceText != value)
                {
                    FieldServiceText = value;
                    RaisePropertyChanged(GetString(-280640798));
                }
            }
        }

        public string PersonsEditDuties
        {
            get => DutiesText;
            set
            {
                if (DutiesText != value)
                {
                    DutiesText = value;
                    RaisePropertyChanged(GetString(-280640832));
                }
            }
        }

        public string PersonsEditMaintenance
        {
            get => MaintenanceText;
            set
            {
                if (MaintenanceText != value)
                {
                    MaintenanceText = value;
                    RaisePropertyChanged(GetString(-280640808));
                }
            }
        }

        /// <summary>
        /// Fed from the ScheduleCleaningAccess query.
        /// </summary>
        public string PersonsEditCleaningAndGardenCare
        {
            get => CleaningText;
            set
            {
                if (CleaningText != value)
                {
                    CleaningText = value;
                    RaisePropertyChanged(GetString(-280640961));
                }
            }
        }

        public string PersonsEditTerritories
        {
            get => TerritoriesText;
            set
            {
                if (TerritoriesText != value)
                {
                    TerritoriesText = value;
                    RaisePropertyChanged(GetString(-280640924));
                }
            }
        }

        /// <summary>
        /// The only text here built from a boolean permission rather than an Edit access level.
        /// </summary>
        public string PersonsReceivePublisherReports
        {
            get => ReceivePublisherReportsText;
            set
            {
                if (ReceivePublisherReportsText != value)
                {
                    ReceivePublisherReportsText = value;
                    RaisePropertyChanged(GetString(-280640901));
                }
            }
        }

        /// <summary>
        /// Last of the area texts; its query is also the last operand checked in
        /// HasMoreThanThreePersonsEdit.
        /// </summary>
        public string PersonsEditTasks
        {
            get => TasksText;
            set
            {
                if (TasksText != value)
                {
                    TasksText = value;
                    RaisePropertyChanged(GetString(-280638042));
                }
            }
        }

        /// <summary>
        /// Only set from UpdateFlags; stays false until the first refresh, and also when there are
        /// no administrators.
        /// </summary>
        public bool HasOneSharingAdministrator
        {
            get => HasOneSharingAdministratorFlag;
            set
            {
                if (HasOneSharingAdministratorFlag != value)
                {
                    HasOneSharingAdministratorFlag = value;
                    RaisePropertyChanged(GetString(-280638017));
                }
            }
        }

        /// <summary>
        /// True when at least one area lists four or more persons; administrators are not part of
        /// this check.
        /// </summary>
        public bool HasMoreThanThreePersonsEdit
        {
            get => HasMoreThanThreePersonsEditFlag;
            set
            {
                if (HasMoreThanThreePersonsEditFlag != value)
                {
                    HasMoreThanThreePersonsEditFlag = value;
                    RaisePropertyChanged(GetString(-280638050));
                }
            }
        }

        /// <summary>
        /// Null until RefreshPersonLists first runs, and replaced with new queries on every
        /// refresh. They stay live against SharedPersons between refreshes.
        /// </summary>
        private IEnumerable<int> administratorIds;
        private IEnumerable<int> informationBoardIds;
        private IEnumerable<int> congregationEventsIds;
        private IEnumerable<int> fieldServiceReportIds;
        private IEnumerable<int> otherGroupsIds;
        private IEnumerable<int> meetingAttendanceIds;
        private IEnumerable<int> literatureIds;
        private IEnumerable<int> personInformationIds;
        private IEnumerable<int> personSpiritualIds;
        private IEnumerable<int> personAssignIds;
        private IEnumerable<int> publisherReportsIds;
        private IEnumerable<int> lifeAndMinistryIds;
        private IEnumerable<int> localNeedsIds;
        private IEnumerable<int> publicTalksIds;
        private IEnumerable<int> fieldServiceIds;
        private IEnumerable<int> dutiesIds;
        private IEnumerable<int> maintenanceIds;
        private IEnumerable<int> cleaningIds;
        private IEnumerable<int> territoriesIds;
        private IEnumerable<int> receivePublisherReportsIds;
        private IEnumerable<int> tasksIds;
        /// <summary>
        /// Public backing fields for the properties above. Writing them directly changes the values
        /// without raising PropertyChanged, so the properties are the notifying path.
        /// </summary>
        public string CongregationAdministratorsText;
        public string InformationBoardText;
        public string CongregationEventsText;
        public string FieldServiceReportText;
        public string OtherGroupsText;
        public string MeetingAttendanceText;
        public string LiteratureText;
        public string PersonInformationText;
        public string PersonSpiritualText;
        public string PersonAssignText;
        public string PublisherReportsText;
        public string LifeAndMinistryText;
        public string LocalNeedsText;
        public string PublicTalksText;
        public string FieldServiceText;
        public string DutiesText;
        public string MaintenanceText;
        public string CleaningText;
        public string TerritoriesText;
        public string ReceivePublisherReportsText;
        public string TasksText;
        /// <summary>
        /// Backing fields for the two flags; both default to false. Like the text fields, direct
        /// writes raise no notification.
        /// </summary>
        public bool HasOneSharingAdministratorFlag;
        public bool HasMoreThanThreePersonsEditFlag;
    }
}
